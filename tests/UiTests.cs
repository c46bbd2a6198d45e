/*
 * Checks the game's small UI behaviours one component at a time. Each test builds bare GameObjects
 * with Make or Hidden, wires the fields the component needs, then drives frames or play time
 * through EngineHost and checks labels, active flags, prefs, ads and cloud calls. Hidden objects
 * start inactive, so a test sees the component switch them on. Some engine state survives
 * EngineHost.Clear between tests, so the dispatcher and settings tests reset it first, and the
 * detector test reroutes the console and restores it in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using AppodealAds.Unity.Api;
using CodeStage.AntiCheat.Detectors;
using CodeStage.AntiCheat.ObscuredTypes;
using PlayFab;
using UnionAssets.FLE;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class UiTests : GameTest
{
	/// <summary>
	/// Creates a GameObject holding one T and returns that component; the name defaults to the
	/// type's name.
	/// </summary>
	static T Make<T>(string name = null) where T : Component
	{
		return new GameObject(name ?? typeof(T).Name, typeof(T)).GetComponent<T>();
	}

	static GameObject Hidden(string name)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	/// <summary>
	/// Converts a 0–255 grey to a Color, so 233 gives about 0.914 on each channel.
	/// </summary>
	static Color Grey(float v)
	{
		return new Color(v / 255f, v / 255f, v / 255f);
	}

	[Fact]
	public void J44_PopupsTimersAndLabels()
	{
		var am = Make<AnimationManager>();
		am.popUp = Hidden("popUp");
		am.popUpText = Make<UILabel>();
		// The static instance is am, made just before, so both calls drive the same popup.
		AnimationManager.instance.ShowPopUpMessage("a", 1f);
		EngineHost.Play(0.6f);
		// The second message at 0.6 s restarts the 1 s timer: 1.2 s after the first message it
		// still shows, and 1.7 s after, it is gone.
		am.ShowPopUpMessage("b", 1f);
		EngineHost.Play(0.6f);
		Assert.True(am.popUp.activeSelf);
		Assert.Equal("b", am.popUpText.text);
		EngineHost.Play(0.5f);
		Assert.False(am.popUp.activeSelf);

		var clan = Make<ClanError>();
		clan.errorMenu = Hidden("errorMenu");
		clan.errorMsg = Make<UILabel>();
		// The error key is looked up to its English text, and the menu stays up for 2 s.
		clan.ShowError("ClaimNotSent");
		Assert.Equal("The complaint was not sent.", clan.errorMsg.text);
		EngineHost.Play(1.9f);
		Assert.True(clan.errorMenu.activeSelf);
		EngineHost.Play(0.2f);
		Assert.False(clan.errorMenu.activeSelf);

		// manualHeight follows the aspect: 1024 × 768 gives 864 on the first frame, and 1920 ×
		// 1080 gives 720 when SetAspectRatio runs again.
		Screen.width = 1024;
		Screen.height = 768;
		var root = new GameObject("UI Root", typeof(UIRoot), typeof(AspectRatioUI));
		EngineHost.Frame();
		Assert.Equal(864, root.GetComponent<UIRoot>().manualHeight);
		Screen.width = 1920;
		Screen.height = 1080;
		root.GetComponent<AspectRatioUI>().SetAspectRatio();
		Assert.Equal(720, root.GetComponent<UIRoot>().manualHeight);

		// Money shows the stored rcount on its first frame and reports it as a score.
		ObscuredPrefs.SetInt("rcount", 250);
		var money = Make<Money>();
		money.rubli = Make<UILabel>();
		EngineHost.Frame();
		Assert.Equal("250", money.rubli.text);
		Assert.Equal(new long[] { 250 }, Social.ReportedScores);

		// Enable and Disable tint both the label and the background, 233 grey when on and 166 when
		// off.
		var button = new GameObject("tab", typeof(UILabel), typeof(LeaderboardButton)).GetComponent<LeaderboardButton>();
		button.background = Make<UISprite>();
		button.Enable();
		Assert.Equal(Grey(233), button.GetComponent<UILabel>().color);
		Assert.Equal(Grey(233), button.background.color);
		button.Disable();
		Assert.Equal(Grey(166), button.GetComponent<UILabel>().color);
		Assert.Equal(Grey(166), button.background.color);

		var row = Make<LeaderboardPlayer>();
		row.background = Make<UISprite>();
		// MyPlayer marks your own leaderboard row with the BG_active sprite.
		row.MyPlayer();
		Assert.Equal("BG_active", row.background.spriteName);
	}

	[Fact]
	public void J44_AdTimerCountsDownThenOffersAdvert()
	{
		var timer = new GameObject("adTimer", typeof(UILabel), typeof(AdTimer)).GetComponent<AdTimer>();
		var label = timer.GetComponent<UILabel>();
		timer.VK = Hidden("VK");
		timer.advert = new GameObject("advert");
		// An ad 50 minutes back leaves just under 10 of the 60 minutes, so the label reads the
		// AdTimer text followed by 9:ss.
		ObscuredPrefs.SetLong("adBinary", DateTime.Now.AddMinutes(-50).ToBinary());
		EngineHost.Frame();
		Assert.Matches("^" + Localization.Get("AdTimer") + @"9:\d\d?$", label.text);
		Assert.False(timer.advert.activeSelf);

		// While VK is shown, the label is cleared.
		timer.VK.SetActive(true);
		EngineHost.Frame();
		Assert.Equal("", label.text);

		timer.VK.SetActive(false);
		// At 60 minutes the advert is offered and the timer hides its own object.
		ObscuredPrefs.SetLong("adBinary", DateTime.Now.AddMinutes(-60).ToBinary());
		EngineHost.Frame();
		Assert.Equal("", label.text);
		Assert.True(timer.advert.activeSelf);
		Assert.False(timer.gameObject.activeSelf);
	}

	[Fact]
	public void J44_OfferCountsDownToZero()
	{
		var offer = Make<Offer>();
		offer.timer = Make<UILabel>();
		// 3725.5 s is 1 h 2 min 5.5 s; the fraction is dropped, giving 1:02:05.
		offer.timeLeft = 3725.5f;
		EngineHost.FixedStep();
		Assert.Equal("1:02:05", offer.timer.text);
		EngineHost.Play(1f);
		Assert.Equal("1:02:04", offer.timer.text);
		// Playing 0.1 s with 0.03 s left would go below zero, but timeLeft stops at 0.
		offer.timeLeft = 0.03f;
		EngineHost.Play(0.1f);
		Assert.Equal(0f, offer.timeLeft);
		Assert.Equal("0:00:00", offer.timer.text);
	}

	[Fact]
	public void J45_PauseResumeGarageAndReload()
	{
		var pause = Make<PauseController>();
		pause.menu = Hidden("menu");
		pause.controller = new GameObject("controller");
		pause.waypoint = new GameObject("waypoint");
		// Pausing freezes time, shows the menu and hides the controls and the waypoint; resuming
		// reverses all three.
		pause.PauseSetActive();
		Assert.Equal(0f, Time.timeScale);
		Assert.True(pause.menu.activeSelf);
		Assert.False(pause.controller.activeSelf || pause.waypoint.activeSelf);
		pause.PauseSetDeActive();
		Assert.Equal(1f, Time.timeScale);
		Assert.False(pause.menu.activeSelf);
		Assert.True(pause.controller.activeSelf && pause.waypoint.activeSelf);

		SceneManager.buildScenes = new[] { "Menu", "Garage", "Race" };
		// Race becomes the active scene at build index 2 of the three listed.
		SceneManager.SetActiveSceneForHost("Race", 2);
		pause.PauseSetActive();
		// Loading the garage from pause first restores a time scale of 1 so the fade can run. Half
		// way, at 0.5 s, the fader is at 0.5 and the race is still loaded.
		pause.LoadGarageLevel();
		Assert.Equal(1f, Time.timeScale);
		EngineHost.Frame(0.5f);
		Assert.Equal(0.5f, EasyFader.current.a, 3);
		Assert.Equal("Race", SceneManager.GetActiveScene().name);
		Assert.Empty(Appodeal.Shows);
		// After 1.1 s the garage is loaded, the pause controller is gone with the old scene and
		// one interstitial is shown.
		EngineHost.Frame(0.6f);
		Assert.Equal("Garage", SceneManager.GetActiveScene().name);
		Assert.False(pause);
		Assert.Equal(Appodeal.INTERSTITIAL, Assert.Single(Appodeal.Shows).AdType);

		Appodeal.Shows.Clear();
		SceneManager.SetActiveSceneForHost("Race", 2);
		pause = Make<PauseController>();
		int loads = 0;
		SceneManager.sceneLoaded += (s, m) => loads++;
		// Reload uses the same 1.1 s fade, reloads build index 2 once and shows no ad.
		pause.ReloadThisLevel();
		EngineHost.Frame(0.5f);
		Assert.Equal(0, loads);
		EngineHost.Frame(0.6f);
		Assert.Equal(1, loads);
		Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
		Assert.Equal("Race", SceneManager.GetActiveScene().name);
		Assert.False(pause);
		Assert.Empty(Appodeal.Shows);
	}

	/// <summary>
	/// Registers tracks of 2 s each (2000 samples at 1000 Hz) and builds a MusicRandom over their
	/// names, with the music pref set first.
	/// </summary>
	static MusicRandom Music(int pref, int tracks = 5)
	{
		ObscuredPrefs.SetInt("music", pref);
		for (int i = 0; i < tracks; i++)
			Resources.Register("track" + i, AudioClip.Create("track" + i, 2000, 1, 1000, false));
		var m = new GameObject("music" + pref, typeof(AudioSource), typeof(MusicRandom)).GetComponent<MusicRandom>();
		m.trackNames = Enumerable.Range(0, tracks).Select(i => "track" + i).ToArray();
		return m;
	}

	[Fact]
	public void J46_MusicByPrefsShuffledFadedAndWrapping()
	{
		// Pref 1 disables the player but keeps the listener at full volume; pref 0 also mutes the
		// listener.
		var stopped = Music(1);
		EngineHost.Frame();
		Assert.False(stopped.enabled);
		Assert.Equal(1f, AudioListener.volume);
		var muted = Music(0);
		EngineHost.Frame();
		Assert.False(muted.enabled);
		Assert.Equal(0f, AudioListener.volume);
		Assert.False(muted.GetComponent<AudioSource>().isPlaying || stopped.GetComponent<AudioSource>().isPlaying);

		var m = Music(2);
		var src = m.GetComponent<AudioSource>();
		EngineHost.Frame(0.1f);
		// The names are shuffled on start, so they no longer match the order they were registered
		// in.
		Assert.NotEqual(Enumerable.Range(0, 5).Select(i => "track" + i), m.trackNames);
		Assert.True(m.playing && src.isPlaying);
		// Playback starts at volume 0 and fades in.
		Assert.Equal(0f, src.volume, 3);
		int first = Array.IndexOf(m.trackNames, src.clip.name);
		var played = new System.Collections.Generic.List<string> { src.clip.name };
		for (int i = 0; i < 120; i++)
		{
			EngineHost.Frame(0.1f);
			if (src.clip.name != played.Last())
				played.Add(src.clip.name);
			// At 35 frames after the first, the volume is half way through a 7 s fade up to 0.55.
			if (i == 34)
				Assert.Equal(0.55f * 3.5f / 7f, src.volume, 0.005f);
		}
		Assert.InRange(src.volume, 0.54f, 0.55f);
		// 12 s of 2 s tracks play more than five of them, each the next name in the shuffled list,
		// wrapping from the last name to the first.
		Assert.Equal(Enumerable.Range(0, played.Count).Select(i => m.trackNames[(first + i) % 5]), played);
		Assert.True(played.Count > 5);
	}

	[Fact]
	public void J46_MusicFollowsCarSpeed()
	{
		// With one track and a spawned car, the music waits until the car moves. Once the car
		// stops, the music holds full volume for 9.5 s, then fades out over about 8 s.
		var scene = Spawn(4);
		var m = Music(2, 1);
		var src = m.GetComponent<AudioSource>();
		var body = scene.Car.GetComponent<Rigidbody>();
		EngineHost.Play(1, 0.1f);
		Assert.False(m.playing || src.isPlaying);
		body.velocity = new Vector3(0, 0, 8);
		EngineHost.Play(8, 0.1f);
		Assert.True(m.playing && src.isPlaying);
		Assert.InRange(src.volume, 0.54f, 0.55f);
		body.velocity = Vector3.zero;
		EngineHost.Play(9.5f, 0.1f);
		Assert.Equal(0.55f, src.volume);
		EngineHost.Play(4, 0.1f);
		Assert.False(m.playing);
		Assert.InRange(src.volume, 0.25f, 0.3f);
		EngineHost.Play(4, 0.1f);
		Assert.True(src.volume < 0.01f);
	}

	[Fact]
	public void J47_ModeObjectsPingSilenceX2AndRules()
	{
		var scene = GameScene.Build(4);
		var mc = scene.carManager.GetComponent<ModeController>();
		GameObject mine = Hidden("mine"), other = Hidden("other");
		// Only the GameMode whose modeID matches the scene's mode 4 has its objects turned on when
		// the room is joined.
		mc.modes = new[] { new ModeController.GameMode { modeID = 4, GO = new[] { mine } }, new ModeController.GameMode { modeID = 3, GO = new[] { other } } };
		scene.Join();
		// The icon follows a timer rather than each frame. At ping 100 it shows at once and hides
		// within 2.1 s. Set to 400 at 2.1 s, it shows by 6 s and hides 0.2 s later, and at 500 it
		// is up after 10 s. Each band has its own colour.
		PhotonServer.Ping = 100;
		EngineHost.Frame();
		Assert.True(mine.activeSelf);
		Assert.False(other.activeSelf);

		var icon = UIObject.instance.pingIcon;
		Assert.True(icon.activeSelf);
		Assert.Equal(new Color(40f / 255f, 165f / 255f, 40f / 255f), icon.GetComponent<UISprite>().color);
		EngineHost.Play(2.1f);
		Assert.False(icon.activeSelf);
		PhotonServer.Ping = 400;
		EngineHost.Play(3.9f);
		Assert.True(icon.activeSelf);
		Assert.Equal(new Color(195f / 255f, 169f / 255f, 47f / 255f), icon.GetComponent<UISprite>().color);
		EngineHost.Play(0.2f);
		Assert.False(icon.activeSelf);
		PhotonServer.Ping = 500;
		EngineHost.Play(10);
		Assert.True(icon.activeSelf);
		Assert.Equal(new Color(195f / 255f, 47f / 255f, 47f / 255f), icon.GetComponent<UISprite>().color);

		UIObject.instance.rulesMenu.SetActive(true);
		mc.CloseRules();
		Assert.False(UIObject.instance.rulesMenu.activeSelf);

		UIObject.instance.x2.SetActive(true);
		// The 50 is the reward being doubled, so with rcount at 100 a logged-in AddX2 makes 150.
		mc.money = 50;
		ObscuredPrefs.SetInt("rcount", 100);
		// The ad network's finish callback alone (the stand-in's show also calls Shown, which hides x2 by itself).
		mc.onRewardedVideoFinished(1, "default");
		EngineHost.Frame();
		Assert.True(UIObject.instance.x2.activeSelf);
		// Only the x2 placement hides the button, and without a login it neither changes rcount
		// nor makes a cloud call.
		mc.onRewardedVideoFinished(1, "x2");
		EngineHost.Frame();
		Assert.False(UIObject.instance.x2.activeSelf);
		Assert.Equal(100, ObscuredPrefs.GetInt("rcount"));
		Assert.Empty(PlayFabBackend.CloudCalls);

		PlayFabBackend.LogIn("me");
		// Logged in, AddX2 shows the rewarded ad with placement x2, adds the 50 locally and posts
		// them as back 50 to the X2 cloud function.
		mc.AddX2();
		Assert.Equal("x2", Assert.Single(Appodeal.Shows).Placement);
		Assert.Equal(150, ObscuredPrefs.GetInt("rcount"));
		var call = Assert.Single(PlayFabBackend.CloudCalls);
		Assert.Equal("X2", call.FunctionName);
		Assert.Equal("{\"back\":50}", call.ParameterJson);

		// With the server silent, the client still counts as connected at 14.5 s and is
		// disconnected by 15.5 s.
		PhotonServer.Silent = true;
		EngineHost.Play(14.5f);
		Assert.True(PhotonNetwork.connected);
		EngineHost.Play(1);
		Assert.False(PhotonNetwork.connected);
	}

	[Fact]
	public void J47_OfflineLeavesModeObjectsOff()
	{
		// Offline mode joins a room at once but turns no mode objects on.
		var scene = GameScene.Build(4);
		var mine = Hidden("mine");
		scene.carManager.GetComponent<ModeController>().modes = new[] { new ModeController.GameMode { modeID = 4, GO = new[] { mine } } };
		PhotonNetwork.offlineMode = true;
		scene.Join();
		EngineHost.Frame();
		Assert.True(PhotonNetwork.inRoom);
		Assert.False(mine.activeSelf);
		// No server talks to an offline room, and its silence doesn't end it.
		EngineHost.Play(16);
		Assert.True(PhotonNetwork.inRoom);
	}

	[Fact]
	public void J49_DispatcherCreatedOnUseAndKeepsListenersAcrossLoads()
	{
		// The static "created" flag outlives the host's Clear between tests; a fresh run starts without it.
		typeof(DispatcherSystem).GetField("isCreate", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		Assert.Null(Object.FindObjectOfType<DispatcherSystem>());
		object data = "none";
		int plain = 0;
		// The first AddEventListener creates the dispatcher's GameObject, which the scene load
		// below keeps.
		DispatcherSystem.AddEventListener("data", (CEvent e) => data = e.data);
		DispatcherSystem.AddEventListener("plain", () => plain++);
		var ds = Object.FindObjectOfType<DispatcherSystem>();
		Assert.NotNull(ds);
		SceneManager.LoadScene("Garage");
		Assert.True(ds);
		DispatcherSystem.Dispatch("data", "hi");
		Assert.Equal("hi", data);
		// Dispatch without data hands the listener a null data field.
		DispatcherSystem.Dispatch("data");
		Assert.Null(data);
		DispatcherSystem.Dispatch("plain");
		Assert.Equal(1, plain);
		// Only one dispatcher exists after the listeners and the scene load.
		Assert.Same(ds, Assert.Single(Object.FindObjectsOfType<DispatcherSystem>()));
		// ClearEvents drops both kinds of listener, so neither dispatch reaches them.
		DispatcherSystem.ClearEvents();
		DispatcherSystem.Dispatch("plain");
		DispatcherSystem.Dispatch("data", "again");
		Assert.Equal(1, plain);
		Assert.Null(data);
	}

	/// <summary>
	/// Adds a HackDetector and a GGDetector whose vars sum to 1 + 2 + 3 = 6, checked against
	/// fixSum.
	/// </summary>
	static GGDetector Detectors(float fixSum)
	{
		var go = new GameObject("AntiCheat", typeof(HackDetector));
		var gg = go.AddComponent<GGDetector>();
		gg.vars = new[] { 1f, 2f, 3f };
		gg.fixSum = fixSum;
		return gg;
	}

	[Fact]
	public void J50_DetectionsPrintAndQuit()
	{
		// The detectors print to the console; the StringWriter captures that output, and finally
		// restores the real console even when an assert fails.
		var log = new StringWriter();
		var console = Console.Out;
		Console.SetOut(log);
		try
		{
			// A sum of 6 matches fixSum, so both detectors run and nothing quits.
			var gg = Detectors(6);
			EngineHost.Frame();
			Assert.True(SpeedHackDetector.IsRunning && WallHackDetector.IsRunning);
			Assert.Equal(0, Application.QuitCalled);
			// Changing vars[1] to 5 makes the sum 9, so the next frame quits and the log names
			// SpeedHack.
			gg.vars[1] = 5;
			EngineHost.Frame();
			Assert.Equal(1, Application.QuitCalled);
			Assert.Contains("SpeedHack", log.ToString());
			// A wall hack detection quits again and logs WallHack.
			WallHackDetector.RaiseDetection();
			Assert.Equal(2, Application.QuitCalled);
			Assert.Contains("WallHack", log.ToString());

			EngineHost.Clear();
			// Clear resets the quit count, and fixSum 7 against the sum 6 quits once.
			Detectors(7);
			EngineHost.Frame();
			Assert.Equal(1, Application.QuitCalled);

			// Honest values whose float sum is off by more than the small sums' tolerance.
			EngineHost.Clear();
			Detectors(37.1f).vars = new[] { 30.1f, 6.3f, 0.7f };
			EngineHost.Frame();
			Assert.Equal(0, Application.QuitCalled);
		}
		finally
		{
			Console.SetOut(console);
		}
	}

	[Fact]
	public void J51_RROSettingsLoadedOnceAndCached()
	{
		// An asset cached by an earlier test outlives the host's Clear: unload it first.
		var stale = RROSettings.Instance;
		if (stale)
			Object.DestroyImmediate(stale);
		Assert.Null(RROSettings.Instance);
		var asset = ScriptableObject.CreateInstance<RROSettings>();
		Resources.Register("RROSettings", asset);
		// The first read loads the registered asset, and later reads return that cached asset even
		// after another one is registered.
		Assert.Same(asset, RROSettings.Instance);
		Resources.Register("RROSettings", ScriptableObject.CreateInstance<RROSettings>());
		Assert.Same(asset, RROSettings.Instance);
	}
}
