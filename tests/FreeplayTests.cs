/*
 * Exercises the freeplay modes through a simulated engine, Photon server and PlayFab backend: coin
 * spawning and pickup, the cop chase and bust, bandit speeding and fuel, idle disconnect, the
 * offline point, countDown and drift runs, and room chat. Each test builds a scene with GameScene,
 * joins it, then moves time on with EngineHost.Frame or EngineHost.Play, so every assertion reads
 * state after a known amount of simulated time. ObscuredPrefs values set before the scene is built
 * choose the own car and skin. Remote players come from PhotonServer, and outgoing RPCs are
 * checked in PhotonServer.SentRpcs. Chat tests add a second ChatClient whose listener ignores
 * every callback.
 */
using System;
using System.Linq;
using System.Reflection;
using CodeStage.AntiCheat.ObscuredTypes;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;
using PlayFab;
using UnityEngine;
using Xunit;

public class FreeplayTests : GameTest
{
	/// <summary>
	/// Builds a scene with car 0 and either skin 5 or skin 0. The prefs are written before Build so
	/// the scene starts with that choice, and one frame after Join lets the spawned objects run
	/// their first update.
	/// </summary>
	static GameScene Enter(int mode, bool cop = false)
	{
		ObscuredPrefs.SetInt("selectedCar", 0);
		ObscuredPrefs.SetInt("selectedSkin0", cop ? 5 : 0);
		var s = GameScene.Build(mode);
		s.Join();
		EngineHost.Frame();
		return s;
	}

	// A remote player's car; skin 5 of car 0 is a police livery.
	static LerpCar Remote(string nick, bool cop)
	{
		// The remote player's custom properties carry its skin and turbo flag, and its car is
		// spawned 30 units along z from the origin.
		var p = PhotonServer.AddPlayer(nick, new Hashtable { { "skin", cop ? 5 : 0 }, { "turbo", false } });
		var car = PhotonServer.InstantiateFor(p, GameScene.CarPrefab, new Vector3(0, 0.5f, 30), Quaternion.identity);
		EngineHost.Frame();
		return car.GetComponent<LerpCar>();
	}

	// Drives the own car at a steady speed, wheels on the ground, back at its start every second.
	static void Drive(GameScene s, float seconds, float velocity)
	{
		// Runs seconds × 50 steps of 0.02 s each, so 9.1 s is 455 steps. Velocity is set again on
		// every step so the speed stays the same whatever the physics step did to it. Snapping
		// back every 50 steps, at ground height, keeps the car near its start however long it
		// drives.
		var rb = s.Car.GetComponent<Rigidbody>();
		Vector3 start = s.Car.transform.position;
		start.y = 0;
		for (int i = 0; i < seconds * 50; i++)
		{
			if (i % 50 == 0)
				s.Car.transform.position = start;
			rb.velocity = new Vector3(0, 0, velocity);
			EngineHost.Play(0.02f);
		}
	}

	static FreeplayLable Label => UIObject.instance.freeplayLable;

	// Another map's or mode's config, with one spawn and its objects off.
	static FreeplayView.MapConfig Decoy(int map, int mode)
	{
		// The spawn child gives the config one spawn point, and its object starts inactive so a
		// test can see whether joining switched it on.
		var group = new GameObject("decoy");
		new GameObject("spawn").transform.parent = group.transform;
		var go = new GameObject("objects");
		go.SetActive(false);
		return new FreeplayView.MapConfig { mapID = map, modeID = mode, spawnGroup = group.transform, GO = new[] { go } };
	}

