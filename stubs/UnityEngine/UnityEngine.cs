// Stand-in for the Unity 4 engine: only the members that the game's scripts and the example use, written from their calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Object {
	public string name;
	internal bool destroyed;

	public static implicit operator bool(Object o) { return (object)o != null && !o.destroyed; }

	public static Object Instantiate(Object original) {
		var prefab = original as GameObject;
		// Anything that is not a GameObject comes back as the same object, unlike Unity, whose
		// Instantiate returns a copy.
		return prefab == null ? original : Copy(prefab);
	}

	/// <summary>
	/// A destroyed component stays in its object's component list and a destroyed object's children
	/// stay live, unlike Unity, which removes both.
	/// </summary>
	public static void Destroy(Object obj) { Engine.doomed.Add(obj); }

	static GameObject Copy(GameObject prefab) {
		var copy = new GameObject(prefab.name) { tag = prefab.tag };
		copy.transform.localPosition = prefab.transform.localPosition;
		copy.transform.localEulerAngles = prefab.transform.localEulerAngles;
		foreach (var part in prefab.components.Where(c => !(c is Transform))) {
			var clone = (Component)part.MemberwiseClone();
			clone.gameObject = copy;
			copy.components.Add(clone);
		}
		foreach (var child in prefab.transform.children)
			Copy(child.gameObject).transform.parent = copy.transform;
		return copy;
	}
}

public class GameObject : Object {
	public string tag = "Untagged";
	public Transform transform;
	internal List<Component> components = new List<Component>();

	public GameObject(string name) {
		this.name = name;
		transform = AddComponent<Transform>();
		Engine.live.Add(this);
	}

	public T AddComponent<T>() where T : Component, new() {
		var component = new T { gameObject = this };
		components.Add(component);
		return component;
	}

	public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
}

public class Component : Object {
	public GameObject gameObject;
	public Transform transform { get { return gameObject.transform; } }
	public Renderer renderer { get { return GetComponent<Renderer>(); } }
	public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
	public Collider collider { get { return GetComponent<Collider>(); } }
	public AudioSource audio { get { return GetComponent<AudioSource>(); } }

	public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }

	public T[] GetComponentsInChildren<T>() where T : Component {
		return gameObject.components.OfType<T>().Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();
	}

	public bool CompareTag(string tag) { return gameObject.tag == tag; }
}

public class Transform : Component {
	public Vector3 localPosition;
	internal List<Transform> children = new List<Transform>();
	Vector3 angles;
	Transform parentTransform;

	public Vector3 position {
		// The parent's rotation and scale are ignored, unlike Unity, which applies them to the
		// local position.
		get { return parent == null ? localPosition : parent.position + localPosition; }
		set { localPosition = parent == null ? value : value - parent.position; }
	}

	public Vector3 localEulerAngles {
		get { return angles; }
		set { angles = value; angles.z = (value.z % 360 + 360) % 360; }
	}

	public Transform parent {
		get { return parentTransform; }
		// A null parent throws here and the old parent keeps the child in its list, unlike Unity,
		// which detaches or moves the child.
		set { parentTransform = value; value.children.Add(this); }
	}
}

public class MonoBehaviour : Component {
	public bool useGUILayout = true;
	internal bool started;
}

public class Camera : Component {
	/// <summary>
	/// This returns the first live camera whatever its tag, unlike Unity, which returns the first
	/// enabled camera tagged MainCamera.
	/// </summary>
	public static Camera main { get { return Engine.live.Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null); } }
}

public class Rigidbody : Component {
	public Vector3 velocity, angularVelocity;
	public float mass = 1, drag, angularDrag = 0.05f;

	public void AddForce(Vector3 force) { velocity += force * (Time.deltaTime / mass); }
}

public class Collider : Component {
	public bool isTrigger;
}

public class MeshCollider : Collider {
	public Mesh sharedMesh;
}

public class MeshFilter : Component {
	public Mesh mesh;
}

public class Renderer : Component {
	public bool enabled = true;
	public Material material = new Material();
}

public class AudioSource : Component {
	public float pitch = 1;
}

