// Stand-in for the vehicle physics package (MobileCarController): the touch controller, on-screen pedals and keyboard.
using System;
using UnityEngine;

/// <summary>
/// Fills the inputs from arrow keys, Space and active touches on three GUITexture buttons, all zero
/// with the gear unchanged until gameStarted, then sets each button's alpha by its pressed state
/// times opacity.
/// </summary>
public class MobileCarController : CarController
{
    [Serializable]
    public class TouchButton
    {
        public GUITexture texture;
        public float alphaButtonDown = 0.4f;
        public float alphaButtonReleased = 0.3f;
    }

    public TouchButton throttleButton = new TouchButton();
    public TouchButton brakeButton = new TouchButton();
    public TouchButton handbrakeButton = new TouchButton();

    protected override void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput, out float clutchInput, out bool startEngineInput, out int targetGear)
    {
        clutchInput = 0f;
        startEngineInput = false;
        throttleInput = brakeInput = steerInput = handbrakeInput = 0f;
        targetGear = drivetrain.gear;
        if (!gameStarted) return;

        if (Input.GetKey(KeyCode.LeftArrow)) steerInput = -1f;
        if (Input.GetKey(KeyCode.RightArrow)) steerInput = 1f;
        if (Input.GetKey(KeyCode.UpArrow)) throttleInput = 1f;
        if (Input.GetKey(KeyCode.DownArrow)) brakeInput = 1f;
        if (Input.GetKey(KeyCode.Space)) handbrakeInput = 1f;

        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);
            if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) continue;
            if (Hit(throttleButton, touch)) throttleInput = 1f;
            if (Hit(brakeButton, touch)) brakeInput = 1f;
            if (Hit(handbrakeButton, touch)) handbrakeInput = 1f;
        }
        Tint(throttleButton, throttleInput > 0f);
        Tint(brakeButton, brakeInput > 0f);
        Tint(handbrakeButton, handbrakeInput > 0f);
    }

    static bool Hit(TouchButton b, Touch touch)
    {
        return b != null && b.texture != null && b.texture.HitTest(touch.position);
    }

    void Tint(TouchButton b, bool down)
    {
        if (b == null || b.texture == null) return;
        Color c = b.texture.color;
        c.a = (down ? b.alphaButtonDown : b.alphaButtonReleased) * opacity;
        b.texture.color = c;
    }
}
