/*
 * Circles the camera around the target at a fixed distance and 25-degree downward pitch, turning
 * ySpeed degrees per second from its starting yaw.
 */
using UnityEngine;
using System;

[Serializable]
public class OrbitTarget : MonoBehaviour {
	public Transform	target;
	public float		distance = 10.0f;
	public float		ySpeed = 48.0f;

	float	y;
	
	public virtual void  Start (){
		y = transform.eulerAngles.y;
		
		if(rigidbody) 
			rigidbody.freezeRotation = true;
	}
	
	public virtual void  LateUpdate (){

		if(target) {			
			y += ySpeed * Time.deltaTime;
			// Wraps yaw by one full turn to keep it within -360..360.
			if(y < -360)
				y += 360;

			if(y > 360)
				y -= 360;
			
			var currentRotation = Quaternion.Euler(25, y, 0);
			var position = currentRotation * new Vector3(0, 0, -distance) + target.position;
			
			transform.rotation = currentRotation;
			transform.position = position;
		}
	}
}