	[Fact]
	public void J17_CoinSpawnsOnTimerAndPickupPaysScoreAndMoney()
	{
		PlayFabBackend.LogIn("me");
		var s = GameScene.Build(4);
		var v = s.view.GetComponent<FreeplayView>();
		var decoys = new[] { Decoy(1, 5), Decoy(2, 4) };
		// The decoys go after the existing configs, so v.maps[0] keeps its place and the test can
		// compare against its spawns.
		v.maps = v.maps.Concat(decoys).ToArray();
		s.Join();
		EngineHost.Frame();
		Assert.True(s.mapObjects.activeSelf);
		Assert.All(decoys, d => Assert.False(d.GO[0].activeSelf));
		// GetComponentsInChildren includes the group's own transform first, so Skip(1) leaves only
		// the spawn points.
		Assert.Equal(v.maps[0].spawnGroup.GetComponentsInChildren<Transform>().Skip(1), v.spawns);
		EngineHost.Play(29);
		Assert.False(v.coin.activeSelf);
		EngineHost.Play(1.5f);
		Assert.True(v.coin.activeSelf);
		// FindIndex returns -1 when no spawn matches, so the assertion fails both when the coin is
		// at no spawn and when it is at index 0.
		int first = Array.FindIndex(v.spawns, t => t.position == s.view.transform.position);
		Assert.True(first > 0);

		var bob = PhotonServer.AddPlayer("bob");
		// A player asking AskIfSpawned must get SpawnNewCoin addressed to that player alone,
		// carrying the index of the current spawn.
		PhotonServer.DeliverRpc(bob, v.photonView, "AskIfSpawned", bob);
		Assert.Contains(PhotonServer.SentRpcs, r => r.Method == "SpawnNewCoin" && r.Receiver == bob && (int)r.Args[0] == first);

		// Pickup is simulated by handing the own car's trigger collider to the coin object's
		// OnTriggerEnter.
		s.view.SendMessage("OnTriggerEnter", s.Car.GetComponent<LerpCar>().trigger);
		Assert.Equal("1", Label.score.text);
		Assert.Equal("700", Label.money.text);
		Assert.Equal(700, ObscuredPrefs.GetInt("rcount"));
		Assert.True(s.view.GetComponent<AudioSource>().isPlaying);
		Assert.False(v.coin.activeSelf);
		Assert.Contains(PhotonServer.SentRpcs, r => r.Method == "DisableCoin" && r.Target == PhotonTargets.All);

		// 60 s of timer since the spawn, 7/6 as fast with two players, at another spawn.
		EngineHost.Play(50);
		Assert.False(v.coin.activeSelf);
		// 60 s × 6/7 ≈ 51.4 s, which lies between the 50 s and 52 s marks.
		EngineHost.Play(2);
		Assert.True(v.coin.activeSelf);
		Assert.NotEqual(v.spawns[first].position, s.view.transform.position);
	}

	[Fact]
	public void LateJoinerAsksMasterAndGetsTheCoin()
	{
		var s = GameScene.Build(4);
		s.Join();
		var master = PhotonServer.AddPlayer("master");
		// Making another player master puts the local client in the late joiner's role, so after
		// 2.1 s it must have asked the master for the coin.
		PhotonNetwork.SetMasterClient(master);
		EngineHost.Play(2.1f);
		var v = FreeplayView.instance;
		Assert.Contains(PhotonServer.SentRpcs, r => r.Method == "AskIfSpawned" && r.Target == PhotonTargets.MasterClient);
		PhotonServer.DeliverRpc(master, v.photonView, "SpawnNewCoin", 3);
		Assert.True(v.coin.activeSelf);
		Assert.Equal(v.spawns[3].position, s.view.transform.position);
	}

	[Fact]
	public void PasswordRoomUnderFourPlayersStopsCoinTimer()
	{
		var s = GameScene.Build(4);
		s.Join();
		// With a password set, the local player plus a and b make three, and 60 s pass without a
		// coin. Adding c makes four, and the coin then shows within 21 s.
		PhotonNetwork.room.customProperties["pass"] = "1";
		PhotonServer.AddPlayer("a");
		PhotonServer.AddPlayer("b");
		EngineHost.Play(60);
		Assert.False(s.view.GetComponent<FreeplayView>().coin.activeSelf);
		PhotonServer.AddPlayer("c");
		EngineHost.Play(21);
		Assert.True(s.view.GetComponent<FreeplayView>().coin.activeSelf);
	}

