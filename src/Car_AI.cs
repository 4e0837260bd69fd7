/*
 * Drives the car each frame only once waypoints exist, running the inherited engine, input, force
 * and steering steps in that order, and names it "AI Player" with an optional debug readout.
 */
using UnityEngine;
using System;

[Serializable]
public class Car_AI : Car_Base {
	
	public Car_AI() {
		
	}
	
	// Use this for initialization
	public override void Start() {
		base.Start();
		
		playerName = "AI Player";
	}
	
	// Update is called once per frame
	public override void Update() {
		
		// While the waypoint list is null or empty, nothing runs, not even the engine update.
		if(waypoints == null || waypoints.length == 0)
			return;
		
		UpdateEngineVars();
		
		// Check for AI input
		GetInput();
		
		// Apply engine forces
		ApplyEngineForce();
		
		// Apply steering
		ApplySteering();
	}
	
	public override void  OnGUI (){
		if(debugDisplay) {
			var yIncrement = 0;
			
            // Labels stack downward 15 pixels apart; the waypoint shows one-based, so index 0
            // reads WP: 1.
            GUI.Label(new Rect(debugDisplayCoords.x, debugDisplayCoords.y + yIncrement, 100, 200), "AI");
            yIncrement += 15;
            GUI.Label(new Rect(debugDisplayCoords.x + 5, debugDisplayCoords.y + yIncrement, 100, 200), "MPH: " + currentSpeedMPH.ToString("F0"));
            yIncrement += 15;
            GUI.Label(new Rect(debugDisplayCoords.x + 5, debugDisplayCoords.y + yIncrement, 100, 200), "Gear: " + CurrentGear);
            yIncrement += 15;
            GUI.Label(new Rect(debugDisplayCoords.x + 5, debugDisplayCoords.y + yIncrement, 100, 200), "RPM: " + EngineRPM);
			yIncrement += 15;
            GUI.Label(new Rect(debugDisplayCoords.x + 5, debugDisplayCoords.y + yIncrement, 100, 200), "WP: " + (currentWaypoint + 1));
            yIncrement += 15;
		}
	}
}
