/*
 * Pushes the nearest ancestor Rigidbody along this object's up direction, applied at this object's
 * position, with a force that grows with squared speed.
 */
using UnityEngine;

[System.Serializable]
public class Wing : MonoBehaviour {

	public Rigidbody body;
	public float liftCoefficient;
	public float lift;

	public virtual void Start()
	{
		Transform parentTransform = this.transform;
		
		// The search starts at this object's own transform and climbs parents; with no Rigidbody
		// found, body stays as set.
		while (parentTransform != null && parentTransform.rigidbody == null)
		{
			parentTransform = parentTransform.parent;
		}
		
		if(parentTransform != null)
		{
			this.body = parentTransform.rigidbody;
		}
		
	}

	public virtual void FixedUpdate () 
	{
		if(body == null)
			return;
		
		// With a coefficient of 0.5 at 10 units per second, lift is 50.
		lift = liftCoefficient * body.velocity.sqrMagnitude;
		body.AddForceAtPosition(lift * this.transform.up, this.transform.position);
	}
}
