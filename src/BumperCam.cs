using UnityEngine;
using System;

[Serializable]
public class BumperCam : MonoBehaviour {
	
	public Transform	target;
	public float		bumperDistance = 3.0f;
	public float		bumperHeight = -0.5f;
	public float		lookDistance = 20.0f;
	
	// Update is called once per frame
	public virtual void  Update (){
		// Early out if we don't have a target
		if (!target) return;
		
		// Only yaw is used, so the camera stays level when the car pitches or rolls.
		var lookDir = target.eulerAngles.y;
		
		// Height is from the target's origin; the default -0.5 sits half a unit below it.
		var currentHeight = target.position.y + bumperHeight;
		
		var currentRotation = Quaternion.Euler(0, lookDir, 0);
		
		// Set the camera to the car center
		transform.position = target.position;
		
		// Move forward the bumper distance
		transform.position = transform.position + (currentRotation * Vector3.forward * bumperDistance);
		
		// Move y to the desired bumper height
		transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);
		
		// Look in front of the car, a fixed look distance ahead
		var lookAtPoint = transform.position;
		lookAtPoint += currentRotation * Vector3.forward * lookDistance;
		transform.LookAt(lookAtPoint);
	}
}
