/*
 * Serializable bundle of freeplay HUD references with no behaviour, embedded in UIObject as
 * freeplayLable.
 */
using System;
using UnityEngine;

[Serializable]
public class FreeplayLable
{
	public GameObject GO;
	public GameObject coinsIco;
	public GameObject criminalIco;
	public UILabel score;
	public UILabel money;
}
