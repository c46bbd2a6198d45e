// The quest maps' objects as their scenes hold them, built after Build(mode) before the first frame.
using System.Reflection;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class GameScene
{
	// A [SerializeField] private field's scene value.
	public static void Serialized(object target, string field, object value)
	{
		// Finds the field by name on the runtime type, public or not. For a misspelt name GetField
		// returns null, so the call throws NullReferenceException. A value of a type the field
		// can't take makes SetValue throw ArgumentException.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	static AudioSource QuestSound(GameObject go)
	{
		var a = go.AddComponent<AudioSource>();
		// The clip is named after the object, e.g. kioskSound or stuk0.
		a.clip = Clip(go.name);
		return a;
	}

	static MeshRenderer QuestRenderer(GameObject go)
	{
		var r = go.AddComponent<MeshRenderer>();
		r.sharedMaterial = new Material(Shader.Find("Standard"));
		return r;
	}

	static GameObject QuestTrigger(string name, params System.Type[] components)
	{
		var go = new GameObject(name, components);
		// Every trigger gets a BoxCollider set as trigger, besides the listed components.
		go.AddComponent<BoxCollider>().isTrigger = true;
		return go;
	}

	// The car prefab's solid body tagged "Car".
	public static GameObject QuestCar(GameObject prefab)
	{
		// The Find check adds bodyCollider only once. The builders below each call this on the
		// same registered prefab, and the prefab still ends up with a single tagged collider.
		using (EngineHost.Assets())
			if (prefab.transform.Find("bodyCollider") == null)
				Child(prefab, "bodyCollider", typeof(BoxCollider)).tag = "Car";
		return prefab;
	}

	// The reward car: six skins, dissolve and trails.
	static void BuildMarussia()
	{
		// BuildCar registers the car, QuestCar gives it its collider, and the block below dresses
		// it.
		var car = QuestCar(BuildCar("Marussia"));
		using (EngineHost.Assets())
		{
			var skin = car.GetComponent<CarSkin>();
			skin.obscuredSelectedSkin = "15";
			// Six skins replace the one from BuildCar. Each has six inactive parts under the body
			// named skin{i}part{j}, e.g. skin2part5, so there are 36 parts in all.
			skin.skins = new CarSkin.Skin[6];
			for (int i = 0; i < 6; i++)
			{
				skin.skins[i] = new CarSkin.Skin { objectsToEnable = new GameObject[6], objectSpawnName = new string[0], objectMaterialName = new string[0], clearance = 0.2f };
				for (int j = 0; j < 6; j++)
				{
					var part = QuestRenderer(Child(skin.body, "skin" + i + "part" + j, typeof(MeshFilter))).gameObject;
					part.SetActive(false);
					skin.skins[i].objectsToEnable[j] = part;
				}
			}
			var vfx = QuestRenderer(Child(car, "vfx")).gameObject;
			var c = vfx.AddComponent<MarussiaVFXController>();
			// The controllers' fields are private and serialized, so Serialized sets them by name,
			// and the strings must match those fields exactly.
			Serialized(c, "particleSystem", Child(vfx, "particles", typeof(ParticleSystem)).GetComponent<ParticleSystem>());
			Serialized(c, "systemEndPos", Vector3.up);
			var tc = Child(car, "trails").AddComponent<MarussiaTrailsController>();
			Serialized(tc, "trails", new[] { Child(tc.gameObject, "trailL", typeof(TrailRenderer)).GetComponent<TrailRenderer>(), Child(tc.gameObject, "trailR", typeof(TrailRenderer)).GetComponent<TrailRenderer>() });
			Serialized(tc, "carRigidbody", car.GetComponent<Rigidbody>());
		}
	}

	// Night arena (scene 13): quest and floor, lightning, three kiosks, potatoes, monolith, train.
	public static NightQuest BuildNightArena(int potatoCount)
	{
		QuestCar(Resources.Load<GameObject>(CarPrefab));
		BuildMarussia();
		var go = new GameObject("NightQuest");
		QuestSound(go);
		QuestRenderer(Child(go, "floor")).gameObject.AddComponent<FloorVFXController>();
		var q = go.AddComponent<NightQuest>();
		// There are three kiosk flags, matching the three mask names and the three Kiosk objects,
		// whose kiosk field gives each its index 0 to 2.
		q.kiosk = new ObscuredBool[3];
		q.maskName = new[] { "_Kiosk0", "_Kiosk1", "_Kiosk2" };
		q.shaurmaKuban = Child(go, "shaurmaKuban");
		q.shaurmaPeter = Child(go, "shaurmaPeter");
		// shaurmaPeter starts hidden while shaurmaKuban stays shown.
		q.shaurmaPeter.SetActive(false);
		q.material = new Material(Shader.Find("Kiosks"));
		q.kioskSound = QuestSound(Child(go, "kioskSound"));

		var l = QuestTrigger("Lightning");
		QuestSound(l);
		var lc = l.AddComponent<LightningVFXController>();
		Serialized(lc, "carLightningsParticleSystem", Child(l, "carLightnings", typeof(ParticleSystem)).GetComponent<ParticleSystem>());
		Serialized(lc, "lightningParticleSystem", Child(l, "lightning", typeof(ParticleSystem)).GetComponent<ParticleSystem>());
		Serialized(lc, "particlesAttractor", Child(l, "attractor", typeof(WindZone)).GetComponent<WindZone>());
		Serialized(lc, "attractorForceCurve", AnimationCurve.Linear(0, 0, 1, 1));
		// effectTime is an ObscuredFloat, so 10f is cast before boxing: FieldInfo.SetValue applies
		// no user-defined conversion, and a boxed float would be rejected.
		Serialized(lc, "effectTime", (ObscuredFloat)10f);
		lc.lightningSound = QuestSound(Child(l, "thunder"));

		for (int i = 0; i < 3; i++)
			new GameObject("Kiosk" + i, typeof(BoxCollider), typeof(TronCollider)).GetComponent<TronCollider>().kiosk = i;

		var pm = new GameObject("Potatoes", typeof(PhotonView));
		pm.GetComponent<PhotonView>().viewID = 701;
		QuestSound(pm);
		// Makes potatoCount potato triggers with renderers under the Potatoes object; e.g. 3 gives
		// potato0 to potato2, and 0 gives none.
		for (int i = 0; i < potatoCount; i++)
			QuestRenderer(QuestTrigger("potato" + i, typeof(Potato))).transform.SetParent(pm.transform);
		pm.AddComponent<PotatoManager>().marker = Child(pm, "marker");
		PotatoManager.instance.marker.SetActive(false);
		QuestSound(QuestTrigger("Monolith", typeof(MonolitTrigger)));
		var train = new GameObject("Train", typeof(Rigidbody));
		train.AddComponent<NightArenaTrainDisabler>().stuk = new[] { QuestSound(Child(train, "stuk0")), QuestSound(Child(train, "stuk1")) };
		SceneManager.SetActiveSceneForHost("NightArena", 13);
		return q;
	}

	// Junk yard: quest, RV trigger, shredder and overlay, an analytics trigger.
	public static JunkQuest BuildJunkYard()
	{
		QuestCar(Resources.Load<GameObject>(CarPrefab));
		QuestCar(BuildCar("BreakingBadRV"));
		using (EngineHost.Assets())
		{
			var box = new GameObject("CarBox", typeof(PhotonView), typeof(Rigidbody));
			var variants = new[] { Child(box, "box0"), Child(box, "box1"), Child(box, "box2") };
			foreach (var v in variants)
				v.SetActive(false);
			box.AddComponent<CarBox>().carBoxes = variants;
			Resources.Register("CarBox", box);
		}
		// Gas and brake buttons are added only when UIObject has none, so a second call keeps the
		// first pair.
		if (UIObject.instance.btns == null)
			UIObject.instance.btns = new[] { Child(UIObject.instance.gameObject, "btnGas"), Child(UIObject.instance.gameObject, "btnBrake") };
		var go = new GameObject("JunkQuest", typeof(PhotonView));
		go.GetComponent<PhotonView>().viewID = 702;
		// JunkQuest stands at (50, 0.5, 50) and carBoxSpawn at (-50, 3, 50), 100 apart on x.
		go.transform.position = new Vector3(50, 0.5f, 50);
		QuestSound(go);
		var j = go.AddComponent<JunkQuest>();
		j.carBoxSpawn = Child(null, "carBoxSpawn").transform;
		j.carBoxSpawn.position = new Vector3(-50, 3, 50);
		j.bbtrigger = QuestTrigger("BreakingBadTrigger", typeof(BreakingBadTrigger));
		// The fatality texture is a hidden child of the UI root, handed to the Shredder.
		var fatality = Child(UIObject.instance.gameObject, "fatality", typeof(UITexture));
		fatality.SetActive(false);
		QuestTrigger("Shredder", typeof(Shredder)).GetComponent<Shredder>().fatality = fatality;
		QuestTrigger("JunkPress", typeof(SendAnalytics)).GetComponent<SendAnalytics>().name = "Press";
		return j;
	}

	// The pit: cart, gates, two x-ray boxes, three x-ray points, hidden track and artefact.
	public static Xraysystem BuildPit()
	{
		// The registered prefab carries a PhotonView and a Rigidbody; belazSpawn is placed at (0,
		// 2, -80).
		using (EngineHost.Assets())
			Resources.Register("Belaz", new GameObject("Belaz", typeof(PhotonView), typeof(Rigidbody)));
		var go = new GameObject("Xraysystem", typeof(PhotonView));
		go.GetComponent<PhotonView>().viewID = 703;
		var x = go.AddComponent<Xraysystem>();
		// The two xray boxes are children with renderers, while the three xray points are separate
		// root triggers.
		x.xrayboxes = new Xraybox[2];
		for (int i = 0; i < 2; i++)
			x.xrayboxes[i] = QuestRenderer(Child(go, "xraybox" + i)).gameObject.AddComponent<Xraybox>();
		x.xraypoints = new Xraypoint[3];
		for (int i = 0; i < 3; i++)
			x.xraypoints[i] = QuestTrigger("xraypoint" + i, typeof(Xraypoint)).GetComponent<Xraypoint>();
		x.telejka = Child(go, "telejka");
		x.gates = Child(go, "gates");
		x.arenaLid = Child(go, "arenaLid");
		x.invisibleTrack = Child(go, "invisibleTrack");
		x.artefact = Child(go, "artefact");
		x.artefactLid = Child(go, "artefactLid");
		// invisibleTrack and artefact start hidden; telejka, gates, arenaLid and artefactLid stay
		// active.
		x.invisibleTrack.SetActive(false);
		x.artefact.SetActive(false);
		x.belazSpawn = Child(go, "belazSpawn").transform;
		x.belazSpawn.position = new Vector3(0, 2, -80);
		return x;
	}

	/// <summary>
	/// Builds one trigger that references a separate Santa object, after giving the car prefab its
	/// body collider.
	/// </summary>
	public static SantaCollider BuildSanta()
	{
		QuestCar(Resources.Load<GameObject>(CarPrefab));
		var c = QuestTrigger("SantaCollider", typeof(SantaCollider)).GetComponent<SantaCollider>();
		c.santaView = new GameObject("Santa", typeof(SantaView)).GetComponent<SantaView>();
		return c;
	}
}
