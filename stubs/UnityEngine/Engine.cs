// Stand-in for the engine's core (the engine cannot run here): the scene, prefabs, level loads,
// Instantiate, and the frame loop that calls the scripts by method name. The host (example/)
// registers the levels, calls Frame() and feeds the input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<float, Action>> invokes = new List<KeyValuePair<float, Action>>();
		static readonly Dictionary<int, KeyValuePair<string, Action>> levels = new Dictionary<int, KeyValuePair<string, Action>>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static readonly Dictionary<Type, Object[]> found = new Dictionary<Type, Object[]>();
		static List<GameObject> scene;
		static List<MonoBehaviour> behaviours;
		static object pendingLevel;
		static float fixedTime;

		// Seconds of simulated time a frame takes.
		public static float frameTime = 0.02f;

		// Exceptions thrown by the scripts; the engine logs them and goes on, as the real one does.
		public static readonly List<string> errors = new List<string>();

		// Empties the world: scene, prefabs, levels, time and input (for a fresh run in one process).
		public static void Reset()
		{
			objects.Clear();
			Changed();
			pendingDestroy.Clear();
			coroutines.Clear();
			invokes.Clear();
			levels.Clear();
			errors.Clear();
			pendingLevel = null;
			fixedTime = 0;
			frameTime = 0.02f;
			Time.Reset();
			Input.Reset();
			Application.loadedLevel = -1;
			Application.loadedLevelName = null;
		}

		public static void RegisterLevel(int index, string name, Action build)
		{
			levels[index] = new KeyValuePair<string, Action>(name, build);
		}

		// Keeps a host-built object out of the scene, to be copied in by Instantiate.
		public static GameObject Prefab(GameObject go)
		{
			go.isPrefab = true;
			Changed();
			return go;
		}

		internal static void Register(GameObject go)
		{
			objects.Add(go);
			Changed();
		}

		// The scene's make-up changed: the lists found in it are made again when next asked for.
		internal static void Changed()
		{
			found.Clear();
			scene = null;
			behaviours = null;
		}

		static GameObject Root(GameObject go)
		{
			while (go.transform.parent != null)
				go = go.transform.parent.gameObject;
			return go;
		}

		internal static List<GameObject> SceneObjects()
		{
			if (scene == null)
				scene = objects.FindAll(go => !go.destroyed && !Root(go).isPrefab);
			return scene;
		}

		static List<MonoBehaviour> Behaviours()
		{
			if (behaviours == null)
				behaviours = new List<Object>(FindAll(typeof(MonoBehaviour))).ConvertAll(b => (MonoBehaviour)b);
			return behaviours;
		}

		internal static bool IsNamed(Type type, string name)
		{
			for (; type != null; type = type.BaseType)
				if (type.Name == name)
					return true;
			return false;
		}

		internal static Component[] Typed(Type type, List<Component> list)
		{
			Component[] array = (Component[])System.Array.CreateInstance(typeof(Component).IsAssignableFrom(type) ? type : typeof(Component), list.Count);
			list.CopyTo(array);
			return array;
		}

		internal static void Collect(GameObject go, Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !go.active)
				return;
			found.AddRange(go.components.FindAll(c => type.IsInstanceOfType(c) && !c.destroyed));
			foreach (Transform child in go.transform)
				Collect(child.gameObject, type, includeInactive, found);
		}

		internal static Object[] FindAll(Type type)
		{
			Object[] array;
			if (!found.TryGetValue(type, out array)) {
				List<Object> list = new List<Object>();
				foreach (GameObject go in SceneObjects())
					if (go.active)
						list.AddRange(go.components.FindAll(c => type.IsInstanceOfType(c) && !c.destroyed));
				array = (Object[])System.Array.CreateInstance(type, list.Count);
				list.CopyTo(array);
				found[type] = array;
			}
			return (Object[])array.Clone();
		}

		internal static void Keep(Object obj)
		{
			GameObject go = obj is Component ? ((Component)obj).gameObject : obj as GameObject;
			if (go != null)
				Root(go).kept = true;
		}

		internal static void Destroy(Object obj)
		{
			if (obj)
				pendingDestroy.Add(obj);
		}

		static void DestroyNow(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go != null) {
				foreach (Transform child in go.transform.children.ToArray())
					DestroyNow(child.gameObject);
				foreach (Component c in go.components)
					c.destroyed = true;
				if (go.transform.parent != null)
					go.transform.parent.children.Remove(go.transform);
				objects.Remove(go);
			} else if (obj is Component) {
				((Component)obj).gameObject.components.Remove((Component)obj);
			}
			obj.destroyed = true;
			Changed();
		}

		// The method of that name, whatever its access, in the most derived class that has one.
		static MethodInfo Method(Type type, string name, Type[] args)
		{
			string key = type.FullName + "." + name + args.Length;
			MethodInfo found;
			if (methods.TryGetValue(key, out found))
				return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
				found = t.GetMethod(name, Members, null, args, null);
			methods[key] = found;
			return found;
		}

		static void Call(object target, MethodInfo method, object[] args)
		{
			try {
				object result = method.Invoke(target, args);
				if (result is IEnumerator && target is MonoBehaviour)
					StartCoroutine((MonoBehaviour)target, (IEnumerator)result);
			} catch (TargetInvocationException e) {
				Report(e.InnerException);
			}
		}

		static void Report(Exception e)
		{
			// Errors go to the console and the errors list here, where Unity would write them to
			// its log with Debug.LogException.
			string line = e.GetType().Name + ": " + e.Message + " " + e.StackTrace.Split('\n')[0].Trim();
			errors.Add(line);
			Console.WriteLine("Exception " + line);
		}

		// Sends a message to the behaviours of the scene; enabledOnly skips disabled ones.
		static void Send(string name, bool enabledOnly, params object[] args)
		{
			Type[] types = System.Array.ConvertAll(args, a => a.GetType());
			foreach (MonoBehaviour b in Behaviours()) {
				if (b.destroyed || !b.gameObject.active || (enabledOnly && (!b.enabled || !b.started)))
					continue;
				MethodInfo m = Method(b.GetType(), name, types);
				if (m != null)
					Call(b, m, args);
			}
		}

		static void Awake(MonoBehaviour b)
		{
			if (b.awoken || !b.gameObject.active)
				return;
			b.awoken = true;
			CallNamed(b, "Awake");
		}

		// Calls the method of that name with no arguments, where the behaviour has one.
		static void CallNamed(MonoBehaviour b, string name)
		{
			MethodInfo m = Method(b.GetType(), name, Type.EmptyTypes);
			if (m != null)
				Call(b, m, null);
		}

		static void AwakeAndStart()
		{
			foreach (MonoBehaviour b in Behaviours())
				Awake(b);
			foreach (MonoBehaviour b in Behaviours()) {
				if (b.awoken && !b.started && b.enabled && b.gameObject.active && !b.destroyed) {
					b.started = true;
					CallNamed(b, "Start");
				}
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine();
			c.owner = owner;
			c.routine = routine;
			Step(c);
			if (!c.done)
				coroutines.Add(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			try {
				if (!c.routine.MoveNext()) {
					c.done = true;
					return;
				}
			} catch (Exception e) {
				c.done = true;
				Report(e);
				return;
			}
			// Any yielded value other than a WaitForSeconds, including a nested coroutine, resumes
			// on the next frame here, whereas Unity waits for a yielded coroutine to finish before
			// resuming.
			WaitForSeconds wait = c.routine.Current as WaitForSeconds;
			// null waits for the next frame; a WaitForSeconds for that much game time.
			c.resumeTime = wait != null ? Time.time + wait.seconds : -Time.frameCount - 1;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray()) {
				// Only a destroyed owner ends a coroutine in this stub; Unity also stops the
				// coroutines of a behaviour whose GameObject is deactivated, while here they keep
				// stepping.
				if (!c.owner || !c.owner.gameObject)
					c.done = true;
				else if (c.resumeTime >= 0 ? Time.time >= c.resumeTime : -c.resumeTime - 1 < Time.frameCount)
					Step(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static void Schedule(MonoBehaviour target, string methodName, float delay)
		{
			invokes.Add(new KeyValuePair<float, Action>(Time.time + delay, () => {
				if (target)
					CallNamed(target, methodName);
			}));
		}

		static void RunInvokes()
		{
			List<KeyValuePair<float, Action>> due = invokes.FindAll(i => i.Key <= Time.time);
			invokes.RemoveAll(i => i.Key <= Time.time);
			foreach (KeyValuePair<float, Action> i in due)
				i.Value();
		}

		internal static void RequestLoad(object level) { pendingLevel = level; }

		// Loads a level at once: all but the kept objects go, the level is built and every behaviour
		// hears OnLevelWasLoaded (the first level, loaded at the start, is not announced).
		public static void LoadLevel(object level)
		{
			int index = -1;
			foreach (KeyValuePair<int, KeyValuePair<string, Action>> l in levels)
				if (level.Equals(l.Key) || level.Equals(l.Value.Key))
					index = l.Key;
			if (index < 0)
				throw new ArgumentException("Level " + level + " is not registered");
			bool first = Application.loadedLevel < 0;
			foreach (GameObject go in SceneObjects())
				if (go.transform.parent == null && !go.kept)
					DestroyNow(go);
			Application.loadedLevel = index;
			Application.loadedLevelName = levels[index].Key;
			levels[index].Value();
			foreach (MonoBehaviour b in Behaviours())
				Awake(b);
			if (!first)
				Send("OnLevelWasLoaded", false, index);
		}

		// One frame: Awake/Start, fixed steps with physics, Update, invokes and coroutines,
		// LateUpdate, OnGUI for each input event and a repaint, then a level load and destroys
		// (those that its OnLevelWasLoaded asked for among them).
		public static void Frame()
		{
			Time.Advance(frameTime);
			AwakeAndStart();
			fixedTime += Time.deltaTime;
			float deltaTime = Time.deltaTime;
			// This stub runs as many fixed steps as the accumulated time allows; Unity caps the
			// time a frame may catch up with Time.maximumDeltaTime. For example, a 0.1 second
			// frame with 0.02 second fixed steps runs FixedUpdate and the physics step five times.
			while (fixedTime >= Time.fixedDeltaTime) {
				fixedTime -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Send("FixedUpdate", true);
				Physics.Step(Time.fixedDeltaTime);
			}
			Time.deltaTime = deltaTime;
			AwakeAndStart();
			Send("Update", true);
			RunInvokes();
			RunCoroutines();
			AwakeAndStart();
			Send("LateUpdate", true);
			foreach (Event e in Input.TakeEvents()) {
				Event.current = e;
				Send("OnGUI", true);
			}
			// Only the queued input events and one Repaint reach OnGUI in this stub; Unity also
			// sends a Layout event ahead of each of them, so code that handles only
			// EventType.Layout is never reached here.
			Event.current = new Event(EventType.Repaint);
			GUI.drawn.Clear();
			Send("OnGUI", true);
			Event.current = null;
			AwakeAndStart();
			Input.EndFrame();
			if (pendingLevel != null) {
				object level = pendingLevel;
				pendingLevel = null;
				LoadLevel(level);
			}
			foreach (Object obj in pendingDestroy.ToArray())
				if (obj)
					DestroyNow(obj);
			pendingDestroy.Clear();
		}

		public static void Frames(int count)
		{
			for (int i = 0; i < count; i++)
				Frame();
		}

		internal static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = original is Component ? ((Component)original).gameObject : (GameObject)original;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyHierarchy(source, null, map);
			foreach (KeyValuePair<object, object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
			copy.name = source.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			List<Component> behaviours = new List<Component>();
			Collect(copy, typeof(MonoBehaviour), false, behaviours);
			foreach (MonoBehaviour b in behaviours)
				Awake(b);
			return (Object)map[original];
		}

		static GameObject CopyHierarchy(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.activeSelf = source.activeSelf;
			map[source] = copy;
			Transform from = source.transform, to = copy.transform;
			map[from] = to;
			if (parent != null)
				to.parent = parent;
			to.localPosition = from.localPosition;
			to.localRotation = from.localRotation;
			to.localScale = from.localScale;
			foreach (Component c in source.components)
				if (!(c is Transform) && !c.destroyed)
					map[c] = copy.AddComponent(c.GetType());
			foreach (Transform child in source.transform)
				CopyHierarchy(child.gameObject, to, map);
			return copy;
		}

		// Copies what the engine would serialize: public and [SerializeField] fields.
		static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
		{
			for (; type != null && type != typeof(Component) && type != typeof(object); type = type.BaseType) {
				foreach (FieldInfo f in type.GetFields(Members)) {
					if ((!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly)
						continue;
					object value;
					if (CopyValue(f.GetValue(from), map, out value))
						f.SetValue(to, value);
				}
			}
		}

		static bool CopyValue(object value, Dictionary<object, object> map, out object copy)
		{
			copy = value;
			if (value == null || value is string || value.GetType().IsValueType)
				return true;
			if (value is Object) {
				object mapped;
				if (map.TryGetValue(value, out mapped))
					copy = mapped;
				return true;
			}
			Type type = value.GetType();
			if (type.IsArray) {
				System.Array source = (System.Array)value;
				System.Array array = System.Array.CreateInstance(type.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++) {
					object element;
					if (CopyValue(source.GetValue(i), map, out element))
						array.SetValue(element, i);
				}
				copy = array;
				return true;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(type)) {
				copy = Activator.CreateInstance(type, true);
				CopyFields(value, copy, type, map);
				return true;
			}
			return false;
		}
	}
}
