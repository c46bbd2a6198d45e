// The arena modes' scenes as Unity holds them: race and drift manager (0, 1), crown (2, 8), bomb (3, 9),
// ball (6), carnage (7), and the king's zone (any other mode: no mode of src/ names KingView).
using UnityEngine;

public partial class GameScene
{
	static GameObject Asset(string path, params System.Type[] components)
	{
		GameObject go;
		using (EngineHost.Assets())
			go = new GameObject(path, components);
		Resources.Register(path, go);
		return go;
	}

	static T Labelled<T>(GameObject parent, string name) where T : Component
	{
		return Child(parent, name, typeof(UILabel), typeof(T)).GetComponent<T>();
	}

	static GameObject[] Labels(GameObject parent, string name, int n)
	{
		var a = new GameObject[n];
		for (int i = 0; i < n; i++)
			a[i] = Child(parent, name + i, typeof(UILabel));
		return a;
	}

	static Transform[] Points(string name, int n, Vector3 start, Vector3 step)
	{
		var group = Child(null, name);
		var a = new Transform[n];
		for (int i = 0; i < n; i++)
		{
			a[i] = Child(group, name + i).transform;
			a[i].position = start + step * i;
		}
		return a;
	}

	public static GameScene BuildArena(int mode)
	{
		var s = Build(mode);
		var prefab = (GameObject)Resources.Load(CarPrefab);
		prefab.GetComponentInChildren<ColliderDetector>(true).photonView = prefab.GetComponent<PhotonView>();
		var ui = s.ui;
		ui.uiComp = Labels(ui.finishMenu, "result", 4);
		ui.uiLabels = new[] { Labelled<UILocalize>(ui.finishMenu, "myLabel"), Labelled<UILocalize>(ui.finishMenu, "bestLabel") };
		ui.waitingLabel.AddComponent<UILabel>();
		ui.waitingLabel.AddComponent<UIButton>();
		foreach (var row in ui.playerList.playerLables)
		{
			row.gameObject.AddComponent<PlayerName>();
			row.name.gameObject.AddComponent<UIButton>();
			row.scoreGO.AddComponent<UISprite>();
		}
		var view = s.view = new GameObject("View", typeof(PhotonView), typeof(AudioSource), typeof(BoxCollider));
		view.GetComponent<BoxCollider>().isTrigger = true;
		if (mode == 0 || mode == 1)
		{
			var path = Child(null, "Path");
			foreach (var p in Points("node", 4, new Vector3(0, 0, 200), new Vector3(0, 0, 200)))
				p.SetParent(path.transform, true);
			ui.pointsMenu.tcsBtn.AddComponent<UIButton>();
			ui.pointsMenu.tcsBtn.AddComponent<UISprite>();
			var m = view.AddComponent<GameArcadeManager>();
			m.point = view;
			m.waypoint = Child(view, "waypoint");
			m.spawns = System.Array.ConvertAll(Points("checkpoint", 5, new Vector3(0, 0, 50), new Vector3(0, 0, 50)), t => t.gameObject);
		}
		else if (mode == 2 || mode == 8)
		{
			Asset("Game/Crown");
			var c = view.AddComponent<CrownView>();
			c.spawns = Points("crownSpawn", 3, new Vector3(-30, 0.5f, 60), new Vector3(30, 0, 0));
			c.waypoint = Child(view, "waypoint");
		}
		else if (mode == 3 || mode == 9)
		{
			Asset("Game/Bomb");
			view.AddComponent<BombView>();
		}
		else if (mode == 6)
		{
			var ball = new GameObject("Ball", typeof(PhotonView), typeof(ChangeOwner));
			ball.transform.position = new Vector3(0, 0.5f, 120);
			ball.GetComponent<ChangeOwner>().delay = 2;
			view.AddComponent<BallView>().ball = ball.GetComponent<ChangeOwner>();
		}
		else if (mode == 7)
		{
			foreach (var name in new[] { "Minigun", "Rocketlauncher" })
			{
				var w = Asset(name, typeof(Weapon));
				using (EngineHost.Assets())
					w.GetComponent<Weapon>().movingPart = Child(w, "movingPart");
			}
			var line = ((GameObject)prefab.GetComponent<LerpCar>().playerLine).GetComponent<PlayerLine>();
			using (EngineHost.Assets())
			{
				line.pivot = Child(line.gameObject, "pivot").transform;
				line.line = Child(line.gameObject, "line").transform;
				line.wanted = Child(line.gameObject, "wanted");
			}
			var v = view.AddComponent<CarnageView>();
			v.minigunHitSound = AudioClip.Create("minigunHit", 4410, 1, 44100, false);
			v.bulletSparks = Asset("Game/Sparks", typeof(ParticleSystem));
			v.carOnFireParticle = Asset("Game/CarOnFire", typeof(ParticleSystem));
		}
		else
		{
			var k = view.AddComponent<KingView>();
			k.menu = Child(view, "menu");
			k.waypoint = Child(view, "waypoint");
			k.controller = Child(view, "controller");
			k.waitingLabel = Child(view, "waiting");
			k.disconnected = Child(view, "disconnected");
			k.uiComp = Labels(k.menu, "result", 4);
			k.playerLabels = System.Array.ConvertAll(Labels(view, "player", 10), g => g.GetComponent<UILabel>());
			k.myLabels = System.Array.ConvertAll(Labels(view, "my", 2), g => g.GetComponent<UILabel>());
			k.menu.SetActive(false);
			view.transform.position = new Vector3(0, 0.5f, 50);
		}
		return s;
	}
}
