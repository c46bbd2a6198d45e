/*
 * Checks the game's visual and prop behaviours: car lights and lens flares, lamps and blinking
 * trees, chassis lean, cameras, and collision or trigger props. Tests build objects with Prop or
 * GameScene helpers, move the camera with CameraAt and advance time through EngineHost. Vectors
 * and rotations are compared with Near, which allows 1 mm or 0.01°. Sound makes an AudioSource
 * whose clip lasts the given seconds, and Plays counts how often it starts over a span, in 0.02 s
 * steps.
 */
using System;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

public class VisualsTests : GameTest
{
	static void Near(Vector3 e, Vector3 a) { Assert.True((e - a).magnitude < 1e-3f, e + " != " + a); }
	static void Near(Quaternion e, Quaternion a) { Assert.True(Quaternion.Angle(e, a) < 0.01f, e.eulerAngles + " != " + a.eulerAngles); }

	static T Prop<T>(string name, params Type[] with) where T : Component => new GameObject(name, with).AddComponent<T>();

	static AudioSource Sound(Component c, float seconds)
	{
		var a = c.gameObject.AddComponent<AudioSource>();
		a.clip = AudioClip.Create(c.name, (int)(seconds * 1000), 1, 1000, false);
		return a;
	}

	static int Plays(AudioSource a, float seconds)
	{
		int n = 0;
		// Counts only rising edges, from not playing to playing, so a sound already going when the
		// span starts is not counted.
		for (bool was = a.isPlaying; seconds > 0; seconds -= 0.02f)
		{
			EngineHost.Play(0.02f);
			n += a.isPlaying && !was ? 1 : 0;
			was = a.isPlaying;
		}
		return n;
	}

	// Camera d from the flare, angle off the way it faces (8 m, 30° give the factor 1.5·(4/8)·0.7/3 = 0.175).
	static void CameraAt(LensFlare f, float angle = 30, float d = 8)
	{
		CarCameras.instance.transform.position = f.transform.position + Quaternion.AngleAxis(angle, Vector3.up) * (f.transform.forward * d);
		// 0.1 s of play lets the flare update for the new camera position.
		EngineHost.Play(0.1f);
	}

	[Fact]
	public void J40_CarLightInNightSceneFlaresBlinksAndFades()
	{
		// Quality 2 and control scheme 0 give the car a MobileCarController. LitCars(13) builds
		// the night scene, where the light starts enabled and culls only layer 8.
		ObscuredPrefs.SetInt("quality", 2);
		ObscuredPrefs.SetInt("upravlenie", 0);
		var carLight = GameScene.LitCars(13).mine.GetComponentInChildren<CarLight>();
		var light = carLight.GetComponent<Light>();
		LensFlare front = carLight.frontLensFlare[0], rear = carLight.rearLensFlare[0];
		var input = carLight.GetComponentInParent<MobileCarController>();
		Assert.True(light.enabled);
		Assert.Equal(~(1 << 8), light.cullingMask);

		// Braking lights the rear flare red at 15 times the 0.175 factor, and the front flare
		// stays dark.
		input.brake = 1;
		CameraAt(rear);
		Assert.Equal(0.175f * 15, rear.brightness, 3);
		Assert.Equal(Color.red, rear.color);
		Assert.Equal(0, front.brightness);
		// The tail light alone gives 5 times the factor, and reversing gives 10 times in the
		// light's own colour.
		input.brake = 0;
		CameraAt(rear);
		Assert.Equal(0.175f * 5, rear.brightness, 3);
		input.reverse = true;
		CameraAt(rear);
		Assert.Equal(0.175f * 10, rear.brightness, 3);
		Assert.Equal(light.color, rear.color);
		var wall = new GameObject("wall", typeof(BoxCollider));
		// A collider half way between the flare and the camera blocks the view and zeroes the
		// flare.
		wall.transform.position = Vector3.Lerp(rear.transform.position, CarCameras.instance.transform.position, 0.5f);
		CameraAt(rear);
		Assert.Equal(0, rear.brightness);
		wall.SetActive(false);
		CameraAt(front);
		Assert.Equal(0.175f * 15, front.brightness, 3);
		// At 120° off the flare's facing, the camera is behind it and the flare is dark.
		CameraAt(rear, 120);
		Assert.Equal(0, rear.brightness);

		// At 60 m the headlight switches off.
		CameraAt(front, 0, 60);
		EngineHost.Frame();
		Assert.False(light.enabled);

		CameraAt(front);
		// With blinkTime 1.19 the light is off for 10 frames, on for 20 and off for 10, and the
		// front flare is dark afterwards.
		carLight.blinkTime = 1.19f;
		string seen = "";
		for (int i = 0; i < 40; i++)
		{
			EngineHost.Frame();
			seen += light.enabled ? 1 : 0;
		}
		Assert.Equal(new string('0', 10) + new string('1', 20) + new string('0', 10), seen);
		Assert.Equal(0, front.brightness);
	}

