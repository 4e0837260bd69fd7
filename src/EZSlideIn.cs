/*
 * Exposes slide timing, delay and crash vectors as inspector fields; Start has no body.
 */
using UnityEngine;

public class EZSlideIn : MonoBehaviour
{
	public Vector3 EndPos;
	public float SlideTime = 0.35f;
	public float Delay;
	public Vector3 CrashMagnitude = new Vector3(10, 10, 1);
	public Vector3 CrashOscii = new Vector3(100, 100, 1);
	
	void Start()
	{
	}
}
