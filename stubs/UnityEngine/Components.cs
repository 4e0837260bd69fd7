// Stand-in for the engine's rendering, audio and camera components (the engine cannot run here):
// plain holders of what the scripts set, with blank placeholder art.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture2D : Object
	{
		public int width;
		public int height;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
		public Color color = Color.white;
		public Material() {}
		public Material(Material source) : this()
		{
			name = source.name;
			color = source.color;
			foreach (KeyValuePair<string, Texture2D> t in source.textures)
				textures[t.Key] = t.Value;
		}
		public void SetTexture(string propertyName, Texture2D texture) { textures[propertyName] = texture; }
		public Texture2D GetTexture(string propertyName) { Texture2D t; return textures.TryGetValue(propertyName, out t) ? t : null; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector4[] tangents = new Vector4[0];
		public Color[] colors = new Color[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];

		public void Clear()
		{
			vertices = normals = new Vector3[0];
			tangents = new Vector4[0];
			colors = new Color[0];
			uv = new Vector2[0];
			triangles = new int[0];
		}
	}

	public class MeshFilter : Component
	{
		public Mesh mesh = new Mesh();
	}

	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		public Material sharedMaterial = new Material();
		bool instanced;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		// The first access gives this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (!instanced) {
					sharedMaterial = new Material(sharedMaterial);
					instanced = true;
				}
				return sharedMaterial;
			}
		}

		// A unit cube placed and scaled by the transform.
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}

	public class MeshRenderer : Renderer
	{
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public AudioClip lastPlayed { get; private set; }
		public bool isPlaying { get; private set; }

		public void Play()
		{
			lastPlayed = clip;
			isPlaying = true;
		}

		public void PlayOneShot(AudioClip oneShot) { lastPlayed = oneShot; }
	}

	public static class AudioListener
	{
		public static bool pause;
	}

	public class Animation : Behaviour
	{
		public void Stop() {}
	}

	public class Camera : Behaviour
	{
		// The camera on "Main Camera".
		public static Camera main
		{
			get
			{
				GameObject go = GameObject.Find("Main Camera");
				return go ? (Camera)go.GetComponent(typeof(Camera)) : null;
			}
		}

		// One world unit spans the screen's height, one unit in front of the camera per unit of z.
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			return transform.TransformPoint(new Vector3((p.x - Screen.width / 2f) / Screen.height * p.z, (p.y - Screen.height / 2f) / Screen.height * p.z, p.z));
		}

		public Ray ScreenPointToRay(Vector3 p)
		{
			return new Ray(transform.position, ScreenToWorldPoint(new Vector3(p.x, p.y, 1)) - transform.position);
		}
	}

	public class GUIText : Behaviour
	{
		public string text = "";
		public Material material = new Material();
	}

	public class ParticleEmitter : Component
	{
		public bool emit;
		public float minSize, maxSize = 1, minEnergy, maxEnergy = 1, minEmission, maxEmission = 10;
		public Vector3 localVelocity, worldVelocity;
		// Particles emitted by Emit so far.
		public int particleCount { get; private set; }

		public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color) { particleCount++; }
	}
}