	[Fact]
	public void J40_CarLightOffOutsideNightSceneRemoteCarUsesNetworkController()
	{
		// Scene 0 is not a night scene: both lights start off and also cull layers 17 and 18.
		var (mine, other) = GameScene.LitCars(0);
		foreach (var l in new[] { mine, other }.Select(c => c.GetComponentInChildren<Light>()))
		{
			Assert.False(l.enabled);
			Assert.Equal(~(1 << 8 | 1 << 17 | 1 << 18), l.cullingMask);
		}
		var carLight = other.GetComponentInChildren<CarLight>();
		LensFlare front = carLight.frontLensFlare[0], rear = carLight.rearLensFlare[0];
		// The remote car's brake is read from its network controller, and at 0.5 the rear flare
		// shows 10 times the factor.
		other.GetComponent<PhotonCarConroller>().brake = 0.5f;
		CameraAt(front);
		Assert.Equal(0, front.brightness);
		CameraAt(rear);
		Assert.Equal(0.175f * 10, rear.brightness, 3);
		mine.GetComponent<MobileArrowCarController>().brake = 1; // upravlenie 1 when unset
		LensFlare myRear = mine.GetComponentInChildren<CarLight>().rearLensFlare[0];
		CameraAt(myRear);
		Assert.Equal(0.175f * 15, myRear.brightness, 3);
		CameraAt(rear);

		// With the camera moving 1 cm a frame for 50 frames, the flare value changes on only 12 to
		// 15 of them, so flares refresh about every fourth frame.
		int refreshes = 0;
		for (float last = rear.brightness, i = 0; i < 50; i++)
		{
			CarCameras.instance.transform.position += Vector3.up * 0.01f;
			EngineHost.Frame();
			refreshes += rear.brightness != last ? 1 : 0;
			last = rear.brightness;
		}
		Assert.InRange(refreshes, 12, 15);
	}

	[Fact]
	public void J40_LightIntensityByDistanceAndTreeBlinkChase()
	{
		var cam = new GameObject("Main Camera", typeof(Camera), typeof(CarCameras));
		// The lamp has full intensity 2 at 40 m and 1.25 at 80 m. Behind a wall it drops to 0
		// while the light stays on, and at 120 m the light is switched off.
		var lamp = Prop<LightIntensity>("lamp", typeof(Light)).GetComponent<Light>();
		lamp.intensity = 2;
		void At(float z) { cam.transform.position = new Vector3(0, 0, z); EngineHost.Play(0.1f); }
		At(40);
		Assert.Equal(2, lamp.intensity, 3);
		At(80);
		Assert.Equal(1.25f, lamp.intensity, 3);
		var wall = new GameObject("wall", typeof(BoxCollider));
		wall.transform.position = new Vector3(0, 0, 20);
		At(80);
		Assert.Equal(0, lamp.intensity);
		Assert.True(lamp.enabled);
		wall.SetActive(false);
		At(120);
		Assert.False(lamp.enabled);

		var tree = Prop<TreeBlink>("tree");
		LensFlare[] Group() => new[] { Prop<LensFlare>("flare"), Prop<LensFlare>("flare") };
		var groups = new[] { tree.flares1 = Group(), tree.flares2 = Group(), tree.flares3 = Group(), tree.flares4 = Group() };
		string lit = "";
		// two steps a second for ten steps, then four a second for ten, then two again
		foreach (float dt in new[] { 0.5f, 4.5f, 0.25f, 0.25f, 2f, 0.5f, 0.5f })
		{
			EngineHost.Frame(dt);
			// Each group holds two flares, and at every check exactly one group is lit; lit
			// records its index.
			Assert.Equal(2, groups.Sum(g => g.Count(f => f.enabled)));
			lit += Array.FindIndex(groups, g => g.All(f => f.enabled));
		}
		Assert.Equal("0123001", lit);
	}

