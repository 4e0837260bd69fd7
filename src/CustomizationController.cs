/*
 * An empty MonoBehaviour with no fields and only a public parameterless constructor.
 */
using UnityEngine;

public class CustomizationController : MonoBehaviour {
	public CustomizationController () {}
}
