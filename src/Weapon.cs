/*
 * Two plain fields: the PhotonPlayer owning the weapon and a movingPart object.
 */
using UnityEngine;

public class Weapon : MonoBehaviour
{
	public PhotonPlayer owner;
	public GameObject movingPart;
}
