/*
 * Runs the arena game modes end to end on the local engine, Photon and PlayFab hosts. Each test
 * builds a mode's scene, lets remote rivals join with their own cars, feeds RPCs and trigger
 * messages as if they came over the network and advances game time. It then checks the start gate,
 * the scoring or holding rules, the finish menu, the reward and stored stats. Open must come
 * first, since it signs in, joins the room and runs the frame that spawns the player's car.
 */
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using ExitGames.Client.Photon;
using PlayFab;
using UnityEngine;
using Xunit;

public class ArenaTests : GameTest
{
	// A room of four (unless said) with the arena scene of the mode, logged in, after the spawn frame.
	static GameScene Open(int mode, int maxPlayers = 4, bool contact = true)
	{
		var s = GameScene.Build(mode);
		PlayFabBackend.LogIn("me");
		s.Join();
		PhotonNetwork.player.NickName = "me";
		PhotonNetwork.room.maxPlayers = maxPlayers;
		PhotonNetwork.room.customProperties["contact"] = contact;
		UIObject.instance.rulesMenu.SetActive(true);
		EngineHost.Frame();
		return s;
	}

	// A remote player joins and their car appears.
	static LerpCar Rival(string nick, Vector3 at, PunTeams.Team team = PunTeams.Team.none)
	{
		var p = PhotonServer.AddPlayer(nick, new Hashtable { { "turbo", false } });
		p.SetTeam(team);
		return PhotonServer.InstantiateFor(p, GameScene.CarPrefab, at, Quaternion.identity).GetComponent<LerpCar>();
	}

	static LerpCar Me(GameScene s) => s.Car.GetComponent<LerpCar>();

	/// <summary>
	/// The RPC comes from the owner of the sending car and goes to the PhotonView on target's
	/// object, so target must carry one.
	/// </summary>
	static void Deliver(LerpCar from, Component target, string method, params object[] args) =>
		PhotonServer.DeliverRpc(from.photonView.owner, target.GetComponent<PhotonView>(), method, args);

	/// <summary>
	/// Finish menu labels: in the tests below index 0 is the place, 1 the player's own time or
	/// score, 2 the winner's time or the rival's score, and 3 the money earned.
	/// </summary>
	static string Result(int i) => UIObject.instance.uiComp[i].GetComponent<UILabel>().text;

	/// <summary>
	/// True only when all four controllers on the car have started, so a start that reaches only
	/// some of them fails the check.
	/// </summary>
	static bool Started(LerpCar car) => car.GetComponent<WheelCarController>().gameStarted && car.GetComponent<MobileArrowCarController>().gameStarted
		&& car.GetComponent<MobileCarController>().gameStarted && car.GetComponent<PhotonCarConroller>().gameStarted;

	[Fact]
	public void J12_RaceEndsWithPlaceAndMoney()
	{
		var s = Open(0);
		var m = s.view.GetComponent<GameArcadeManager>();
		var rival = Rival("rival", new Vector3(10, 0.5f, 0));
		EngineHost.Frame();
		var me = Me(s);
		// The waiting label shows until the rival is ready; the PlayerReady below starts both cars
		// at once and closes the rules menu.
		Assert.True(UIObject.instance.waitingLabel.activeSelf);
		Assert.False(Started(me));
		Deliver(rival, m, "PlayerReady");
		Assert.True(Started(me) && Started(rival));
		Assert.False(UIObject.instance.waitingLabel.activeSelf);
		Assert.False(UIObject.instance.rulesMenu.activeSelf);

		// The rival's trigger reaching the checkpoint does not count for the player, so pcount
		// stays 0.
		s.view.SendMessage("OnTriggerEnter", rival.trigger);
		Assert.Equal(0, (int)m.pcount);
		// The rival finishes first in 30 s, which is why the player ends second and Result(2)
		// reads 0:30.
		Deliver(rival, m, "EndRace", rival.photonView.owner, 30f);
		// Five checkpoints six seconds apart; after checkpoint i the point moves to spawns[(i + 1)
		// % 5], e.g. spawns[2] after the first and spawns[0] after the fourth, and the fifth is
		// the finish.
		for (int i = 1; i <= 5; i++)
		{
			EngineHost.Play(6);
			s.view.SendMessage("OnTriggerEnter", me.trigger);
			if (i < 5)
				Assert.Equal(m.spawns[(i + 1) % 5].transform.position, m.point.transform.position);
			if (i == 1)
			{
				EngineHost.Play(0.1f);
				var rows = UIObject.instance.playerList.playerLables;
				var mine = rows.First(r => r.name.text == "me");
				Assert.Equal("1 / 5", mine.checkpoints.text);
				Assert.Equal(Menu.NiceTime((int)(float)m.myTimer), mine.score.text);
				Assert.True(mine.timeGO.activeSelf);
				Assert.False(rows.First(r => r.name.text == "rival").timeGO.activeSelf);
			}
		}
		Assert.Contains(PhotonServer.SentRpcs, r => r.Method == "EndRace" && r.Args[0] == PhotonNetwork.player);
		float time = m.myTimer;
		// The finish menu opens between 4.9 s and 5.1 s after the finish.
		EngineHost.Play(4.9f);
		Assert.False(UIObject.instance.finishMenu.activeSelf);
		EngineHost.Play(0.2f);
		Assert.True(UIObject.instance.finishMenu.activeSelf);
		Assert.Equal("2", Result(0));
		Assert.Equal(Menu.NiceTime(time), Result(1));
		Assert.Equal("0:30", Result(2));
		Assert.Equal("3000", Result(3));
		Assert.Equal(3000, ObscuredPrefs.GetInt("rcount"));
	}