	[Fact]
	public void J41_ChassisLeansFromAccelerationAndYawWithinLimits()
	{
		var body = new GameObject("car", typeof(Rigidbody)).GetComponent<Rigidbody>();
		var chassis = GameScene.Child(body.gameObject, "chassis", typeof(Chassis)).transform;
		// A steady speed with no yaw gives no lean.
		body.velocity = new Vector3(0, 0, 10);
		EngineHost.Frame();
		Assert.Equal(Quaternion.identity, chassis.localRotation);
		// A yaw of 1 rad/s at 10 m/s rolls the chassis 0.29° and pitches it -2°; 100 rad/s hits
		// the 5° roll limit.
		body.angularVelocity = new Vector3(0, 1, 0);
		EngineHost.Frame();
		Near(Quaternion.Euler(-2, 0, 0.294312f), chassis.localRotation);
		body.angularVelocity = new Vector3(0, 100, 0);
		EngineHost.Frame();
		Near(Quaternion.Euler(-1.88f, 0, 5), chassis.localRotation);
		// A paused frame (time scale 0) leaves the lean as it is; the next one leans on.
		Time.timeScale = 0;
		EngineHost.Frame();
		Time.timeScale = 1;
		// Stopping pitches the chassis the other way, to +2°, while the 5° roll is kept.
		body.velocity = Vector3.zero;
		EngineHost.Frame();
		Near(Quaternion.Euler(2, 0, 5), chassis.localRotation);
		var leaned = chassis.localRotation;
		// A NaN velocity leaves the lean untouched.
		body.velocity = new Vector3(0, 0, float.NaN);
		EngineHost.Frame();
		Assert.Equal(leaned, chassis.localRotation);
	}

	[Fact]
	public void J42_CameraLookAtTurnsShortWayAndFollowsKeypad()
	{
		var look = Prop<CameraLookAt>("cam", typeof(Camera));
		var cam = look.transform;
		// The camera faces 350° and the target sits at 10°, so the short turn is 20° across 0
		// rather than 340° the other way; one frame covers 2.4° of it.
		cam.rotation = Quaternion.Euler(0, 350, 0);
		look.target = GameScene.Child(null, "target").transform;
		look.target.position = Quaternion.Euler(0, 10, 0) * new Vector3(0, 0, 10);
		look.targetPos = GameScene.Child(null, "dolly").transform;
		look.targetPos.position = new Vector3(0, 0, 10);
		look.targetY = 290;
		EngineHost.Frame();
		Near(Quaternion.Euler(10, 352.4f, 0), cam.rotation);
		// Held for 0.5 s, keypad plus brings the camera to (0, 0, 1) facing the target at 10°.
		Input.SetKey(KeyCode.KeypadPlus, true);
		EngineHost.Frame(0.5f);
		Near(new Vector3(0, 0, 1), cam.position);
		Near(Quaternion.Euler(10, 10, 0), cam.rotation);
		Input.SetKey(KeyCode.KeypadPlus, false);
		// Minus with multiply keeps the position but levels the camera and turns it to 341°.
		Input.SetKey(KeyCode.KeypadMinus, true);
		Input.SetKey(KeyCode.KeypadMultiply, true);
		EngineHost.Frame(0.5f);
		Near(new Vector3(0, 0, 1), cam.position);
		Near(Quaternion.Euler(0, 341, 0), cam.rotation);
		Input.SetKey(KeyCode.KeypadMultiply, false);
		Input.SetKey(KeyCode.KeypadDivide, true);
		EngineHost.Frame(0.5f);
		// From where it moved to, (0, 0, 1), the camera looks at the target along 11.1°.
		Near(Quaternion.Euler(10, 11.1f, 0), cam.rotation);
	}

