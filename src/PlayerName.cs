/*
 * Carries a player's name and ID strings as plain fields.
 */
using UnityEngine;

public class PlayerName : MonoBehaviour
{
	public string playerName;
	public string playerID;
}
