/*
 * Continue handler: ends the pit stop on the scene's RaceControllerBase if one exists, otherwise
 * loads the level named Blank.
 */
using UnityEngine;

public class GarageContinueButtonScript : MonoBehaviour
{
	public virtual void OnContinuePressed()
	{
		RaceControllerBase raceController = (RaceControllerBase)GameObject.FindObjectOfType(typeof(RaceControllerBase));
		if (raceController)
			raceController.EndPitStop();
		else
			Application.LoadLevel("Blank");
	}
}
