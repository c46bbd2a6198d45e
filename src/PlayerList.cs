/*
 * Holds the PlayerLable rows assigned in the inspector.
 */
using UnityEngine;

public class PlayerList : MonoBehaviour
{
	public PlayerLable[] playerLables;
}