public class Mesh : Object {
	public Vector3[] vertices = new Vector3[0];
	public int[] triangles = new int[0];
}

public class Texture : Object {
}

public class Material : Object {
	Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>(), scales = new Dictionary<string, Vector2>();

	public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
	public void SetTextureScale(string propertyName, Vector2 scale) { scales[propertyName] = scale; }
	public Vector2 GetTextureOffset(string propertyName) { return offsets[propertyName]; }
	public Vector2 GetTextureScale(string propertyName) { return scales[propertyName]; }
}

public struct Vector2 {
	public float x, y;

	public Vector2(float x, float y) { this.x = x; this.y = y; }
}

public struct Vector3 {
	public float x, y, z;

	public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

	public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

	public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
	public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
	public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
}

public struct Color {
	public float r, g, b, a;

	public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1; }
}

public struct Rect {
	public float x, y, width, height;

	public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

	public bool Contains(Vector2 point) { return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height; }
}

public struct Touch {
	public Vector2 position;
}

public enum KeyCode { Escape, RightArrow }
public enum TextAnchor { MiddleCenter }
public enum FontStyle { Bold }

public class GUIStyleState {
	public Color textColor;
}

public class GUIStyle {
	public static GUIStyle none = new GUIStyle();
	public TextAnchor alignment;
	public int fontSize;
	public FontStyle fontStyle;
	public GUIStyleState normal = new GUIStyleState(), active = new GUIStyleState(), hover = new GUIStyleState(), focused = new GUIStyleState();
}

public static class GUI {
	public static void DrawTexture(Rect position, Texture image) {
		if (image != null) Engine.Draw("texture", image.name, position, null);
	}

	public static void Label(Rect position, string text, GUIStyle style) { Engine.Draw("label", text, position, style); }

	public static bool Button(Rect position, Texture image, GUIStyle style) { return Button(position, image.name, style); }

	public static bool Button(Rect position, string text, GUIStyle style) {
		Engine.Draw("button", text, position, style);
		if (Engine.click == null || !position.Contains(Engine.click.Value)) return false;
		Engine.click = null;
		return true;
	}
}

public static class Input {
	public static Touch[] touches { get { return Engine.touches; } }

	public static bool GetKey(KeyCode key) { return Engine.held.Contains(key); }
	public static bool GetKeyDown(KeyCode key) { return Engine.pressed.Contains(key); }
}

public static class Screen {
	public static int width = 800, height = 480, sleepTimeout;
	public static bool autorotateToLandscapeLeft, autorotateToLandscapeRight, autorotateToPortrait, autorotateToPortraitUpsideDown;
}

public static class SleepTimeout {
	public const int NeverSleep = -1;
}

public static class Time {
	public static float deltaTime;
}

public static class Random {
	static System.Random random = new System.Random();

	public static float value { get { return (float)random.NextDouble(); } }
}

public static class Mathf {
	public static int RoundToInt(float f) { return (int)Math.Round(f); }
	public static int FloorToInt(float f) { return (int)Math.Floor(f); }
	public static float Abs(float f) { return Math.Abs(f); }
}

public static class Application {
	public static string loadedLevelName;

	public static void LoadLevel(string name) { Engine.level = name; }
	public static void Quit() { Engine.quit = true; }
}

public static class PlayerPrefs {
	public static int GetInt(string key, int defaultValue) { return (int)Engine.prefs.GetValueOrDefault(key, defaultValue); }
	public static void SetInt(string key, int value) { Engine.prefs[key] = value; }
	public static string GetString(string key, string defaultValue) { return (string)Engine.prefs.GetValueOrDefault(key, defaultValue); }
	public static void SetString(string key, string value) { Engine.prefs[key] = value; }
	/// <summary>
	/// Saving does nothing and prefs live only in memory, unlike Unity, which writes them to
	/// storage.
	/// </summary>
	public static void Save() { }
}

public static class Resources {
	public static Object Load(string path) {
		GameObject prefab;
		// A path with no prefab gives a new texture named by the path, unlike Unity, which returns
		// null for a missing resource.
		return Engine.prefabs.TryGetValue(path, out prefab) ? prefab : new Texture { name = path };
	}
}
