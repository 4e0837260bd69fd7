/*
 * Same one-time wiring as HookupGameController, but against the scene's RaceControllerBase. Update
 * searches for it every frame until it is found, sets it as the target on listed buttons that name
 * a method but lack a target, passes PauseScreen over, then disables itself.
 */
using UnityEngine;

public class HookupRaceController : MonoBehaviour
{
	public AutoSpriteControlBase[] ButtonsToHookUp = null;
	public bool buttonsHookedUp = false;
	public GameObject PauseScreen = null;
	
	void Update()
	{
		if (buttonsHookedUp)
			return;

		RaceControllerBase raceController = (RaceControllerBase)GameObject.FindObjectOfType(typeof(RaceControllerBase));
		if (raceController) {
			for (int i=0; i < ButtonsToHookUp.Length; i++) {
				if (ButtonsToHookUp[i] != null) {
          Debug.Log ("Hooking up button of type "+ButtonsToHookUp[i].GetType());
					System.Type buttonType = ButtonsToHookUp[i].GetType();
					// UIPedal entries take the UIButton overload, so this cast requires UIPedal to
					// derive from UIButton; other subclasses fail the exact type test and are
					// skipped.
					if (buttonType == typeof(UIButton) || buttonType == typeof(UIPedal))
						HookupButton((UIButton) ButtonsToHookUp[i], raceController);
					else if (buttonType == typeof(UIStateToggleBtn))
						HookupButton((UIStateToggleBtn) ButtonsToHookUp[i], raceController);
				}
			}

			if (PauseScreen)
				raceController.PauseScreen = PauseScreen;
			
			buttonsHookedUp = true;
			this.enabled = false;
		}
	}
	
	// Think this should be on the base AutoSpriteControlBase class
	public virtual void HookupButton(UIButton button, RaceControllerBase raceController) {
		// Preassigned targets and buttons with no method name are left untouched.
		if (button && button.methodToInvoke.Length > 0 && button.scriptWithMethodToInvoke == null) {
			button.scriptWithMethodToInvoke = raceController;
		}
	}
	
	// Think this should be on the base AutoSpriteControlBase class
	public virtual void HookupButton(UIStateToggleBtn button, RaceControllerBase raceController) {
		if (button && button.methodToInvoke.Length > 0 && button.scriptWithMethodToInvoke == null) {
			button.scriptWithMethodToInvoke = raceController;
		}
	}
}
