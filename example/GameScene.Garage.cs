// The garage (menu scene "Garage", build index 1, no room) as its scene holds it: the chosen car with its
// tuning parts, the car select panel, pop-up, camera, paint canvas and previewer; and the update checker.
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class GameScene
{
	public CarSelect carSelect;
	public CarTuningLoad tuning;
	public OnlineManager online;

	/// <summary>
	/// Returns a size by size texture with every pixel set to c; SetPixels takes the whole array at
	/// once, so px holds exactly size*size entries, e.g. 64 gives 4096.
	/// </summary>
	public static Texture2D Fill(int size, Color c)
	{
		var t = new Texture2D(size, size);
		var px = new Color[size * size];
		for (int i = 0; i < px.Length; i++)
			px[i] = c;
		t.SetPixels(px);
		return t;
	}

	// The car model's art the example leaves out: a textured material on each skin part, and a second
	// skin (a spawned wing with its material, a roof, plates).
	public static void DressCar(GameObject prefab)
	{
		using (EngineHost.Assets())
		{
			var cs = prefab.GetComponent<CarSkin>();
			// Every renderer gets its own material named after its object, and the true argument
			// includes inactive ones, so the skin parts BuildCar hid are dressed too.
			foreach (var r in prefab.GetComponentsInChildren<MeshRenderer>(true))
				r.sharedMaterial = new Material(Shader.Find("Standard")) { name = r.name, mainTexture = Fill(64, Color.grey) };
			cs.spawnObjects = true;
			// The first skin gets six null spawn names, one for each of its six parts.
			cs.skins[0].objectSpawnName = new string[6];
			// The wing and the red material are registered under the names that the second skin's
			// objectSpawnName and objectMaterialName hold.
			Resources.Register("Garage/Wing", new GameObject("Wing", typeof(MeshRenderer)));
			Resources.Register("Garage/Red", new Material(Shader.Find("Standard")) { name = "Red", color = Color.red });
			// Plates lives on its own child of the prefab, with four TextMesh children plateF,
			// plateFReg, plateR and plateRReg, and starts hidden.
			var plates = Child(prefab, "plates", typeof(Plates)).GetComponent<Plates>();
			plates.plateF = Child(plates.gameObject, "F", typeof(TextMesh));
			plates.plateFReg = Child(plates.gameObject, "FReg", typeof(TextMesh));
			plates.plateR = Child(plates.gameObject, "R", typeof(TextMesh));
			plates.plateRReg = Child(plates.gameObject, "RReg", typeof(TextMesh));
			plates.HidePlates();
			// By position in the arrays, wingSlot sits beside "Garage/Wing" and roof beside the
			// empty name. This skin's clearance range of 0 to 0.4 differs from the first skin's
			// 0.1 to 0.3.
			var skin = new CarSkin.Skin { objectsToEnable = new[] { Child(cs.body, "wingSlot"), Child(cs.body, "roof", typeof(MeshRenderer)) }, objectSpawnName = new[] { "Garage/Wing", "" }, objectMaterialName = new[] { "Garage/Red" }, plates = plates, minClearance = 0, maxClearance = 0.4f, clearance = 0.1f };
			// Both objects start inactive, like the first skin's parts in BuildCar.
			foreach (var o in skin.objectsToEnable)
				o.SetActive(false);
			// The skins array is replaced rather than appended to, so the original skin stays at
			// index 0 and the new one is at 1.
			cs.skins = new[] { cs.skins[0], skin };
		}
	}

	/// <summary>
	/// Sets the active scene before building anything. It registers Blank32, builds and dresses the
	/// car prefab, and puts a clone of it in front of the camera, where CarSelect and the tuning
	/// work on it.
	/// </summary>
	public static GameScene BuildGarage()
	{
		SceneManager.SetActiveSceneForHost("Garage", 1);
		var s = new GameScene();
		Resources.Register("Blank32", Fill(32, Color.white));
		var prefab = BuildCar(CarPrefab);
		DressCar(prefab);
		s.cameras = MainCamera();
		// The camera is at (4, 1.8, -12) and the clone at (4, 1.6, -5.8), so it looks at the car
		// 6.2 units ahead. rotateCamPos sits at the clone's x and z, 0.2 higher.
		s.cameras.transform.position = new Vector3(4, 1.8f, -12);

		// One UI root carries AnimationManager, Menu and CarSelect, so CarSelect's mn is the Menu
		// on its own object.
		var ui = new GameObject("UI Root", typeof(AnimationManager), typeof(Menu), typeof(CarSelect));
		var am = ui.GetComponent<AnimationManager>();
		am.popUp = Child(ui, "popUp");
		am.popUp.SetActive(false);
		am.popUpText = Child(ui, "popUpText", typeof(UILabel)).GetComponent<UILabel>();
		var cs = s.carSelect = ui.GetComponent<CarSelect>();
		cs.mn = ui.GetComponent<Menu>();
		cs.mn.moneyLabel = Child(ui, "money", typeof(UILabel)).GetComponent<UILabel>();
		cs.savePaint = Child(ui, "savePaint");
		cs.sellPaint = Child(ui, "sellPaint");
		cs.undoButton = Child(ui, "undo");
		// Only sellPaint starts hidden; savePaint and undo stay active.
		cs.sellPaint.SetActive(false);
		cs.chosenTexture = Fill(8, Color.blue);
		cs.rotateCamPos = Child(null, "rotateCamPos").transform;
		cs.rotateCamPos.position = new Vector3(4, 1.8f, -5.8f);
		cs.clone = Object.Instantiate(prefab, new Vector3(4, 1.6f, -5.8f), Quaternion.identity);
		cs.carSkin = cs.clone.GetComponent<CarSkin>();
		// Tuning goes on the clone, not the prefab, so Parts finds its part objects among the
		// clone's children.
		s.tuning = AddTuning(cs.clone);
		// The paint canvas and the previewer are separate root objects, and the scene keeps no
		// reference to them.
		AddPaintCanvas();
		AddPreviewer();
		return s;
	}

	/// <summary>
	/// Points the tuning at the clone's skin body and fills each part group through Parts, which
	/// also sets the owned flags and prefs keys through its out parameters. The clearance range of
	/// 0.1 to 0.3 matches BuildCar's first skin.
	/// </summary>
	static CarTuningLoad AddTuning(GameObject car)
	{
		var t = car.AddComponent<CarTuningLoad>();
		t.body = car.GetComponent<CarSkin>().body;
		t.minClearance = 0.1f;
		t.maxClearance = 0.3f;
		t.obscuredSpoilers = "0spoiler";
		t.obscuredRims = "0rims";
		t.obscuredVozduh = "0intake";
		t.obscuredGlushak = "0exhaust";
		t.obscuredClearance = "0clearance";
		t.obscuredCamberFront = "0camberF";
		t.obscuredCamberRear = "0camberR";
		// The counts are numbers of objects: 3 spoilers, 2 intakes, 2 exhausts and 28 rims, which
		// Parts groups into 7 rim items.
		t.spoilers = Parts(car, "spoiler", 3, out t.buyingSpoiler, out t.sendToBuyingSpoilersPrefs);
		t.rims = Parts(car, "rim", 28, out t.buyingRims, out t.sendToBuyingRimsPrefs);
		t.vozduh = Parts(car, "intake", 2, out t.buyingVozduh, out t.sendToBuyingVozduhPrefs);
		t.glushak = Parts(car, "exhaust", 2, out t.buyingGlushak, out t.sendToBuyingGlushakPrefs);
		return t;
	}

	// n part objects (rims: 7 sets of 4) with an owned flag and its prefs key per item.
	static GameObject[] Parts(GameObject car, string name, int n, out bool[] owned, out string[] keys)
	{
		var parts = new GameObject[n];
		// Only rims are grouped in fours: 28 objects give 28/4 = 7 flags and keys. Integer
		// division drops any remainder, so with n not divisible by 4 the last objects belong to no
		// item.
		int items = name == "rim" ? n / 4 : n;
		owned = new bool[items];
		keys = new string[items];
		for (int i = 0; i < n; i++)
			parts[i] = Child(car, name + i);
		for (int i = 0; i < items; i++)
			keys[i] = "0" + name + i + "bought";
		return parts;
	}

	public static PaintCanvas AddPaintCanvas()
	{
		var go = new GameObject("PaintCanvas");
		var pc = go.AddComponent<PaintCanvas>();
		pc.canvasCamera = Child(go, "canvasCamera", typeof(Camera)).GetComponent<Camera>();
		pc.canvasCamera.enabled = false;
		pc.meshBody = Quad(go, "body");
		pc.meshWindows = Quad(go, "windows");
		pc.meshRims = Quad(go, "rims");
		return pc;
	}

	/// <summary>
	/// Adds a child with a renderer and one unlit textured material; no MeshFilter is added.
	/// </summary>
	static MeshRenderer Quad(GameObject parent, string name)
	{
		var r = Child(parent, name, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
		r.sharedMaterials = new[] { new Material(Shader.Find("Unlit/Texture")) };
		return r;
	}

	public static Previewer AddPreviewer()
	{
		var go = new GameObject("Previewer");
		var p = go.AddComponent<Previewer>();
		p.previewerCamera = Child(go, "previewerCamera", typeof(Camera)).GetComponent<Camera>();
		p.body = new[] { Quad(go, "body") };
		return p;
	}

	// The menu's update checker, for a game of this version.
	public OnlineManager AddUpdateCheck(float version)
	{
		var go = new GameObject("OnlineManager", typeof(PhotonMenu));
		go.GetComponent<PhotonMenu>().version = version;
		online = go.AddComponent<OnlineManager>();
		online.photonMenu = go.GetComponent<PhotonMenu>();
		online.mn = carSelect.mn;
		online.menu = Child(go, "menu");
		online.updater = Child(go, "updater");
		online.updater.SetActive(false);
		online.updaterTitle = Child(online.updater, "title", typeof(UILabel)).GetComponent<UILabel>();
		online.updaterText = Child(online.updater, "text", typeof(UILabel)).GetComponent<UILabel>();
		return online;
	}
}
