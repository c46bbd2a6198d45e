// The network side of the host: remote players' cars, one serialization tick between two copies of an
// object, and the networked scene objects (touch buttons, crane, traffic, carried box, potatoes).
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;

public partial class GameScene
{
	// The car prefab as the garage dresses it: a second skin with plates, the body's trigger above the ground.
	public static void NetDressCar()
	{
		var car = (GameObject)Resources.Load(CarPrefab);
		using (EngineHost.Assets())
		{
			car.transform.Find("carBody").localPosition = new Vector3(0, 0.8f, 0);
			var carSkin = car.GetComponent<CarSkin>();
			var skin = new CarSkin.Skin { objectsToEnable = new GameObject[2], objectSpawnName = new string[0], objectMaterialName = new string[0], minClearance = 0.1f, maxClearance = 0.5f, clearance = 0.3f };
			for (int i = 0; i < 2; i++)
			{
				skin.objectsToEnable[i] = Child(carSkin.body, "skin1part" + i, typeof(MeshRenderer));
				skin.objectsToEnable[i].SetActive(false);
			}
			skin.plates = Child(carSkin.body, "plates", typeof(Plates)).GetComponent<Plates>();
			var p = new GameObject[4];
			for (int i = 0; i < 4; i++)
			{
				p[i] = Child(skin.plates.gameObject, "plate" + i, typeof(TextMesh));
				p[i].SetActive(false);
			}
			skin.plates.plateF = p[0];
			skin.plates.plateFReg = p[1];
			skin.plates.plateR = p[2];
			skin.plates.plateRReg = p[3];
			carSkin.skins = new[] { carSkin.skins[0], skin };
		}
	}

	// A button of a tenth of the screen each way, centred at that screen fraction.
	static GUITexture NetButton(GameObject go, float x, float y)
	{
		go.transform.position = new Vector3(x, y, 0);
		go.transform.localScale = new Vector3(0.1f, 0.1f, 1);
		return go.GetComponent<GUITexture>();
	}

	// The touch controls where the scene lays them out: arrows top left, pedals bottom right, and the own
	// car's gear buttons in the middle (the wheel's right of the arrows').
	public void NetLayOutControls()
	{
		var wheel = Car.GetComponent<WheelCarController>();
		var arrows = Car.GetComponent<MobileArrowCarController>();
		wheel.gearUpButton.texture = NetButton(Child(ui.gameObject, "wheelGearUp", typeof(GUITexture)), 0.6f, 0.8f);
		wheel.gearDownButton.texture = NetButton(Child(ui.gameObject, "wheelGearDown", typeof(GUITexture)), 0.6f, 0.6f);
		arrows.gearUpButton.texture = NetButton(Child(ui.gameObject, "arrowGearUp", typeof(GUITexture)), 0.45f, 0.8f);
		arrows.gearDownButton.texture = NetButton(Child(ui.gameObject, "arrowGearDown", typeof(GUITexture)), 0.45f, 0.6f);
		NetButton(ui.setTouchLeft.gameObject, 0.1f, 0.8f);
		NetButton(ui.setTouchRight.gameObject, 0.25f, 0.8f);
		foreach (var b in new[] { ui.setTouchThrottle, ui.setWheelThrottle })
			NetButton(b.gameObject, 0.9f, 0.2f);
		foreach (var b in new[] { ui.setTouchBrake, ui.setWheelBrake })
			NetButton(b.gameObject, 0.75f, 0.2f);
		foreach (var b in new[] { ui.setTouchHandbrake, ui.setWheelHandbrake })
			NetButton(b.gameObject, 0.9f, 0.5f);
	}

	// A remote player joins with the garage's properties and its car is instantiated on its behalf.
	public static GameObject NetRemoteCar(string nick, Vector3 pos, Hashtable props = null)
	{
		var all = new Hashtable { { "turbo", false } };
		if (props != null)
			foreach (var p in props)
				all[p.Key] = p.Value;
		return PhotonServer.InstantiateFor(PhotonServer.AddPlayer(nick, all), CarPrefab, pos, Quaternion.identity);
	}

	// One serialization tick as PUN runs it: the sending copy writes a stream, the receiving copy reads it.
	public static object[] NetWrite(MonoBehaviour from)
	{
		var stream = new PhotonStream(true, null);
		NetSerialize(from, stream, 0);
		return stream.ToArray();
	}

	public static void NetRead(MonoBehaviour to, double timestamp, params object[] data)
	{
		NetSerialize(to, new PhotonStream(false, data), timestamp);
	}

	static void NetSerialize(MonoBehaviour b, PhotonStream stream, double timestamp)
	{
		var view = b.GetComponent<PhotonView>();
		b.GetType().GetMethod("OnPhotonSerializeView").Invoke(b, new object[] { stream, new PhotonMessageInfo(view.owner, timestamp, view) });
	}

	// A box a car carries around the junk yard, synced by its CarBoxView.
	public static CarBoxView NetBox()
	{
		return new GameObject("CarBox", typeof(PhotonView), typeof(Rigidbody), typeof(CarBoxView)).GetComponent<CarBoxView>();
	}

	// The crane of the map, playing its one animation of that length.
	public static Crane NetCrane(float length)
	{
		var go = new GameObject("Crane", typeof(PhotonView), typeof(Animator));
		go.GetComponent<PhotonView>().viewID = 5;
		go.GetComponent<Animator>().AddState("Crane", length);
		return go.AddComponent<Crane>();
	}

	// The traffic manager with two cars on a straight spline along z of that length, the first moved as
	// a rigidbody, the second by its transform, each with one wheel of radius 0.5.
	public static TrafficCarsManager NetTraffic(float length, float moveSpeed)
	{
		var go = new GameObject("Traffic", typeof(PhotonView));
		go.GetComponent<PhotonView>().viewID = 6;
		for (int i = 0; i < 2; i++)
		{
			var car = Child(go, "traffic" + i, typeof(SplinePath));
			if (i == 0)
				car.AddComponent<Rigidbody>();
			var path = car.GetComponent<SplinePath>();
			path.anchorPoints.AddRange(new[] { Vector3.zero, new Vector3(0, 0, length) });
			for (int k = 0; k < 4; k++)
				path.anchorPointsWithTangents.Add(new Vector3(0, 0, length * k / 3));
			var move = car.AddComponent<MoveAlongPath>();
			move.movementType = i == 0 ? MoveAlongPath.MovementType.Rigidbody : MoveAlongPath.MovementType.Transform;
			move.useInternalTimer = false;
			move.moveSpeed = moveSpeed;
			var wheels = car.AddComponent<TrafficCarWheelsController>();
			typeof(TrafficCarWheelsController).GetField("wheelTransforms", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(wheels, new[] { Child(car, "wheel").transform });
		}
		return go.AddComponent<TrafficCarsManager>();
	}

	// The potato field of the night arena: the manager, its potatoes and the carrier's marker.
	public static PotatoManager NetPotatoes(int n)
	{
		var go = new GameObject("Potatoes", typeof(PhotonView), typeof(AudioSource), typeof(PotatoManager));
		go.GetComponent<PhotonView>().viewID = 8;
		for (int i = 0; i < n; i++)
			Child(go, "potato" + i, typeof(MeshRenderer), typeof(BoxCollider), typeof(Potato));
		var manager = go.GetComponent<PotatoManager>();
		manager.marker = Child(null, "potatoMarker");
		manager.marker.SetActive(false);
		return manager;
	}
}
