// Stand-in for the vehicle physics package (Axles, Axle): the car's axles and their settings.
using System;
using UnityEngine;

[Serializable]
public class Axle
{
    public Wheel leftWheel;
    public Wheel rightWheel;
    public float maxSteeringAngle = 0f;
    public float sidewaysGripFactor = 1f;
    public float camber = 0f;
    public float brakeFrictionTorque = 1500f;
    public float handbrakeFrictionTorque = 0f;

    internal Wheel[] wheels { get { return new[] { leftWheel, rightWheel }; } }
}

public class Axles : MonoBehaviour
{
    public Axle frontAxle = new Axle { maxSteeringAngle = 33f };
    public Axle rearAxle = new Axle { brakeFrictionTorque = 750f, handbrakeFrictionTorque = 1000f };

    internal Axle[] all { get { return new[] { frontAxle, rearAxle }; } }
}
