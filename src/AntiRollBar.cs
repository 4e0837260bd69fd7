using UnityEngine;
using System;

[Serializable]
public class AntiRollBar : MonoBehaviour {
	
	public WheelCollider 	WheelL;			// Wheel left
	public WheelCollider	WheelR;			// Wheel right
	public float 			AntiRoll;   	// Anti-Roll values adjusted in the editor
	
	public AntiRollBar() {
		// Default only; a value set in the inspector replaces it.
		AntiRoll = 5000f;
	}
	
	/// <summary>
	/// The force is the travel difference times AntiRoll, e.g. 0.8 - 0.2 = 0.6 gives 3000 with the
	/// default. It pushes the left wheel down and the right up, each only when grounded.
	/// </summary>
	public virtual void FixedUpdate() {
		// Declare friction hit
		WheelHit 	Hit = new WheelHit();
		// An airborne wheel counts as fully extended.
		float 		TravelL = 1.0f;
		float 		TravelR = 1.0f;
		
		// Check if left wheel is grounded
		bool GroundedL = WheelL.GetGroundHit(out Hit);
		// Travel is how far the contact lies below the wheel's rest, as a share of suspension
		// distance: 0 compressed, 1 extended. E.g. 0.55 below, radius 0.4, distance 0.3 gives 0.5.
		if(GroundedL) {
			// The wheel travel may be affected by if the wheel is on the ground and the local y position of the wheel
			TravelL = ((-WheelL.transform.InverseTransformPoint(Hit.point).y - WheelL.radius) / WheelL.suspensionDistance);
		}
		
		// Check if right wheel is grounded
		bool GroundedR = WheelR.GetGroundHit(out Hit);
		if(GroundedR) {
			// The wheel travel may be affected by if the wheel is on the ground and the local y position of the wheel
			TravelR = ((-WheelR.transform.InverseTransformPoint(Hit.point).y - WheelR.radius) / WheelR.suspensionDistance);
		}
		
		// Calculate the wheel travel force and multiply it by the anti roll force
		var AntiRollForce = (TravelL - TravelR) * AntiRoll;

		// If the left wheel is grounded, then we can calculate and add the anti roll force to only those wheels that are on the ground
		if (GroundedL)
			rigidbody.AddForceAtPosition(WheelL.transform.up * -AntiRollForce, WheelL.transform.position);

		// If the right wheel is grounded, then we can calculate and add the anti roll force to only those wheels that are on the ground
		if (GroundedR)
			rigidbody.AddForceAtPosition(WheelR.transform.up * AntiRollForce, WheelR.transform.position);
	}
}
