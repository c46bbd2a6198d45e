using UnityEngine;
using UnionAssets.FLE;

public class DispatcherSystem : EventDispatcher {

	static bool isCreate = false;
	/// <summary>
	/// Set only in Awake, while CreateGameObject checks isCreate rather than this field to decide
	/// whether a host exists.
	/// </summary>
	static DispatcherSystem instance;
	private void Awake()
	{
		instance=this;
		isCreate=true;
		// The listener table survives scene loads, so handlers added in one scene still receive
		// later dispatches.
		DontDestroyOnLoad(gameObject);
	}

	public static void Dispatch(string eventName)
	{
		// The host object is created lazily, so dispatching before any setup still works.
		CreateGameObject();
		instance.dispatch(eventName);
	}                   
	public static void Dispatch(string eventName,string text)
	{
		CreateGameObject();
		instance.dispatch(eventName,text);
	}

	public static void AddEventListener(string eventName,DataEventHandlerFunction handler)
	{	
		CreateGameObject();
		instance.addEventListener(eventName,handler);
	}                      
	public static void AddEventListener(string eventName,EventHandlerFunction handler)
	{
		CreateGameObject();
		instance.addEventListener(eventName,handler);
	}

	public static void ClearEvents()
	{
		CreateGameObject();
		instance.clearEvents();
	}


	static private void CreateGameObject()
	{
		if(isCreate==false)
		{
			GameObject g = new GameObject("DispatcherSystem");
			// AddComponent on a new active object runs Awake immediately, so instance is set
			// before the caller uses it.
			g.AddComponent<DispatcherSystem>();
		}
	}
}
