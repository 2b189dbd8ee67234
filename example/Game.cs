// The example: plays the engine's part for the game (the scenes and prefabs, the player's commands and the screen).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Game {
	/// <summary>
	/// One frame lasts a sixtieth of a second, and every duration a command gives in seconds
	/// becomes a count of these frames.
	/// </summary>
	const float dt = 1 / 60f;
	const string commands = "commands: click X Y, key KEY, hold KEY SECONDS, touch X Y SECONDS, wait SECONDS, pause, resume, quit";

	public static void Register() {
		Engine.scenes["Menu"] = () => new GameObject("Menu").AddComponent<Menu>();
		for (var n = 1; n <= 12; n++) {
			// Level n ends at x = 10 + 10n. So Level1's finish sits at 20 with coins at 5, 10 and
			// 15, and Level12's finish is at 130 with 25 coins.
			var finish = 10 + 10 * n;
			// finish is declared inside the loop, so each scene lambda keeps its own value. The
			// for loop's n is a single shared variable that already holds 13 by the time any scene
			// is built.
			Engine.scenes["Level" + n] = () => {
				var camera = new GameObject("Main Camera");
				camera.transform.position = new Vector3(0, 2, -10);
				camera.AddComponent<Camera>();
				camera.AddComponent<LockX>();
				for (var x = 5; x < finish; x += 5) {
					var coin = Trigger("coin", x);
					coin.AddComponent<Renderer>();
					coin.AddComponent<Animated>().startRandom = true;
				}
				Trigger("finish", finish);
			};
		}
		var car = Part("car", 0, 0);
		car.AddComponent<Drive>();
		var body = car.AddComponent<Rigidbody>();
		body.drag = 0.5f;
		body.angularDrag = 0.05f;
		car.AddComponent<MeshCollider>();
		car.AddComponent<AudioSource>();
		Part("wheel", -1, -0.5f).transform.parent = car.transform;
		Part("wheel", 1, -0.5f).transform.parent = car.transform;
		// Prefab files the car under its name and takes it and its wheels out of the live scene.
		Engine.Prefab(car);
		// Each name becomes a prefab holding only a Transform, so Resources.Load of it gives a
		// GameObject rather than a texture.
		foreach (var name in new[] { "car1", "car2", "car3", "car4", "coinSound", "adMob", "adBuddiz" }) {
			Engine.Prefab(new GameObject(name));
		}
	}

	static GameObject Trigger(string tag, float x) {
		var obj = new GameObject(tag) { tag = tag };
		obj.transform.position = new Vector3(x, 0, 0);
		obj.AddComponent<Collider>().isTrigger = true;
		return obj;
	}

	static GameObject Part(string name, float x, float y) {
		var part = new GameObject(name);
		part.transform.localPosition = new Vector3(x, y, 0);
		part.AddComponent<MeshFilter>().mesh = new Mesh { vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0) }, triangles = new[] { 0, 1, 2 } };
		part.AddComponent<Renderer>();
		return part;
	}

	public static void Command(string line) {
		var words = line.Split(' ');
		float F(int i) => float.Parse(words[i]);
		// Seconds are rounded to whole frames: 0.3 gives 18 frames and 0 gives none.
		int Frames(int i) => (int)Math.Round(F(i) / dt);
		var frames = 1;
		switch (words[0]) {
			case "click": Engine.click = new Vector2(F(1), F(2)); break;
			case "key":
			case "hold":
				var key = Enum.Parse<KeyCode>(words[1]);
				if (words[0] == "hold") frames = Frames(2);
				Engine.held.Add(key);
				Engine.pressed.Add(key);
				break;
			case "touch":
				Engine.touches = new[] { new Touch { position = new Vector2(F(1), F(2)) } };
				frames = Frames(3);
				break;
			case "wait": frames = Frames(1); break;
			case "pause": Engine.Send("OnApplicationPause", true); break;
			case "resume": Engine.Send("OnApplicationPause", false); break;
			case "quit": Engine.quit = true; return;
			// An unknown word, a missing word (IndexOutOfRangeException) or an unknown key name
			// (ArgumentException) escapes to Main, which prints the command list again.
			default: throw new FormatException();
		}
		for (var i = 0; i < frames && !Engine.quit; i++) Engine.Frame(dt);
		// Held keys and touches last only through the counted frames, and one more frame then runs
		// without them. So hold RightArrow 1 runs 60 frames with the key held and 1 with it
		// released.
		Engine.held.Clear();
		Engine.touches = new Touch[0];
		if (!Engine.quit) Engine.Frame(dt);
	}

	static void Main() {
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Register();
		Application.LoadLevel("Menu");
		// LoadLevel only queues the scene, and this frame builds it at its end. The first command,
		// wait 0, then runs the frame that draws it.
		Engine.Frame(dt);
		Console.WriteLine(commands);
		for (var line = "wait 0"; line != null; line = Engine.quit ? null : Console.ReadLine()) {
			try {
				Command(line.Trim());
			} catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException) {
				Console.WriteLine(commands);
				continue;
			}
			foreach (var d in Engine.drawn) Console.WriteLine("{0} \"{1}\" at {2:0.#},{3:0.#} size {4:0.#}x{5:0.#}", d.kind, d.text, d.rect.x, d.rect.y, d.rect.width, d.rect.height);
			var status = Application.loadedLevelName + " state " + Menu.state;
			// car is null when no live object has a Drive, and then only the level, state, points
			// and time are printed.
			var car = Engine.live.Select(g => g.GetComponent<Drive>()).FirstOrDefault(d => d != null);
			if (car != null) status += string.Format(" car x {0:0.00} angle {1:0.0} speed {2:0.00} camera x {3:0.00}", car.transform.position.x, car.transform.localEulerAngles.z, Drive.speed, Camera.main.transform.position.x);
			Console.WriteLine(status + " points " + Drive.levelPoints + " time " + Drive.levelTime.ToString("0.00"));
		}
		Engine.Send("OnApplicationQuit");
	}
}