	[Fact]
	public void RaceStartsAfterTenSecondsAndPaysHalfInNonContactRooms()
	{
		var s = Open(0, 6, false);
		var m = s.view.GetComponent<GameArcadeManager>();
		Rival("rival", new Vector3(10, 0.5f, 0));
		// No PlayerReady is delivered, so the race starts on its own between 9.8 s and 10.1 s.
		EngineHost.Play(9.8f);
		Assert.False(Started(Me(s)));
		EngineHost.Play(0.3f);
		Assert.True(Started(Me(s)));
		// Five checkpoints in a row finish the race; the rival never finishes, so the player is
		// first.
		for (int i = 0; i < 5; i++)
			s.view.SendMessage("OnTriggerEnter", Me(s).trigger);
		EngineHost.Play(5.1f);
		Assert.Equal("1", Result(0));
		Assert.Equal("3500", Result(3));
		Assert.Equal(1, ObscuredPrefs.GetInt("totalwins"));
	}

	[Fact]
	public void J13_DriftCheckpointsAddTimeAndFinishAddsBonus()
	{
		var s = Open(1);
		var m = s.view.GetComponent<GameArcadeManager>();
		EngineHost.Play(1);
		var me = Me(s);
		Assert.True(Started(me));
		// Each drift checkpoint adds 10 s to a budget that starts at 300, so after the fourth it
		// is 340 and the player's row shows +10.
		for (int i = 1; i <= 4; i++)
		{
			EngineHost.Play(5);
			s.view.SendMessage("OnTriggerEnter", me.trigger);
			Assert.Equal(300 + 10 * i, (int)m.driftTimeToGo);
		}
		Assert.Equal("+10", UIObject.instance.playerList.playerLables.First(r => r.name.text == "me").drifttimeadd.text);
		EngineHost.Play(5);
		float t = m.myTimer;
		s.view.SendMessage("OnTriggerEnter", me.trigger);
		// The score is (budget - elapsed + 20)^1.25, truncated, where 20 is the finish bonus; with
		// about 26 s played (1 + 5 × 5), (340 - 26 + 20)^1.25 is about 1428.
		int score = (int)Mathf.Pow(340 - t + 20f, 1.25f);
		Assert.Equal(score, PhotonNetwork.player.GetScore());
		Assert.True(UIObject.instance.finishMenu.activeSelf);
		Assert.Equal("FinishMyDrift", UIObject.instance.uiLabels[0].key);
		Assert.Equal("1", Result(0));
		Assert.Equal(score.ToString(), Result(1));
		Assert.Equal("5000", Result(3));
		Assert.Contains(PlayFabBackend.CloudCalls, c => c.FunctionName == "StatUpdate" && c.ParameterJson.Contains("\"data\":" + score));
		Assert.Equal(score, ObscuredPrefs.GetInt("totaldrift"));
		Assert.Equal(5000, ObscuredPrefs.GetInt("rcount"));
	}

