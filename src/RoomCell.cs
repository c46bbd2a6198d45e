/*
 * Holds inspector references for one room row: labels, icons, type markers, password marker and
 * join button, without logic.
 */
using UnityEngine;

public class RoomCell : MonoBehaviour
{
    public UILabel roomName;
    public UILabel roomMap;
    public UILabel plCount;
    public UISprite mapIcon;
    public UISprite arrowIcon;
    public UISprite buttonBG;
    public GameObject regular;
    public GameObject noncontact;
    public GameObject challenge;
    public GameObject arrow;
    public GameObject password;
    public UIButton joinButton;
}
