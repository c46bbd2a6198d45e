/*
 * Plays through the map quests by sending trigger and collision messages straight to their
 * components and advancing time with EngineHost. The quests covered are the night arena's
 * lightning, kiosks, potatoes and train, the junk yard, the pit and Santa. Each test then checks
 * quest fields, Quest events counted from AppMetrica, RPCs recorded by PhotonServer and values
 * saved in ObscuredPrefs. Quest builds the quest objects before joining, so they exist when the
 * car spawns. Body supplies the car trigger that the quests react to. Several tests end with a
 * late player asking for state and check that past events are replayed to that player alone.
 */
using System;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using PlayFab;
using UnityEngine;
using Xunit;

public class QuestTests : GameTest
{
	// Builds a room's scene with a quest's objects, joins and plays the spawn frame and the car's first.
	static GameScene Quest(Action build, int mode = 4)
	{
		var scene = GameScene.Build(mode);
		build();
		scene.Join();
		EngineHost.Frame();
		EngineHost.Frame();
		return scene;
	}

	static GameObject OtherCar()
	{
		// The second player's car spawns 40 m ahead, and the frame lets it start before it is
		// used.
		var other = PhotonServer.AddPlayer("other", new ExitGames.Client.Photon.Hashtable { { "turbo", false }, { "handle", 0 } });
		var car = PhotonServer.InstantiateFor(other, GameScene.CarPrefab, new Vector3(0, 0.5f, 40), Quaternion.identity);
		EngineHost.Frame();
		return car;
	}

	static Collider Body(GameObject car)
	{
		return car.GetComponent<LerpCar>().trigger;
	}

	static int Reported(string key, string value)
	{
		// Counts Quest events whose given parameter equals the value, so an event reported twice
		// shows as 2.
		return AppMetrica.Events.Count(e => e.Name == "Quest" && e.Parameters.TryGetValue(key, out var v) && (string)v == value);
	}

	static SentRpc Sent(string method)
	{
		// Single throws unless exactly one RPC of that name was sent, so this lookup doubles as an
		// assertion.
		return PhotonServer.SentRpcs.Single(r => r.Method == method);
	}

