/*
 * Drives one game session per test: each test sets prefs, builds a scene for a mode and map with
 * Session, joins a room, then runs fixed steps, frames or play time before checking the car, the
 * UI singletons and the recorded network, cloud, ad and chat calls. Prefs that a session should
 * start with are set before Session is called. Steps advances only physics, while Play and Frame
 * advance game time. The friend-dialog tests share JoinWithBob, ClickRow and Chat to reach a room
 * with one remote player and click through its rows.
 */
using System;
using System.Linq;
using AppodealAds.Unity.Api;
using CodeStage.AntiCheat.ObscuredTypes;
using com.playGenesis.VkUnityPlugin;
using ExitGames.Client.Photon;
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static PlayFab.PlayFabBackend;
using static UnityEngine.EngineHost;

public class SessionTests : GameTest
{
	/// <summary>
	/// Height added to a spawn point when the car is put back there, so the respawn and restart
	/// checks expect the point plus 0.1 m.
	/// </summary>
	static readonly Vector3 Lift = new Vector3(0, 0.1f, 0);
	static UIObject UI => UIObject.instance;

	/// <summary>
	/// Builds the scene for the mode and map and joins the room for that map. It then stores the
	/// handle as a custom property of the local player and runs one frame so the spawner has made
	/// its car. The returned spawner's clone is the local car.
	/// </summary>
	static CarSpawner Session(int mode, int map = 1, int handle = 0)
	{
		var s = GameScene.Build(mode, map);
		s.Join(map);
		PhotonNetwork.player.SetCustomProperties(new Hashtable { { "handle", handle } });
		Frame();
		return s.spawner;
	}

	// Wheels find the ground after the spawner's step: contact shows a step later.
	static void Steps(int n)
	{
		for (int i = 0; i < n; i++)
			FixedStep();
	}

	[Fact]
	public void J01_SpawnsSelectedCarWithCooldownsFromPrefs()
	{
		// Both prefs are set before Spawn, so the car is made from them; the spawned name shows
		// that selectedCar 1 picks the LADA_Priora prefab built next.
		ObscuredPrefs.SetInt("selectedCar", 1);
		ObscuredPrefs.SetInt("startPlace", 5);
		GameScene.BuildCar("LADA_Priora");
		// Cooldown prefs are keyed by the car name, the digit 0 and the tool name.
		ObscuredPrefs.SetInt("LADA_Priora0spikescd", 3);
		ObscuredPrefs.SetInt("LADA_Priora0blockcd", 3);
		var scene = Spawn(4);
		var car = scene.Car;
		Assert.True(car.GetComponent<PhotonView>().isMine && car.name.StartsWith("LADA_Priora"));
		// Mode 4 ignores startPlace 5: random point 1 with the test's seed.
		Assert.Equal((scene.spawner.respawnPosition[1].transform.position, car.transform.position), (car.transform.position, scene.spawner.resetPosition));
		// The camera follows the local car's transform, and the touch and wheel controls take
		// their texture and button from the UI singleton.
		Assert.Same(car.transform, CarCameras.instance.target);
		Assert.Same(UI.setTouchThrottle, car.GetComponent<MobileArrowCarController>().throttleButton.texture);
		Assert.Same(UI.setWheelWheel, car.GetComponent<WheelCarController>().wheelButton);
		Assert.Equal(93, UI.playerSpikesBlock.spikesCooldown);
		Assert.Equal(144, UI.playerSpikesBlock.blockCooldown);
		// Left idle on its wheels, the car is not taken for stuck.
		Play(7);
		Assert.Equal(scene.spawner.respawnPosition[1].transform.position, car.transform.position);
	}