	[Fact]
	public void J18_CopChaseContactBustsBanditForTimePointsAndMoney()
	{
		PlayFabBackend.LogIn("me");
		var s = Enter(5, cop: true);
		Assert.True(UIObject.instance.pointsMenu.sirenBtn.activeSelf);
		Assert.True(UIObject.instance.playerSpikesBlock.button.activeSelf);
		var bandit = Remote("bob", cop: false);
		Collider chase = s.Car.GetComponent<LerpCar>().triggerChase;
		bandit.trigger.SendMessage("OnTriggerEnter", chase);
		// Stays are sent one per frame, for up to 505 frames or until the bandit turns ghost. A
		// bust that needed more frames fails the assertion below.
		for (int i = 0; i < 505 && !bandit.isGhost; i++)
		{
			bandit.trigger.SendMessage("OnTriggerStay", chase);
			EngineHost.Frame();
		}
		Assert.True(bandit.isGhost);
		// One bust must give the bandit's owner in a Busted RPC to all, about 10 s of light
		// blinking, score 10, money 1200 and a cloud call named Cop, and must clear the collided
		// list.
		Assert.Contains(PhotonServer.SentRpcs, r => r.Method == "Busted" && r.Target == PhotonTargets.All && r.Args[0] == bandit.photonView.owner);
		Assert.Equal(10f, (float)bandit.carLight.blinkTime, 1);
		Assert.Equal("10", Label.score.text);
		Assert.Equal("1200", Label.money.text);
		Assert.Contains(PlayFabBackend.CloudCalls, c => c.FunctionName == "Cop");
		Assert.Empty(FreeplayView.instance.collidedCars);
		EngineHost.Play(10.1f);
		Assert.False(bandit.isGhost);
		OnlyPauseLeavesRoom(s.view);
	}

	[Fact]
	public void ChaseTimeCountsEveryCopAsAllOnlyOwnAsMineAndDecaysAfterContact()
	{
		var s = Enter(5, cop: true);
		var otherCop = Remote("cop", cop: true);
		var bandit = Remote("bob", cop: false);
		Collider mine = s.Car.GetComponent<LerpCar>().triggerChase;
		// Contact with the other cop's plain trigger is not a chase contact, so no entry is made.
		bandit.trigger.SendMessage("OnTriggerEnter", otherCop.trigger);
		Assert.Empty(FreeplayView.instance.collidedCars);
		foreach (var chase in new[] { otherCop.triggerChase, mine })
		{
			bandit.trigger.SendMessage("OnTriggerEnter", chase);
			// 100 stays add 2 s, so each stay counts 0.02 s here. Both cops' stays add up to 4 s
			// in timeAll, while only the own car's 2 s reach timeMy. The two contacts make
			// collided 2.
			for (int i = 0; i < 100; i++)
				bandit.trigger.SendMessage("OnTriggerStay", chase);
		}
		var c = FreeplayView.instance.collidedCars.Single();
		Assert.Same(bandit.photonView.owner, c.player);
		Assert.Equal(2, c.collided);
		Assert.Equal(4f, c.timeAll, 3);
		Assert.Equal(2f, c.timeMy, 3);
		bandit.trigger.SendMessage("OnTriggerExit", mine);
		// timeAll stays at 4 because the other cop is still in contact.
		EngineHost.Play(2);
		Assert.Equal(4f, c.timeAll, 3);
		bandit.trigger.SendMessage("OnTriggerExit", otherCop.triggerChase);
		EngineHost.Play(4);
		// With no contact left, both totals drop by 1 in 4 s. At that rate the remaining 3 s of
		// timeAll are gone within 12 s, so 13 more seconds empty the list.
		Assert.Equal(3f, c.timeAll, 1);
		Assert.Equal(1f, c.timeMy, 1);
		EngineHost.Play(13);
		Assert.Empty(FreeplayView.instance.collidedCars);
	}