	[Fact]
	public void DriftEndsAtTheTimeBudgetAndRanksByScore()
	{
		var s = Open(1);
		var m = s.view.GetComponent<GameArcadeManager>();
		// The budget is cut to 20 s so the round times out quickly: after 20.1 s the player sends
		// EndDriftRace and waits for the rival.
		m.driftTimeToGo = 20;
		var rival = Rival("rival", new Vector3(10, 0.5f, 0));
		EngineHost.Frame();
		Deliver(rival, m, "PlayerReady");
		EngineHost.Play(20.1f);
		Assert.Contains(PhotonServer.SentRpcs, r => r.Method == "EndDriftRace");
		Assert.True(UIObject.instance.waitingLabel.activeSelf);
		Assert.False(UIObject.instance.finishMenu.activeSelf);
		rival.photonView.owner.SetScore(900);
		Deliver(rival, m, "EndDriftRace", rival.photonView.owner);
		EngineHost.Play(5);
		Assert.True(UIObject.instance.finishMenu.activeSelf);
		Assert.Equal("2", Result(0));
		Assert.Equal("900", Result(2));
		Assert.Equal("3000", Result(3));
	}

	[Fact]
	public void J14_CrownIsTakenStolenAfterTheWaitAndEndsAt120()
	{
		var s = Open(2);
		var crown = CrownView.instance;
		var rival = Rival("rival", new Vector3(10, 0.5f, 100));
		EngineHost.Frame();
		Deliver(rival, crown, "PlayerReady");
		var me = Me(s);
		Assert.True(Started(me) && Started(rival));
		Assert.Contains(crown.spawns, p => p.position == crown.transform.position);
		Assert.True(crown.waypoint.activeSelf);

		s.view.SendMessage("OnTriggerEnter", me.trigger);
		Assert.Same(me, crown.ownerCar);
		Assert.True(me.myCrown.activeSelf);
		Assert.False(crown.waypoint.activeSelf);
		EngineHost.Play(3);
		Assert.InRange((float)me.timeWithCrown, 2.9f, 3.1f);

		// The rival takes the crown, and the player gets a 5 s wait before it may take it back.
		Deliver(rival, crown, "SetNewOwner", rival.photonView.owner, PhotonNetwork.time);
		Assert.Same(rival, crown.ownerCar);
		Assert.Equal(5f, (float)me.timeWaitCrown);
		// While that wait runs, a claim for the player stamped 0 is ignored, and so is touching
		// the holder.
		Deliver(rival, crown, "SetNewOwner", PhotonNetwork.player, 0.0);
		Assert.Same(rival, crown.ownerCar);
		me.trigger.SendMessage("OnTriggerEnter", rival.trigger);
		Assert.Same(rival, crown.ownerCar);
		// Once the wait is over, the rival leads listCars, and touching the rival steals the crown
		// and puts the rival on the 5 s wait.
		EngineHost.Play(5.1f);
		Assert.Same(rival, crown.listCars[0]);
		me.trigger.SendMessage("OnTriggerEnter", rival.trigger);
		Assert.Same(me, crown.ownerCar);
		Assert.Equal(5f, (float)rival.timeWaitCrown);

		// The earlier 3 s plus 116.5 s held from here leaves the player just under 120 s; one more
		// second passes it and ends the game at 2:00.
		EngineHost.Play(116.5f, 0.1f);
		Assert.False(UIObject.instance.finishMenu.activeSelf);
		EngineHost.Play(1, 0.1f);
		Assert.True(UIObject.instance.finishMenu.activeSelf);
		Assert.Equal("1", Result(0));
		Assert.Equal("2:00", Result(1));
		Assert.Equal("5000", Result(3));
		Assert.Equal(1, ObscuredPrefs.GetInt("totalwins"));
		Assert.Equal(5000, ObscuredPrefs.GetInt("rcount"));
		OnlyPauseLeavesRoom(s.view);
	}

	[Fact]
	public void CrownRespawnsWhenItsHolderLeaves()
	{
		var s = Open(2);
		var crown = CrownView.instance;
		var rival = Rival("rival", new Vector3(10, 0.5f, 100));
		EngineHost.Frame();
		// While the rival holds it, the crown sits at the origin; when the holder leaves, it is
		// freed, returns to a spawn point with its waypoint, and later only the player is listed.
		Deliver(rival, crown, "SetNewOwner", rival.photonView.owner, PhotonNetwork.time);
		Assert.Equal(Vector3.zero, crown.transform.position);
		PhotonServer.RemovePlayer(rival.photonView.owner);
		Assert.Null(crown.crownOwner);
		Assert.Contains(crown.spawns, p => p.position == crown.transform.position);
		Assert.True(crown.waypoint.activeSelf);
		EngineHost.Play(1.1f);
		Assert.Equal(new[] { Me(s) }, crown.listCars);
	}

