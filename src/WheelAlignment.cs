/*
 * Makes a wheel mesh follow its WheelCollider. Start sizes the collider's radius from the mesh.
 * Each frame a downward raycast places the wheel on the ground or at full suspension drop, then
 * rotates it for steering and spin.
 */
using UnityEngine;

[System.Serializable]
public class WheelAlignment : MonoBehaviour {

	public WheelCollider CorrespondingCollider;
	
	private float RotationValue;
	
	// Use this for initialization
	public virtual void Start () {
		CorrespondingCollider.radius = renderer.bounds.size.y / 2.0f;
 	}
	
	// Update is called once per frame
	public virtual void  Update () {
		
		RaycastHit hit = new RaycastHit();
	
		Vector3 tempVector = CorrespondingCollider.transform.TransformPoint(CorrespondingCollider.center);
		
		// The ray reaches suspension travel plus radius, so any hit is within the wheel's reach.
		if(Physics.Raycast(tempVector, -CorrespondingCollider.transform.up, out hit, CorrespondingCollider.suspensionDistance + CorrespondingCollider.radius)) {
			transform.position = hit.point + CorrespondingCollider.transform.up * CorrespondingCollider.radius;
		} else {
			transform.position = tempVector - CorrespondingCollider.transform.up * CorrespondingCollider.suspensionDistance;
		}
		
		transform.rotation = CorrespondingCollider.transform.rotation * Quaternion.Euler(RotationValue, CorrespondingCollider.steerAngle, 0);
		
		// rpm × 360 / 60 turns revolutions per minute into degrees per second: 60 rpm spins 360
		// degrees each second.
		RotationValue += CorrespondingCollider.rpm * 360/60 * Time.deltaTime;
			
	}
}