	/// <summary>
	/// Arena modes 2, 3, 7, 8 and 9 spawn at the arena point of that index and the rest at the
	/// normal one, but the reset spot always comes from the normal points. For example, mode 2 with
	/// place 5 spawns at respawnPositionArena[5] and resets to respawnPosition[5].
	/// </summary>
	[Theory]
	[InlineData(1, 1)]
	[InlineData(2, 5)]
	[InlineData(3, 0)]
	[InlineData(6, 2)]
	[InlineData(6, 3)]
	[InlineData(7, 1)]
	[InlineData(8, 2)]
	[InlineData(9, 3)]
	public void J01_StartPlaceGivesPointTeamAndTcsByMode(int mode, int place)
	{
		ObscuredPrefs.SetInt("startPlace", place);
		var sp = Session(mode);
		var points = new[] { 2, 3, 7, 8, 9 }.Contains(mode) ? sp.respawnPositionArena : sp.respawnPosition;
		Assert.Equal(points[place].transform.position, sp.clone.transform.position);
		Assert.Equal(sp.respawnPosition[place].transform.position, sp.resetPosition);
		// Only mode 6 has teams: places 0 to 2 are red and places from 3 up are blue, so (6, 2) is
		// red and (6, 3) is blue.
		Assert.Equal(mode != 6 ? PunTeams.Team.none : place < 3 ? PunTeams.Team.red : PunTeams.Team.blue, PhotonNetwork.player.GetTeam());
		// Traction control starts on only in mode 1.
		Assert.Equal(mode == 1, sp.clone.GetComponent<WheelCarController>().TCS);
	}

	/// <summary>
	/// Map 1 waits 4 s and map 6 waits 8 s before a flipped, slow car is put back.
	/// </summary>
	[Theory]
	[InlineData(1, 4f)]
	[InlineData(6, 8f)]
	public void J02_FlippedSlowCarRespawnsAtLastLevelSpot(int map, float wait)
	{
		var car = Session(4, map).clone.transform;
		var body = car.GetComponent<Rigidbody>();
		// Two steps standing level at (-100, 0, -100) store it as the car's last level spot.
		var level = new Vector3(-100, 0, -100);
		car.position = level;
		Steps(2);
		// Lifted 1 m, moved 10 m on, rolled onto its side and moving at 3 m/s, the car is flipped
		// and slow but not falling.
		car.position = new Vector3(-100, 1, -90);
		car.rotation = Quaternion.Euler(0, 0, 90);
		body.velocity = new Vector3(0, 0, 3);
		// At 0.1 s short of the wait the car still lies where it was; 0.1 s past it, the car is at
		// the level spot plus Lift with its velocity cleared.
		Play(wait - 0.1f);
		Assert.NotEqual(level + Lift, car.position);
		Play(0.2f);
		Assert.Equal((level + Lift, Vector3.zero), (car.position, body.velocity));
	}

	[Fact]
	public void J02_FallOrNaNRespawnsAtOnceAndRebuildsRigidbody()
	{
		var sp = Session(4);
		var car = sp.clone;
		var spawn = sp.resetPosition + Lift;
		// At y -51 a single step is enough to put the car at the reset spot plus Lift.
		car.transform.position = new Vector3(0, -51, 0);
		Steps(1);
		Assert.Equal(spawn, car.transform.position);
		// Set before the NaN so that the rebuilt Rigidbody can be seen to take its centre of mass
		// from CarDynamics.
		car.GetComponent<CarDynamics>().centerOfMass = new Vector3(0, -0.3f, 0.2f);
		// A NaN rotation makes the next step remove the Rigidbody and move the car to the spawn
		// spot; the body is added back only on the step after.
		car.transform.rotation = new Quaternion(float.NaN, 0, 0, 1);
		Steps(1);
		Assert.Null(car.GetComponent<Rigidbody>());
		Assert.Equal(spawn, car.transform.position);
		Steps(1);
		var body = car.GetComponent<Rigidbody>();
		Assert.Equal((1200f, 0f, 0f, new Vector3(0, -0.3f, 0.2f)), (body.mass, body.drag, body.angularDrag, body.centerOfMass));
		Assert.Equal((RigidbodyInterpolation.Interpolate, CollisionDetectionMode.ContinuousDynamic), (body.interpolation, body.collisionDetectionMode));
	}

	[Fact]
	public void J02_CrownHolderIsNeverRespawned()
	{
		// Mode 2 has the crown, and an active crown object keeps the stuck car from being reset,
		// so after 10 s on its side the roll is still 90° to 3 places.
		var sp = Session(2);
		var car = sp.clone;
		car.GetComponent<LerpCar>().myCrown.SetActive(true);
		car.transform.rotation = Quaternion.Euler(0, 0, 90);
		Play(10);
		Assert.Equal(90, car.transform.rotation.eulerAngles.z, 3);
		// Held past the stuck time, the crown still lets a fall respawn the car.
		car.transform.position = new Vector3(0, -51, 0);
		Steps(1);
		Assert.Equal(sp.resetPosition + Lift, car.transform.position);
	}

