using UnityEngine;
using UnityScript.Lang;

/// <summary>
/// The car that Car_Player and Car_AI extend: follows the level's waypoints, counts laps, and drives
/// its WheelColliders from inputParams (front wheels steer, rear wheels drive).
/// </summary>
[System.Serializable]
public class Car_Base : MonoBehaviour {
	
	public float TopSpeedMPH = 100.0f;
	public float EngineTorque = 200.0f;
	public float Drag = 0.05f;
	
	public CarType carType = CarType.Import;
	public int carNumber;
	public string playerName = "";
	
	public bool showSpeed;
	public float currentSpeedMPH;
	public bool forceBraking;
	public AccelerationType accelerationType = AccelerationType.FullThrottleAllTheTime;
	public InputParams inputParams = new InputParams();
	
	public Array waypoints;
	public int currentWaypoint;
	
	public int CurrentGear;
	public float EngineRPM;
	public float[] GearRatios = new float[] {4.0f, 3.0f, 2.3f, 1.8f, 1.4f, 1.1f};
	public float MaxEngineRPM = 2000.0f;
	public float MinEngineRPM = 800.0f;
	
	public float MaxSteerAngle = 30.0f;
	public float MaxBrakeTorque = 1500.0f;
	/// <summary>
	/// A waypoint closer than this counts as reached.
	/// </summary>
	public float WaypointRadius = 8.0f;
	/// <summary>
	/// Steering past this share of full lock counts as a turn for the acceleration types.
	/// </summary>
	public float TurnSteer = 0.5f;
	
	public bool debugDisplay;
	public Vector2 debugDisplayCoords;
	
	// Set before Start, which a car back from a pit stop runs only once its lap is restored.
	protected int currentLap = 1;
	protected WheelCollider[] frontWheels;
	protected WheelCollider[] rearWheels;
	
	/// <summary>
	/// The start slot is the StartPosition the car was spawned on, 0 when there is none (the garage).
	/// </summary>
	public virtual void Awake() {
		for (int i = 1; GameObject.Find("StartPosition" + i); i++) {
			if ((GameObject.Find("StartPosition" + i).transform.position - transform.position).sqrMagnitude < 1)
				carNumber = i;
		}
	}
	
	public virtual void Start() {
		waypoints = new Array();
		GameObject waypointParent = GameObject.Find("Waypoints");
		if (waypointParent) {
			foreach (Transform waypoint in waypointParent.transform)
				waypoints.Add(waypoint);
		}
		
		rigidbody.drag = Drag;
		
		Array front = new Array();
		Array rear = new Array();
		foreach (WheelCollider wheel in GetComponentsInChildren(typeof(WheelCollider))) {
			if (transform.InverseTransformPoint(wheel.transform.position).z > 0)
				front.Add(wheel);
			else
				rear.Add(wheel);
		}
		frontWheels = (WheelCollider[])front.ToBuiltin(typeof(WheelCollider));
		rearWheels = (WheelCollider[])rear.ToBuiltin(typeof(WheelCollider));
	}
	
	/// <summary>
	/// Car_Player and Car_AI each drive the car in their own Update.
	/// </summary>
	public virtual void Update() {
	}
	
	public virtual void OnGUI() {
	}
	
	public virtual void Main() {
	}
	
	public virtual string GetPlayerName() {
		return playerName;
	}
	
	public virtual void SetAcceleration(float a) {
		inputParams.accel = a;
	}
	
	public virtual void SetBraking(float b) {
		inputParams.brake = b;
	}
	
	public virtual void UpdateEngineVars() {
		// Metres per second to miles per hour.
		currentSpeedMPH = rigidbody.velocity.magnitude * 2.237f;
		
		float wheelRPM = 0.0f;
		foreach (WheelCollider wheel in rearWheels)
			wheelRPM += wheel.rpm / rearWheels.Length;
		EngineRPM = Mathf.Abs(wheelRPM) * GearRatios[CurrentGear];
		
		if (EngineRPM >= MaxEngineRPM && CurrentGear < GearRatios.Length - 1)
			CurrentGear++;
		else if (EngineRPM <= MinEngineRPM && CurrentGear > 0)
			CurrentGear--;
	}
	
	public virtual void GetInput() {
		Vector3 relative = transform.InverseTransformPoint(GetCurrentWaypointPosition());
		if (relative.magnitude < WaypointRadius) {
			currentWaypoint++;
			// Passing the last waypoint completes a lap.
			if (currentWaypoint >= waypoints.length) {
				currentWaypoint = 0;
				currentLap++;
			}
			relative = transform.InverseTransformPoint(GetCurrentWaypointPosition());
		}
		
		inputParams.steer = relative.magnitude > 0 ? relative.x / relative.magnitude : 0;
		bool turning = Mathf.Abs(inputParams.steer) > TurnSteer;
		
		// The player's car keeps the player's throttle and brake unless it is under AI control.
		Car_Player player = this as Car_Player;
		if (player == null || player.aiControl) {
			switch (accelerationType) {
			case AccelerationType.FullThrottleAllTheTime:
				inputParams.accel = 1;
				inputParams.brake = 0;
				break;
			case AccelerationType.NoThrottleInTurns:
				inputParams.accel = turning ? 0 : 1;
				inputParams.brake = 0;
				break;
			case AccelerationType.BrakingInTurns:
				inputParams.accel = turning ? 0 : 1;
				inputParams.brake = turning ? 1 : 0;
				break;
			}
		}
		
		if (forceBraking) {
			inputParams.accel = 0;
			inputParams.brake = 1;
		}
	}
	
	public virtual void ApplyEngineForce() {
		float torque = currentSpeedMPH < TopSpeedMPH ? EngineTorque * GearRatios[CurrentGear] * inputParams.accel : 0;
		foreach (WheelCollider wheel in rearWheels) {
			wheel.motorTorque = torque;
			wheel.brakeTorque = MaxBrakeTorque * inputParams.brake;
		}
		foreach (WheelCollider wheel in frontWheels)
			wheel.brakeTorque = MaxBrakeTorque * inputParams.brake;
	}
	
	public virtual void ApplySteering() {
		foreach (WheelCollider wheel in frontWheels)
			wheel.steerAngle = MaxSteerAngle * inputParams.steer;
	}
	
	public virtual void SetTireType(TireType tireType) {
		foreach (WheelSkid wheelSkid in GetComponentsInChildren(typeof(WheelSkid)))
			wheelSkid.SetTireType(tireType);
	}
	
	/// <summary>
	/// Holds a showroom car still.
	/// </summary>
	public virtual void FreezeCar() {
		rigidbody.velocity = Vector3.zero;
		rigidbody.isKinematic = true;
	}
	
	public virtual int GetCurrentLap() {
		return currentLap;
	}
	
	public virtual int GetCurrentWaypoint() {
		return currentWaypoint;
	}
	
	public virtual Vector3 GetCurrentWaypointPosition() {
		if (waypoints == null || waypoints.length == 0)
			return transform.position;
		return ((Transform)waypoints[currentWaypoint]).position;
	}
	
	public virtual void SetCurrentWaypoint(int waypoint) {
		currentWaypoint = waypoint;
	}
	
	public virtual void SetCurrentLap(int lap) {
		currentLap = lap;
	}
}
