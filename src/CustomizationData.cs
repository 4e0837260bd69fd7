/*
 * A MonoBehaviour holding decal and rim textures and paint colors, which the selection classes
 * read.
 */
using UnityEngine;

public class CustomizationData : MonoBehaviour {
	public Texture2D[] decalTextures;
	public Texture2D[] rimTextures;
	public Color[] paintColors;
	public CustomizationData () {}
}