	/// <summary>
	/// Mode 4 never flags speeding, while mode 5 does once the car is fast on the ground; in both
	/// modes the distance is posted on exit.
	/// </summary>
	[Theory]
	[InlineData(4)]
	[InlineData(5)]
	public void J03_SpeedLabelSpeedingAndGroundDistancePostedOnExit(int mode)
	{
		// Logging in lets ExitGame make the StatUpdate cloud call.
		LogIn("me");
		ObscuredPrefs.SetInt("totaldistance", 7);
		var sp = Session(mode);
		sp.clone.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 42);
		// The first second is spent 5 m up, off the ground, where speeding stays false.
		sp.clone.transform.position = new Vector3(0, 5, -400);
		Play(1);
		Assert.False(sp.speeding);
		// Back on the ground 100 m further on, 5 s of driving leave the label showing the speed in
		// km/h.
		sp.clone.transform.position = new Vector3(0, 0, -300);
		Play(5);
		Assert.Equal("105 km/h", UI.speedLabel.text);
		Assert.Equal(mode == 5, (bool)sp.speeding);
		// Exit adds this run's 10 to the stored 7, making 17, while the month's distance, unset
		// before, and the posted stat value are the 10 alone.
		sp.ExitGame();
		Assert.Contains("\"NewValue\":10", CloudCalls.Single(c => c.FunctionName == "StatUpdate").ParameterJson);
		Assert.Equal(17, ObscuredPrefs.GetInt("totaldistance"));
		Assert.Equal(10, ObscuredPrefs.GetInt("monthdistance"));
	}

	// At the given angle to the car's heading; y 0: all wheels down.
	static void Slide(CarSpawner sp, float angle, float seconds, float speed = 20, float y = 0)
	{
		// Each call restarts at z -100, so successive slides stay on the same stretch.
		sp.clone.transform.position = new Vector3(0, y, -100);
		// Rotating the forward speed about y sets the slip: an angle of 30 sends 20 m/s at 30° off
		// the car's nose.
		sp.clone.GetComponent<Rigidbody>().velocity = Quaternion.Euler(0, angle, 0) * new Vector3(0, 0, speed);
		Play(seconds);
	}

	[Fact]
	public void J04_DriftScoreBanksIntoPhotonScore()
	{
		var sp = Session(1);
		var drift = UI.driftUI;
		int Score() => PhotonNetwork.player.GetScore();
		// A named clip lets the test see whether the score animation plays; DriftFail with nothing
		// built up leaves it still.
		drift.scoreAnimation.clip = new AnimationClip { name = "fly" };
		sp.DriftFail();
		Assert.False(drift.scoreAnimation.isPlaying);
		// At 9 m/s the car is too slow, and at y 3 it is in the air, so neither slide scores.
		Slide(sp, 30, 1, 9);
		Slide(sp, 30, 0.3f, 20, 3);
		Assert.Equal((0, "0"), (Score(), drift.scoreLabel.text));
		// Five seconds at 30° and 20 m/s build 60 points and mark the combo as ready.
		Slide(sp, 30, 5);
		Assert.Equal("60", drift.scoreLabel.text);
		Assert.True(drift.comboReady.activeSelf);
		// Switching sides with the combo ready raises the multiplier to x2, and one second on the
		// new side takes the shown total from 60 to 84.
		Slide(sp, -30, 1);
		Assert.Equal(("x2", "84"), (drift.coefLabel.text, drift.scoreLabel.text));
		// After the next side change, the 84 shown is banked into the Photon score while the new
		// 0.5 s slide is still open.
		Slide(sp, 30, 0.5f);
		Assert.Equal(84, Score());
		// Straight driving banks the open slide only after about 3 s: the score is still 84 at 2.9
		// s and 90 by 3.1 s.
		Slide(sp, 0, 2.9f);
		Assert.Equal(84, Score());
		Slide(sp, 0, 0.2f);
		Assert.Equal(90, Score());
		// A 1 s slide ended by a sharp 130° angle is banked at once, bringing the score to 102.
		Slide(sp, 30, 1);
		Slide(sp, 130, 0.02f);
		Assert.Equal(102, Score());
	}

	/// <summary>
	/// Each side change after a slide raises the multiplier by one, from x2 up to x5; a further
	/// change stays at x5.
	/// </summary>
	[Fact]
	public void Drift_MultiplierRisesPerSideChangeUpToFive()
	{
		var sp = Session(1);
		// The first slide sets the starting side, and each slide in the loop flips it.
		Slide(sp, 30, 4.3f);
		foreach (var coef in new[] { 2, 3, 4, 5, 5 })
		{
			Slide(sp, coef % 2 == 0 ? -30 : 30, 4.3f);
			Assert.Equal("x" + coef, UI.driftUI.coefLabel.text);
		}
	}

	[Theory]
	[InlineData(4)]
	[InlineData(6)]
	public void J05_ChangeCameraCyclesCarCamerasAndViews(int mode)
	{
		var sp = Session(mode);
		var cam = CarCameras.instance;
		// While CarCameras is enabled the view is its mycamera value; a disabled one means a fixed
		// view, named by the object the camera is parented to.
		string Current() => cam.enabled ? cam.mycamera.ToString() : cam.transform.parent.name;
		// The query is lazy, and each enumeration calls ChangeCamera five more times, so it is
		// read only once, by ToArray.
		var seen = Enumerable.Range(0, 5).Select(i => { sp.ChangeCamera(); return Current(); });
		var inside = new[] { "cameraInside", "cameraHood", "TouchPinch" };
		// Every mode cycles through inside, hood and touch-pinch. Other modes then go to
		// SmoothLookAt and wrap back to cameraInside, while mode 6 starts from SmoothLookAt and
		// ends on LookAtBall.
		Assert.Equal(mode == 6 ? inside.Prepend("SmoothLookAt").Append("LookAtBall") : inside.Append("SmoothLookAt").Append("cameraInside"), seen.ToArray());
		// ChangeCamera2 picks a view by index: 3 is TouchPinch, which also shows the screenshot
		// button, and 2 is cameraHood.
		sp.ChangeCamera2(3);
		Assert.Equal("TouchPinch", Current());
		Assert.True(UI.pointsMenu.shotBtm.activeSelf);
		sp.ChangeCamera2(2);
		Assert.Equal("cameraHood", Current());
		var stand = new GameObject("stand").transform;
		// Finishing a football round parents the camera to the given stand and disables
		// CarCameras.
		sp.FinishFootball(stand);
		Assert.Same(stand, cam.transform.parent);
		Assert.False(cam.enabled);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void J06_ExitLeavesRoomThenInterstitialOrGarage(bool adsOff)
	{
		// A chance of 1 makes an interstitial certain unless the ads-off pref is set.
		ObscuredPrefs.SetFloat("interstitialChance", 1);
		ObscuredPrefs.SetBool("donateadsoff", adsOff);
		var sp = Session(4);
		UI.controller.SetActive(true);
		// AskForExit opens the exit menu and hides the controls and the no-money label; DontExit
		// undoes both.
		sp.AskForExit();
		Assert.Equal((true, false, false), (UI.exitMenu.activeSelf, UI.controller.activeSelf, UI.noMoneyLabel.activeSelf));
		sp.DontExit();
		Assert.Equal((false, true), (UI.exitMenu.activeSelf, UI.controller.activeSelf));
		sp.ExitGame();
		Assert.False(PhotonNetwork.inRoom);
		// With ads on, ExitGame shows one interstitial and the garage loads only on the next
		// frame; with ads off it loads at once.
		Assert.Equal(adsOff ? 0 : 1, Appodeal.Shows.Count(a => a.AdType == Appodeal.INTERSTITIAL));
		Assert.Equal(adsOff, SceneManager.GetActiveScene().name == "Garage");
		Frame();
		Assert.Equal("Garage", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void J06_LeavingBombModeWithBombSetsCooldown()
	{
		LogIn("me");
		var sp = Session(3);
		// By 0.1 s into mode 3, asking to exit shows noMoneyLabel.
		Play(0.1f);
		sp.AskForExit();
		Assert.True(UI.noMoneyLabel.activeSelf);
		sp.ExitGame();
		// Leaving then records the exit for mode 3 and stores the cooldown's end, 25 to 30 s
		// ahead, as DateTime binary. It also logs a bomb_exit event.
		Assert.Equal(1, ObscuredPrefs.GetInt("exitmode3"));
		Assert.InRange((DateTime.FromBinary(ObscuredPrefs.GetLong("cooldownmode3")) - DateTime.Now).TotalSeconds, 25, 30);
		Assert.Contains(Events, e => e.EventName == "bomb_exit");
	}

	[Fact]
	public void J07_RestartPutsCarBackAtStartPlaceWithEngineStopped()
	{
		// Start place 2 picks respawnPosition[2] in mode 4, which is the point Restart returns to.
		ObscuredPrefs.SetInt("startPlace", 2);
		var sp = Session(4);
		Play(0.1f);
		var car = sp.clone;
		var drive = car.GetComponent<Drivetrain>();
		car.transform.position = new Vector3(70, 0, 70);
		car.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 20);
		(drive.rpm, drive.gear) = (4000, 3);
		// Restart puts the car at the start point plus Lift and zeroes its velocity. It stops the
		// game on every controller except the network one and resets the drivetrain to 1000 rpm in
		// gear 0.
		sp.Restart();
		Assert.Equal((sp.respawnPosition[2].transform.position + Lift, Vector3.zero), (car.transform.position, car.GetComponent<Rigidbody>().velocity));
		Assert.DoesNotContain(car.GetComponents<CarController>(), c => c.gameStarted && !(c is PhotonCarConroller));
		Assert.Equal((1000f, 0), (drive.rpm, drive.gear));
	}

	[Fact]
	public void J08_CopThrowsSpikesWhenFastAndBlocksWhenSlow()
	{
		// The blocks maximum is keyed by prefab name and skin; here skin 5 is the one selected for
		// slot 0.
		ObscuredPrefs.SetInt("selectedSkin0", 5);
		ObscuredPrefs.SetInt(GameScene.CarPrefab + "5blockmax", 2);
		var sp = Session(5);
		var (tools, body) = (UI.playerSpikesBlock, sp.clone.GetComponent<Rigidbody>());
		int Count(string name) => UnityEngine.Object.FindObjectsOfType<BoxCollider>().Count(c => c.name == name);
		// Above 5 m/s the cop throws spikes, and with only one set the second throw adds nothing.
		body.velocity = new Vector3(0, 0, 10);
		Play(0.1f);
		Assert.True(sp.clone.GetComponent<LerpCar>().isCop && tools.speedMore5);
		sp.ThrowSpikes();
		sp.ThrowSpikes();
		Assert.Equal((1, 0), (Count("Spikes(Clone)"), tools.spikesCount));
		// Stopped, the same call drops a block behind the car instead.
		body.velocity = Vector3.zero;
		Play(0.1f);
		// A collider on layer 18 placed 3.5 m behind keeps the block from being placed, so the
		// count stays 2 until that collider is gone.
		var other = new GameObject("otherCar", typeof(BoxCollider)) { layer = 18 };
		// Layer 0 is outside the mask 266240: it never blocks.
		new GameObject("wall", typeof(BoxCollider)).transform.position = other.transform.position = sp.clone.transform.position - sp.clone.transform.forward * 3.5f;
		sp.ThrowSpikes();
		Assert.Equal((0, 2), (Count("Block(Clone)"), tools.blocksCount));
		UnityEngine.Object.Destroy(other);
		sp.ThrowSpikes();
		Assert.Equal((1, 1), (Count("Block(Clone)"), tools.blocksCount));
		// Spikes come back within 125 s, but the used block only between 125 and 185 s.
		Play(125, 0.1f);
		Assert.Equal((1, 1), (tools.spikesCount, tools.blocksCount));
		Play(60, 0.1f);
		Assert.Equal(2, tools.blocksCount);
	}

	[Fact]
	public void J09_PointsMenuOpacityTcsAndSiren()
	{
		// Opacity 0 gives the points display an alpha of 0.004 rather than fully clear.
		ObscuredPrefs.SetInt("opacity", 0);
		// A handle of 15 goes with a rear sideways grip of 1.15 while TCS is on; with TCS off the
		// grip is 1.
		var sp = Session(1, handle: 15);
		var car = sp.clone;
		var tcs = UI.pointsMenu.tcsBtn.GetComponent<UISprite>();
		Assert.Equal(0.004f, UI.points.color.a);
		// The network controller is left out of the TCS and ESP checks.
		Assert.All(car.GetComponents<CarController>().Where(c => !(c is PhotonCarConroller)), c => Assert.True(c.TCS && c.ESP));
		Assert.Equal((1.15f, "TCSOn"), ((float)Math.Round(car.GetComponent<Axles>().rearAxle.rightWheel.sidewaysGripFactor, 4), tcs.spriteName));
		sp.SwitchTCS();
		Assert.DoesNotContain(car.GetComponents<CarController>(), c => c.TCS || c.ESP);
		Assert.Equal((1f, "TCSOff"), (car.GetComponent<Axles>().frontAxle.leftWheel.sidewaysGripFactor, tcs.spriteName));
		// Opening and closing the menu play its animations. On close, the points display keeps the
		// alpha it was given for about a second, then returns to the opacity pref's 0.004.
		sp.SwitchPointsMenu();
		Assert.True(UI.pointsMenu.menuAnimation.IsPlaying("menuOpen"));
		UI.points.color = Color.white;
		Play(1.1f);
		sp.SwitchPointsMenu();
		Assert.True(UI.pointsMenu.menuAnimation.IsPlaying("menuClose"));
		Play(0.9f);
		Assert.Equal(1f, UI.points.color.a);
		Play(0.2f);
		Assert.Equal(0.004f, UI.points.color.a);
		// Turning the siren on sets the flag on the local car and sends a buffered PoliceSiren
		// RPC, which later joiners also receive.
		sp.SwitchPoliceSiren();
		Assert.True(car.GetComponent<LerpCar>().policeSirenOn);
		Assert.Contains(PhotonServer.SentRpcs, r => r.Method == "PoliceSiren" && r.Target == PhotonTargets.AllBuffered);
	}

	/// <summary>
	/// A null value runs the whole VK chain, while naming a method makes that request fail.
	/// </summary>
	[Theory]
	[InlineData(null)]
	[InlineData("photos.saveWallPhoto")]
	public void J10_ScreenshotPreviewAndVkPostChain(string failing)
	{
		(Screen.width, Screen.height) = (1920, 1080);
		var sp = Session(4);
		var shot = new Texture2D(8, 8);
		sp.NewScreenshot(shot);
		// The preview is 540 wide at the screen's aspect: 540 × 1080 / 1920 = 303.75, cut to 303.
		Assert.Equal((540, 303), (UI.screenshotTexture.width, UI.screenshotTexture.height));
		Assert.True(UI.newScreenshot.activeSelf);
		VkApi.FailNext = failing;
		sp.PostVK();
		Frame();
		// A full chain makes four requests and hides the preview; failing at saveWallPhoto stops
		// after the third request and leaves the preview shown.
		Assert.Equal(failing == null ? 4 : 3, VkApi.Requests.Count);
		Assert.Equal(failing != null, UI.newScreenshot.activeSelf);
		if (failing == null)
			Assert.Equal(shot.EncodeToJPG(), VkApi.WallPosts.Single().photo);
	}

	// A room (freeplay unless said) with a remote player Bob; close room hidden as in the scene.
	static void JoinWithBob(int mode = 4)
	{
		// Logged in with a matching PlayFabId, so the local player is listed under the id me.
		LogIn("me");
		ObscuredPrefs.SetString("PlayFabId", "me");
		Session(mode);
		// Hidden here so that the moderator test can see the dialog turn it on.
		UI.closeRoomButton.gameObject.SetActive(false);
		PhotonNetwork.player.UserId = "me";
		// Bob gets a turbo property and a car 30 m away, and 0.2 s of play lets the lists pick him
		// up.
		var bob = PhotonServer.AddPlayer("Bob", new Hashtable { { "turbo", false } });
		bob.UserId = "bob";
		PhotonServer.InstantiateFor(bob, GameScene.CarPrefab, new Vector3(30, 0.5f, 0), Quaternion.identity);
		Play(0.2f);
	}

	// Clicks the player's row in the chat panel's player list.
	static void ClickRow(string id)
	{
		// Opening the chat builds the player rows; Single fails if the id has no row or more than
		// one.
		FreeplayView.instance.OpenChat();
		Click(UI.gridFrags.GetComponentsInChildren<PlayerName>().Single(r => r.playerID == id));
	}

	/// <summary>
	/// Sends OnClick straight to the object, as a UI click would.
	/// </summary>
	static void Click(Component button) => button.gameObject.SendMessage("OnClick");

	/// <summary>
	/// Messages in the room's public chat channel, used to check what the client posted.
	/// </summary>
	static object[] Chat() => PhotonChat.Instance.chatClient.PublicChannels["room"].Messages.ToArray();

	[Fact]
	public void J11_PlayerRowOpensFriendDialogWithClaimAndModeratorTools()
	{
		JoinWithBob();
		// Clicking your own row opens no dialog.
		ClickRow("me");
		Assert.False(UI.friendAdd.activeSelf);
		ClickRow("bob");
		Assert.Equal((true, "Add to friends: Bob?"), (UI.friendAdd.activeSelf, UI.friendAddName.text));
		// Without 100 total wins the claim button is disabled, and without moderator rights the
		// ban button is hidden.
		Assert.False(UI.openClaimButton.isEnabled || UI.banUserButton.gameObject.activeSelf);
		// Both prefs are set after joining, and clicking Bob's row again is enough for the dialog
		// to show the tools.
		ObscuredPrefs.SetInt("totalwins", 100);
		ObscuredPrefs.SetBool("isModerator", true);
		ClickRow("bob");
		Assert.True(UI.openClaimButton.isEnabled && UI.banUserButton.gameObject.activeSelf && UI.closeRoomButton.gameObject.activeSelf);
		// Adding a friend posts an announcement to room chat on the next frame, and a second add
		// finds Bob already a friend.
		Click(UI.friendAddButton);
		Assert.Equal(new[] { "bob" }, Friends);
		Frame();
		Assert.Contains("I added a new friend: Bob", Chat());
		Click(UI.friendAddButton);
		Assert.Equal("You are already friends.", UI.friendAddName.text);
	}

	/// <summary>
	/// In mode 2 the row comes from the players menu, and even a moderator gets no close-room
	/// button there.
	/// </summary>
	[Fact]
	public void PlayersMenu_CrownRowOpensDialogWithoutCloseRoom()
	{
		ObscuredPrefs.SetBool("isModerator", true);
		JoinWithBob(2);
		Click(UI.playerList.playerLables.First(r => r.GetComponent<PlayerName>().playerID == "bob").name);
		Assert.Equal((true, true, false), (UI.friendAdd.activeSelf, UI.banUserButton.gameObject.activeSelf, UI.closeRoomButton.gameObject.activeSelf));
	}

	[Fact]
	public void PlayersMenu_BanAndClaimKickThroughModeView()
	{
		JoinWithBob();
		ObscuredPrefs.SetBool("isModerator", true);
		ClickRow("bob");
		// A BanPlayer answer of ban true posts the ban to chat and kicks Bob through a KickBan RPC
		// on FreeplayView's PhotonView, aimed at his user id.
		OnCloudScript("BanPlayer", p => "{\"ban\":true}");
		Click(UI.banUserButton);
		Frame();
		Assert.Contains("Player banned: Bob", Chat());
		var kick = PhotonServer.SentRpcs.Single(r => r.Method == "KickBan");
		Assert.Equal(("bob", FreeplayView.instance.photonView), (kick.Receiver.UserId, kick.View));
		ClickRow("bob");
		// OpenClaimMenu swaps the friend dialog for the claim dialog.
		CarSpawner.instance.OpenClaimMenu();
		Assert.Equal((true, false), (UI.claimAdd.activeSelf, UI.friendAdd.activeSelf));
		// A claim answered with claim true only reports it as sent and closes the dialog. One
		// answered with ban true also kicks, making two KickBan RPCs in all.
		OnCloudScript("Claim", p => "{\"ban\":false,\"claim\":true}");
		Click(UI.claimAddButton);
		Assert.Equal(("The complaint has been sent.", false), (UI.friendAddName.text, UI.claimAdd.activeSelf));
		OnCloudScript("Claim", p => "{\"ban\":true}");
		Click(UI.claimAddButton);
		Assert.Equal("The player has been banned.", UI.friendAddName.text);
		Assert.Equal(2, PhotonServer.SentRpcs.Count(r => r.Method == "KickBan"));
	}

	[Theory]
	[InlineData(PlayFabErrorCode.AccountBanned, false)]
	[InlineData(PlayFabErrorCode.NameNotAvailable, false)]
	[InlineData(PlayFabErrorCode.InvalidSignature, false)]
	[InlineData(PlayFabErrorCode.ServiceUnavailable, true)]
	public void PlayersMenu_AccountErrorsDisconnectPhotonAndChat(PlayFabErrorCode code, bool stays)
	{
		JoinWithBob();
		ClickRow("bob");
		// The next cloud call fails with this code: ban, name and signature errors disconnect both
		// Photon and chat, while a service outage leaves both connected.
		FailNext(code);
		Click(UI.friendAddButton);
		Frame();
		Assert.Equal((stays, stays), (PhotonNetwork.connected, PhotonChat.Instance.chatClient.CanChat));
	}
}
