/*
 * Holds label, sprite, button and object references plus player identity data for one member row,
 * and has no behaviour of its own.
 */
using UnityEngine;

public class MemberCell : MonoBehaviour
{
    public UILabel name;
    public UILabel leaderName;
    public UILabel lastlogin;
    public UILabel action;
    public GameObject memberGO;
    public GameObject leader;
    public UISprite mainBG;
    public UISprite backColor;
    public UIButton remove;
    public UIButton stat;
    public string pfID;
    public string playerName;
    public bool isLeader;
}
