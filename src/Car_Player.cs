/*
 * Drives the player's car each frame. On non-Android platforms it reads the keyboard axes; on
 * Android it reads mouse buttons and device tilt. Steering is blended with the previous frame's
 * value, and AI inputs replace everything when aiControl is set. The result is written into
 * inputParams before the base class's engine and steering methods run. Nothing happens while there
 * are no waypoints.
 */
using UnityEngine;

[System.Serializable]
public class Car_Player : Car_Base {
	
	public bool debugMenu = false;
	public bool aiControl = false;
	
	private float steer;
	private float accel;
	private float brake;
	
	public override void Start () {
		base.Start();
		
		playerName = "Human Player";
		accelerationType = AccelerationType.BrakingInTurns;
	}
	
	public override void SetAcceleration(float a) {
		inputParams.accel = Mathf.Clamp(a, 0, 1);		
	}
	
	public override void SetBraking (float b) {
		inputParams.brake = Mathf.Clamp(b, 0, 1);		
	}

	public override void Update () {
				
		if(waypoints == null || waypoints.length == 0)
			return;
		
		UpdateEngineVars();
		GetInput();
		
		accel = inputParams.accel;
		brake = inputParams.brake;
		
		if(!forceBraking) {		
			if( Application.platform != RuntimePlatform.Android ) {
				accel = Mathf.Clamp(Input.GetAxis("Vertical"), 0, 1);
				// The Vertical axis splits by sign: +0.6 gives accel 0.6 and brake 0, while -0.6
				// gives accel 0 and brake 0.6.
				brake = -Mathf.Clamp(Input.GetAxis("Vertical"), -1, 0);
		
				// With LeftShift held, braking turns into negative acceleration at half strength:
				// brake 0.6 becomes accel -0.3 and brake 0.
				if( Input.GetKey(KeyCode.LeftShift) ) {
					accel += -brake / 2.0f;
                    brake = 0;
                }
			} else {
				if( Input.GetMouseButton(0) ) {
					Debug.Log("Got Mouse Button Input");	
					// Button 0 alone ramps brake up from last frame's value by deltaTime per
					// frame, capped at 1. Adding button 1 sets a fixed -0.5 accel instead.
					if( !Input.GetMouseButton(1) ) {
						brake = Mathf.Clamp01(brake + Time.deltaTime);
						accel = 0;
					} else {
						accel = -0.5f;
						brake = 0;
					}
				}
			}
		}
				
		float horizontalInput = 0.0f;
		
		if( Application.platform != RuntimePlatform.Android )
			horizontalInput = Input.GetAxis("Horizontal");
		else {
			float orientationCorrect = 1.0f;
			if( Screen.orientation == ScreenOrientation.LandscapeLeft)
				orientationCorrect = -1.0f;			
			horizontalInput = orientationCorrect * Input.acceleration.y;
		}

		
		// Averaging with last frame's steer moves steering half the remaining way each frame:
		// holding 1 from 0 gives 0.5, 0.75, 0.875.
		steer = (horizontalInput + steer) / 2.0f;
				
		if(aiControl) {
			steer = inputParams.steer;
			accel = inputParams.accel;
			brake = inputParams.brake;			
		}
		
		inputParams.accel = accel;
		inputParams.brake = brake;
		inputParams.steer = steer;

		ApplyEngineForce();	
		ApplySteering();
    }
	
	public override void Main () {
	}
}
