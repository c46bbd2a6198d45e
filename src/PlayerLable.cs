/*
 * Inspector-set labels and objects for one player row in the standings; it has no behaviour, and
 * PlayerList holds an array of them.
 */
using UnityEngine;

public class PlayerLable : MonoBehaviour
{
	public UILabel name;
	public UILabel place;
	public UILabel score;
	public GameObject scoreGO;
	public UILabel time;
	public GameObject timeGO;
	public UILabel checkpoints;
	public GameObject checkpointsICO;
	public UILabel checkpointsdrift;
	public GameObject checkpointsdriftGO;
	public UILabel drifttimeadd;
	public Animation driftTimeAddAnimation;
}
