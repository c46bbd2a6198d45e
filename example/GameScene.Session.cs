// Scene parts the session jobs (CarSpawner) touch beyond what Build gives: the UI's buttons and dialogs,
// the car's cameras and police props, and a mode's view as far as the car's set-up (LerpCar.Start) reaches it.
using System.Collections.Generic;
using UnityEngine;

public partial class GameScene
{
	public static GameScene BuildSession(int mode, int map = 1)
	{
		var s = Build(mode, map);
		s.SessionParts();
		return s;
	}

	static T SessionNeed<T>(GameObject go) where T : Component
	{
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	void SessionParts()
	{
		SessionNeed<UIButton>(ui.pointsMenu.tcsBtn);
		SessionNeed<UISprite>(ui.pointsMenu.tcsBtn);
		foreach (var clip in new[] { "menuOpen", "menuClose" })
			ui.pointsMenu.menuAnimation.AddClip(new AnimationClip { name = clip }, clip);
		SessionNeed<PlayerName>(ui.friendAdd);
		SessionNeed<UIGrid>(ui.gridFrags);
		ui.gridFrags.transform.SetParent(ui.chatPanel.transform, false);
		ui.gridFrags.SetActive(true);
		foreach (var row in ui.playerList.playerLables)
		{
			SessionNeed<PlayerName>(row.gameObject);
			SessionNeed<UIButton>(row.name.gameObject);
		}
		SessionNeed<UIDragScrollView>(carManager.GetComponent<PhotonChat>().ChatMsg);
		var free = carManager.GetComponent<FreeplayView>();
		if (free != null)
		{
			SessionNeed<PlayerName>(free.originalGridNameCell);
			SessionNeed<UIButton>(free.originalGridNameCell);
		}
		var car = (GameObject)Resources.Load(CarPrefab);
		using (EngineHost.Assets())
		{
			var lerp = car.GetComponent<LerpCar>();
			lerp.camera = new[] { Child(car, "cameraInside").transform, Child(car, "cameraHood").transform };
			lerp.spikes = new GameObject("Spikes", typeof(BoxCollider));
			var line = ((GameObject)lerp.playerLine).GetComponent<PlayerLine>();
			if (line.line == null)
			{
				line.pivot = Child(line.gameObject, "pivot").transform;
				line.line = Child(line.pivot.gameObject, "line").transform;
				line.wanted = Child(line.gameObject, "wanted");
			}
			Resources.Register("Block", new GameObject("Block", typeof(BoxCollider)));
			Resources.Register("Game/Crown", new GameObject("Crown"));
			Resources.Register("Game/Bomb", new GameObject("Bomb"));
		}
		if (mode == 0 || mode == 1)
		{
			var path = Child(null, "Path");
			Child(path, "point0").transform.position = new Vector3(0, 0, 300);
			var g = new GameObject("GameArcadeManager", typeof(PhotonView)).AddComponent<GameArcadeManager>();
			g.listCars = new List<LerpCar>();
			g.point = Child(null, "point");
			g.waypoint = Child(null, "waypoint");
			g.spawns = new[] { Child(null, "checkpoint0"), Child(null, "checkpoint1") };
			view = g.gameObject;
		}
		else if (mode == 2 || mode == 8)
		{
			var c = new GameObject("CrownView", typeof(PhotonView)).AddComponent<CrownView>();
			c.listCars = new List<LerpCar>();
			c.spawns = new[] { Child(null, "crownSpawn0").transform, Child(null, "crownSpawn1").transform };
			c.waypoint = Child(null, "crownWaypoint");
			view = c.gameObject;
		}
		else if (mode == 3 || mode == 9)
			view = new GameObject("BombView", typeof(PhotonView), typeof(BombView));
	}
}
