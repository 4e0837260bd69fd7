using UnityEngine;

public class CarSwipe : MonoBehaviour
{
	int mouseDownX = 0;
	bool resetDrag = true;
	float dragStartTime;
	float swipe = 0;
	public int windowWidth = 240;
	
	void OnGUI() {
		if (Event.current == null)
			return;
		
		if (Event.current.type == EventType.MouseDrag) {
			// The first drag event of a swipe takes the start x, so each swipe is measured from
			// where that drag began.
			if (resetDrag) {
				mouseDownX = (int)Input.mousePosition.x;
				resetDrag = false;
				dragStartTime = Time.time;
			}
			// Swipe is a fraction of windowWidth. For example, moving 48 px over 240 gives 0.2,
			// which passes the 0.1 threshold.
			swipe = (Input.mousePosition.x - mouseDownX)/windowWidth;
		}
		else if (Event.current.type == EventType.MouseUp) {			
			resetDrag = true;
			Vector3 posThis = gameObject.transform.localPosition;
			if (swipe > 0.1f) {
				posThis.x -= 15;
			} else if (swipe < -0.1f) {
			    posThis.x += 15;
			}
			swipe = 0;
			gameObject.transform.localPosition = posThis;
		}
	}
}
