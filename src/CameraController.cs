/*
 * Logs the platform and engine version when this camera component starts, then applies the fixed
 * screen settings in PlatformSpecific; Instance caches the CameraController found on the main
 * camera.
 */
using UnityEngine;

[AddComponentMenu("Controllers/Camera Controller")]
public class CameraController : MonoBehaviour
{
	public static CameraController theCameraController = null;
	
	public static CameraController Instance()
	{
		if (theCameraController == null)
		{
			Camera camera=Camera.main;
			theCameraController = (CameraController)camera.GetComponent(typeof(CameraController));
		}
		return theCameraController;	
	}
	
	void Start()
	{
		Debug.Log ("Start: platform="+Application.platform+", version="+Application.unityVersion);
        PlatformSpecific.OnApplicationStart();
    }
}
