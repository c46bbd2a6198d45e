// The offline training scene: the player's car outside any online room, and the training point.
using ExitGames.Client.Photon;
using UnityEngine;

public partial class GameScene
{
	// The offline training level: an offline room of the level's type, the player's car placed in the
	// scene (not networked), and the point, which carries OfflineView and is the trigger, with its spawns.
	public static OfflineView BuildOffline(Menu.Level.Type type, int driftTimeToGo = 60)
	{
		BuildCar(CarPrefab);
		OfflineView.driftTimeToGo = driftTimeToGo;
		PhotonNetwork.offlineMode = true;
		PhotonNetwork.JoinOrCreateRoom("training", new RoomOptions { CustomRoomProperties = new Hashtable { { "type", (int)type } } }, null);
		var car = (GameObject)Object.Instantiate(Resources.Load(CarPrefab));
		car.GetComponent<LerpCar>().enabled = false;
		new GameObject("Skidmarks", typeof(Skidmarks));
		var go = new GameObject("point", typeof(PhotonView), typeof(BoxCollider), typeof(OfflineView));
		go.GetComponent<BoxCollider>().isTrigger = true;
		var v = go.GetComponent<OfflineView>();
		v.point = go;
		v.myCar = car.GetComponent<LerpCar>();
		v.skdm = Skidmarks.instance;
		v.waypoint = Child(null, "waypoint");
		v.waypoint.SetActive(false);
		v.menu = Child(null, "menu");
		v.menu.SetActive(false);
		v.controller = Child(null, "controller");
		v.myLabels = new[] { Child(null, "timeLabel", typeof(UILabel)).GetComponent<UILabel>(), Child(null, "pointsLabel", typeof(UILabel)).GetComponent<UILabel>() };
		v.spawns = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			v.spawns[i] = Child(null, "point" + i);
			v.spawns[i].transform.position = new Vector3(0, 0.5f, 20 * (i + 1));
		}
		return v;
	}
}