	[Fact]
	public void J42_MenuCameraSweepsYawEvery15Seconds()
	{
		var cam = Prop<CarCameras>("Main Camera", typeof(Camera));
		cam.mycamera = CarCameras.Cameras.TouchPinch;
		// Adding CarCaneraMenu switches the camera to SmoothLookAt and sets its height, pitch and
		// distances.
		cam.gameObject.AddComponent<CarCaneraMenu>();
		Assert.Equal(CarCameras.Cameras.SmoothLookAt, cam.mycamera);
		Assert.Equal((0.5f, -1f, 5.1f, 9.5f, 4f, 4f), (cam.height, cam.pitchAngle, cam.distance, cam.maxDistance, cam.minDistanceOnWall, cam.minDistance));
		float Yaw(float dt) { EngineHost.Frame(dt); return cam.yawAngle; }
		// The yaw runs between -220 and -140. At 1 s in it is -220 + 80·13/15 ≈ -150.7, at 14 s it
		// is at -220, and it then rises 40° every 7.5 s to -140.
		Assert.Equal(-220 + 80 * 13 / 15f, Yaw(1), 3);
		Assert.Equal(-220, Yaw(13), 3);
		Assert.Equal(-180, Yaw(7.5f), 3);
		Assert.Equal(-140, Yaw(7.5f), 3);
	}

	[Fact]
	public void J42_CarCamerasFollowShakeAndLayerDistances()
	{
		CameraEffect.CameraFX = null;
		var cam = Prop<CarCameras>("Main Camera", typeof(Camera), typeof(LODcam));
		cam.tag = "MainCamera";
		// LODcam passes its layer distances to the main camera's culling distances, here 80 for
		// layer 17.
		cam.GetComponent<LODcam>().lodDistances[17] = 80;
		cam.target = GameScene.Child(null, "car", typeof(BoxCollider)).transform;
		// Facing +x at yaw 90, the camera sits the distance of 8 behind along -x and the height of
		// 3 up.
		cam.target.rotation = Quaternion.Euler(0, 90, 0);
		// The focus point lies inside the car's own collider, which the wall check must not hit.
		cam.target.GetComponent<BoxCollider>().size = new Vector3(2, 8, 4);
		(cam.distance, cam.height) = (8, 3);
		EngineHost.Frame();
		Near(new Vector3(-8, 3, 0), cam.transform.position);
		Assert.Equal(80, Camera.main.layerCullDistances[17]);
		cam.yawAngle = 180;
		EngineHost.Frame();
		Near(new Vector3(8, 3, 0), cam.transform.position);
		// A wall at x 3 stands between the car and the camera at x 8, so the camera is pulled in
		// to x 2.
		new GameObject("wall", typeof(BoxCollider)).transform.position = new Vector3(3, 3, 0);
		EngineHost.Frame();
		Near(new Vector3(2, 3, 0), cam.transform.position);

		// One shake offsets the camera by 1 unit; with CameraFX null, a later shake moves nothing.
		CameraEffect.Shake(Vector3.up);
		EngineHost.Frame();
		Assert.Equal(1, (cam.transform.position - new Vector3(2, 3, 0)).magnitude, 3);
		EngineHost.Play(1);
		CameraEffect.CameraFX = null;
		CameraEffect.Shake(Vector3.up);
		EngineHost.Frame();
		Near(new Vector3(2, 3, 0), cam.transform.position);
	}

	[Fact]
	public void J43_CollisionPropsPushSleepAndBurst()
	{
		var crate = Prop<AddImpulse>("crate", typeof(Rigidbody));
		// Untagged cars push nothing, while a Car-tagged car moving at (2, 1, 0) gives a
		// horizontal push of 2 × 3 = 6 and a vertical one of 5.
		crate.horizontalImpulse = 3;
		crate.verticalImpulse = 5;
		var car = new GameObject("car", typeof(Rigidbody), typeof(BoxCollider));
		car.GetComponent<Rigidbody>().velocity = new Vector3(2, 1, 0);
		var hit = new Collision(car.GetComponent<Collider>(), Vector3.zero);
		crate.SendMessage("OnCollisionEnter", hit);
		Assert.Equal(Vector3.zero, crate.GetComponent<Rigidbody>().velocity);
		car.tag = "Car";
		crate.SendMessage("OnCollisionEnter", hit);
		Near(new Vector3(6, 5, 0), crate.GetComponent<Rigidbody>().velocity);

		var fence = new GameObject("fence");
		var plank = GameScene.Child(fence, "plank", typeof(Rigidbody)).GetComponent<Rigidbody>();
		plank.velocity = Vector3.up;
		// On its first fixed step, the fence puts its planks to sleep where they are.
		fence.AddComponent<Fence>();
		EngineHost.FixedStep();
		Assert.True(plank.IsSleeping());
		Assert.Equal(Vector3.zero, plank.position);

		var maple = Prop<MapleTreeBehaviour>("maple", typeof(ParticleSystem));
		EngineHost.Frame();
		// The maple emits leaves on collisions, 60 particles after these two.
		maple.SendMessage("OnCollisionEnter", hit);
		maple.SendMessage("OnCollisionEnter", new Collision(new GameObject("rock", typeof(BoxCollider)).GetComponent<Collider>(), Vector3.zero));
		Assert.Equal(60, maple.GetComponent<ParticleSystem>().particleCount);
	}

