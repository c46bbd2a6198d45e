/*
 * Holds public UI label and button references plus plain data fields, all Inspector-visible, with
 * no methods of its own.
 */
using UnityEngine;

public class FriendCell : MonoBehaviour
{

    public UILabel name;
    public UILabel status;
    public UILabel room;

    public UIButton remove;
    public UIButton join, join2, stat;

    public RoomName roomName;

    public bool isOnline;
    public string pfID;
    public string playerName;


}
