// Visual parts of the car prefab as the prefab holds them (the light's lens flares),
// and a night or day scene with the own car and a remote player's car.
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class GameScene
{
	// Mode 4 in that build scene; the car prefab gets a front flare (facing forward) and a rear flare (facing back),
	// 2 m off the light. The follow camera and all car controllers are then switched off: the caller places the camera and sets pedals.
	public static (GameObject mine, GameObject other) LitCars(int buildIndex)
	{
		SceneManager.SetActiveSceneForHost("map", buildIndex);
		var s = Build(4);
		var prefab = Resources.Load<GameObject>(CarPrefab);
		var light = prefab.GetComponentInChildren<CarLight>(true);
		light.brakeColor = Color.red;
		using (EngineHost.Assets())
		{
			var front = Child(light.gameObject, "frontFlare", typeof(LensFlare));
			front.transform.localPosition = new Vector3(0, 0, 2);
			var rear = Child(light.gameObject, "rearFlare", typeof(LensFlare));
			rear.transform.localPosition = new Vector3(0, 0, -2);
			rear.transform.localRotation = Quaternion.Euler(0, 180, 0);
			light.frontLensFlare = new[] { front.GetComponent<LensFlare>() };
			light.rearLensFlare = new[] { rear.GetComponent<LensFlare>() };
		}
		s.Join();
		EngineHost.Frame();
		var other = PhotonServer.InstantiateFor(PhotonServer.AddPlayer("bob", new Hashtable { { "turbo", false } }), CarPrefab, new Vector3(50, 0.5f, 50), Quaternion.identity);
		EngineHost.Frame();
		s.cameras.enabled = false;
		foreach (var c in s.Car.GetComponents<CarController>().Concat(other.GetComponents<CarController>()))
			c.enabled = false;
		return (s.Car, other);
	}
}