	[Fact]
	public void J29_LightningThenKiosksInOrderSpawnMarussiaOnce()
	{
		NightQuest q = null;
		var scene = Quest(() => q = GameScene.BuildNightArena(1));
		var oldCar = scene.Car;
		var lightning = LightningVFXController.instance.gameObject;
		// The kiosks are sorted by their kiosk value, so hit(k) strikes the kiosk with index k.
		var kiosks = UnityEngine.Object.FindObjectsOfType<TronCollider>().OrderBy(k => (int)k.kiosk).ToArray();
		var solid = new Collision(oldCar.transform.Find("bodyCollider").GetComponent<Collider>(), Vector3.forward);
		Action<int> hit = k => kiosks[k].SendMessage("OnCollisionEnter", solid);
		// Another player's car entering the lightning does not charge the local quest.
		lightning.SendMessage("OnTriggerEnter", Body(OtherCar()));
		Assert.False(q.isCarLightnings);
		var sparks = lightning.transform.Find("carLightnings").GetComponent<ParticleSystem>();

		// With selectedCar 19 the own car is not charged. With 0 it is, and a second entry adds no
		// second report.
		ObscuredPrefs.SetInt("selectedCar", 19);
		lightning.SendMessage("OnTriggerEnter", Body(oldCar));
		Assert.False(q.isCarLightnings);
		ObscuredPrefs.SetInt("selectedCar", 0);
		lightning.SendMessage("OnTriggerEnter", Body(oldCar));
		lightning.SendMessage("OnTriggerEnter", Body(oldCar));
		Assert.True(q.isCarLightnings);
		Assert.Equal(1, Reported("NightArena", "CarLightning"));
		EngineHost.Play(1.5f);
		Assert.True(sparks.isPlaying);
		Assert.Same(oldCar.GetComponent<CarSkin>().skins[0].objectsToEnable[0].transform, sparks.transform.parent);
		hit(0);
		Assert.True(q.kiosk[0]);
		Assert.Equal(1f, q.material.GetFloat("_Kiosk0"));
		Assert.True(q.kioskSound.isPlaying);
		// The charge from the entry at 1.5 s before lasts past 11.8 s but ends by 12.1 s. Its end
		// clears the lit kiosk and moves the sparks back under the lightning.
		EngineHost.Play(10.3f);
		Assert.True(q.isCarLightnings && q.kiosk[0]);
		EngineHost.Play(0.3f);
		Assert.False(q.isCarLightnings);
		Assert.False(q.kiosk[0]);
		Assert.False(sparks.isPlaying);
		Assert.Same(lightning.transform, sparks.transform.parent);

		lightning.SendMessage("OnTriggerEnter", Body(oldCar));
		hit(0);
		hit(2);
		// Hitting kiosk 2 right after kiosk 0 breaks the order and clears every kiosk.
		Assert.False(q.kiosk[0] || q.kiosk[2]);
		Assert.Equal(0f, q.material.GetFloat("_Kiosk0"));
		lightning.SendMessage("OnTriggerEnter", Body(oldCar));
		hit(0);
		hit(1);
		Assert.True(q.shaurmaPeter.activeSelf);
		hit(2);
		Assert.True(q.tronSpawned);
		Assert.Equal(PhotonTargets.Others, Sent("TronSpawned").Target);
		// The Marussia replaces the old car during these 2.2 s.
		EngineHost.Play(2.2f);

		var car = scene.Car;
		Assert.True(oldCar == null);
		Assert.StartsWith("Marussia", car.name);
		Assert.Same(car.transform, CarCameras.instance.target);
		Assert.Equal(5, PhotonNetwork.player.customProperties["skin"]);
		Assert.Equal(0, PhotonNetwork.player.customProperties["handle"]);
		Assert.Equal(string.Empty, PhotonNetwork.player.customProperties["url"]);
		Assert.True(ObscuredPrefs.GetBool("tronunlock"));
		Assert.Equal(5, ObscuredPrefs.GetInt("selectedSkin15"));
		Assert.Equal("THS/TRON_DisolveVFX", car.transform.Find("vfx").GetComponent<MeshRenderer>().sharedMaterial.shader.name);
		Assert.True(q.transform.Find("floor").GetComponent<MeshRenderer>().enabled);
		// Lit again and run out, the kiosks stay lit; relit, the new car's hits spawn nothing more.
		solid = new Collision(car.transform.Find("bodyCollider").GetComponent<Collider>(), Vector3.forward);
		lightning.SendMessage("OnTriggerEnter", Body(car));
		// The kiosks stay lit even after this charge runs out.
		EngineHost.Play(12.1f);
		Assert.True(q.kiosk[0] && q.kiosk[1] && q.kiosk[2]);
		lightning.SendMessage("OnTriggerEnter", Body(car));
		EngineHost.Play(1.5f);
		hit(0);
		hit(1);
		hit(2);
		EngineHost.Play(3);
		// A second round of hits spawns no second Marussia and reports SpawnTron only once.
		Assert.Single(UnityEngine.Object.FindObjectsOfType<MarussiaVFXController>());
		Assert.Equal(1, Reported("NightArena", "SpawnTron"));

		var late = PhotonServer.AddPlayer("late");
		PhotonServer.DeliverRpc(late, PotatoManager.instance.photonView, "AskForPotato");
		Assert.Contains(PhotonServer.SentRpcs, r => r.Method == "TronSpawned" && r.Receiver == late);
	}

	[Fact]
	public void NightArena_LateJoinerTakesMastersPotatoesAndLitKiosks()
	{
		Quest(() => { });
		var host = PhotonServer.AddPlayer("host");
		PhotonNetwork.SetMasterClient(host);
		var q = GameScene.BuildNightArena(2);
		EngineHost.Frame();
		Assert.Equal(PhotonTargets.MasterClient, Sent("AskForPotato").Target);

		var pots = PotatoManager.instance.potatos;
		// The argument is a bitmask: 1 sets only bit 0, so only potato 0 is shown.
		PhotonServer.DeliverRpc(host, PotatoManager.instance.photonView, "SpawnPotato", 1L);
		PhotonServer.DeliverRpc(host, PotatoManager.instance.photonView, "TronSpawned");
		Assert.True(pots[0].GetComponent<MeshRenderer>().enabled);
		Assert.False(pots[1].GetComponent<MeshRenderer>().enabled);
		// TronSpawned alone lights all three kiosks and shows shaurmaPeter.
		Assert.True(q.tronSpawned && q.kiosk[0] && q.kiosk[1] && q.kiosk[2]);
		Assert.True(q.shaurmaPeter.activeSelf);
		Assert.Equal(1f, q.material.GetFloat("_Kiosk2"));
		EngineHost.Play(60.1f);
		Assert.True(pots[1].GetComponent<MeshRenderer>().enabled);
	}

