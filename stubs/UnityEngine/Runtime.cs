// Stand-in for the engine's runtime services (the engine cannot run here): time, input, screen,
// application, player prefs, logging and the immediate-mode GUI. The host sets what a device would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float time;
		public static float deltaTime;
		public static float fixedDeltaTime = 0.02f;
		public static float realtimeSinceStartup;
		public static float timeScale = 1;
		public static int frameCount;

		internal static void Reset()
		{
			time = deltaTime = realtimeSinceStartup = 0;
			timeScale = 1;
			frameCount = 0;
		}

		internal static void Advance(float frameTime)
		{
			frameCount++;
			realtimeSinceStartup += frameTime;
			deltaTime = frameTime * timeScale;
			time += deltaTime;
		}
	}

	public enum KeyCode { None, C, LeftShift }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public enum EventType { MouseDown, MouseUp, MouseDrag, Repaint }

	public class Event
	{
		public static Event current;
		public EventType type;
		public Event(EventType type) { this.type = type; }
	}

	// Set by the host before a frame, as a device would.
	public static class Input
	{
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static readonly bool[] buttons = new bool[3];
		static readonly bool[] buttonsUp = new bool[3];
		static readonly List<Event> events = new List<Event>();
		public static Vector3 mousePosition;
		public static Vector3 acceleration;
		public static Touch[] touches = new Touch[0];

		internal static void Reset()
		{
			axes.Clear();
			keys.Clear();
			keysDown.Clear();
			events.Clear();
			System.Array.Clear(buttons, 0, 3);
			System.Array.Clear(buttonsUp, 0, 3);
			mousePosition = acceleration = Vector3.zero;
			touches = new Touch[0];
		}

		public static void SetAxis(string name, float value) { axes[name] = value; }
		/// <summary>
		/// An axis that was never set reads as 0 here, whereas Unity throws an ArgumentException
		/// for an axis name that is not defined in its input settings.
		/// </summary>
		public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0; }

		public static void SetKey(KeyCode key, bool down)
		{
			if (down && keys.Add(key))
				keysDown.Add(key);
			else if (!down)
				keys.Remove(key);
		}

		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		// Presses, drags (moves while held) or releases the mouse at a screen point.
		public static void SetMouse(int button, bool down, Vector3 position)
		{
			bool moved = position != mousePosition;
			mousePosition = position;
			if (down && !buttons[button])
				events.Add(new Event(EventType.MouseDown));
			else if (down && moved)
				events.Add(new Event(EventType.MouseDrag));
			else if (!down && buttons[button]) {
				buttonsUp[button] = true;
				events.Add(new Event(EventType.MouseUp));
			}
			buttons[button] = down;
		}

		public static bool GetMouseButton(int button) { return buttons[button]; }
		public static bool GetMouseButtonUp(int button) { return buttonsUp[button]; }

		internal static Event[] TakeEvents()
		{
			Event[] taken = events.ToArray();
			events.Clear();
			return taken;
		}

		internal static void EndFrame()
		{
			keysDown.Clear();
			System.Array.Clear(buttonsUp, 0, 3);
		}
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight }

	public static class Screen
	{
		public static int width = 480;
		public static int height = 320;
		public static bool fullScreen;
		public static ScreenOrientation orientation = ScreenOrientation.Portrait;
		public static bool autorotateToPortrait = true;
		public static bool autorotateToPortraitUpsideDown = true;
		public static bool autorotateToLandscapeRight = true;
		public static bool autorotateToLandscapeLeft = true;

		public static void SetResolution(int w, int h, bool full)
		{
			width = w;
			height = h;
			fullScreen = full;
		}
	}

	public static class iPhoneSettings
	{
		public static bool screenCanDarken = true;
	}

	public enum RuntimePlatform { LinuxPlayer, Android }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static string unityVersion = "3.5 (stand-in)";
		public static int loadedLevel = -1;
		public static string loadedLevelName;
		// The last address asked for; nothing is opened, there is no network here.
		public static string openedURL;

		// Happens at the end of the frame.
		public static void LoadLevel(int index) { Engine.RequestLoad(index); }
		public static void LoadLevel(string name) { Engine.RequestLoad(name); }
		public static void OpenURL(string url) { openedURL = url; }
	}

	// Kept in the file the host names with Open, written on every change.
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static Store store = new Store();
		static string path;

		public static void Open(string file)
		{
			path = file;
			store = file != null && File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file)) : new Store();
		}

		static void Save()
		{
			if (path != null)
				File.WriteAllText(path, JsonSerializer.Serialize(store));
		}

		static void Set<T>(Dictionary<string, T> into, string key, T value)
		{
			store.ints.Remove(key);
			store.floats.Remove(key);
			store.strings.Remove(key);
			into[key] = value;
			Save();
		}

		static T Get<T>(Dictionary<string, T> from, string key, T defaultValue)
		{
			T value;
			return from.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value) { Set(store.ints, key, value); }
		public static void SetFloat(string key, float value) { Set(store.floats, key, value); }
		public static void SetString(string key, string value) { Set(store.strings, key, value); }
		public static int GetInt(string key, int defaultValue) { return Get(store.ints, key, defaultValue); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static float GetFloat(string key) { return Get(store.floats, key, 0f); }
		public static string GetString(string key) { return Get(store.strings, key, ""); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	[Serializable]
	public class GUIStyleState
	{
		public Color textColor;
	}

	[Serializable]
	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
	}

	public class GUISkin : ScriptableObject
	{
		public GUIStyle label = new GUIStyle();
	}

	public static class GUI
	{
		// What this frame's OnGUI drew: each label's rectangle and text (a texture's name).
		public static readonly List<KeyValuePair<Rect, string>> drawn = new List<KeyValuePair<Rect, string>>();
		static readonly GUISkin defaultSkin = new GUISkin();
		static GUISkin currentSkin = defaultSkin;

		public static GUISkin skin { get { return currentSkin; } set { currentSkin = value ?? defaultSkin; } }

		internal static void Draw(Rect rect, string text)
		{
			if (Event.current != null && Event.current.type == EventType.Repaint)
				drawn.Add(new KeyValuePair<Rect, string>(rect, text));
		}

		/// <summary>
		/// The style argument is ignored and only the rectangle and text are recorded; Unity draws
		/// the text with that style.
		/// </summary>
		public static void Label(Rect rect, string text, GUIStyle style) { Draw(rect, text); }
		public static void Label(Rect rect, string text) { Draw(rect, text); }
		/// <summary>
		/// Only the image's name is recorded, or an empty string when it is null or destroyed, and
		/// the style is ignored; Unity draws the texture itself.
		/// </summary>
		public static void Label(Rect rect, Texture2D image, GUIStyle style) { Draw(rect, image ? image.name : ""); }
	}

	public static class GUILayout
	{
		static Rect area;

		public static void BeginArea(Rect rect) { area = rect; }
		public static void EndArea() {}
		/// <summary>
		/// Every label gets the whole area's rectangle and the style is ignored, unlike Unity,
		/// which lays successive labels out one below another inside the area.
		/// </summary>
		public static void Label(string text, GUIStyle style) { GUI.Draw(area, text); }
	}
}
