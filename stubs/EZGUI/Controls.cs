// Stand-in for the EZ GUI controls (a commercial engine add-on that no registry serves): buttons,
// toggles, scroll lists, sprite text and the scale and position animations, with the members the
// scripts call. The host touches a control with Press and Release; a tap is both.
using System.Collections.Generic;
using UnityEngine;

public class AutoSpriteControlBase : MonoBehaviour
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = "";
	[SerializeField] bool hidden;

	public virtual void Hide(bool tf) { hidden = tf; }
	public virtual bool IsHidden() { return hidden; }

	// A hidden, disabled or inactive control takes no touch.
	protected virtual bool TakesTouch() { return this && enabled && gameObject.active && !hidden; }

	public void Press() { if (TakesTouch()) OnPress(); }
	public void Release() { if (TakesTouch()) OnRelease(); }
	public void Tap() { Press(); Release(); }

	protected virtual void OnPress() {}
	protected virtual void OnRelease() { InvokeOnScript(methodToInvoke); }

	// Calls the method by name on the script, as MonoBehaviour.Invoke does.
	protected void InvokeOnScript(string method)
	{
		if (scriptWithMethodToInvoke && method.Length > 0)
			scriptWithMethodToInvoke.Invoke(method, 0);
	}
}

public class UIButton : AutoSpriteControlBase
{
	public enum CONTROL_STATE { NORMAL, ACTIVE, DISABLED }

	[SerializeField] string text = "";
	public Rect ClippingRect;
	public CONTROL_STATE controlState { get; private set; }

	public string Text { get { return text; } set { text = value; } }
	public virtual void SetControlState(CONTROL_STATE s) { controlState = s; }
	protected override bool TakesTouch() { return base.TakesTouch() && controlState != CONTROL_STATE.DISABLED; }
}

public class UIRadioBtn : AutoSpriteControlBase
{
}

public class UIStateToggleBtn : AutoSpriteControlBase
{
	public string[] stateNames = new string[0];
	[SerializeField] int stateNum;

	public int StateNum { get { return stateNum; } }
	public string StateName { get { return stateNames.Length > 0 ? stateNames[stateNum] : ""; } }
	public void SetToggleState(int s) { stateNum = s; }

	// The tap moves to the next state before the method hears of it.
	protected override void OnRelease()
	{
		stateNum = (stateNum + 1) % Mathf.Max(1, stateNames.Length);
		base.OnRelease();
	}
}

public interface IUIListObject
{
	bool selected { get; set; }
	GameObject gameObject { get; }
}

public class UIListItem : UIButton, IUIListObject
{
	public bool Clipped;
	public bool selected { get; set; }

	protected override void OnRelease()
	{
		UIScrollList list = FindList(transform);
		if (list)
			list.SetSelectedItem(list.IndexOf(this));
		base.OnRelease();
	}

	static UIScrollList FindList(Transform t)
	{
		for (; t != null; t = t.parent)
			if (t.GetComponent(typeof(UIScrollList)))
				return (UIScrollList)t.GetComponent(typeof(UIScrollList));
		return null;
	}
}

public class UIListItemContainer : MonoBehaviour, IUIListObject
{
	public bool selected { get; set; }
}

public class SpriteText : MonoBehaviour
{
	[SerializeField] string text = "";
	public string Text { get { return text; } set { text = value; } }
}

// Holds its items under its "Mover" child, in a row itemSpacing apart.
public class UIScrollList : MonoBehaviour
{
	public float itemSpacing = 60;
	readonly List<IUIListObject> items = new List<IUIListObject>();

	public IUIListObject SelectedItem { get { return items.Find(i => i.selected); } }
	public int IndexOf(IUIListObject item) { return items.IndexOf(item); }

	public void AddItem(IUIListObject item)
	{
		Transform mover = transform.Find("Mover");
		item.gameObject.transform.parent = mover != null ? mover : transform;
		item.gameObject.transform.localPosition = new Vector3(items.Count * itemSpacing, 0, 0);
		items.Add(item);
	}

	public IUIListObject CreateItem(GameObject prefab)
	{
		GameObject go = (GameObject)Instantiate(prefab, transform.position, transform.rotation);
		IUIListObject item = (IUIListObject)go.GetComponent(typeof(IUIListObject));
		AddItem(item);
		return item;
	}

	public void SetSelectedItem(int index)
	{
		for (int i = 0; i < items.Count; i++)
			items[i].selected = i == index;
	}

	// Shows the items again, as when the list comes back into view.
	public void OnEnable()
	{
		foreach (IUIListObject item in items)
			item.gameObject.SetActiveRecursively(true);
	}
}

public static class EZAnimation
{
	public enum ANIM_MODE { To }
	public delegate float Interpolator(float time, float start, float delta, float duration);

	public static float elasticOut(float time, float start, float delta, float duration)
	{
		float t = Mathf.Clamp01(time / duration);
		return start + delta * (float)(1 + System.Math.Pow(2, -10 * t) * System.Math.Sin((t - 0.075) * 2 * System.Math.PI / 0.3));
	}

	public static float cubicOut(float time, float start, float delta, float duration)
	{
		float t = Mathf.Clamp01(time / duration) - 1;
		return start + delta * (t * t * t + 1);
	}
}

// Both animations land on the target at once.
public static class AnimateScale
{
	public static void Do(GameObject go, EZAnimation.ANIM_MODE mode, Vector3 dest, EZAnimation.Interpolator interp, float duration, float delay)
	{
		go.transform.localScale = dest;
	}
}

public static class AnimatePosition
{
	public static void Do(GameObject go, EZAnimation.ANIM_MODE mode, Vector3 dest, EZAnimation.Interpolator interp, float duration, float delay)
	{
		go.transform.localPosition = dest;
	}
}
