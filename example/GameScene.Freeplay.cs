// Freeplay (modes 4, 5) and offline training scenes: what Unity's scenes and the car prefab hold
// beyond Build's parts (sounds, chat row, player list cells, the car's player line and light).
using ExitGames.Client.Photon;
using UnityEngine;

public partial class GameScene
{
	public GameObject mapObjects;

	public static GameScene BuildFreeplayScene(int mode, int map = 1)
	{
		var s = Build(mode, map);
		var v = s.view.GetComponent<FreeplayView>();
		v.coinDrop = Clip("coinDrop");
		v.policeSiren = Clip("policeSiren");
		v.jerrycanSound = Sound(s.view, "jerrycanSound");
		v.pursuitScoreSound = Sound(s.view, "pursuitScoreSound");
		s.mapObjects = Child(null, "mapObjects");
		s.mapObjects.SetActive(false);
		v.maps[0].GO = new[] { s.mapObjects };
		v.originalGridNameCell.AddComponent<PlayerName>();
		v.originalGridNameCell.AddComponent<UIButton>();
		s.ui.gridFrags.AddComponent<UIGrid>();
		s.carManager.GetComponent<PhotonChat>().ChatMsg.AddComponent<UIDragScrollView>();
		var car = (GameObject)Resources.Load(CarPrefab);
		var lerp = car.GetComponent<LerpCar>();
		lerp.carLight = car.GetComponentInChildren<CarLight>(true);
		car.GetComponentInChildren<ColliderDetector>(true).photonView = car.GetComponent<PhotonView>();
		using (EngineHost.Assets())
		{
			var line = ((GameObject)lerp.playerLine).GetComponent<PlayerLine>();
			line.pivot = Child(line.gameObject, "pivot").transform;
			line.line = Child(line.pivot.gameObject, "line").transform;
			line.wanted = Child(line.gameObject, "wanted");
		}
		return s;
	}

	static AudioClip Clip(string name)
	{
		return AudioClip.Create(name, 44100, 1, 44100, false);
	}

	static AudioSource Sound(GameObject parent, string name)
	{
		var source = Child(parent, name, typeof(AudioSource)).GetComponent<AudioSource>();
		source.clip = Clip(name);
		return source;
	}

	// The offline training level: an offline room of the level's type, the player's car placed in the
	// scene (not networked), and the point, which carries OfflineView and is the trigger, with its spawns.
	public static OfflineView BuildOffline(Menu.Level.Type type, int driftTimeToGo = 60)
	{
		BuildCar(CarPrefab);
		OfflineView.driftTimeToGo = driftTimeToGo;
		PhotonNetwork.offlineMode = true;
		PhotonNetwork.JoinOrCreateRoom("training", new RoomOptions { CustomRoomProperties = new Hashtable { { "type", (int)type } } }, null);
		var car = (GameObject)Object.Instantiate(Resources.Load(CarPrefab));
		car.GetComponent<LerpCar>().enabled = false;
		new GameObject("Skidmarks", typeof(Skidmarks));
		var go = new GameObject("point", typeof(PhotonView), typeof(BoxCollider), typeof(OfflineView));
		go.GetComponent<BoxCollider>().isTrigger = true;
		var v = go.GetComponent<OfflineView>();
		v.point = go;
		v.myCar = car.GetComponent<LerpCar>();
		v.skdm = Skidmarks.instance;
		v.waypoint = Child(null, "waypoint");
		v.waypoint.SetActive(false);
		v.menu = Child(null, "menu");
		v.menu.SetActive(false);
		v.controller = Child(null, "controller");
		v.myLabels = new[] { Child(null, "timeLabel", typeof(UILabel)).GetComponent<UILabel>(), Child(null, "pointsLabel", typeof(UILabel)).GetComponent<UILabel>() };
		v.spawns = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			v.spawns[i] = Child(null, "point" + i);
			v.spawns[i].transform.position = new Vector3(0, 0.5f, 20 * (i + 1));
		}
		return v;
	}
}