	[Fact]
	public void BanditSpeedingScoresAndFuelDrainsRefillsAndCapsGear()
	{
		PlayFabBackend.LogIn("me");
		var s = Enter(5);
		Assert.False(UIObject.instance.pointsMenu.sirenBtn.activeSelf);
		Remote("cop", cop: true);
		var v = FreeplayView.instance;
		Transform bar = UIObject.instance.playerFuel.bar;
		// After 1 s at 40 the speedometer reads 100 and the speeding flag is set.
		Drive(s, 1, 40);
		Assert.Equal(100, (int)CarSpawner.instance.speed);
		Assert.True(CarSpawner.instance.speeding);
		// 10.1 s of speeding in total earns the first point, 300 money, one totalbandit count and
		// path object 1.
		Drive(s, 9.1f, 40);
		Assert.Equal("1", Label.score.text);
		Assert.Equal("300", Label.money.text);
		Assert.Equal(1, ObscuredPrefs.GetInt("totalbandit"));
		Assert.Equal(1, s.Car.GetComponent<LerpCar>().currentPathObj);
		// The next point takes 10 × 2 s.
		Drive(s, 19.7f, 40);
		Assert.Equal("1", Label.score.text);
		Drive(s, 0.5f, 40);
		Assert.Equal("2", Label.score.text);
		Assert.Equal("900", Label.money.text);
		// By now the car has driven 1 + 9.1 + 19.7 + 0.5 = 30.3 s, and the bar shows the share
		// left of a 70 s tank.
		Assert.Equal(1 - 30.3f / 70, bar.localScale.x, 2);

		Assert.True(v.jerrycan.activeSelf);
		// In bandit mode the same pickup object is the jerrycan. One frame later the bar is full
		// again.
		s.view.SendMessage("OnTriggerEnter", s.Car.GetComponent<LerpCar>().trigger);
		Assert.False(v.jerrycan.activeSelf);
		Assert.True(v.jerrycanSound.isPlaying);
		EngineHost.Frame();
		Assert.Equal(1f, bar.localScale.x, 2);

		var drivetrain = s.Car.GetComponent<Drivetrain>();
		// 60 s after the refill there is still fuel and the gear cap stays 10. 11 more seconds
		// make 71 s, past the 70 s tank, so the bar empties and the gear is capped at 3.
		Drive(s, 60, 40);
		Assert.Equal(10, drivetrain.maxGear);
		Drive(s, 11, 40);
		Assert.Equal(0f, bar.localScale.x);
		Assert.Equal(3, drivetrain.maxGear);
		Assert.True(drivetrain.gear <= 3);
	}

	[Fact]
	public void BanditBustedByCopBecomesBlinkingGhostAndCountsBust()
	{
		var s = Enter(5);
		var cop = Remote("cop", cop: true);
		var me = s.Car.GetComponent<LerpCar>();
		// The Busted RPC, sent by the cop, names the local player, so the own car becomes the
		// ghost.
		PhotonServer.DeliverRpc(cop.photonView.owner, FreeplayView.instance.photonView, "Busted", PhotonNetwork.player);
		Assert.True(me.isGhost);
		Assert.Equal(1, me.currentLap);
		Assert.True(s.view.GetComponent<AudioSource>().isPlaying);
		EngineHost.Play(0.5f);
		// Half a second in, bit 19 of the main camera's culling mask is off, and it is back on
		// once the ghost time has ended.
		Assert.Equal(0, Camera.main.cullingMask & (1 << 19));
		EngineHost.Play(10);
		Assert.False(me.isGhost);
		Assert.NotEqual(0, Camera.main.cullingMask & (1 << 19));
	}

	[Fact]
	public void IdleCopIsDisconnectedAfter300Seconds()
	{
		Enter(5, cop: true);
		// 299 one-second frames keep the cop connected with no logged errors. Two more frames
		// disconnect it and show the disconnected panel.
		for (int i = 0; i < 299; i++)
			EngineHost.Frame(1);
		Assert.True(PhotonNetwork.connected);
		Assert.Empty(EngineHost.Errors);
		EngineHost.Frame(1);
		EngineHost.Frame(1);
		Assert.False(PhotonNetwork.connected);
		Assert.True(UIObject.instance.disconnected.activeSelf);
	}

