// The host's part, as Unity's scene and prefabs would do it: registers the car prefab, builds the
// scene of a room's mode from the project's components, and joins a room on the Photon stand-in.
using System;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;

public partial class GameScene
{
	public const string CarPrefab = "VAZ_2106";
	public int mode;
	public GameObject carManager;
	public CarSpawner spawner;
	public UIObject ui;
	public CarCameras cameras;
	public GameObject view;

	public static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		var go = new GameObject(name, components);
		if (parent != null)
			go.transform.SetParent(parent.transform, false);
		return go;
	}

	// The car as its prefab holds it: body trigger, skin parts, four wheels, controllers, light.
	public static GameObject BuildCar(string name)
	{
		GameObject car;
		using (EngineHost.Assets())
		{
			car = new GameObject(name, typeof(PhotonView), typeof(Rigidbody));
			car.GetComponent<Rigidbody>().mass = 1200;
			var body = Child(car, "body");
			var carBody = Child(car, "carBody", typeof(BoxCollider), typeof(ColliderDetector));
			carBody.tag = "carBody";
			carBody.GetComponent<BoxCollider>().isTrigger = true;
			carBody.GetComponent<BoxCollider>().size = new Vector3(2, 1.5f, 4);
			var chase = Child(car, "triggerChase", typeof(BoxCollider));
			chase.GetComponent<BoxCollider>().isTrigger = true;
			var skin = new CarSkin.Skin { objectsToEnable = new GameObject[6], objectSpawnName = new string[0], objectMaterialName = new string[0], minClearance = 0.1f, maxClearance = 0.3f, clearance = 0.2f };
			for (int i = 0; i < 6; i++)
			{
				skin.objectsToEnable[i] = Child(body, "part" + i, typeof(MeshRenderer), typeof(MeshFilter));
				skin.objectsToEnable[i].SetActive(false);
			}
			var carSkin = car.AddComponent<CarSkin>();
			carSkin.body = body;
			carSkin.skins = new[] { skin };
			carSkin.obscuredSkinPrefix = name;
			carSkin.obscuredSelectedSkin = "0";
			var axles = car.AddComponent<Axles>();
			string[] wheels = { "FL", "FR", "RL", "RR" };
			var w = new Wheel[4];
			for (int i = 0; i < 4; i++)
			{
				var go = Child(car, wheels[i], typeof(Wheel));
				go.transform.localPosition = new Vector3(i % 2 == 0 ? -0.8f : 0.8f, 0.3f, i < 2 ? 1.3f : -1.3f);
				w[i] = go.GetComponent<Wheel>();
			}
			axles.frontAxle.leftWheel = w[0];
			axles.frontAxle.rightWheel = w[1];
			axles.rearAxle.leftWheel = w[2];
			axles.rearAxle.rightWheel = w[3];
			car.AddComponent<Drivetrain>();
			car.AddComponent<CarDynamics>();
			car.AddComponent<WheelCarController>();
			car.AddComponent<MobileArrowCarController>();
			car.AddComponent<MobileCarController>();
			car.AddComponent<PhotonCarConroller>();
			var lerp = car.AddComponent<LerpCar>();
			lerp.trigger = carBody.GetComponent<BoxCollider>();
			lerp.triggerChase = chase.GetComponent<BoxCollider>();
			lerp.colliders = new Collider[] { carBody.GetComponent<BoxCollider>() };
			lerp.flame = Child(car, "flame").transform;
			lerp.flame2 = Child(car, "flame2").transform;
			lerp.myCrown = Child(car, "crown");
			lerp.myBomb = Child(car, "bomb");
			lerp.minigunPos = Child(car, "minigunPos").transform;
			var light = Child(car, "light", typeof(Light), typeof(CarLight)).GetComponent<CarLight>();
			light.frontLensFlare = new LensFlare[0];
			light.rearLensFlare = new LensFlare[0];
			lerp.playerNameLabel = new GameObject("nameLabel", typeof(TextMesh));
			var line = new GameObject("playerLine", typeof(PlayerLine));
			lerp.playerLine = line;
		}
		Resources.Register(name, car);
		return car;
	}

	// Every UI reference UIObject holds, as the scene's UI root has them: panels start hidden.
	static void FillUI(object owner, GameObject root)
	{
		foreach (FieldInfo f in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Type t = f.FieldType;
			if (f.GetValue(owner) is object v && !(v is UnityEngine.Object) && !t.IsValueType && t.Assembly == typeof(UIObject).Assembly)
			{
				FillUI(v, root);
				continue;
			}
			if (t == typeof(GameObject))
			{
				var go = Child(root, f.Name);
				go.SetActive(false);
				f.SetValue(owner, go);
			}
			else if (t.IsArray || t.IsValueType || t == typeof(string) || (f.GetValue(owner) != null))
				continue;
			else if (typeof(Component).IsAssignableFrom(t))
			{
				var c = Child(root, f.Name, t).GetComponent(t);
				f.SetValue(owner, c);
				if (t.Assembly == typeof(UIObject).Assembly)
					FillUI(c, c.gameObject);
			}
		}
	}

	public static GameScene Build(int mode, int map = 1)
	{
		var s = new GameScene { mode = mode };
		BuildCar(CarPrefab);

		var camera = new GameObject("Main Camera", typeof(Camera), typeof(CarCameras));
		camera.tag = "MainCamera";
		s.cameras = camera.GetComponent<CarCameras>();

		var uiRoot = new GameObject("UI Root", typeof(UIObject));
		s.ui = uiRoot.GetComponent<UIObject>();
		FillUI(s.ui, uiRoot);
		s.ui.chatGrid.AddComponent<UIGrid>();
		s.ui.pingIcon.AddComponent<UISprite>();
		s.ui.playerList.playerLables = new PlayerLable[10];
		for (int i = 0; i < 10; i++)
		{
			s.ui.playerList.playerLables[i] = Child(s.ui.playerList.gameObject, "row" + i, typeof(PlayerLable)).GetComponent<PlayerLable>();
			FillUI(s.ui.playerList.playerLables[i], s.ui.playerList.playerLables[i].gameObject);
		}
		s.ui.chatBox.gameObject.SetActive(true);
		s.ui.playerSpikesBlock.gameObject.SetActive(true);

		s.carManager = new GameObject("CarManager", typeof(PhotonView), typeof(AudioSource), typeof(ModeController), typeof(PhotonChat), typeof(CarSpawner));
		s.spawner = s.carManager.GetComponent<CarSpawner>();
		s.spawner.fallBelow = -50;
		var points = Child(null, "Spawns");
		s.spawner.respawnPosition = new GameObject[6];
		s.spawner.respawnPositionArena = new GameObject[6];
		for (int i = 0; i < 6; i++)
		{
			s.spawner.respawnPosition[i] = Child(points, "spawn" + i);
			s.spawner.respawnPosition[i].transform.position = new Vector3(10 * i, 0.5f, 0);
			s.spawner.respawnPositionArena[i] = Child(points, "arena" + i);
			s.spawner.respawnPositionArena[i].transform.position = new Vector3(10 * i, 0.5f, 100);
		}
		var chat = s.carManager.GetComponent<PhotonChat>();
		chat.ChatAppId = "local";
		chat.ChatMsg = new GameObject("chatMsg", typeof(UILabel));
		var ground = new GameObject("Ground", typeof(BoxCollider));
		ground.GetComponent<BoxCollider>().size = new Vector3(1000, 1, 1000);
		ground.transform.position = new Vector3(0, -0.5f, 0);

		if (mode == 4 || mode == 5)
			s.view = s.BuildFreeplay(map, points.transform);
		return s;
	}

	// FreeplayView shares the manager's object with the chat (it reads GetComponent<PhotonChat>),
	// and the object itself is the coin's trigger.
	GameObject BuildFreeplay(int map, Transform spawnGroup)
	{
		var go = carManager;
		go.AddComponent<BoxCollider>().isTrigger = true;
		var v = go.AddComponent<FreeplayView>();
		v.coin = Child(go, "coin");
		v.jerrycan = Child(go, "jerrycan");
		v.coinWaypoint = Child(null, "coinWaypoint");
		v.jerrycanWaypoint = Child(null, "jerrycanWaypoint");
		foreach (var h in new[] { v.coin, v.jerrycan, v.coinWaypoint, v.jerrycanWaypoint })
			h.SetActive(false);
		v.maps = new[] { new FreeplayView.MapConfig { mapID = map, modeID = mode, spawnGroup = spawnGroup, GO = new GameObject[0] } };
		v.originalGridFragCell = new GameObject("fragCell", typeof(UILabel));
		v.originalGridNameCell = new GameObject("nameCell", typeof(UILabel));
		return go;
	}

	// Connects and joins (creates) a room of this scene's mode as master client.
	public void Join(int map = 1)
	{
		PhotonNetwork.ConnectUsingSettings("1.0");
		// The garage menu puts the car's upgrades into the player's properties before joining.
		PhotonNetwork.player.SetCustomProperties(new Hashtable { { "turbo", false }, { "handle", 0 } });
		var props = new Hashtable { { "mode", mode }, { "map", map } };
		PhotonNetwork.JoinOrCreateRoom("room", new RoomOptions { MaxPlayers = 10, CustomRoomProperties = props }, null);
	}

	public GameObject Car
	{
		get { return spawner.clone; }
	}
}
