// Stand-in for the Unity 4 engine's host side: the scene, the frame loop, plain physics and what the player does, driven by the example.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Drawn {
	public string kind, text;
	public Rect rect;
	public Color color;
}

public static class Engine {
	public static List<GameObject> live = new List<GameObject>();
	public static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
	public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
	public static Dictionary<string, object> prefs = new Dictionary<string, object>();
	public static HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();
	public static Touch[] touches = new Touch[0];
	public static Vector2? click;
	public static List<Drawn> drawn = new List<Drawn>();
	public static bool quit;
	internal static string level;
	internal static List<Object> doomed = new List<Object>();

	public static void Prefab(GameObject prefab) {
		prefabs[prefab.name] = prefab;
		Unlive(prefab);
	}

	static void Unlive(GameObject obj) {
		live.Remove(obj);
		foreach (var child in obj.transform.children) Unlive(child.gameObject);
	}

	public static void Frame(float deltaTime) {
		Time.deltaTime = deltaTime;
		List<MonoBehaviour> starting;
		while ((starting = Behaviours().Where(b => !b.started).ToList()).Count > 0) {
			foreach (var behaviour in starting) {
				behaviour.started = true;
				Call(behaviour, "Start");
			}
		}
		foreach (var behaviour in Behaviours()) Call(behaviour, "Update");
		foreach (var body in live.Select(g => g.GetComponent<Rigidbody>()).Where(r => r != null).ToList()) Move(body);
		drawn.Clear();
		foreach (var behaviour in Behaviours()) Call(behaviour, "OnGUI");
		foreach (var obj in doomed) {
			obj.destroyed = true;
			live.Remove(obj as GameObject);
		}
		doomed.Clear();
		pressed.Clear();
		click = null;
		if (level == null) return;
		live.Clear();
		Application.loadedLevelName = level;
		level = null;
		scenes[Application.loadedLevelName]();
	}

	public static void Send(string message, params object[] args) {
		foreach (var behaviour in Behaviours()) Call(behaviour, message, args);
	}

	internal static void Draw(string kind, string text, Rect rect, GUIStyle style) {
		drawn.Add(new Drawn { kind = kind, text = text, rect = rect, color = style == null ? new Color() : style.normal.textColor });
	}

	/// <summary>
	/// Bodies here only coast on their velocity, slowed by drag, with no gravity and no collisions,
	/// unlike Unity, where rigidbodies fall under gravity by default and collide.
	/// </summary>
	static void Move(Rigidbody body) {
		var dt = Time.deltaTime;
		body.velocity *= 1 - body.drag * dt;
		body.angularVelocity *= 1 - body.angularDrag * dt;
		body.transform.position += body.velocity * dt;
		var angles = body.transform.localEulerAngles;
		angles.z += body.angularVelocity.z * (float)(180 / Math.PI) * dt;
		body.transform.localEulerAngles = angles;
		// OnTriggerEnter reaches the body's scripts on every frame a trigger lies within one unit,
		// unlike Unity, which sends it once when the colliders begin to touch.
		foreach (var trigger in live.Select(g => g.GetComponent<Collider>()).Where(c => c != null && c.isTrigger).ToList())
			if ((trigger.transform.position - body.transform.position).magnitude <= 1)
				foreach (var behaviour in body.gameObject.components.OfType<MonoBehaviour>().ToList()) Call(behaviour, "OnTriggerEnter", trigger);
	}

	static List<MonoBehaviour> Behaviours() { return live.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList(); }

	static void Call(MonoBehaviour behaviour, string message, params object[] args) {
		var method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		if (method != null) method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null);
	}
}