	[Fact]
	public void J43_MagnetAndSoundTriggerActOnOwnCar()
	{
		var (mine, other) = GameScene.LitCars(0);
		Collider own = mine.GetComponentInChildren<ColliderDetector>().GetComponent<Collider>(), theirs = other.GetComponentInChildren<ColliderDetector>().GetComponent<Collider>();
		var body = mine.GetComponent<Rigidbody>();
		var magnet = Prop<Magnet>("magnet");
		// At 20 m the magnet does nothing. At 4 m it gives the 1200 kg car about 0.417 m/s in one
		// 0.02 s step and resets CarSpawner.time to 0, but it leaves the carBody crate still.
		magnet.active = true;
		magnet.transform.position = own.transform.position + new Vector3(20, 0, 0);
		var crate = new GameObject("crate", typeof(Rigidbody), typeof(BoxCollider));
		crate.tag = "carBody";
		crate.transform.position = magnet.transform.position + new Vector3(2, 0, 0);
		CarSpawner.instance.time = 3;
		EngineHost.FixedStep();
		Assert.Equal(Vector3.zero, body.velocity);
		Assert.True(CarSpawner.instance.time >= 3);
		magnet.transform.position = own.transform.position + new Vector3(4, 0, 0);
		EngineHost.FixedStep();
		// 400000 / 4² N on 1200 kg for 0.02 s
		Near(new Vector3(25000f * 0.02f / 1200, 0, 0), body.velocity);
		Assert.Equal(0, CarSpawner.instance.time);
		Assert.Equal(Vector3.zero, crate.GetComponent<Rigidbody>().velocity);

		var bell = Prop<SoundTrigger>("bell");
		var audio = Sound(bell, 5);
		bell.timeOut = 1;
		// After the 1 s timeOut, the other car's collider does nothing and your own starts the
		// bell.
		EngineHost.Play(1.1f);
		bell.SendMessage("OnTriggerEnter", theirs);
		Assert.False(audio.isPlaying);
		bell.SendMessage("OnTriggerEnter", own);
		Assert.True(audio.isPlaying);
		// With turnOn false the bell stops, but only once timeOut has passed since it started.
		bell.turnOn = false;
		bell.SendMessage("OnTriggerEnter", own);
		Assert.True(audio.isPlaying);
		EngineHost.Play(1.1f);
		bell.SendMessage("OnTriggerEnter", own);
		Assert.False(audio.isPlaying);

		(bell.hornTransform = new GameObject("horn").transform).position = new Vector3(0, 50, 0);
		// With a horn set, a collider 10 m from it starts the sound on the next fixed step when on
		// layer 18, but not when on layer 0.
		var van = new GameObject("van", typeof(BoxCollider));
		van.transform.position = new Vector3(0, 50, 10);
		EngineHost.Play(1.1f);
		Assert.False(audio.isPlaying);
		van.layer = 18;
		EngineHost.FixedStep();
		Assert.True(audio.isPlaying);
	}

	[Fact]
	public void J43_SwingSoundOncePerCooldownWhenSpinning()
	{
		var swing = Prop<SwingSound>("swing", typeof(Rigidbody));
		var audio = Sound(swing, 0.1f);
		var body = swing.GetComponent<Rigidbody>();
		// Without angular drag the spin stays constant: at 1 rad/s the 0.1 s sound starts twice in
		// 11 s, and at 0.4 rad/s it never starts.
		body.angularDrag = 0;
		body.angularVelocity = Vector3.up;
		Assert.Equal(2, Plays(audio, 11));
		body.angularVelocity = Vector3.up * 0.4f;
		Assert.Equal(0, Plays(audio, 11));
	}