	[Fact]
	public void TeamCrownEndsWhenATeamReaches240()
	{
		// Set before Open, so the player starts on blue, the mate's team.
		PhotonNetwork.player.SetTeam(PunTeams.Team.blue);
		var s = Open(8);
		var crown = CrownView.instance;
		var rival = Rival("rival", new Vector3(10, 0.5f, 100), PunTeams.Team.red);
		var mate = Rival("mate", new Vector3(20, 0.5f, 100), PunTeams.Team.blue);
		EngineHost.Frame();
		Deliver(rival, crown, "PlayerReady");
		Deliver(mate, crown, "PlayerReady");
		// Red has 100 s and blue the mate's 230 s; the player then holds the crown for blue, 230 +
		// 9.5 = 239.5 s, and the next second passes 240 and ends at 4:00.
		Deliver(rival, rival, "SyncTime", 100f);
		Deliver(mate, mate, "SyncTime", 230f);
		s.view.SendMessage("OnTriggerEnter", Me(s).trigger);
		EngineHost.Play(9.5f, 0.1f);
		Assert.Equal(new[] { mate, Me(s), rival }, crown.listCars);
		Assert.False(UIObject.instance.finishMenu.activeSelf);
		EngineHost.Play(1, 0.1f);
		Assert.True(UIObject.instance.finishMenu.activeSelf);
		Assert.Equal("1", Result(0));
		Assert.Equal("4:00", Result(1));
		Assert.Equal("5000", Result(3));
	}

	[Fact]
	public void J15_KingOfTheHillZoneOwnerLabelsAndReward()
	{
		var s = Open(10);
		var king = s.view.GetComponent<KingView>();
		var rival = Rival("rival", new Vector3(10, 0.5f, 0));
		EngineHost.Play(10.1f);
		var me = Me(s);
		Assert.True(Started(me) && Started(rival));
		Assert.False(king.waitingLabel.activeSelf);

		// Entering the zone makes the player owner; 5.1 s inside count as 0:05, and leaving the
		// zone clears the owner.
		s.view.SendMessage("OnTriggerEnter", me.trigger);
		Assert.Same(me, king.ownerCar);
		Assert.True(me.myCrown.activeSelf);
		EngineHost.Play(5.1f);
		s.view.SendMessage("OnTriggerExit", me.trigger);
		Assert.Null(king.crownOwner);
		Assert.False(me.myCrown.activeSelf);
		EngineHost.Play(1);
		Assert.Equal("me - 0:05", king.playerLabels[0].text);
		Assert.Equal("rival - 0:00", king.playerLabels[1].text);
		Assert.Equal(Localization.Get("GamePlace") + " 1/2", king.myLabels[0].text);
		Assert.Equal(Localization.Get("GameTime") + " 0:05", king.myLabels[1].text);

		// The rival's EndCrownGame ends the round: first place pays 5000 to both the RU currency
		// and rcount, and the 5 s held are sent as totaltime.
		Deliver(rival, king, "EndCrownGame");
		Assert.True(king.menu.activeSelf);
		Assert.Equal("1", king.uiComp[0].GetComponent<UILabel>().text);
		Assert.Equal("5000", king.uiComp[3].GetComponent<UILabel>().text);
		Assert.Equal(5000, PlayFabBackend.VirtualCurrency["RU"]);
		Assert.Equal(5000, ObscuredPrefs.GetInt("rcount"));
		Assert.Equal(5, PlayFabBackend.Statistics["totaltime"]);
	}

	[Fact]
	public void J16_BombIsGivenPassedOnContactAndEndsTheGame()
	{
		var s = Open(3);
		var bomb = BombView.instance;
		var rival = Rival("rival", new Vector3(10, 0.5f, 100));
		EngineHost.Frame();
		var me = Me(s);
		Assert.False(Started(me));
		Deliver(rival, bomb, "PlayerReady");
		Assert.True(Started(me) && Started(rival));
		Assert.NotNull(bomb.ownerCar);
		Assert.True(bomb.ownerCar.myBomb.activeSelf);

		Deliver(rival, bomb, "SetNewOwner", PhotonNetwork.player, PhotonNetwork.time);
		Assert.Same(me, bomb.ownerCar);
		// After 5.1 s, touching the rival passes the bomb, starts the player's 5 s wait and sends
		// SyncTime.
		EngineHost.Play(5.1f);
		me.trigger.SendMessage("OnTriggerEnter", rival.trigger);
		Assert.Same(rival.photonView.owner, bomb.bombOwner);
		Assert.True(rival.myBomb.activeSelf);
		Assert.False(me.myBomb.activeSelf);
		Assert.Equal(5f, (float)me.timeWaitCrown);
		Assert.Contains(PhotonServer.SentRpcs, r => r.Method == "SyncTime");

		// With the rival's time synced to 129.9 s, 0.2 s more play is enough to end the round.
		Deliver(rival, rival, "SyncTime", 129.9f);
		EngineHost.Play(0.2f);
		Assert.True(bomb.ended);
		Assert.True(UIObject.instance.finishMenu.activeSelf);
		Deliver(rival, bomb, "KickBan");
		EngineHost.Frame();
		Assert.False(PhotonNetwork.connected);
	}

