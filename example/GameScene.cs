// The host's part, as Unity's scene and prefabs would do it: registers the car prefab, builds the
// scene of a room's mode from the project's components, and joins a room on the Photon stand-in.
// Modes: race and drift (0, 1), crown (2, 8), bomb (3, 9), freeplay coins and cops (4, 5), ball (6),
// carnage (7), and the king's zone (any other mode: no mode of src/ names KingView).
using System;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;

public partial class GameScene
{
	/// <summary>
	/// Build registers the player car prefab under this name, and the quest builders load it back
	/// by it.
	/// </summary>
	public const string CarPrefab = "VAZ_2106";
	/// <summary>
	/// Set by Build; it picks BuildFreeplay or BuildArena and which view BuildArena adds.
	/// </summary>
	public int mode;
	public GameObject carManager;
	public CarSpawner spawner;
	public UIObject ui;
	public CarCameras cameras;
	/// <summary>
	/// The mode's manager object: carManager itself in freeplay, a separate View object in the
	/// arena modes.
	/// </summary>
	public GameObject view;
	public GameObject mapObjects;

	/// <summary>
	/// Creates a named object with the given components. With a parent it is attached with
	/// worldPositionStays false, so it sits at the parent's origin; a null parent leaves it at the
	/// scene root.
	/// </summary>
	public static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		var go = new GameObject(name, components);
		if (parent != null)
			go.transform.SetParent(parent.transform, false);
		return go;
	}

	// A prefab or asset registered for Resources.Load.
	static GameObject Asset(string path, params Type[] components)
	{
		// The object's name is the whole path, e.g. "Game/Crown".
		GameObject go;
		using (EngineHost.Assets())
			go = new GameObject(path, components);
		Resources.Register(path, go);
		return go;
	}

	static AudioClip Clip(string name)
	{
		// 44100 samples on 1 channel at 44100 Hz gives one second of mono audio, not streamed.
		return AudioClip.Create(name, 44100, 1, 44100, false);
	}

	static AudioSource Sound(GameObject parent, string name)
	{
		var source = Child(parent, name, typeof(AudioSource)).GetComponent<AudioSource>();
		source.clip = Clip(name);
		return source;
	}

	/// <summary>
	/// T shares its object with a UILabel; Build uses it with T = UILocalize.
	/// </summary>
	static T Labelled<T>(GameObject parent, string name) where T : Component
	{
		return Child(parent, name, typeof(UILabel), typeof(T)).GetComponent<T>();
	}

	static GameObject[] Labels(GameObject parent, string name, int n)
	{
		var a = new GameObject[n];
		for (int i = 0; i < n; i++)
			a[i] = Child(parent, name + i, typeof(UILabel));
		return a;
	}

	/// <summary>
	/// Creates n points named name+i under a root group named name, at start + step*i. E.g.
	/// checkpoint with start and step (0, 0, 50) gives z = 50, 100, 150, 200, 250.
	/// </summary>
	static Transform[] Points(string name, int n, Vector3 start, Vector3 step)
	{
		var group = Child(null, name);
		var a = new Transform[n];
		for (int i = 0; i < n; i++)
		{
			a[i] = Child(group, name + i).transform;
			a[i].position = start + step * i;
		}
		return a;
	}

	static CarCameras MainCamera()
	{
		var camera = new GameObject("Main Camera", typeof(Camera), typeof(CarCameras));
		// The MainCamera tag is what Camera.main looks for.
		camera.tag = "MainCamera";
		return camera.GetComponent<CarCameras>();
	}

	// The car as its prefab holds it: body trigger linked to the car's view, skin parts, four wheels,
	// controllers, light, cameras, spikes, bag holder, name label and player line.
	public static GameObject BuildCar(string name)
	{
		GameObject car;
		using (EngineHost.Assets())
		{
			car = new GameObject(name, typeof(PhotonView), typeof(Rigidbody));
			car.GetComponent<Rigidbody>().mass = 1200;
			var body = Child(car, "body");
			// carBody is the car's 2 by 1.5 by 4 trigger, tagged carBody, and its ColliderDetector
			// holds the car's own PhotonView.
			var carBody = Child(car, "carBody", typeof(BoxCollider), typeof(ColliderDetector));
			carBody.tag = "carBody";
			carBody.GetComponent<BoxCollider>().isTrigger = true;
			carBody.GetComponent<BoxCollider>().size = new Vector3(2, 1.5f, 4);
			carBody.GetComponent<ColliderDetector>().photonView = car.GetComponent<PhotonView>();
			var chase = Child(car, "triggerChase", typeof(BoxCollider));
			chase.GetComponent<BoxCollider>().isTrigger = true;
			// One skin with six inactive parts, clearance 0.2 within 0.1 to 0.3, and no spawns or
			// materials.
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
				// The position follows from the index: even i is left (x -0.8), odd i is right
				// (0.8), i below 2 is front (z 1.3), the rest rear (-1.3). So FL is (-0.8, 0.3,
				// 1.3) and RR is (0.8, 0.3, -1.3). The order FL, FR, RL, RR must hold for the axle
				// assignments below.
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
			// LerpCar's trigger and its only collider are both carBody's box; triggerChase is a
			// second trigger left at the default size.
			lerp.colliders = new Collider[] { carBody.GetComponent<BoxCollider>() };
			lerp.flame = Child(car, "flame").transform;
			lerp.flame2 = Child(car, "flame2").transform;
			lerp.myCrown = Child(car, "crown");
			lerp.myBomb = Child(car, "bomb");
			lerp.minigunPos = Child(car, "minigunPos").transform;
			var light = Child(car, "light", typeof(Light), typeof(CarLight)).GetComponent<CarLight>();
			light.frontLensFlare = new LensFlare[0];
			light.rearLensFlare = new LensFlare[0];
			lerp.carLight = light;
			lerp.camera = new[] { Child(car, "cameraInside").transform, Child(car, "cameraHood").transform };
			lerp.potatoBagTransform = Child(car, "bags").transform;
			// Spikes, nameLabel and playerLine are root objects, not children of the car, even
			// though LerpCar holds them.
			lerp.spikes = new GameObject("Spikes", typeof(BoxCollider));
			lerp.playerNameLabel = new GameObject("nameLabel", typeof(TextMesh));
			var line = new GameObject("playerLine", typeof(PlayerLine)).GetComponent<PlayerLine>();
			line.pivot = Child(line.gameObject, "pivot").transform;
			// line is a child of pivot, while pivot and wanted are children of the playerLine
			// object.
			line.line = Child(line.pivot.gameObject, "line").transform;
			line.wanted = Child(line.gameObject, "wanted");
			lerp.playerLine = line.gameObject;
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
			// The is-pattern also rules out null values, so unset plain objects fall through to
			// the type checks below.
			if (f.GetValue(owner) is object v && !(v is UnityEngine.Object) && !t.IsValueType && t.Assembly == typeof(UIObject).Assembly)
			{
				FillUI(v, root);
				continue;
			}
			// This branch comes before the null test, so a GameObject field is replaced even when
			// it already holds an object.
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
				// A Component field gets a child carrying that component type. When the component
				// is from the game's assembly, it is filled in turn on its own object, which is
				// how references like pointsMenu.tcsBtn exist when Build reads them.
				var c = Child(root, f.Name, t).GetComponent(t);
				f.SetValue(owner, c);
				if (t.Assembly == typeof(UIObject).Assembly)
					FillUI(c, c.gameObject);
			}
		}
	}

	/// <summary>
	/// Registers the car prefab and assets first, then the camera and the filled UI, then the
	/// manager with its spawns and the ground. The mode's view comes last, once all of those exist.
	/// </summary>
	public static GameScene Build(int mode, int map = 1)
	{
		var s = new GameScene { mode = mode };
		BuildCar(CarPrefab);
		using (EngineHost.Assets())
			Resources.Register("Block", new GameObject("Block", typeof(BoxCollider)));
		Asset("Game/Crown");
		Asset("Game/Bomb");
		Asset("Game/Flame", typeof(ParticleSystem));
		Asset("PotatoBag/Potato_Bag");
		// Potato_Bag plus Potato_Bag_1 to Potato_Bag_14 makes fifteen bag assets.
		for (int i = 1; i <= 14; i++)
			Asset("PotatoBag/Potato_Bag_" + i);

		s.cameras = MainCamera();

		var uiRoot = new GameObject("UI Root", typeof(UIObject));
		var ui = s.ui = uiRoot.GetComponent<UIObject>();
		FillUI(ui, uiRoot);
		// FillUI leaves every GameObject panel inactive and bare, so the ones that need components
		// or must show are finished here. gridFrags moves under chatPanel and is switched on.
		ui.chatGrid.AddComponent<UIGrid>();
		ui.gridFrags.AddComponent<UIGrid>();
		ui.gridFrags.transform.SetParent(ui.chatPanel.transform, false);
		ui.gridFrags.SetActive(true);
		ui.pingIcon.AddComponent<UISprite>();
		ui.friendAdd.AddComponent<PlayerName>();
		ui.pointsMenu.tcsBtn.AddComponent<UIButton>();
		ui.pointsMenu.tcsBtn.AddComponent<UISprite>();
		foreach (var clip in new[] { "menuOpen", "menuClose" })
			ui.pointsMenu.menuAnimation.AddClip(new AnimationClip { name = clip }, clip);
		ui.waitingLabel.AddComponent<UILabel>();
		ui.waitingLabel.AddComponent<UIButton>();
		ui.uiComp = Labels(ui.finishMenu, "result", 4);
		ui.uiLabels = new[] { Labelled<UILocalize>(ui.finishMenu, "myLabel"), Labelled<UILocalize>(ui.finishMenu, "bestLabel") };
		// Ten rows, each filled by FillUI on its own object. row.name is a PlayerLable field that
		// call sets, not the object's name.
		ui.playerList.playerLables = new PlayerLable[10];
		for (int i = 0; i < 10; i++)
		{
			var row = ui.playerList.playerLables[i] = Child(ui.playerList.gameObject, "row" + i, typeof(PlayerLable), typeof(PlayerName)).GetComponent<PlayerLable>();
			FillUI(row, row.gameObject);
			row.name.gameObject.AddComponent<UIButton>();
			row.scoreGO.AddComponent<UISprite>();
		}
		ui.chatBox.gameObject.SetActive(true);
		ui.playerSpikesBlock.gameObject.SetActive(true);

		// One CarManager object carries the PhotonView, audio, ModeController, PhotonChat and
		// CarSpawner; in freeplay it also becomes the view.
		s.carManager = new GameObject("CarManager", typeof(PhotonView), typeof(AudioSource), typeof(ModeController), typeof(PhotonChat), typeof(CarSpawner));
		s.spawner = s.carManager.GetComponent<CarSpawner>();
		s.spawner.fallBelow = -50;
		var points = Child(null, "Spawns");
		s.spawner.respawnPosition = new GameObject[6];
		s.spawner.respawnPositionArena = new GameObject[6];
		// At 0.04 the car stands on its wheels (0.3 up, radius 0.34) on the ground's top at 0.
		for (int i = 0; i < 6; i++)
		{
			// Six pairs: spawn i at x = 10*i on z 0, and arena i at the same x on z 100; e.g.
			// spawn3 is at (30, 0.04, 0).
			s.spawner.respawnPosition[i] = Child(points, "spawn" + i);
			s.spawner.respawnPosition[i].transform.position = new Vector3(10 * i, 0.04f, 0);
			s.spawner.respawnPositionArena[i] = Child(points, "arena" + i);
			s.spawner.respawnPositionArena[i].transform.position = new Vector3(10 * i, 0.04f, 100);
		}
		var chat = s.carManager.GetComponent<PhotonChat>();
		chat.ChatAppId = "local";
		chat.ChatMsg = new GameObject("chatMsg", typeof(UILabel), typeof(UIDragScrollView));
		var ground = new GameObject("Ground", typeof(BoxCollider));
		// A 1000 by 1 by 1000 box centred at y -0.5 has its top at 0 and spans -500 to 500 on x
		// and z.
		ground.GetComponent<BoxCollider>().size = new Vector3(1000, 1, 1000);
		ground.transform.position = new Vector3(0, -0.5f, 0);

		// Modes 4 and 5 build freeplay; every other number, including ones not listed, goes to
		// BuildArena.
		if (mode == 4 || mode == 5)
			s.BuildFreeplay(map, points.transform);
		else
			s.BuildArena();
		return s;
	}

	// FreeplayView shares the manager's object with the chat (it reads GetComponent<PhotonChat>),
	// and the object itself is the coin's trigger.
	void BuildFreeplay(int map, Transform spawnGroup)
	{
		var go = view = carManager;
		go.AddComponent<BoxCollider>().isTrigger = true;
		var v = go.AddComponent<FreeplayView>();
		v.coin = Child(go, "coin");
		v.jerrycan = Child(go, "jerrycan");
		v.coinWaypoint = Child(null, "coinWaypoint");
		v.jerrycanWaypoint = Child(null, "jerrycanWaypoint");
		// Coin, jerrycan and both waypoints start hidden.
		foreach (var h in new[] { v.coin, v.jerrycan, v.coinWaypoint, v.jerrycanWaypoint })
			h.SetActive(false);
		// The grid cells are root objects, not children of the UI.
		v.originalGridFragCell = new GameObject("fragCell", typeof(UILabel));
		v.originalGridNameCell = new GameObject("nameCell", typeof(UILabel), typeof(PlayerName), typeof(UIButton));
		v.coinDrop = Clip("coinDrop");
		v.policeSiren = Clip("policeSiren");
		v.jerrycanSound = Sound(go, "jerrycanSound");
		v.pursuitScoreSound = Sound(go, "pursuitScoreSound");
		mapObjects = Child(null, "mapObjects");
		mapObjects.SetActive(false);
		// The single map config ties the given map and this scene's mode to the Spawns group and
		// to the hidden mapObjects.
		v.maps = new[] { new FreeplayView.MapConfig { mapID = map, modeID = mode, spawnGroup = spawnGroup, GO = new[] { mapObjects } } };
	}

	// The arena modes' manager: a trigger with its sound, carrying the mode's view.
	void BuildArena()
	{
		view = new GameObject("View", typeof(PhotonView), typeof(AudioSource), typeof(BoxCollider));
		view.GetComponent<BoxCollider>().isTrigger = true;
		// Race and drift get four path nodes at z = 200, 400, 600, 800. Reparenting them to Path
		// with true keeps those positions and leaves the node group empty.
		if (mode == 0 || mode == 1)
		{
			var path = Child(null, "Path");
			foreach (var p in Points("node", 4, new Vector3(0, 0, 200), new Vector3(0, 0, 200)))
				p.SetParent(path.transform, true);
			var m = view.AddComponent<GameArcadeManager>();
			m.point = view;
			m.waypoint = Child(view, "waypoint");
			// Five checkpoints at z = 50 to 250, passed on as GameObjects; the manager's point is
			// the view itself.
			m.spawns = Array.ConvertAll(Points("checkpoint", 5, new Vector3(0, 0, 50), new Vector3(0, 0, 50)), t => t.gameObject);
		}
		else if (mode == 2 || mode == 8)
		{
			var c = view.AddComponent<CrownView>();
			// Three crown spawns at x -30, 0 and 30, with y 0.5 and z 60.
			c.spawns = Points("crownSpawn", 3, new Vector3(-30, 0.5f, 60), new Vector3(30, 0, 0));
			c.waypoint = Child(view, "waypoint");
		}
		else if (mode == 3 || mode == 9)
			view.AddComponent<BombView>();
		else if (mode == 6)
		{
			var ball = new GameObject("Ball", typeof(PhotonView), typeof(ChangeOwner));
			ball.transform.position = new Vector3(0, 0.5f, 120);
			ball.GetComponent<ChangeOwner>().delay = 2;
			// The ball's ChangeOwner starts disabled; BallView enables it when the first car
			// registers.
			ball.GetComponent<ChangeOwner>().enabled = false;
			view.AddComponent<BallView>().ball = ball.GetComponent<ChangeOwner>();
		}
		else if (mode == 7)
		{
			// Minigun and Rocketlauncher are registered as weapon prefabs, each with a movingPart
			// child created inside the Assets scope.
			foreach (var name in new[] { "Minigun", "Rocketlauncher" })
			{
				var w = Asset(name, typeof(Weapon));
				using (EngineHost.Assets())
					w.GetComponent<Weapon>().movingPart = Child(w, "movingPart");
			}
			var v = view.AddComponent<CarnageView>();
			// 4410 samples at 44100 Hz make a tenth of a second.
			v.minigunHitSound = AudioClip.Create("minigunHit", 4410, 1, 44100, false);
			v.bulletSparks = Asset("Game/Sparks", typeof(ParticleSystem));
			v.carOnFireParticle = Asset("Game/CarOnFire", typeof(ParticleSystem));
		}
		else
		{
			// Any mode not matched above, e.g. 10, gets KingView. Its menu starts hidden and the
			// view sits at (0, 0.5, 50).
			var k = view.AddComponent<KingView>();
			k.menu = Child(view, "menu");
			k.waypoint = Child(view, "waypoint");
			k.controller = Child(view, "controller");
			k.waitingLabel = Child(view, "waiting");
			k.disconnected = Child(view, "disconnected");
			k.uiComp = Labels(k.menu, "result", 4);
			k.playerLabels = Array.ConvertAll(Labels(view, "player", 10), g => g.GetComponent<UILabel>());
			k.myLabels = Array.ConvertAll(Labels(view, "my", 2), g => g.GetComponent<UILabel>());
			k.menu.SetActive(false);
			view.transform.position = new Vector3(0, 0.5f, 50);
		}
	}

	// Connects and joins (creates) a room of this scene's mode as master client.
	public void Join(int map = 1)
	{
		PhotonNetwork.ConnectUsingSettings("1.0");
		// The garage menu puts the car's upgrades into the player's properties before joining.
		PhotonNetwork.player.SetCustomProperties(new Hashtable { { "turbo", false }, { "handle", 0 } });
		// Mode and map travel in the room's custom properties; the room allows up to 10 players.
		var props = new Hashtable { { "mode", mode }, { "map", map } };
		PhotonNetwork.JoinOrCreateRoom("room", new RoomOptions { MaxPlayers = 10, CustomRoomProperties = props }, null);
	}

	/// <summary>
	/// Reads the spawner's clone, so Build must have run first.
	/// </summary>
	public GameObject Car
	{
		get { return spawner.clone; }
	}
}
