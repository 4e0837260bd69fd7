using UnityEngine;
using System;


// Manages individual wheel skidmark and skid smoke FX.

[Serializable]
public class WheelSkid : MonoBehaviour
{
	
	// Internal variables
	private Skidmarks		skidmarks;
	private ParticleEmitter	skidSmoke;
	
	private float			skidmarkTime;
	/// <summary>
	/// -1 means no skid strip is in progress. Grounded loss or too little speed resets it, so the
	/// next skid starts a new strip and emits a single smoke puff.
	/// </summary>
	private int				lastSkidmark 		= -1;
	
	private Vector3			lastEmitPosition 	= Vector3.zero;
	private float			lastEmitTime;
	
	private RaceControllerBase		raceController;
	
	private TireType					tireType 	= TireType.Normal;

	// Configurable vars.
	public float			skidThreshold		= 5.0F;
	public WheelCollider	wheelCollider;
	public Rigidbody		carRigidBody;
	
	public virtual void  Start (){
		lastEmitTime = Time.time;
		
		// Found skidmarks object in scene
		if(FindObjectOfType(typeof(Skidmarks))) {
			skidmarks = (Skidmarks)FindObjectOfType(typeof(Skidmarks));
			skidSmoke = (ParticleEmitter)skidmarks.GetComponentInChildren(typeof(ParticleEmitter));	// get smoke emitter from child
			
		} else 
			Debug.Log("No skidmarks object found. Skidmarks will not be drawn");

		// No wheel collider attached
		if(!wheelCollider) 
			Debug.Log("No wheel collider attached. Skidmarks will not be drawn");
	}
	
