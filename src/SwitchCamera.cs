/*
 * Coordinates three camera scripts on this object, one at a time: the C key swaps follow and
 * bumper views, SwitchToOrbit hands over to the orbit view, and SetCameraTarget retargets the race
 * cameras.
 */
using System;
using UnityEngine;

[Serializable]
public class SwitchCamera : MonoBehaviour {

	public SmoothFollow		FollowCamScript;
	public BumperCam		BumperCamScript;
	public OrbitTarget		OrbitCamScript;
	
	
	public SwitchCamera() {
		
	}
	
	public virtual void  Awake (){
		
		// Components are fetched by type name, and the lines that set enabled need all three
		// present on this object.
		FollowCamScript = (SmoothFollow)GetComponent("SmoothFollow");
		BumperCamScript = (BumperCam)GetComponent("BumperCam");
		OrbitCamScript = (OrbitTarget)GetComponent("OrbitTarget");
		
		// Only one script can be enabled
		FollowCamScript.enabled = true;
		BumperCamScript.enabled = false;
		OrbitCamScript.enabled = false;
		
	}
	
	
	// Update is called once per frame
	public virtual void  Update (){
		
		if(UnityEngine.Input.GetKeyDown(KeyCode.C)) {
			ToggleRaceCamera();
		}
	}
	
	// Toggle between smooth follow and bumper cams.
	public virtual void ToggleRaceCamera (){
		if(FollowCamScript.enabled) {
			FollowCamScript.enabled = false;
			BumperCamScript.enabled = true;
		} else {
			FollowCamScript.enabled = true;
			BumperCamScript.enabled = false;
		}
	}
	
	public virtual void  SwitchToOrbit ( Transform target  ){
		FollowCamScript.enabled = false;
		BumperCamScript.enabled = false;
		// The orbit target is set only here, since SetCameraTarget updates just the follow and
		// bumper cameras.
		OrbitCamScript.target = target;
		OrbitCamScript.enabled = true;
		
	}
	
	public virtual void  SetCameraTarget ( Transform target  ){
		FollowCamScript.target = target;
		BumperCamScript.target = target;
	}
}
