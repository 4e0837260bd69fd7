/*
 * Holds one frame's accel, brake and steer values; Reset zeroes all three.
 */
using UnityEngine;
using System;

[Serializable]
public class InputParams {	
	
	public float	accel;
	public float	brake;
	public float	steer;
	
	public InputParams() {
		
	}
	
	public virtual void  Reset (){
		accel = 0.0f;
		brake = 0.0f;
		steer = 0.0f;
	}
}
