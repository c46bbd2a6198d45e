/*
 * Empty component with no fields or code, usable only as a marker on a GameObject.
 */
using UnityEngine;

public class RoomName : MonoBehaviour
{
}
