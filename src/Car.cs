/*
 * Defines per-axle wheel settings and a car that, while InUse is set, turns the keyboard axes into
 * steering angle and motor torque on its wheel colliders each physics step, then moves the wheel
 * meshes to match. The network fields are only stored here, and InUse alone decides whether the
 * car is driven.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Serializable so the list of axles can be edited in the inspector.
/// </summary>
[Serializable]
public class AxleInfo
{
    public WheelCollider leftWheel;
    public WheelCollider rightWheel;
    public bool motor; // is this wheel attached to motor?
    public bool steering; // does this wheel apply steer angle?
}

public class Car : MonoBehaviour
{
    [Header("Network")]
    public int id;
    public bool InUse;
    public bool InUseNet;
    public string idDriver;
    [Header("Car Config")]
    public List<AxleInfo> axleInfos; // the information about each individual axle
    public float maxMotorTorque; // maximum torque the motor can apply to wheel
    public float maxSteeringAngle; // maximum steer angle the wheel can have

    public void ApplyLocalPositionToVisuals(WheelCollider collider)
    {
        // A wheel with no child mesh is skipped, because the first child is taken as its visual.
        if (collider.transform.childCount == 0)
        {
            return;
        }

        Transform visualWheel = collider.transform.GetChild(0);

        Vector3 position;
        Quaternion rotation;
        // GetWorldPose reports the collider's simulated position and rotation, including
        // suspension travel and spin, and these are copied onto the mesh.
        collider.GetWorldPose(out position, out rotation);

        visualWheel.transform.position = position;
        visualWheel.transform.rotation = rotation;
    }

    public void FixedUpdate()
    {
        if (InUse)
        {
            Debug.Log("THIS DRIVER");
            // The axes range from -1 to 1, so with maxMotorTorque 400, full forward input gives
            // 400 and full reverse gives -400.
            float motor = maxMotorTorque * Input.GetAxis("Vertical");
            float steering = maxSteeringAngle * Input.GetAxis("Horizontal");

            foreach (AxleInfo axleInfo in axleInfos)
            {
                if (axleInfo.steering)
                {
                    axleInfo.leftWheel.steerAngle = steering;
                    axleInfo.rightWheel.steerAngle = steering;
                }
                if (axleInfo.motor)
                {
                    axleInfo.leftWheel.motorTorque = motor;
                    axleInfo.rightWheel.motorTorque = motor;
                }
                // Wheel meshes are synced only while the car is driven, so a parked car's meshes
                // stay where they were last set.
                ApplyLocalPositionToVisuals(axleInfo.leftWheel);
                ApplyLocalPositionToVisuals(axleInfo.rightWheel);
            }
        }
    }
}