	[Fact]
	public void J30_PotatoesFillBagsRespawnAndSellAtMonolith()
	{
		PlayFabBackend.LogIn("player");
		ObscuredPrefs.SetInt("selectedCar", 0);
		ObscuredPrefs.SetInt("selectedSkin0", 1);
		var scene = Quest(() => GameScene.BuildNightArena(15));
		var body = Body(scene.Car);
		var lerp = scene.Car.GetComponent<LerpCar>();
		var pots = PotatoManager.instance.potatos;
		// With selectedSkin0 at 1 the potato is not picked up.
		pots[1].SendMessage("OnTriggerEnter", body);
		Assert.Equal(0, (int)lerp.potatoBags);

		ObscuredPrefs.SetInt("selectedSkin0", 0);
		pots[1].SendMessage("OnTriggerEnter", body);
		Assert.Equal(1, (int)lerp.potatoBags);
		Assert.False(pots[1].GetComponent<MeshRenderer>().enabled || pots[1].GetComponent<Collider>().enabled);
		Assert.True(PotatoManager.instance.marker.activeSelf);

		var late = PhotonServer.AddPlayer("late");
		PhotonServer.DeliverRpc(late, PotatoManager.instance.photonView, "AskForPotato");
		// The bitmask for 15 potatoes is 32767; potato 1 is taken, so bit 1 (value 2) is cleared,
		// giving 32765.
		Assert.Equal((1L << 15) - 1 - 2, (long)Sent("SpawnPotato").Args[0]);
		Assert.DoesNotContain(PhotonServer.SentRpcs, r => r.Method == "TronSpawned");

		foreach (var p in pots.Where(p => p != pots[1]))
			p.SendMessage("OnTriggerEnter", body);
		// Fifteen pickups leave the car with 14 bags, and potato 14 stays spawned.
		Assert.Equal(14, (int)lerp.potatoBags);
		Assert.True(pots[14].spawned);
		EngineHost.Play(59.8f);
		Assert.False(pots[1].GetComponent<MeshRenderer>().enabled || pots[13].spawned);
		EngineHost.Play(0.3f);
		// Each taken potato comes back between 59.8 and 60.1 s after it was taken.
		Assert.True(pots.All(p => p.GetComponent<MeshRenderer>().enabled && p.spawned));

		int money = ObscuredPrefs.GetInt("rcount");
		UnityEngine.Object.FindObjectOfType<MonolitTrigger>().SendMessage("OnTriggerEnter", body);
		EngineHost.Frame();
		Assert.Equal(0, (int)lerp.potatoBags);
		Assert.False(PotatoManager.instance.marker.activeSelf);
		Assert.Equal("700", UIObject.instance.freeplayLable.money.text);
		Assert.Equal("Potato", PlayFabBackend.CloudCalls.Last().FunctionName);
		Assert.Contains("14", PlayFabBackend.CloudCalls.Last().ParameterJson);
		// Selling 14 bags gives 700 (50 each). The amount shows on the label, is added to rcount
		// and is sent to the Potato cloud function.
		Assert.Equal(money + 700, ObscuredPrefs.GetInt("rcount"));
	}

