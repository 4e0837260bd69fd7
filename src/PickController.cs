/*
 * Camera-mounted component whose Instance caches the PickController found on the main camera and
 * repeats the lookup while none is found.
 */
using UnityEngine;

[AddComponentMenu("Controllers/Pick Controller")]
public class PickController : MonoBehaviour
{
	public static PickController thePickController = null;
	
	public static PickController Instance()
	{
		if (thePickController == null)
			thePickController = (PickController)Camera.main.GetComponent(typeof(PickController));
		return thePickController;	
	}
	
	void Start()
	{
	}
}
