using UnityEngine;
using System;

/// <summary>
/// The level's one skid-mark object: a ring of maxMarks sections, drawn as strips on its MeshFilter.
/// Each section joins the one at its lastIndex; -1 starts a new strip.
/// </summary>
[Serializable]
public class Skidmarks : MonoBehaviour
{
	public int maxMarks = 1024;
	public float markWidth = 0.275f;
	public float groundOffset = 0.02f;
	
	private markSection[] skidmarks;
	private int numMarks;
	private bool updated;
	
	public virtual void Start()
	{
		skidmarks = new markSection[maxMarks];
		for (int i = 0; i < maxMarks; i++)
			skidmarks[i] = new markSection();
	}
	
	/// <summary>
	/// Stores a section and returns its index, to be passed back as lastIndex for the next one.
	/// </summary>
	public virtual int AddSkidMark(Vector3 pos, Vector3 normal, float intensity, int lastIndex)
	{
		int index = numMarks % maxMarks;
		markSection curr = skidmarks[index];
		curr.pos = pos + normal * groundOffset;
		curr.normal = normal;
		curr.intensity = Mathf.Clamp01(intensity);
		curr.lastIndex = lastIndex;
		
		if (lastIndex != -1) {
			markSection last = skidmarks[lastIndex];
			// The edges lie across the direction of travel, half the mark's width to each side.
			Vector3 across = Vector3.Cross(curr.pos - last.pos, normal).normalized;
			curr.posl = curr.pos + across * markWidth * 0.5f;
			curr.posr = curr.pos - across * markWidth * 0.5f;
			curr.tangent = new Vector4(across.x, across.y, across.z, 1);
			
			// The first section of a strip takes the edges of the second.
			if (last.lastIndex == -1) {
				last.tangent = curr.tangent;
				last.posl = last.pos + across * markWidth * 0.5f;
				last.posr = last.pos - across * markWidth * 0.5f;
			}
		}
		
		numMarks++;
		updated = true;
		return index;
	}
	
	public virtual void LateUpdate()
	{
		if (!updated)
			return;
		updated = false;
		
		Mesh mesh = ((MeshFilter)GetComponent(typeof(MeshFilter))).mesh;
		mesh.Clear();
		
		int segments = 0;
		for (int i = 0; i < Mathf.Min(numMarks, maxMarks); i++)
			if (skidmarks[i].lastIndex != -1)
				segments++;
		
		Vector3[] vertices = new Vector3[segments * 4];
		Vector3[] normals = new Vector3[segments * 4];
		Vector4[] tangents = new Vector4[segments * 4];
		Color[] colors = new Color[segments * 4];
		Vector2[] uvs = new Vector2[segments * 4];
		int[] triangles = new int[segments * 6];
		
		int segment = 0;
		for (int i = 0; i < Mathf.Min(numMarks, maxMarks); i++) {
			markSection curr = skidmarks[i];
			if (curr.lastIndex == -1)
				continue;
			markSection last = skidmarks[curr.lastIndex];
			
			int v = segment * 4;
			vertices[v] = last.posl;
			vertices[v + 1] = last.posr;
			vertices[v + 2] = curr.posl;
			vertices[v + 3] = curr.posr;
			normals[v] = normals[v + 1] = last.normal;
			normals[v + 2] = normals[v + 3] = curr.normal;
			tangents[v] = tangents[v + 1] = last.tangent;
			tangents[v + 2] = tangents[v + 3] = curr.tangent;
			// The intensity is the alpha, so a faint skid leaves a faint mark.
			colors[v] = colors[v + 1] = new Color(0, 0, 0, last.intensity);
			colors[v + 2] = colors[v + 3] = new Color(0, 0, 0, curr.intensity);
			uvs[v] = new Vector2(0, 0);
			uvs[v + 1] = new Vector2(1, 0);
			uvs[v + 2] = new Vector2(0, 1);
			uvs[v + 3] = new Vector2(1, 1);
			
			int t = segment * 6;
			triangles[t] = v;
			triangles[t + 1] = v + 2;
			triangles[t + 2] = v + 1;
			triangles[t + 3] = v + 2;
			triangles[t + 4] = v + 3;
			triangles[t + 5] = v + 1;
			segment++;
		}
		
		mesh.vertices = vertices;
		mesh.normals = normals;
		mesh.tangents = tangents;
		mesh.colors = colors;
		mesh.uv = uvs;
		mesh.triangles = triangles;
	}
}
