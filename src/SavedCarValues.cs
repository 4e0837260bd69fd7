/*
 * Holds one numbered car's position, rotation, velocities, waypoint and lap as a serializable
 * record.
 */
using UnityEngine;

[System.Serializable]
public class SavedCarValues {
	public int carNumber;
	public Vector3 carPosition;
	public Quaternion carRotation;
	public Vector3 carVelocity;
	public Vector3 carAngularVelocity;
	public int carCurrentWaypoint;
	public int carCurrentLap;
}