	[Fact]
	public void CarnageMinigunDamageCreditsTheShooterAndSetsCarsOnFire()
	{
		var s = Open(7);
		var carnage = CarnageView.instance;
		var rival = Rival("rival", new Vector3(10, 0.5f, 100));
		EngineHost.Play(0.1f);
		var me = Me(s);
		Assert.False(Started(me));
		Deliver(rival, carnage, "PlayerReady");
		Assert.True(Started(me) && Started(rival));
		// The player's car starts at 100; each minigun hit takes 5 and sends the shooter 5 points
		// through AddPoints.
		Assert.Equal(100, me.currentPathObj);
		// The camera stays still without damage and moves only on the frame after a hit.
		Vector3 cam = CarCameras.instance.transform.position;
		EngineHost.Frame();
		Assert.Equal(cam, CarCameras.instance.transform.position);
		Deliver(rival, me, "MakeMinigunDamage", new Vector3(0.5f, 0, 0));
		Assert.Equal(95, me.currentPathObj);
		Assert.Same(rival.photonView.owner, carnage.lastDamage);
		Assert.Equal(Time.time, carnage.lastDamageTime);
		Assert.Contains(PhotonServer.SentRpcs, r => r.Method == "AddPoints" && r.Receiver == rival.photonView.owner && (int)r.Args[0] == 5);
		Assert.Same(carnage.minigunHitSound, GameObject.Find("minigunHit").GetComponent<AudioSource>().clip);
		Assert.Equal(6, me.bulletSparks.GetComponent<ParticleSystem>().particleCount);
		EngineHost.Frame();
		Assert.NotEqual(cam, CarCameras.instance.transform.position);
		// From 95, nineteen hits reach 0; the twentieth finds nothing left, so health stays 0 and
		// its AddPoints carries 0.
		for (int i = 0; i < 20; i++)
			Deliver(rival, me, "MakeMinigunDamage", Vector3.zero);
		Assert.Equal(0, me.currentPathObj);
		Assert.Equal(0, (int)PhotonServer.SentRpcs.Last(r => r.Method == "AddPoints").Args[0]);

		Deliver(rival, carnage, "AddPoints", 5);
		Assert.Equal(5, PhotonNetwork.player.GetScore());

		Deliver(rival, me, "FlameCar");
		EngineHost.Frame();
		Assert.True(me.carOnFire.GetComponent<ParticleSystem>().isPlaying);
		EngineHost.Play(3.1f);
		Assert.False(me.carOnFire.GetComponent<ParticleSystem>().isPlaying);
	}

	[Fact]
	public void J25_TheNearestCarsOwnerTakesTheBallAfterTheCooldown()
	{
		var s = Open(6);
		var ball = BallView.instance.ball;
		// The rival starts next to the ball at z = 125 and is given it; the player, far off, does
		// not take it within 3 s.
		var rival = Rival("rival", new Vector3(0, 0.5f, 125));
		EngineHost.Frame();
		Deliver(rival, BallView.instance, "PlayerReady");
		Assert.True(Started(Me(s)) && Started(rival));
		Assert.Equal(2, ball.listCars.Count);
		ball.photonView.TransferOwnership(rival.photonView.ownerId);
		EngineHost.Play(3);
		Assert.Same(rival.photonView.owner, ball.photonView.owner);
		// Moving the player to z = 118 makes it the nearest car, so the next frame gives it the
		// ball and buffers OwnerChanged.
		Me(s).transform.position = new Vector3(0, 0.5f, 118);
		EngineHost.Frame();
		Assert.True(ball.photonView.isMine);
		Assert.Contains(PhotonServer.BufferedRpcs, r => r.Method == "OwnerChanged");
		// The rival's client takes it back: our own buffered OwnerChanged holds us off for 2 s.
		ball.photonView.TransferOwnership(rival.photonView.ownerId);
		EngineHost.Play(1.9f);
		Assert.Same(rival.photonView.owner, ball.photonView.owner);
		EngineHost.Play(0.2f);
		Assert.True(ball.photonView.isMine);
	}
}
