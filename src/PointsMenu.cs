/*
 * Serializable group of menu button references and an isOn flag, embedded in UIObject as
 * pointsMenu.
 */
using System;
using UnityEngine;

[Serializable]
public class PointsMenu
{
	public bool isOn;
	public Animation menuAnimation;
	public GameObject chatBtn;
	public GameObject sirenBtn;
	public GameObject shotBtm;
	public GameObject tcsBtn;
	public GameObject newMsgs;
	public UILabel newMsgsCount;
}
