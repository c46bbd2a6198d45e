/*
 * Runs the networked car code against a simulated Photon server and checks what crosses the
 * network. Each test builds a scene through GameScene, advances the engine with EngineHost frames,
 * fixed steps or timed play, and then reads component fields. It also checks the RPCs that
 * PhotonServer records and the stream data passed from NetWrite to NetRead. The shared helpers
 * build a joined freeplay room, make screen-relative touches, compare float lists to three
 * decimals and find the latest RPC by method name. Remote copies and props must exist, and a frame
 * must run, before their state is read.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

public class NetworkTests : GameTest
{
	// A freeplay room with the dressed car spawned; props are the own player's garage settings.
	static GameScene Room(Hashtable props = null)
	{
		var scene = GameScene.Build(4);
		GameScene.NetDressCar();
		scene.Join();
		if (props != null)
			PhotonNetwork.player.SetCustomProperties(props);
		// The properties are set before these two frames run, so the car's reaction to joining and
		// to its garage settings is finished when the caller reads it.
		EngineHost.Frame();
		EngineHost.Frame();
		return scene;
	}

	/// <summary>
	/// x and y are fractions of the screen, so on a 1000×500 screen T(0.1f, 0.8f) touches pixel
	/// (100, 400). The phase defaults to Began, so a touch counts as new unless another phase is
	/// passed.
	/// </summary>
	static Touch T(float x, float y, TouchPhase phase = TouchPhase.Began) => new Touch { position = new Vector2(x * Screen.width, y * Screen.height), phase = phase };

	/// <summary>
	/// Only expected.Length values are compared, each to three decimal places, so extra actual
	/// values are ignored. A shorter actual list throws IndexOutOfRangeException.
	/// </summary>
	static void Close(float[] expected, params float[] actual)
	{
		for (int i = 0; i < expected.Length; i++)
			Assert.Equal(expected[i], actual[i], 3);
	}

	/// <summary>
	/// Returns the most recent RPC with that method name, or null if none was sent. J22 relies on
	/// the null to show that SetPath was not sent yet.
	/// </summary>
	static SentRpc Sent(string method) => PhotonServer.SentRpcs.FindLast(r => r.Method == method);

	static Color Label(GameObject car) => car.GetComponent<LerpCar>().cloneLabel.GetComponent<TextMesh>().color;

	/// <summary>
	/// One stream packet carries inputs, velocities and gear from the own car to a remote copy. The
	/// copy then either waits, jumps or lerps, depending on its distance from the sent position.
	/// </summary>
	[Fact]
	public void J20_CarStateTravelsThroughStreamToRemoteCopy()
	{
		var scene = Room();
		scene.NetLayOutControls();
		var own = scene.Car.GetComponent<LerpCar>();
		var copy = GameScene.NetRemoteCar("Bob", new Vector3(0, 0.5f, 300)).GetComponent<LerpCar>();
		EngineHost.Frame();
		// The prefs' default controls are the arrow buttons.
		Input.SetKey(KeyCode.UpArrow, true);
		// Together with the up arrow, this touch gives throttle 1 and steer -1 on the layout from
		// NetLayOutControls, and the stream carries those values to the copy.
		Input.SetTouches(T(0.1f, 0.8f));
		EngineHost.Frame();
		var body = own.GetComponent<Rigidbody>();
		body.velocity = new Vector3(0, 0, 10);
		body.angularVelocity = new Vector3(0, 1, 0);
		own.GetComponent<Drivetrain>().gear = 4;
		GameScene.NetRead(copy, 1.0, GameScene.NetWrite(own));
		var net = copy.GetComponent<PhotonCarConroller>();
		// The tuple order is throttle, brake, steer, handbrake.
		Assert.Equal((1f, 0f, -1f, 0f), (net.nowThrottle, net.nowBrake, net.nowSteer, net.nowHandbrake));
		var copyBody = copy.GetComponent<Rigidbody>();
		Assert.Equal((body.velocity, body.angularVelocity, 4), (copyBody.velocity, copyBody.angularVelocity, copy.GetComponent<Drivetrain>().gear));
		var wheel = copy.GetComponent<Axles>().rearAxle.leftWheel;
		EngineHost.FixedStep();
		// The copy is still about 300 m away from the sent position, and the test expects its
		// wheel physics to be off while it is that far.
		Assert.True(wheel.disablePhysics);

		// Far from the sent place, the copy waits while the own car's box is there, then jumps to it.
		Vector3 sent = own.transform.position;
		GameScene.NetRead(copy, 1.1, GameScene.NetWrite(own));
		Assert.True(Vector3.Distance(copy.transform.position, sent) > 100);
		var data = GameScene.NetWrite(own);
		// The packet is captured at the sent position, but the own car is moved to (50, 0.5, 0)
		// before the read. Only once that spot is clear does the copy jump to it.
		var away = own.transform.position = new Vector3(50, 0.5f, 0);
		GameScene.NetRead(copy, 1.2, data);
		Assert.Equal(sent, copy.transform.position);

		// Near it, fixed steps lerp towards the sent place + velocity × the packets' interval.
		own.transform.position = sent + 3 * Vector3.forward;
		data = GameScene.NetWrite(own);
		own.transform.position = away;
		GameScene.NetRead(copy, 1.3, data);
		EngineHost.FixedStep();
		// The target is sent.z + 3 plus velocity 10 × interval 0.1 (1.3 − 1.2), which is sent.z +
		// 4. One 0.02 s step adds 4 × 0.02 × 1.5 = 0.12 of the gap plus 10 × 0.02 = 0.2 from the
		// velocity, so z rises by 0.32.
		Assert.Equal(sent.z + 4 * 0.02f * 1.5f + 10 * 0.02f, copy.transform.position.z, 3);
		Assert.False(wheel.disablePhysics);

		// NaN velocities and a gear out of 0..9 are not applied.
		var nan = new Vector3(float.NaN, 0, 0);
		// The packet carries NaN in both velocities and gear 12. The test expects the body and
		// drivetrain to keep their values from the first packet.
		GameScene.NetRead(copy, 1.4, sent, Vector3.zero, nan, 12, 0f, 0f, 0f, 0f, nan);
		Assert.Equal((body.velocity, body.angularVelocity, 4), (copyBody.velocity, copyBody.angularVelocity, copy.GetComponent<Drivetrain>().gear));
	}

	[Fact]
	public void J21_RemoteCarTakesOwnersGarageSettings()
	{
		// The own car's clan comes from these prefs, and its level is read from the JSON, giving
		// ("OWN", 4).
		ObscuredPrefs.SetString("clanId", "OWN");
		ObscuredPrefs.SetString("clanData", "{\"level\":4}");
		var scene = Room();
		var car = GameScene.NetRemoteCar("[b]Bob[/b]", new Vector3(0, 0.5f, 50), new Hashtable {
			{ "clan", "ABC" }, { "clanlevel", (byte)3 }, { "skin", 1 }, { "clearance", 0.5f }, { "plate", "A123" }, { "region", "77" },
			{ "turbo", true }, { "engine", 10 }, { "brake", 10 }, { "handle", 10 } });
		var plain = GameScene.NetRemoteCar("Ann", new Vector3(20, 0.5f, 50));
		EngineHost.Frame();
		var own = scene.Car.GetComponent<LerpCar>();
		Assert.Equal(("OWN", (byte)4), (own.clan, own.clanLevel));
		var lerp = car.GetComponent<LerpCar>();
		var skin = car.GetComponent<CarSkin>();
		Assert.Equal(("ABC", (byte)3), (lerp.clan, lerp.clanLevel));
		Assert.Equal((true, false), (skin.skins[1].objectsToEnable[0].activeSelf, skin.skins[0].objectsToEnable[0].activeSelf));
		// The remote car with clearance 0.5 sits its body at local y 0.3. Ann, who sent no
		// properties, gets 0.2.
		Close(new[] { 0.3f, 0.2f }, skin.body.transform.localPosition.y, plain.GetComponent<CarSkin>().body.transform.localPosition.y);
		Assert.Equal(("A123", "77"), (skin.skins[1].plates.plateF.GetComponent<TextMesh>().text, skin.skins[1].plates.plateRReg.GetComponent<TextMesh>().text));
		// The [b] tags are stripped from the player name, the clan is prefixed in brackets, and
		// the label stays white because this is not a team mode.
		Assert.Equal(("[ABC]Bob", Color.white), (lerp.cloneLabel.GetComponent<TextMesh>().text, Label(car)));

		Assert.Same(lerp.flame, lerp.flamePS.transform.parent);
		Assert.All(car.GetComponents<CarController>(), c => Assert.True(c.turbo));
		var drive = car.GetComponent<Drivetrain>();
		var f = car.GetComponent<Axles>().frontAxle;
		var r = car.GetComponent<Axles>().rearAxle;
		// With turbo and engine, brake and handle at 10, each expected value lines up by position
		// with the field listed after it. For example, 220 is maxTorque and 1.1 is the rear left
		// grip.
		Close(new[] { 220f, 231f, 0.375f, 0.08f, 1650f, 825f, 1100f, 25.3f, 1.1f, 1.1f }, drive.maxTorque, drive.maxPower, drive.shiftTime, car.GetComponent<WheelCarController>().throttleTime,
			f.leftWheel.brakeFrictionTorque, r.rightWheel.brakeFrictionTorque, r.leftWheel.handbrakeFrictionTorque, f.rightWheel.maxSteeringAngle, f.leftWheel.sidewaysGripFactor, r.leftWheel.sidewaysGripFactor);
	}

	[Fact]
	public void RemoteNameLabelTakesTeamColourInTeamModes()
	{
		GameScene.Build(9).Join();
		EngineHost.Play(0.04f);
		var red = GameScene.NetRemoteCar("Red", new Vector3(0, 0.5f, 50), new Hashtable { { "team", (byte)1 } });
		var blue = GameScene.NetRemoteCar("Blue", new Vector3(20, 0.5f, 50), new Hashtable { { "team", (byte)2 } });
		EngineHost.Frame();
		// The comparison is made as Color32 so that float rounding in the colour channels cannot
		// fail it. Team 1 is (216, 49, 49) and team 2 is (49, 120, 216).
		Assert.Equal((new Color32(216, 49, 49, 255), new Color32(49, 120, 216, 255)), ((Color32)Label(red), (Color32)Label(blue)));
	}

	[Fact]
	public void J22_LapProgressAndCountersGoToOthers()
	{
		var scene = GameScene.Build(0);
		scene.Join();
		EngineHost.Play(0.04f);
		var car = scene.Car;
		var lerp = car.GetComponent<LerpCar>();
		// At 51 m before the first path point nothing counts. At 49 m the point is reached, so the
		// reach distance lies between the two.
		car.transform.position = lerp.path[0].position + new Vector3(0, 0.5f, -51);
		EngineHost.Frame();
		Assert.Equal((0, null), (lerp.currentPathObj, Sent("SetPath")));
		car.transform.position = lerp.path[0].position + new Vector3(0, 0.5f, -49);
		EngineHost.Frame();
		Assert.Equal((0, 1), (lerp.currentLap, lerp.currentPathObj));
		var sent = Sent("SetPath");
		// The arguments sent to the others are the lap (0) and the next path index (1).
		Assert.Equal((PhotonTargets.Others, 0, 1), (sent.Target, (int)sent.Args[0], (int)sent.Args[1]));
		// Reaching the last path point wraps the index to 0 and raises the lap to 1.
		lerp.currentPathObj = lerp.path.Length - 1;
		car.transform.position = lerp.path[lerp.currentPathObj].position;
		EngineHost.Frame();
		Assert.Equal((1, 0), (lerp.currentLap, lerp.currentPathObj));

		lerp.UpdateCoins();
		lerp.UpdateBusted();
		// UpdateCoins sends SetCoins with 1 and UpdateBusted sends SetBusted with 2, both only to
		// the other players.
		Assert.Equal((PhotonTargets.Others, 1, PhotonTargets.Others, 2), (Sent("SetCoins").Target, (int)Sent("SetCoins").Args[0], Sent("SetBusted").Target, (int)Sent("SetBusted").Args[0]));
	}

	[Fact]
	public void J23_GhostPunctureAndSkinChange()
	{
		var scene = Room(new Hashtable { { "turbo", true }, { "plate", "A1" }, { "region", "77" } });
		var lerp = scene.Car.GetComponent<LerpCar>();
		var skin = scene.Car.GetComponent<CarSkin>();
		lerp.SetNewSkin(1);
		// The skin change is kept in the buffered RPCs, so players who join later receive it too.
		Assert.Contains(PhotonServer.BufferedRpcs, r => r.Method == "SetNewSkinRPC" && (int)r.Args[0] == 1);
		var plate = skin.skins[1].plates.plateF;
		Assert.Equal((false, true, "A1"), (skin.skins[0].objectsToEnable[0].activeSelf, skin.skins[1].objectsToEnable[1].activeSelf, plate.GetComponent<TextMesh>().text));

		GameObject[] parts = { lerp.trigger.gameObject, lerp.triggerChase.gameObject, skin.skins[1].objectsToEnable[0], plate, lerp.flamePS.gameObject };
		lerp.SetGhost(true);
		// While the car is a ghost, all five objects are on layer 19. They are restored somewhere
		// between 9.9 and 10.1 s: the triggers to 17 and 0, the rest to 18.
		Assert.All(parts, p => Assert.Equal(19, p.layer));
		EngineHost.Play(9.9f);
		Assert.True(lerp.isGhost);
		EngineHost.Play(0.2f);
		Assert.Equal(new[] { 17, 0, 18, 18, 18 }, System.Array.ConvertAll(parts, p => p.layer));

		var axles = scene.Car.GetComponent<Axles>();
		var rear = axles.rearAxle;
		lerp.TirePuncture();
		lerp.TirePuncture();
		// The second puncture while the tyres are already flat sends nothing. The first sends 20,
		// and the rear tyres stay flat for between 19.9 and 20.1 s.
		Assert.Single(PhotonServer.SentRpcs, r => r.Method == "SetTirePuncture" && (float)r.Args[0] == 20f);
		Assert.True(rear.leftWheel.tirePuncture && rear.rightWheel.tirePuncture && !axles.frontAxle.leftWheel.tirePuncture);
		EngineHost.Play(19.9f);
		Assert.True(rear.rightWheel.tirePuncture);
		EngineHost.Play(0.2f);
		Assert.False(rear.leftWheel.tirePuncture || rear.rightWheel.tirePuncture);

		// The remote copies of the car swap too.
		var copy = GameScene.NetRemoteCar("Bob", new Vector3(0, 0.5f, 50), new Hashtable { { "plate", "B2" }, { "region", "99" } }).GetComponent<PhotonView>();
		EngineHost.Frame();
		// The RPC comes from the copy's owner, and the copy shows skin 1 with its own plate "B2",
		// not the local player's.
		PhotonServer.DeliverRpc(copy.owner, copy, "SetNewSkinRPC", 1);
		var copySkin = copy.GetComponent<CarSkin>().skins[1];
		Assert.Equal((true, "B2"), (copySkin.objectsToEnable[0].activeSelf, copySkin.plates.plateF.GetComponent<TextMesh>().text));
	}

	[Fact]
	public void PotatoBagsShowWhatTheCarCarries()
	{
		var scene = Room();
		var potatoes = GameScene.NetPotatoes(3);
		EngineHost.Frame();
		var lerp = scene.Car.GetComponent<LerpCar>();
		lerp.TakePotato(potatoes.potatos[2]);
		lerp.TakePotato(potatoes.potatos[0]);
		// After taking potatoes 2 and 0 the car holds 2 bags, potato 2 is no longer spawned and
		// the marker is shown. The bag transform holds 3 children.
		Assert.Equal((2, 3, false, true), ((int)lerp.potatoBags, lerp.potatoBagTransform.childCount, (bool)potatoes.potatos[2].spawned, potatoes.marker.activeSelf));
		lerp.PutPotato();
		Assert.Equal(0, (int)lerp.potatoBags);
		// After PutPotato the count is 0, only the first bag child stays active, and the marker is
		// hidden.
		Assert.Equal(new[] { true, false, false }, System.Array.ConvertAll(new[] { 0, 1, 2 }, i => lerp.potatoBagTransform.GetChild(i).gameObject.activeSelf));
		Assert.False(potatoes.marker.activeSelf);
	}

	[Fact]
	public void J24_CarBoxViewRoundTrip()
	{
		var a = GameScene.NetBox();
		var b = GameScene.NetBox();
		a.transform.position = new Vector3(1, 2, 3);
		a.transform.rotation = Quaternion.Euler(0, 90, 0);
		var body = a.GetComponent<Rigidbody>();
		body.velocity = new Vector3(0, 0, 5);
		body.angularVelocity = new Vector3(0, 1, 0);
		// The second argument is the packet time, and a round trip copies position, rotation and
		// both velocities.
		GameScene.NetRead(b, 1, GameScene.NetWrite(a));
		Assert.Equal(a.transform.position, b.transform.position);
		Assert.True(Quaternion.Angle(a.transform.rotation, b.transform.rotation) < 0.01f);
		var got = b.GetComponent<Rigidbody>();
		Assert.Equal((body.velocity, body.angularVelocity), (got.velocity, got.angularVelocity));

		// A packet of the same time is skipped; with a non-finite rotation only the velocities apply.
		GameScene.NetRead(b, 1, Vector3.zero, Vector3.zero, Vector3.one, Vector3.zero);
		Assert.Equal(body.velocity, got.velocity);
		// At time 2 an infinite rotation component stops the position from applying as well, so b
		// keeps a's position while its velocity becomes Vector3.one.
		GameScene.NetRead(b, 2, Vector3.zero, new Vector3(float.PositiveInfinity, 0, 0), Vector3.one, Vector3.zero);
		Assert.Equal((a.transform.position, Vector3.one), (b.transform.position, got.velocity));
	}

	[Fact]
	public void J26_MasterResyncsCraneAnimation()
	{
		Room();
		var crane = GameScene.NetCrane(20);
		var animator = crane.GetComponent<Animator>();
		EngineHost.Play(6.1f);
		var sent = PhotonServer.SentRpcs.FindAll(r => r.Method == "SetAnimation");
		Assert.Equal(2, sent.Count);
		// Two SetAnimation calls go out in 6.1 s. The second carries the animator's normalized
		// time, which the test rounds to two decimals and expects to be 0.3.
		Assert.Equal((PhotonTargets.Others, 0.3f), (sent[1].Target, Mathf.Round((float)sent[1].Args[0] * 100) / 100));

		var master = PhotonServer.AddPlayer("Master");
		PhotonNetwork.SetMasterClient(master);
		// Once another player is master, this client sends no more SetAnimation.
		EngineHost.Play(5);
		Assert.Equal(2, PhotonServer.SentRpcs.FindAll(r => r.Method == "SetAnimation").Count);
		float now = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
		PhotonServer.DeliverRpc(master, crane.photonView, "SetAnimation", now * 1.009f);
		float kept = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
		PhotonServer.DeliverRpc(master, crane.photonView, "SetAnimation", now * 1.011f);
		// A master time 0.9% off the local time is ignored and one 1.1% off is applied, so the
		// threshold lies between them.
		Assert.Equal((now, now * 1.011f), (kept, animator.GetCurrentAnimatorStateInfo(0).normalizedTime));
	}

	[Fact]
	public void J27_TrafficFollowsMastersClock()
	{
		Room();
		var traffic = GameScene.NetTraffic(30, 0.1f);
		EngineHost.Play(1);
		var cars = traffic.GetComponentsInChildren<MoveAlongPath>();
		Assert.True(cars[0].GetComponent<Rigidbody>().isKinematic);
		// Cars are kinematic and placed by time: z is 3 × Time.fixedTime.
		Assert.All(cars, c => Assert.Equal(3 * Time.fixedTime, c.transform.position.z, 3));
		Assert.Equal(PhotonTargets.Others, Sent("SynqTimeWithMaster").Target);
		Assert.Equal(new Vector3(0, 0, 30), cars[0].GetComponent<SplinePath>().EvaluateByTime(1));

		// Master again after a master that set 5 s left, it runs on from the synced time.
		var master = PhotonServer.AddPlayer("Master");
		PhotonNetwork.SetMasterClient(master);
		PhotonServer.DeliverRpc(master, traffic.photonView, "SetClientTime", 5f);
		PhotonServer.RemovePlayer(master);
		EngineHost.FixedStep();
		EngineHost.Frame();
		// The leaving master had set 5 s. This client takes over from that time, and one 0.02 s
		// fixed step gives 5.02, so z is 15.06.
		Assert.All(cars, c => Assert.Equal(3 * 5.02f, c.transform.position.z, 3));
	}

	[Fact]
	public void TrafficClientEasesTowardsMasterTimePlusDelay()
	{
		Room();
		var master = PhotonServer.AddPlayer("Master");
		PhotonNetwork.SetMasterClient(master);
		var traffic = GameScene.NetTraffic(25, 0.01f);
		EngineHost.Frame();
		// A non-master client asks the master for its time as soon as the traffic starts.
		Assert.Equal(PhotonTargets.MasterClient, Sent("SendMasterTimeToClient").Target);
		PhotonServer.DeliverRpc(master, traffic.photonView, "SetClientTime", 5f);
		PhotonServer.Ping = 1000;
		PhotonServer.DeliverRpc(master, traffic.photonView, "SynqTimeWithMaster", 20f);
		EngineHost.FixedStep();
		EngineHost.Frame();
		// The local clock is 5 + 0.02 = 5.02. With ping 1000 the target is 20.52, and the clock
		// moves 0.02 of the way to 5.33, so z is 0.25 × 5.33 ≈ 1.3325.
		float z = 0.25f * Mathf.Lerp(5.02f, 20.52f, 0.02f);
		var cars = traffic.GetComponentsInChildren<MoveAlongPath>();
		Assert.All(cars, c => Assert.Equal(z, c.transform.position.z, 3));
		// The wheel turns by distance / circumference × 360°.
		var wheel = cars[1].transform.GetChild(0);
		// A circumference of π gives 1.3325 / π × 360 ≈ 152.7°.
		Assert.Equal(z / Mathf.PI * 360, Quaternion.Angle(Quaternion.identity, wheel.localRotation), 2);
	}

	[Fact]
	public void J28_ControlsReadKeysTouchesAndNetwork()
	{
		var scene = Room();
		scene.NetLayOutControls();
		var car = scene.Car;
		var wheel = car.GetComponent<WheelCarController>();
		var arrows = car.GetComponent<MobileArrowCarController>();
		wheel.gameStarted = arrows.gameStarted = false;
		Input.SetKey(KeyCode.UpArrow, true);
		Input.SetTouches(T(0.1f, 0.8f), T(0.75f, 0.2f));
		EngineHost.Frame();
		// Before gameStarted is set, keys and touches leave every input at 0.
		Assert.Equal((0f, 0f, 0f, 0f), (wheel.throttleInput, arrows.throttleInput, arrows.steerInput, arrows.brakeInput));
		wheel.gameStarted = arrows.gameStarted = true;
		EngineHost.Frame();
		// The arrow controller reads the left touch as steer -1 and the right one as brake 1. The
		// wheel controller takes throttle from the key and steers 0 because no drag has happened.
		Assert.Equal((1f, -1f, 1f, 1f, 0f, 1f), (arrows.throttleInput, arrows.steerInput, arrows.brakeInput, wheel.throttleInput, wheel.steerInput, wheel.brakeInput));
		Input.SetKey(KeyCode.UpArrow, false);

		// A drag of a twentieth of the screen is half lock, of a tenth full lock.
		Input.SetTouches(T(0.1f, 0.2f));
		EngineHost.Frame();
		Assert.True(wheel.wheelButton.enabled);
		Input.SetTouches(T(0.15f, 0.2f, TouchPhase.Moved), T(0.9f, 0.5f, TouchPhase.Stationary));
		EngineHost.Frame();
		// Dragging 0.05 of the screen width steers 0.5, and the stationary right touch holds the
		// handbrake.
		Assert.Equal((0.5f, 1f, 0f), (wheel.steerInput, wheel.handbrakeInput, wheel.brakeInput));
		Input.SetTouches(T(0.3f, 0.2f, TouchPhase.Moved));
		EngineHost.Frame();
		// A drag of 0.2 is past full lock, so steer stays at 1.
		Assert.Equal(1f, wheel.steerInput);
		Input.SetTouches(T(0.3f, 0.2f, TouchPhase.Ended));
		EngineHost.Frame();
		Assert.False(wheel.wheelButton.enabled);

		// Gear buttons act on a touch's first frame only.
		var drive = car.GetComponent<Drivetrain>();
		drive.automatic = false;
		drive.gear = 2;
		Input.SetTouches(T(0.6f, 0.8f));
		EngineHost.Frame();
		Input.SetTouches(T(0.6f, 0.8f, TouchPhase.Stationary));
		EngineHost.Frame();
		// The Began frame shifts up once, and the Stationary frame that follows does not shift
		// again.
		Assert.Equal(3, drive.gear);
		Input.SetTouches(T(0.45f, 0.6f));
		EngineHost.Frame();
		Assert.Equal(2, drive.gear);

		var net = car.GetComponent<PhotonCarConroller>();
		net.nowThrottle = 0.6f;
		net.nowSteer = -0.3f;
		net.nowBrake = 0.2f;
		net.nowHandbrake = 1;
		Input.SetTouches();
		EngineHost.Frame();
		// With no touches, the network controller copies its now* values into its inputs.
		Assert.Equal((0.6f, -0.3f, 0.2f, 1f), (net.throttleInput, net.steerInput, net.brakeInput, net.handbrakeInput));
	}
}
