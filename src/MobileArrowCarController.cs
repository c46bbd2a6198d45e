using System;
using UnityEngine;

public class MobileArrowCarController : CarController {
	[Serializable]
	public class TouchButton{
		public GUITexture texture;
		public float alphaButtonDown = 0.4f;
		public float alphaButtonReleased = 0.3f;
	}

	public TouchButton throttleButton;
	public TouchButton brakeButton;
	public TouchButton handbrakeButton;
	public TouchButton steerLeftButton;
	public TouchButton steerRightButton;
	public TouchButton gearUpButton;
	public TouchButton gearDownButton;

	protected override void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput, out float clutchInput, out bool startEngineInput, out int targetGear)
	{
		clutchInput = 0.0f;
		startEngineInput = false;

		steerInput = 0;
		throttleInput = 0;
		brakeInput = 0;
		handbrakeInput = 0;
		// Without a gear tap the current gear is returned unchanged; before the game starts every input stays at zero.
		targetGear = drivetrain.gear;
		if (!gameStarted) return;

		if (Input.GetKey(KeyCode.LeftArrow)) steerInput = -1;
		if (Input.GetKey(KeyCode.RightArrow)) steerInput = 1;
		if (Input.GetKey(KeyCode.DownArrow)) brakeInput = 1;
		if (Input.GetKey(KeyCode.UpArrow)) throttleInput = 1;
		if (Input.GetKey(KeyCode.Space)) handbrakeInput = 1;

		bool left = false, right = false, gearUp = false, gearDown = false;
		int touchCount = Input.touchCount;
		for (int i = 0; i < touchCount; ++i) {
			Touch touch = Input.GetTouch(i);
			if (touch.phase == TouchPhase.Ended) continue;
			if (Pressed(throttleButton, touch)) throttleInput = 1;
			if (Pressed(brakeButton, touch)) brakeInput = 1;
			if (Pressed(handbrakeButton, touch)) handbrakeInput = 1;
			// The arrow buttons steer like the arrow keys: right wins when both are held.
			if (Pressed(steerLeftButton, touch)) { left = true; steerInput = -1; }
			if (Pressed(steerRightButton, touch)) { right = true; steerInput = 1; }
			// Gear buttons react only on the first frame of a touch; both in the same frame cancel out.
			if (touch.phase == TouchPhase.Began) {
				if (Pressed(gearUpButton, touch)) gearUp = true;
				if (Pressed(gearDownButton, touch)) gearDown = true;
			}
		}
		if (gearUp && !gearDown) targetGear++;
		else if (gearDown && !gearUp) targetGear--;

		// Released alpha is applied after all touches are checked, so a pressed button stays dimmed.
		Release(throttleButton, throttleInput);
		Release(brakeButton, brakeInput);
		Release(handbrakeButton, handbrakeInput);
		Release(steerLeftButton, left ? 1 : 0);
		Release(steerRightButton, right ? 1 : 0);
		Release(gearUpButton, gearUp ? 1 : 0);
		Release(gearDownButton, gearDown ? 1 : 0);
	}

	bool Pressed(TouchButton button, Touch touch)
	{
		if (button == null || button.texture == null || !button.texture.HitTest(touch.position)) return false;
		Color tempColor = button.texture.color;
		tempColor.a = button.alphaButtonDown * opacity;
		button.texture.color = tempColor;
		return true;
	}

	void Release(TouchButton button, float input)
	{
		if (button != null && button.texture != null && input < Mathf.Epsilon) {
			Color tempColor = button.texture.color;
			tempColor.a = button.alphaButtonReleased * opacity;
			button.texture.color = tempColor;
		}
	}
}
