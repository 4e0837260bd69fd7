using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Camera-Control/Smooth Follow")]
public class SmoothFollow : MonoBehaviour {
	public Transform	target;
	public float		distance = 10.0f;
	public float		height = 5.0f;
	public float		heightDamping = 2.0f;
	public float		rotationDamping = 3.0f;

	// Update is called once per frame
	public virtual void  LateUpdate (){
		// Early out if we don't have a target
		if (!target) return;
		
		var wantedRotationAngle = target.eulerAngles.y;
		var wantedHeight = target.position.y + height;
		
		// Current values come from the camera itself, so damping carries over between frames.
		// LerpAngle takes the short way across 0/360. With damping 3 at 60 fps, 5% of the gap
		// closes each frame.
		var currentRotationAngle = transform.eulerAngles.y;
		var currentHeight = transform.position.y;
		
		// Damp the rotation around the y-axis
		currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
		
		// Damp the height
		currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);
		
		// Convert the angle into a rotation
		var currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);
		
		// Set the position of the camera on the x-z plane to:
		// distance meters behind the target
		transform.position = target.position;
		// Position starts from the live target each frame, so only yaw and height lag behind.
		transform.position = transform.position - (currentRotation * Vector3.forward * distance);

		// Set the height of the camera
		transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);
		
		// Always look at the target
		transform.LookAt (target);
	}
}
