/*
 * Static startup hook that locks the screen to left landscape, turns off the other autorotations,
 * requests a 480x320 windowed resolution and keeps the screen from dimming.
 */
using UnityEngine;

public class PlatformSpecific {
    public static void OnApplicationStart() {
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
		Screen.autorotateToLandscapeRight = false;
        Screen.autorotateToLandscapeLeft = true;

		Screen.SetResolution(480, 320, false);		
		iPhoneSettings.screenCanDarken = false;
   	}

    public static void OnProcessTouch() {

    }
}
