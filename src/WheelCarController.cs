/*
 * Turns arrow keys, Space and screen touches into throttle, brake, steering, handbrake and gear
 * requests whenever the inherited car controller asks for input. GetInput zeroes every output and
 * keeps the current gear. It returns before reading any device until gameStarted is set. A touch
 * in the lower-left area drives an on-screen steering wheel, measured from where that touch began.
 * Touches on GUITexture buttons set pedals and gear shifts and darken those buttons. Unpressed
 * buttons then get their released alpha, and both alphas are scaled by the inherited opacity.
 */
using System;
using UnityEngine;

public class WheelCarController : CarController {
    [Serializable]
    public class TouchButton{ 
		public GUITexture texture;
		public float alphaButtonDown = 0.4f;
		public float alphaButtonReleased = 0.3f;		
	}
	
	public TouchButton throttleButton;
	public TouchButton brakeButton;
	public TouchButton handbrakeButton;
	public SpriteRenderer wheelButton;
	public TouchButton gearUpButton;
	public TouchButton gearDownButton;
	
	public Camera cam;
	
	/// <summary>
	/// Screen x where the current steering touch began; steering is the horizontal drift from this
	/// point.
	/// </summary>
	float wheelPosStart;
	
	protected override void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput, out float clutchInput, out bool startEngineInput, out int targetGear)
	{		
		clutchInput = 0.0f;
		startEngineInput = false;
		
		steerInput = 0;
		throttleInput = 0;
		brakeInput = 0;		
		handbrakeInput = 0;
		bool gearUp = false, gearDown = false;
		// Starting from the current gear means returning it unchanged requests no shift.
		targetGear = drivetrain.gear;
        if (!gameStarted) return;
        
        if (Input.GetKey(KeyCode.LeftArrow)) steerInput = -1;
        if (Input.GetKey(KeyCode.RightArrow)) steerInput = 1;
        if (Input.GetKey(KeyCode.DownArrow)) brakeInput = 1;
        if (Input.GetKey(KeyCode.UpArrow)) throttleInput = 1;
        if (Input.GetKey(KeyCode.Space)) handbrakeInput = 1;

		int touchCount = Input.touchCount;
		for (int i = 0; i < touchCount; ++i) {
			Touch touch = Input.GetTouch(i);
			if (touch.phase != TouchPhase.Ended) {				
				// wheel controller
				if (touch.position.x < Screen.width / 2.5f && touch.position.y < Screen.height / 2){
					if(touch.phase == TouchPhase.Began) {
						wheelPosStart = touch.position.x;
						// The cast to Vector2 drops the z from ScreenToWorldPoint, so the wheel
						// sprite sits at z = 0.
						wheelButton.transform.position = (Vector2)cam.ScreenToWorldPoint(touch.position);
						wheelButton.enabled = true;
						Color tempColor = wheelButton.color;
						tempColor.a = opacity;
						wheelButton.color = tempColor;
						
					}
					// Example: width 1000, start x 100, current x 150 gives 50 * 10 / 1000 = 0.5;
					// a drift of one tenth of the width reaches full lock.
					steerInput = Mathf.Clamp((touch.position.x - wheelPosStart) * 10 / Screen.width, -1, 1);												
					// Full right steer (1) rotates the sprite by -90 degrees about z.
					wheelButton.transform.rotation = Quaternion.Euler(0, 0, -steerInput * 90);
					
				}
			}				
			// hide wheel
			if (touch.phase == TouchPhase.Ended) {
				if (touch.position.x < Screen.width / 2.5f && touch.position.y < Screen.height / 2){
					wheelButton.enabled = false;
				}
			}
			
			// other controllers				
			if (touch.phase != TouchPhase.Ended) {
				if (throttleButton != null && throttleButton.texture != null && throttleButton.texture.HitTest(touch.position)) { 
					throttleInput = 1;
					
					Color tempColor = throttleButton.texture.color;
					tempColor.a = throttleButton.alphaButtonDown * opacity;
					throttleButton.texture.color = tempColor;
				}
				if (brakeButton != null && brakeButton.texture != null && brakeButton.texture.HitTest(touch.position)) { 
					brakeInput = 1;
					
					Color tempColor = brakeButton.texture.color;
					tempColor.a = brakeButton.alphaButtonDown * opacity;
					brakeButton.texture.color = tempColor;
				}
				if (handbrakeButton != null && handbrakeButton.texture != null && handbrakeButton.texture.HitTest(touch.position)) { 
					handbrakeInput = 1;

					Color tempColor = handbrakeButton.texture.color;
					tempColor.a = handbrakeButton.alphaButtonDown * opacity;
					handbrakeButton.texture.color = tempColor;
				}
				// Gear buttons react only on the touch's first frame, so holding a finger shifts
				// once rather than every frame.
				if (touch.phase == TouchPhase.Began) {
					if (gearUpButton != null && gearUpButton.texture != null && gearUpButton.texture.HitTest(touch.position)) { 
						gearUp = true;

						Color tempColor = gearUpButton.texture.color;
						tempColor.a = gearUpButton.alphaButtonDown * opacity;
						gearUpButton.texture.color = tempColor;
					}
					if (gearDownButton != null && gearDownButton.texture != null && gearDownButton.texture.HitTest(touch.position)) { 
						gearDown = true;
							
						Color tempColor = gearDownButton.texture.color;
						tempColor.a = gearDownButton.alphaButtonDown * opacity;
						gearDownButton.texture.color = tempColor;
					}
				}
			}
		}		
		// gear controller
		if (gearUp && !gearDown) targetGear++;
		else if (gearDown && !gearUp) targetGear--;
		
		
		// restore color buttons 
		if (throttleButton != null && throttleButton.texture != null && throttleInput < Mathf.Epsilon) {
			Color tempColor = throttleButton.texture.color;
			tempColor.a = throttleButton.alphaButtonReleased * opacity;
			throttleButton.texture.color = tempColor;
		}
		if (brakeButton != null && brakeButton.texture != null && brakeInput < Mathf.Epsilon) {
			Color tempColor = brakeButton.texture.color;
			tempColor.a = brakeButton.alphaButtonReleased * opacity;
			brakeButton.texture.color = tempColor;
		}
		if (handbrakeButton != null && handbrakeButton.texture != null && handbrakeInput < Mathf.Epsilon) {
			Color tempColor = handbrakeButton.texture.color;
			tempColor.a = handbrakeButton.alphaButtonReleased * opacity;
			handbrakeButton.texture.color = tempColor;
		}
		// Gear buttons reset on every frame after the one they were tapped in, because gearUp and
		// gearDown are set only on Began.
		if (gearUpButton != null && gearUpButton.texture != null && !gearUp) {
			Color tempColor = gearUpButton.texture.color;
			tempColor.a = gearUpButton.alphaButtonReleased * opacity;
			gearUpButton.texture.color = tempColor;
		}
		if (gearDownButton != null && gearDownButton.texture != null && !gearDown) {
			Color tempColor = gearDownButton.texture.color;
			tempColor.a = gearDownButton.alphaButtonReleased * opacity;
			gearDownButton.texture.color = tempColor;
		}
	}	
}
