/*
 * Inspector-set references for the car-selection screen plus two static decal settings shared by
 * all instances, reached through the static instance that Awake sets.
 */
using UnityEngine;

public class CarSelect : MonoBehaviour
{
	public static CarSelect instance;

	public static float decalSize = 0.5f;
	public static float decalRotation;

	public Menu mn;
	public GameObject clone;
	public CarSkin carSkin;
	public int selectedSkin;
	public Transform rotateCamPos;
	public Texture tempTexture;
	public Texture2D chosenTexture;
	public GameObject savePaint;
	public GameObject sellPaint;
	public GameObject undoButton;

	void Awake()
	{
		instance = this;
	}
}