	[Fact]
	public void J19_OfflinePointRunEndsWithMenuAndResult()
	{
		var v = GameScene.BuildOffline(Menu.Level.Type.point);
		EngineHost.Frame();
		Assert.True(v.waypoint.activeSelf);
		Assert.Equal(v.spawns[1].transform.position, v.point.transform.position);
		Collider car = v.myCar.trigger;
		// Four pickups 3 s apart move the point on from spawns[1] to spawns[2].
		for (int i = 0; i < 4; i++)
		{
			EngineHost.Play(3);
			v.SendMessage("OnTriggerEnter", car);
		}
		Assert.Equal("Points 4 / 5", v.myLabels[1].text);
		Assert.Equal(v.spawns[2].transform.position, v.point.transform.position);
		EngineHost.Play(3);
		// The fifth pickup reaches 5 / 5 and ends the run, showing the menu and hiding the point
		// and waypoint.
		v.SendMessage("OnTriggerEnter", car);
		Assert.True(v.menu.activeSelf);
		Assert.False(v.point.activeSelf);
		Assert.False(v.waypoint.activeSelf);
		// The run stays stopped: played on, the time and points stay put.
		EngineHost.Play(5);
		Assert.True(v.controller == null);
		// 0:15 is the five 3 s legs. The 5 s played after the end add nothing, and the controller
		// is gone.
		Assert.Equal("Time 0:15", v.myLabels[0].text);
		Assert.Equal("Points 5 / 5", v.myLabels[1].text);
	}

	[Fact]
	public void OfflineCountDownGainsShrinkingTimePerPointAndEndsAtZero()
	{
		var v = GameScene.BuildOffline(Menu.Level.Type.countDown, 10);
		EngineHost.Frame();
		EngineHost.Play(4);
		v.SendMessage("OnTriggerEnter", v.myCar.trigger);
		v.SendMessage("OnTriggerEnter", v.myCar.trigger);
		EngineHost.Frame();
		// The clock reads 0:25 right after the two pickups, so it runs out between 25 and 26
		// further seconds. The end shows 0:00, the menu and both points.
		Assert.Equal("Time 0:25", v.myLabels[0].text);
		EngineHost.Play(25);
		Assert.False(v.menu.activeSelf);
		EngineHost.Play(1);
		Assert.True(v.menu.activeSelf);
		Assert.Equal("Time 0:00", v.myLabels[0].text);
		Assert.Equal("Points 2", v.myLabels[1].text);
	}

	[Fact]
	public void OfflineDriftEndsWhenTimeBudgetRunsOut()
	{
		var v = GameScene.BuildOffline(Menu.Level.Type.drift, 20);
		EngineHost.Frame();
		Assert.True(v.skdm.canDrift);
		v.SendMessage("OnTriggerEnter", v.myCar.trigger);
		// The 20 s budget reads 0:00 after 19 s, but the menu only appears once the full 20 s have
		// passed.
		EngineHost.Play(19);
		Assert.Equal("Time 0:00", v.myLabels[0].text);
		Assert.False(v.menu.activeSelf);
		EngineHost.Play(1);
		Assert.True(v.menu.activeSelf);
		Assert.Equal("Points 1 / 5", v.myLabels[1].text);
	}

	// Another chat user in the room's channel.
	public class Quiet : DispatchProxy
	{
		/// <summary>
		/// Every listener callback returns null, so the extra client ignores all chat events.
		/// </summary>
		protected override object Invoke(MethodInfo m, object[] a) { return null; }
	}

	static ChatClient Other(string user)
	{
		// Service is called after Connect and after Subscribe to pump the client's queued
		// operations. Subscribe asks for no history messages.
		var c = new ChatClient(DispatchProxy.Create<IChatClientListener, Quiet>());
		c.Connect("local", "1.25", new AuthenticationValues(user));
		c.Service();
		c.Subscribe(new[] { PhotonNetwork.room.name }, 0);
		c.Service();
		return c;
	}

	static string[] Rows()
	{
		// Passing true includes inactive labels, so every row in the grid is returned.
		return UIObject.instance.chatGrid.GetComponentsInChildren<UILabel>(true).Select(l => l.text).ToArray();
	}

	static void Say(string text)
	{
		UIObject.instance.chatInput.value = text;
		// Sending goes through the same path as the send button, reading the input field. The
		// frame afterwards lets the reply rows appear.
		PhotonChat.Instance.GuiSendsMsg();
		EngineHost.Frame();
	}