	[Fact]
	public void J31_TrainSoundsTrailsDissolveAndFloorRipple()
	{
		NightQuest q = null;
		Quest(() => q = GameScene.BuildNightArena(0));
		var train = UnityEngine.Object.FindObjectOfType<NightArenaTrainDisabler>();
		var rb = train.GetComponent<Rigidbody>();
		foreach (var (speed, pitch, volume) in new[] { (10f, 0.6f, 0.5f), (25f, 1f, 1f), (50f, 1.5f, 1f) })
		{
			rb.velocity = new Vector3(0, 0, speed);
			EngineHost.FixedStep();
			// Speeds of 10, 25 and 50 give pitch 0.6, 1 and 1.5, and volume 0.5, 1 and 1.
			Assert.All(train.stuk, s => Assert.Equal((pitch, volume), (s.pitch, s.volume)));
		}

		var car = PhotonNetwork.Instantiate("Marussia", new Vector3(0, 0.5f, 30), Quaternion.identity, 0);
		EngineHost.Frame();
		var trails = car.GetComponentsInChildren<TrailRenderer>();
		car.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, -5);
		EngineHost.Frame();
		Assert.All(trails, t => Assert.False(t.enabled));
		car.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 5);
		EngineHost.Frame();
		Assert.All(trails, t => Assert.True(t.enabled));
		trails[0].enabled = false;
		EngineHost.Frame();
		// Trails turn off when moving backward and on when moving forward. The test expects a
		// trail switched off by hand to stay off while the speed does not change direction.
		Assert.False(trails[0].enabled);

		var vfx = car.GetComponentInChildren<MarussiaVFXController>();
		var material = vfx.GetComponent<MeshRenderer>().sharedMaterial;
		var sparks = vfx.GetComponentInChildren<ParticleSystem>();
		Assert.Same(material, car.GetComponent<CarSkin>().skins[5].objectsToEnable[1].GetComponent<MeshRenderer>().sharedMaterial);
		vfx.PlayVFX();
		EngineHost.Play(1.5f);
		Assert.Equal("THS/TRON_DisolveVFX", material.shader.name);
		// The dissolve is about halfway after 1.5 s. By 3.2 s the shader is back to Standard with
		// progress 0.
		Assert.InRange(material.GetFloat("_DissolveProgress"), 0.45f, 0.55f);
		Assert.True(sparks.isPlaying);
		EngineHost.Play(0.7f);
		Assert.False(sparks.isPlaying);
		EngineHost.Play(1);
		Assert.Equal("Standard", material.shader.name);
		Assert.Equal(0f, material.GetFloat("_DissolveProgress"));

		var floor = q.transform.Find("floor").GetComponent<MeshRenderer>();
		floor.GetComponent<FloorVFXController>().EnableEffect(new Vector3(1, 0, 2), 20);
		EngineHost.Play(5);
		Assert.True(floor.enabled);
		// The floor radius is about 100 after 5 s. It reaches at least 200 by 10.1 s, when the
		// floor is disabled.
		Assert.InRange(floor.sharedMaterial.GetFloat("_EffectRadius"), 95, 105);
		Assert.Equal(new Vector4(1, 0, 2, 0), floor.sharedMaterial.GetVector(Shader.PropertyToID("_EffectPosition")));
		EngineHost.Play(5.1f);
		Assert.False(floor.enabled);
		Assert.True(floor.sharedMaterial.GetFloat("_EffectRadius") >= 200);
	}

	[Fact]
	public void NightArena_TrainIsOffOutsideMode4()
	{
		Quest(() => GameScene.BuildNightArena(0), 5);
		// With mode 5 instead of the default 4, no Train object exists.
		Assert.False(GameObject.Find("Train") != null);
	}

	[Fact]
	public void J32_BreakingBadTriggerSwapsCarForRvOnAllClients()
	{
		JunkQuest junk = null;
		var scene = Quest(() => junk = GameScene.BuildJunkYard());
		var oldCar = scene.Car;
		var press = UnityEngine.Object.FindObjectOfType<SendAnalytics>();
		press.SendMessage("OnTriggerEnter", Body(oldCar));
		press.SendMessage("OnTriggerEnter", Body(oldCar));
		// Two entries into the press report only once.
		Assert.Equal(1, Reported("Junk", "Press"));

		junk.bbtrigger.SendMessage("OnTriggerEnter", Body(oldCar));
		EngineHost.Frame();
		Assert.True(oldCar == null);
		Assert.StartsWith("BreakingBadRV", scene.Car.name);
		Assert.Equal(junk.transform.position, scene.Car.transform.position);
		Assert.Same(scene.Car.transform, CarCameras.instance.target);
		Assert.False(junk.bbtrigger.activeSelf);
		// The swap is sent to all players, including this one.
		Assert.Equal(PhotonTargets.All, Sent("CallBBSpawned").Target);
		Assert.Equal(1, Reported("Junk", "SpawnBreakingBad"));

		var late = PhotonServer.AddPlayer("late");
		PhotonServer.DeliverRpc(late, junk.photonView, "AskForQuest");
		Assert.Contains(PhotonServer.SentRpcs, r => r.Method == "CallBBSpawned" && r.Receiver == late);
	}

	[Fact]
	public void Junk_ShredderFillsOverlayThenLaunchesOneCarBox()
	{
		var scene = Quest(() => GameScene.BuildJunkYard());
		var oldCar = scene.Car;
		var shredder = UnityEngine.Object.FindObjectOfType<Shredder>();
		shredder.SendMessage("OnTriggerEnter", Body(oldCar));
		EngineHost.Play(0.5f);
		Assert.True(shredder.fatality.activeSelf);
		Assert.InRange(shredder.fatality.GetComponent<UITexture>().fillAmount, 0.45f, 0.55f);
		// Half filled after 0.5 s, the old car still exists.
		Assert.True(oldCar != null);
		shredder.SendMessage("OnTriggerEnter", Body(oldCar));
		EngineHost.Play(0.6f);

		Assert.True(oldCar == null);
		var box = Assert.Single(UnityEngine.Object.FindObjectsOfType<CarBox>());
		Assert.Same(box.transform, CarCameras.instance.target);
		Assert.Single(box.carBoxes, b => b.activeSelf);
		Assert.True(box.GetComponent<Rigidbody>().velocity.y > 0);
		Assert.All(UIObject.instance.btns, b => Assert.False(b.activeSelf));
		Assert.Equal(1, Reported("Junk", "SpawnCarBox"));
		EngineHost.Play(3.2f);
		Assert.True(shredder.fatality.activeSelf && shredder.gameObject.activeSelf);
		EngineHost.Play(0.3f);
		Assert.False(shredder.fatality.activeSelf || shredder.gameObject.activeSelf);
		// The second entry did not make a second box. The overlay and the shredder stay active
		// between 3.7 and 4.0 s after the launch.
		Assert.Single(UnityEngine.Object.FindObjectsOfType<CarBox>());
	}

	[Fact]
	public void J33_PitOpensShowsTrackSpawnsBelazAndReplaysToLateJoiner()
	{
		Xraysystem pit = null;
		var scene = Quest(() => pit = GameScene.BuildPit());
		var otherCar = OtherCar();
		var other = otherCar.GetComponent<PhotonView>().owner;
		PhotonServer.DeliverRpc(other, pit.photonView, "CallDestroyTelejka");
		EngineHost.Frame();
		Assert.False(pit.gates.activeSelf);
		Assert.True(pit.telejka == null);
		var boxes = pit.xrayboxes.Select(b => b.GetComponent<MeshRenderer>()).ToArray();
		Assert.True(boxes.Length > 1);
		EngineHost.Play(1);
		// The x-ray boxes are still hidden at 1 s and shown at 2 s.
		Assert.All(boxes, b => Assert.False(b.enabled));
		EngineHost.Play(1);
		Assert.All(boxes, b => Assert.True(b.enabled));

		var points = pit.xraypoints;
		points[0].SendMessage("OnTriggerEnter", Body(scene.Car));
		points[1].SendMessage("OnTriggerEnter", Body(otherCar));
		points[1].SendMessage("OnTriggerExit", Body(otherCar));
		points[2].SendMessage("OnTriggerEnter", Body(otherCar));
		EngineHost.Frame();
		// Points 0 and 2 are held, but the other car has left point 1, so the track stays hidden.
		// All three must be held at once, by any cars.
		Assert.False(pit.trackVisible);
		points[1].SendMessage("OnTriggerEnter", Body(otherCar));
		EngineHost.Play(0.1f);
		Assert.Equal(0.006f, RenderSettings.fogDensity);
		Assert.False(pit.arenaLid.activeSelf || pit.artefactLid.activeSelf);
		Assert.True(pit.invisibleTrack.activeSelf && pit.artefact.activeSelf);
		Assert.Equal(PhotonTargets.All, Sent("CallShowTrack").Target);
		Assert.Equal(1, Reported("Pit", "ShowTrack"));

		pit.SpawnBelaz();
		var belaz = GameObject.Find("Belaz(Clone)");
		Assert.Equal(pit.belazSpawn.position, belaz.transform.position);
		Assert.Same(belaz.transform, CarCameras.instance.target);
		Assert.False(pit.artefact.activeSelf);
		Assert.Equal(PhotonTargets.All, Sent("CallBelazSpawned").Target);

		var late = PhotonServer.AddPlayer("late");
		PhotonServer.DeliverRpc(late, pit.photonView, "AskForQuest");
		// The late player receives the three events in the order they happened.
		Assert.Equal(new[] { "CallDestroyTelejka", "CallShowTrack", "CallBelazSpawned" },
			PhotonServer.SentRpcs.Where(r => r.Receiver == late).Select(r => r.Method));
	}

	[Fact]
	public void J34_OwnCarCatchesSanta()
	{
		SantaCollider santa = null;
		Quest(() => santa = GameScene.BuildSanta());
		var otherCar = OtherCar();
		santa.SendMessage("OnTriggerEnter", Body(otherCar));
		Assert.True(santa.santaView.gameObject.activeSelf);
		santa.SendMessage("OnTriggerEnter", Body(CarSpawner.instance.clone));
		Assert.False(santa.santaView.gameObject.activeSelf);
		santa.santaView.gameObject.SetActive(true);
		santa.SendMessage("OnTriggerEnter", Body(CarSpawner.instance.clone));
		// Once caught, Santa is not caught again, even after being reactivated.
		Assert.True(santa.santaView.gameObject.activeSelf);
	}
}
