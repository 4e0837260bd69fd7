/*
 * Waits until a GameController exists in the scene, then wires it up once. Each Update repeats the
 * scene search until one is found. It then makes that controller the target of listed UIButton and
 * UIStateToggleBtn entries that name a method but have no target, passes ContinueScreen over if
 * set, and disables itself.
 */
using UnityEngine;

public class HookupGameController : MonoBehaviour
{
	public AutoSpriteControlBase[] ButtonsToHookUp = null;
	public bool buttonsHookedUp = false;
	public GameObject ContinueScreen = null;
	
	void Update()
	{
		if (buttonsHookedUp)
			return;

		GameController gameController = (GameController)GameObject.FindObjectOfType(typeof(GameController));
		if (gameController) {
			for (int i=0; i < ButtonsToHookUp.Length; i++) {
				if (ButtonsToHookUp[i] == null)
					continue;
				Debug.Log ("Hooking up button:"+ButtonsToHookUp[i].gameObject.name+" of type "+ButtonsToHookUp[i].GetType());
				System.Type buttonType = ButtonsToHookUp[i].GetType();
				// Exact type comparison, so subclasses of these button types are skipped.
				if (buttonType == typeof(UIButton))
					HookupButton((UIButton) ButtonsToHookUp[i], gameController);
				else if (buttonType == typeof(UIStateToggleBtn))
					HookupButton((UIStateToggleBtn) ButtonsToHookUp[i], gameController);
			}
			
			if (ContinueScreen)
				gameController.ContinueScreen = ContinueScreen;

			buttonsHookedUp = true;
			this.enabled = false;
		}
	}
	
	// Think this should be on the base AutoSpriteControlBase class
	public virtual void HookupButton(UIButton button, GameController gameController) {
		// Targets already set in the inspector are kept, and buttons with an empty method name are
		// left alone.
		if (button && button.methodToInvoke.Length > 0 && button.scriptWithMethodToInvoke == null) {
			button.scriptWithMethodToInvoke = gameController;
		}
	}
	
	// Think this should be on the base AutoSpriteControlBase class
	public virtual void HookupButton(UIStateToggleBtn button, GameController gameController) {
		if (button && button.methodToInvoke.Length > 0 && button.scriptWithMethodToInvoke == null) {
			button.scriptWithMethodToInvoke = gameController;
		}
	}
}
