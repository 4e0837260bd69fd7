using UnityEngine;

/// <summary>
/// A pedal button: pressing it invokes methodToInvoke and releasing it invokes
/// releaseMethodToInvoke, both on scriptWithMethodToInvoke.
/// </summary>
public class UIPedal : UIButton
{
	public string releaseMethodToInvoke = "";
	
	protected override void OnPress()
	{
		InvokeOnScript(methodToInvoke);
	}
	
	protected override void OnRelease()
	{
		InvokeOnScript(releaseMethodToInvoke);
	}
}