	[Fact]
	public void J48_ChatConnectsWithNameAndShowsRoomMessages()
	{
		ObscuredPrefs.SetString("playerName", "Ivan");
		var s = Enter(4);
		EngineHost.Frame();
		var chat = PhotonChat.Instance;
		Assert.True(UIObject.instance.sendButton.isEnabled);
		Assert.Equal("Ivan", chat.chatClient.UserId);
		// Bob's user id carries markup tags. The rows show him as plain Bob, his first message as
		// a join line, and his colour tag replaced with [FFFFFF] while [b] is kept.
		var bob = Other("[u]Bob[/u]");
		bob.PublishMessage("room", "//welcome//");
		bob.PublishMessage("room", "[00ff00]hi [b]x[/b]");
		EngineHost.Frame();
		EngineHost.Frame();
		Assert.Equal(new[] { "Bob joined the chat.", "Bob: [FFFFFF]hi [b]x[/b]" }, Rows());
		Assert.True(UIObject.instance.pointsMenu.newMsgs.activeSelf);
		Assert.Equal("2", UIObject.instance.pointsMenu.newMsgsCount.text);

		// Opening the chat hides the controller, resets the unread count and lists two players in
		// the frags grid, with the own player second.
		s.view.GetComponent<FreeplayView>().OpenChat();
		Assert.True(UIObject.instance.chatPanel.activeSelf);
		Assert.False(UIObject.instance.controller.activeSelf);
		Assert.Equal(0, chat.newMsgsCount);
		Transform frags = UIObject.instance.gridFrags.transform;
		Assert.Equal(2, frags.childCount);
		Assert.Equal(PhotonNetwork.player.userId, frags.GetChild(1).GetComponent<PlayerName>().playerID);
		s.view.GetComponent<FreeplayView>().CloseChat();
		Assert.False(UIObject.instance.chatPanel.activeSelf);
		Assert.True(UIObject.instance.controller.activeSelf);
		UIObject.instance.friendAdd.SetActive(true);
		// Opening the chat from UIObject also closes the friendAdd panel.
		UIObject.instance.OpenChat();
		Assert.False(UIObject.instance.friendAdd.activeSelf);
		Assert.True(UIObject.instance.chatPanel.activeSelf);
		// CloseRoom leaves the room neither open nor visible.
		s.view.GetComponent<FreeplayView>().CloseRoom();
		Assert.False(PhotonNetwork.room.IsOpen || PhotonNetwork.room.IsVisible);
	}

	[Fact]
	public void ChatInputIsFilteredAndCommandsStayLocal()
	{
		var s = Enter(4);
		EngineHost.Frame();
		var bob = Other("Bob");
		var chat = PhotonChat.Instance;
		Say("[ff0000]hi[/ff] \u0258!");
		Say("\\help");
		Say("shit happens");
		Say("shit again");
		Say("\\msg Bob psst");
		bob.Service();
		var channel = bob.PublicChannels["room"];
		// Only plain messages reach the room channel. Both swear-word messages are published, the
		// commands are not, and \msg goes to Bob's private channel instead.
		Assert.Equal(new object[] { "hi  !", "shit happens", "shit again" }, channel.Messages);
		Assert.Equal("psst", bob.PrivateChannels[chat.chatClient.UserId].Messages.Single());
		string[] rows = Rows();
		// The swear warning appears once, not once per message.
		Assert.Equal(1, rows.Count(r => r == Localization.Get("ChatSwear")));
		Assert.Contains(Localization.Get("ChatHelp"), rows);
		// \clear empties the local copy of the room channel and leaves the input field blank.
		Say("\\clear");
		ChatChannel mine;
		chat.chatClient.TryGetChannel("room", false, out mine);
		Assert.Empty(mine.Messages);
		Assert.Equal("", UIObject.instance.chatInput.value);
	}

	[Fact]
	public void ChatReconnectsAfterDropUnlessBanned()
	{
		Enter(4);
		EngineHost.Frame();
		var chat = PhotonChat.Instance;
		// With no player name set, the chat user id starts with "user".
		Assert.StartsWith("user", chat.chatClient.UserId);
		chat.Disconnect();
		EngineHost.Frame();
		// After a drop, sending is disabled for a frame and chat works again two frames later. A
		// banned client stays offline.
		Assert.False(UIObject.instance.sendButton.isEnabled);
		EngineHost.Frame();
		EngineHost.Frame();
		Assert.True(chat.chatClient.CanChat);
		chat.banned = true;
		chat.Disconnect();
		EngineHost.Play(1);
		Assert.False(chat.chatClient.CanChat);
	}
}
