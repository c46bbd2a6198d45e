/*
 * Holds a single inspector-set float named version and has no behaviour.
 */
using UnityEngine;

public class PhotonMenu : MonoBehaviour
{
	public float version;
}