	[Fact]
	public void J43_StartupTimedAndEditorProps()
	{
		var mesh = Prop<MeshFilter>("pivot");
		mesh.sharedMesh = new Mesh { vertices = new[] { new Vector3(1, 2, 3), new Vector3(-4, 0, 5) } };
		// RotatePivot180 turns the mesh half round y on start, negating the x and z of every
		// vertex.
		mesh.gameObject.AddComponent<RotatePivot180>();
		Near(new Vector3(-1, 2, -3), mesh.mesh.vertices[0]);
		Near(new Vector3(4, 0, -5), mesh.mesh.vertices[1]);

		float[,,] source = new float[2, 2, 3], target = new float[2, 2, 5];
		// The index i walks x = i/10, y = i/5 % 2 and layer i % 5. Source layers 0–2 hold 1, 2 and
		// 3, and every target layer holds 9.
		for (int i = 0; i < 20; i++)
		{
			source[i / 10, i / 5 % 2, i % 5 % 3] = i % 5 % 3 + 1;
			target[i / 10, i / 5 % 2, i % 5] = 9;
		}
		Terrain Land(float[,,] map) { var t = Prop<Terrain>("terrain"); t.terrainData = new TerrainData(2, map.GetLength(2)); t.terrainData.SetAlphamaps(0, 0, map); return t; }
		var grap = Prop<Grap>("grap");
		grap.ter = Land(source);
		grap.myTer = Land(target);

		Material gles2 = new Material(Shader.Find("Mobile/Diffuse")), gles3 = new Material(Shader.Find("Standard"));
		Resources.Register("gles2", gles2);
		Resources.Register("gles3", gles3);
		Renderer Sign()
		{
			var s = Prop<MaterialSwitcher>("sign", typeof(MeshRenderer));
			s.openGL2Name = "gles2";
			s.openGL3Name = "gles3";
			EngineHost.Frame();
			return s.GetComponent<Renderer>();
		}
		// OpenGL ES 2 devices get the gles2 material, and other devices get the gles3 one.
		SystemInfo.graphicsDeviceType = GraphicsDeviceType.OpenGLES2;
		Assert.Same(gles2, Sign().sharedMaterial);
		// Grap copies source layers 0, 1 and 2 into target layers 0, 2 and 4, and clears layers 1
		// and 3.
		var map = grap.myTer.terrainData.GetAlphamaps(0, 0, 2, 2);
		for (int i = 0; i < 20; i++)
			Assert.Equal(new float[] { 1, 0, 2, 0, 3 }[i % 5], map[i / 10, i / 5 % 2, i % 5]);
		SystemInfo.graphicsDeviceType = GraphicsDeviceType.Vulkan;
		Assert.Same(gles3, Sign().sharedMaterial);

		var puff = new GameObject("puff", typeof(AutoDestroy));
		// AutoDestroy removes its object 5 s after start.
		EngineHost.Play(4.9f);
		Assert.True(puff != null);
		EngineHost.Play(0.2f);
		Assert.True(puff == null);

		var path = Prop<PathScript>("path");
		path.rayColor = Color.green;
		Vector3 a = Vector3.zero, b = new Vector3(0, 0, 10), c = new Vector3(10, 0, 10);
		foreach (var p in new[] { a, b, c })
			GameScene.Child(path.gameObject, "waypoint").transform.position = p;
		// Gizmo records are compared as strings: a sphere of radius 3 at each waypoint and a line
		// between neighbouring waypoints.
		string S(Vector3 p) => "DrawWireSphere" + p + p + 3;
		string L(Vector3 p, Vector3 q) => "DrawLine" + p + q + 0;
		string[] Drawn()
		{
			Gizmos.Drawn.Clear();
			path.SendMessage("OnDrawGizmos");
			Assert.All(Gizmos.Drawn, d => Assert.Equal(Color.green, d.color));
			return Gizmos.Drawn.Select(d => d.what + d.a + d.b + d.radius).ToArray();
		}
		Assert.Equal(new[] { S(a), L(a, b), S(b), L(b, c), S(c) }, Drawn());
		// With drawLine off, only the spheres are drawn.
		path.drawLine = false;
		Assert.Equal(new[] { S(a), S(b), S(c) }, Drawn());
	}
}
