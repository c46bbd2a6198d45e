/*
 * Holds inspector references to one level entry's tick, reward object, sprites and labels, with no
 * behaviour.
 */
using UnityEngine;

public class RepLevel : MonoBehaviour
{
    public UnityEngine.GameObject tick;
    public GameObject reward;
    public UISprite repAmountSprite;
    public UISprite rewardSprite;
    public UISprite levelSprite;
    public UISprite levelBG;
    public UILabel repAmountLabel;
    public UILabel rewardLabel;
    public UILabel levelLabel;
}
