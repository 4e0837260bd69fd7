/*
 * Audio helpers on the main camera. PlayButtonTouch plays the clip as a one-shot on this object's
 * AudioSource. The fade coroutines, run through StartCoroutine, move t up by 0.2 per second, so a
 * fade lasts about five seconds.
 */
using UnityEngine;
using System.Collections;


[AddComponentMenu("Controllers/Sound Controller")]
public class SoundController : MonoBehaviour
{
	public static SoundController aSoundController;
	
	public AudioClip buttonTouch;	
		
	public static SoundController Instance()
	{
		// c is set only while aSoundController is null, and the code here never assigns that
		// field, so each call looks up the camera's component again.
		Component c=null;
		if (aSoundController == null)
			c = Camera.main.GetComponent(typeof(SoundController));
		return (SoundController) c;
	}
	
	public void PlayButtonTouch()
	{
		audio.PlayOneShot(buttonTouch);
	}
	
	public IEnumerator FadeInAudio(AudioSource source, float maxVolume)
	{		
		float t = 0.0f;
		while (t <= 1.0f)
		{
			t += Time.deltaTime * 0.2f;
			if (source!=null)
				source.volume = Mathf.Lerp(0, maxVolume, t);
			yield return null;
		}
	}
	
	public IEnumerator FadeOutAudio(AudioSource source, float maxVolume)
	{
		float t = 0.0f;
		while (t <= 1.0f)
		{
			t += Time.deltaTime * 0.2f;
			if (source!=null)
				source.volume = Mathf.Lerp(maxVolume, 0, t);
			yield return null;
		}
	}		
}			