	// Update is called once per frame
	public virtual void  Update (){

		if(!wheelCollider) return;
		
		// The race controller is looked up every frame until one is found; without it neither
		// friction nor skids are updated.
		if(!raceController) 
			raceController = (RaceControllerBase)FindObjectOfType(typeof(RaceControllerBase));
		
		if(!raceController) 
			return;
		
		WheelHit	wheelHitInfo = new WheelHit();
		
		// Check skidding and ground hit
		if(wheelCollider.GetGroundHit(out wheelHitInfo)) {
			
			// HACK - change wheel friction based on specified track tire friction mod (this should be done in a manner
			// that does not change the friction camber slip values, though those values are affected
			// by changing the stiffness factor...)
			TireFrictionMod		surfaceFrictionMod = new TireFrictionMod();
			
			if(raceController) 
				surfaceFrictionMod = raceController.GetTrackTireFrictionMod(tireType);
			
			// Stiffness is the ground collider's material friction scaled by the track modifier
			// for this tire type, e.g. dynamic friction 0.6 with forward mod 1.5 gives 0.9.
			var	newForwardFrictionStiffness = wheelHitInfo.collider.material.dynamicFriction * surfaceFrictionMod.forward;
			
			var newSidewaysFrictionStiffness = wheelHitInfo.collider.material.staticFriction * surfaceFrictionMod.sideways;
						
			// The friction curve is a struct, so it is copied, edited and assigned back; setting
			// stiffness on the property directly would not reach the collider.
			var forwardFriction = wheelCollider.forwardFriction;
			forwardFriction.stiffness = newForwardFrictionStiffness;
			wheelCollider.forwardFriction = forwardFriction;
			
			var sidewaysFriction = wheelCollider.sidewaysFriction;
			sidewaysFriction.stiffness = newSidewaysFrictionStiffness;
			wheelCollider.sidewaysFriction = sidewaysFriction;

			// Skidmarks disabled
			if(!skidmarks) return;
			
			// Only get input every 0.02 seconds for skidmarks
			if(skidmarkTime < 0.02f && lastSkidmark != -1) {
				skidmarkTime += Time.deltaTime;
				return;
			}
			
			// Calculate skidmark delta time
			float	skidmarkDeltaTime = (skidmarkTime != 0) ? skidmarkTime : Time.deltaTime;
			skidmarkTime = 0;
			
			// Get velocity of rigidbody at wheel hit point
			Vector3	pointVelocity = carRigidBody.GetPointVelocity(wheelHitInfo.point);

			// Get mag of point velocity relative to wheel
			Vector3	relativeWheelPointVelocity = transform.InverseTransformDirection(pointVelocity);
			// Speed along the wheel's local x axis, sign dropped.
			var	forwardWheelSpeed = Math.Abs(relativeWheelPointVelocity.x);

			// If skidding
			if(forwardWheelSpeed > skidThreshold) {
				// Get skidsmoke world velocity
				Vector3	skidSmokeVelocity = transform.TransformDirection(skidSmoke.localVelocity) + skidSmoke.worldVelocity;
				
				// Particles have already been emitted at least once.
				if(lastSkidmark != -1) {
					var skidSmokeEmission 	= UnityEngine.Random.Range(skidSmoke.minEmission, skidSmoke.maxEmission);

					// Time multiplied by emission rate is a running particle count. E.g. rate 20,
					// last 1.00 s, now 1.12 s gives 20 and 22.4, whose ceilings 20 and 23 give 3.
					var lastEmitInterval 	= lastEmitTime *skidSmokeEmission;
					var curEmitInterval 	= Time.time * skidSmokeEmission;
					
					var numToEmit 		= Mathf.CeilToInt(curEmitInterval) - Mathf.CeilToInt(lastEmitInterval);
					var startEmitPos	= Mathf.CeilToInt(lastEmitInterval);
					
					// Runs numToEmit times, placing each particle along the path from the last
					// emit point by its share of the interval.
					for(var i = 0; i < numToEmit; i++) {
						var posLerp = Mathf.InverseLerp(lastEmitInterval, curEmitInterval, startEmitPos + i);
						// Size scale is speed * 0.1 clamped to 0.5..1: full size from 10 up, half
						// size at 5 or less.
						skidSmoke.Emit(
								Vector3.Lerp(lastEmitPosition, wheelHitInfo.point, posLerp) + 
									new Vector3(UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f)),
								skidSmokeVelocity + (pointVelocity * 0.05f),
								UnityEngine.Random.Range(skidSmoke.minSize, skidSmoke.maxSize) * Mathf.Clamp(forwardWheelSpeed * 0.1f, 0.5f, 1),
								UnityEngine.Random.Range(skidSmoke.minEnergy, skidSmoke.maxEnergy),
								Color.white);
					}
				} else {
					skidSmoke.Emit(
						wheelHitInfo.point + 
							new Vector3(UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f)),
						skidSmokeVelocity + (pointVelocity * 0.05f),
						UnityEngine.Random.Range(skidSmoke.minSize, skidSmoke.maxSize) * Mathf.Clamp(forwardWheelSpeed * 0.1f, 0.5f, 1),
						UnityEngine.Random.Range(skidSmoke.minEnergy, skidSmoke.maxEnergy),
						Color.white);
				}
				
				// Stored so the next update spreads smoke from here. The skidmark is then pushed
				// ahead by velocity * delta time. Its strength grows with speed and with hit force
				// over spring rate, clamped to 0..1.
				lastEmitPosition = wheelHitInfo.point;
				lastEmitTime = Time.time;
				
				// Account for carrigidbody velocity
				lastSkidmark = skidmarks.AddSkidMark(
										wheelHitInfo.point + (carRigidBody.velocity * skidmarkDeltaTime), 
										wheelHitInfo.normal, 
										forwardWheelSpeed * 0.1f * Mathf.Clamp01(wheelHitInfo.force / wheelCollider.suspensionSpring.spring), 
										lastSkidmark);
			} else {
				lastSkidmark = -1;
			}
			
		} else {
			lastSkidmark = -1;
		}
	}
	
	
	public virtual void  SetTireType ( TireType newTireType  ){
		tireType = newTireType;
	}
}
