/*
 * Plays the game through Game.Command as xunit facts. Each fact checks what was drawn
 * (Engine.drawn), the static fields of Menu and Drive, the stored prefs, and the console lines
 * printed for ads, rewards and analytics. All of that state is static, so the constructor resets
 * the live objects, prefs, quit flag, Giftiz state, menu state, level and car before each fact,
 * registers the scenes and prefabs again, and points Console at a fresh buffer. The assembly
 * attribute keeps facts from running side by side.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {
	/// <summary>
	/// Collects everything printed during one fact. Said hands back the text so far and empties the
	/// buffer, so each check sees only what came after the previous one.
	/// </summary>
	readonly StringWriter output = new StringWriter();

	public GameTests() {
		Engine.live.Clear();
		Engine.prefs.Clear();
		Engine.quit = false;
		GiftizBinding.giftizButtonState = GiftizBinding.GiftizButtonState.Available;
		Menu.state = Menu.STATE_MAIN;
		Drive.level = Drive.car = 1;
		Game.Register();
		Console.SetOut(output);
	}

	static void Play(params string[] commands) {
		foreach (var command in commands) Game.Command(command);
	}

	/// <summary>
	/// Runs two frames: the first ends by building the queued scene, and the second runs that
	/// scene's Start, Update and OnGUI. Shown afterwards lists the new scene's first drawing.
	/// </summary>
	static void Load(string scene) {
		Application.LoadLevel(scene);
		Play("wait 0", "wait 0");
	}

	static string[] Shown { get { return Engine.drawn.Select(d => d.text).ToArray(); } }

	static GameObject Car { get { return Engine.live.First(g => g.GetComponent<Drive>() != null); } }

	string Said() {
		var said = output.ToString();
		output.GetStringBuilder().Clear();
		return said;
	}

	[Fact]
	public void MainMenuStartOpensCarSelectionAndExitQuits() {
		Load("Menu");
		Assert.Contains("Start window", Shown);
		Play("click 400 190");
		Assert.Equal(Menu.STATE_CAR, Menu.state);
		Menu.state = Menu.STATE_MAIN;
		Play("click 400 290");
		Assert.True(Engine.quit);
	}

	[Fact]
	public void PickingCarThreeOpensLevelSelectionAndBackReturns() {
		Menu.state = Menu.STATE_CAR;
		Load("Menu");
		Play("click 250 320");
		Assert.Equal(3, Drive.car);
		Assert.Equal(Menu.STATE_LEVEL, Menu.state);
		// The event's texts come percent-escaped, so their spaces appear as %20.
		Assert.Contains("&t=event&ec=Action&ea=Picked%20car&el=Car%20nr.%203&ev=3", Said());
		Menu.state = Menu.STATE_CAR;
		Play("click 50 50");
		Assert.Equal(Menu.STATE_MAIN, Menu.state);
	}

	[Fact]
	public void LevelSelectionLoadsUnlockedLevelsOnly() {
		PlayerPrefs.SetInt("level3", 1);
		Menu.state = Menu.STATE_LEVEL;
		Load("Menu");
		// Only the 144-wide buttons are level buttons. Level1 is open, Level3 is opened by its
		// pref, and the other nine read Locked.
		Assert.Equal(new[] { "1", "Locked", "3" }.Concat(Enumerable.Repeat("Locked", 9)), Engine.drawn.Where(d => d.kind == "button" && d.rect.width == 144).Select(d => d.text));
		Play("click 650 370");
		Assert.Equal(Menu.STATE_LEVEL, Menu.state);
		Assert.Equal("Menu", Application.loadedLevelName);
		Play("click 150 180");
		Assert.Equal("Level1", Application.loadedLevelName);
		Assert.Equal(1, Drive.level);
		Menu.state = Menu.STATE_LEVEL;
		Load("Menu");
		Play("click 50 50");
		Assert.Equal(Menu.STATE_CAR, Menu.state);
	}

	[Fact]
	public void EscapeWalksBackThenQuits() {
		Menu.state = Menu.STATE_LOSE;
		Load("Menu");
		foreach (var state in new[] { Menu.STATE_LEVEL, Menu.STATE_CAR, Menu.STATE_MAIN }) {
			Play("key Escape");
			Assert.Equal(state, Menu.state);
		}
		Assert.False(Engine.quit);
		Play("key Escape");
		Assert.True(Engine.quit);
	}

	[Fact]
	public void WinningUnlocksTheNextLevelAndShowsTimeAndPoints() {
		Load("Level1");
		// Level1 has three coins, and 45 is three times the 15 points that the first coin gives in
		// CoinsGivePointsAndDisappear.
		Play("hold RightArrow 1", "wait 3");
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Equal(Menu.STATE_WIN, Menu.state);
		Assert.Contains("ea=Won&el=Level%20nr.%201&ev=1", Said());
		// Intersect keeps Shown's order, so this also checks that the window, the time and the
		// points are drawn in that order.
		Assert.Equal(new[] { "end_you_win_window", "3 seconds", "45" }, Shown.Intersect(new[] { "end_you_win_window", "3 seconds", "45" }));
		Assert.Equal(1, PlayerPrefs.GetInt("level2", 0));
		Play("click 600 330");
		Assert.Equal("Level2", Application.loadedLevelName);
		Assert.Equal(2, Drive.level);
		Drive.level = 12;
		Menu.state = Menu.STATE_WIN;
		Load("Menu");
		Play("click 200 330");
		Assert.Equal("Level12", Application.loadedLevelName);
		Menu.state = Menu.STATE_WIN;
		Load("Menu");
		// From Level12, the same button that led on to Level2 is expected to return to level
		// selection, since there is no Level13.
		Play("click 600 330");
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Equal(Menu.STATE_LEVEL, Menu.state);
	}

	[Fact]
	public void LosingUnlocksNothingAndRetryReloads() {
		Load("Level1");
		Play("hold RightArrow 0.3", "wait 16");
		Assert.Equal(Menu.STATE_LOSE, Menu.state);
		Assert.Contains("end_level_failed_window", Shown);
		Assert.Contains("15", Shown);
		Assert.Equal(0, PlayerPrefs.GetInt("level2", 0));
		Play("click 400 330");
		Assert.Equal("Level1", Application.loadedLevelName);
		Menu.state = Menu.STATE_LOSE;
		Load("Menu");
		Play("click 50 50");
		Assert.Equal(Menu.STATE_LEVEL, Menu.state);
	}

	[Fact]
	public void EverySecondResultScreenShowsAnAdAfterItsCooldown() {
		Menu.state = Menu.STATE_LOSE;
		Load("Menu");
		Play("wait 0.4");
		Assert.DoesNotContain("adbuddiz", Said());
		Play("wait 0.2");
		Load("Menu");
		// Said still holds what the first result screen printed after its first 0.4 s, so Single
		// checks that only one ad was shown across both screens.
		Play("wait 0.6");
		Assert.Single(Said().Split('\n'), line => line == "adbuddiz: ad shown");
	}

	[Fact]
	public void GiftizButtonFollowsItsStateAndTheMissionIsSentOnce() {
		Load("Menu");
		// Indexed in the enum's order Idle, Available, Unlocked, Inactive; Idle is expected to
		// draw no Giftiz texture.
		var textures = new[] { null, "giftiz_logo", "giftiz_logo_badge", "giftiz_logo_warning" };
		for (var state = 0; state < 4; state++) {
			GiftizBinding.giftizButtonState = (GiftizBinding.GiftizButtonState)state;
			Play("wait 0");
			Assert.Equal(textures[state], Engine.drawn.Where(d => d.kind == "texture" && d.rect.x > 600).Select(d => d.text).FirstOrDefault());
		}
		Play("click 740 50");
		Assert.Contains("giftiz: button clicked", Said());
		// The first win is expected to turn Available into Unlocked, and the second to leave it
		// Available, so the mission is sent once.
		foreach (var expected in new[] { GiftizBinding.GiftizButtonState.Unlocked, GiftizBinding.GiftizButtonState.Available }) {
			GiftizBinding.giftizButtonState = GiftizBinding.GiftizButtonState.Available;
			Drive.level = 5;
			Load("Level5");
			// Level5's finish is at 10 + 10 * 5 = 60, so 59.5 is within the one unit that sets off
			// a trigger.
			Car.transform.position = new Vector3(59.5f, 0, 0);
			Play("wait 0.1");
			Assert.Equal(Menu.STATE_WIN, Menu.state);
			Assert.Equal(expected, GiftizBinding.giftizButtonState);
		}
	}

	[Fact]
	public void AnalyticsKeepsItsClientIdAndFollowsTheSession() {
		Menu.analytics = null;
		Load("Menu");
		var id = PlayerPrefs.GetString("google-analytics-client-id", "");
		Assert.NotEqual("", id);
		// With the client cleared again, the new client is expected to read the id kept in prefs
		// rather than make another.
		Menu.analytics = null;
		Menu.state = Menu.STATE_CAR;
		Load("Menu");
		Play("click 250 170");
		Assert.Contains("&cid=" + id + "&", Said());
		Play("pause");
		Assert.EndsWith("&sc=end", Said().Split('\n')[0]);
		Play("resume");
		Assert.EndsWith("&sc=start", Said().Split('\n')[0]);
		Engine.Send("OnApplicationQuit");
		Assert.EndsWith("&sc=end", Said().Trim());
		Load("Level1");
		Said();
		Engine.Send("OnApplicationQuit");
		Assert.EndsWith("&sc=end", Said().Trim());
	}

	[Fact]
	public void DrivingPushesTheCarForward() {
		Load("Level1");
		Assert.Contains("ea=Played&el=Level%20nr.%201&ev=1", Said());
		Car.transform.position = new Vector3(0, 0, 5);
		Play("hold RightArrow 1");
		Assert.InRange(Car.transform.position.x, 5, 7);
		Assert.Equal(0, Car.transform.position.z);
		Assert.InRange(Drive.speed, 9, 12);
		Assert.Equal(1 + Drive.speed / 15, Car.GetComponent<AudioSource>().pitch);
		// hold RightArrow 1 runs 61 frames of 1/60 s, about 1.017 s.
		Assert.InRange(Drive.levelTime, 1, 1.1);
		Load("Level1");
		// On the 800-wide screen, a touch at x 300 is expected not to drive and one at x 500 to
		// drive.
		Play("touch 300 200 0.5");
		Assert.Equal(0, Drive.speed);
		Play("touch 500 200 0.5");
		Assert.True(Drive.speed > 0);
	}

	[Fact]
	public void SpeedIsSignedAndTheCarIsNotPushedUpsideDownOrTooFast() {
		Load("Level1");
		var body = Car.GetComponent<Rigidbody>();
		// Speed is expected to be signed along x: backward motion gives a negative value and
		// motion straight up gives 0.
		body.velocity = new Vector3(-3, 0, 0);
		Play("wait 0");
		Assert.True(Drive.speed < -2);
		body.velocity = new Vector3(0, 3, 0);
		Play("wait 0");
		Assert.Equal(0, Drive.speed);
		body.velocity = new Vector3(25, 0, 0);
		Play("hold RightArrow 0.1");
		Assert.True(body.velocity.x < 24);
		Load("Level1");
		body = Car.GetComponent<Rigidbody>();
		Car.transform.localEulerAngles = new Vector3(0, 0, 180);
		Play("key RightArrow");
		Assert.Equal(0, body.velocity.x);
	}

	[Fact]
	public void JoltShakesTheCamera() {
		Load("Level1");
		Car.GetComponent<Rigidbody>().velocity = new Vector3(10, 0, 0);
		Play("wait 0");
		Assert.NotEqual(2, Camera.main.transform.position.y);
	}

	[Fact]
	public void CarGetsItsSkinAndMergedCollider() {
		Drive.car = 2;
		Load("Level1");
		Play("wait 0");
		var skin = Engine.live.Single(g => g.name == "car2");
		Assert.Equal(Car.transform, skin.transform.parent);
		Assert.Equal(new Vector3(0, 0.2f, -1), skin.transform.localPosition);
		Assert.Same(Car.GetComponent<MeshFilter>().mesh, Car.GetComponent<MeshCollider>().sharedMesh);
		Assert.False(Car.GetComponent<Renderer>().enabled);
	}

	[Fact]
	public void CombineChildrenMergesTheWheelsIntoTheCar() {
		Load("Level1");
		Play("wait 0");
		var mesh = Car.GetComponent<MeshFilter>().mesh;
		// The car and its two wheels each hold one triangle, so the merged indices run 0 to 8.
		// Vertex 3 is the left wheel's first corner at its offset (-1, -0.5). Vertex 8 is the
		// right wheel's corner (0, 1) moved by (1, -0.5).
		Assert.Equal(Enumerable.Range(0, 9), mesh.triangles);
		Assert.Equal(new Vector3(-1, -0.5f, 0), mesh.vertices[3]);
		Assert.Equal(new Vector3(1, 0.5f, 0), mesh.vertices[8]);
		Assert.All(Engine.live.Where(g => g.name == "wheel"), wheel => Assert.False(wheel.GetComponent<Renderer>().enabled));
	}

	[Fact]
	public void CoinsGivePointsAndDisappear() {
		Load("Level1");
		Play("hold RightArrow 1");
		// After 1 s the car has passed only the coin at x 5, which is expected to give 15 points.
		Assert.Equal(15, Drive.levelPoints);
		Assert.DoesNotContain(Engine.live, g => g.tag == "coin" && g.transform.position.x == 5);
		Assert.Contains(Engine.live, g => g.name == "coinSound");
	}

	[Fact]
	public void UpsideDownAndSlowOrFallingLoses() {
		Load("Level1");
		// Upside down but moving at 5 is not yet a loss; once the velocity is zero, the next frame
		// loses.
		Car.transform.localEulerAngles = new Vector3(0, 0, 180);
		Car.GetComponent<Rigidbody>().velocity = new Vector3(5, 0, 0);
		Play("wait 0");
		Assert.Equal("Level1", Application.loadedLevelName);
		Car.GetComponent<Rigidbody>().velocity = new Vector3();
		Play("wait 0");
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Equal(Menu.STATE_LOSE, Menu.state);
		Assert.Contains("ea=Lost&el=Level%20nr.%201&ev=1", Said());
		Menu.state = Menu.STATE_LEVEL;
		Load("Level1");
		Car.transform.position = new Vector3(0, -13, 0);
		Play("wait 0");
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Equal(Menu.STATE_LOSE, Menu.state);
	}

	[Fact]
	public void BackButtonAndEscapeLeaveTheLevel() {
		Load("Level1");
		Assert.Contains("Play button", Shown);
		Play("click 50 50");
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Equal(Menu.STATE_LEVEL, Menu.state);
		Load("Level1");
		Play("key Escape");
		Assert.Equal("Menu", Application.loadedLevelName);
		Assert.Equal(Menu.STATE_LEVEL, Menu.state);
	}

	[Fact]
	public void CameraFollowsTheCar() {
		Load("Level1");
		Play("hold RightArrow 1");
		Assert.InRange(Camera.main.transform.position.x, Car.transform.position.x - 0.3f, Car.transform.position.x);
		Assert.Equal(-10, Camera.main.transform.position.z);
	}

	[Fact]
	public void AnimatedStepsThroughTheSpriteSheet() {
		Load("Menu");
		var sprite = new GameObject("sprite");
		var material = sprite.AddComponent<Renderer>().material;
		var animated = sprite.AddComponent<Animated>();
		animated.uvAnimationTileX = 4;
		animated.uvAnimationTileY = 2;
		Play("wait 1.3");
		// A 4 by 2 sheet gives each tile a quarter of the width and half of the height.
		Assert.Equal(new Vector2(0.25f, 0.5f), material.GetTextureScale("_MainTex"));
		Assert.Equal(new Vector2(0.25f, 0), material.GetTextureOffset("_MainTex"));
	}

	[Fact]
	public void DrawOutlineDrawsFourOutlinesThenTheText() {
		var style = new GUIStyle();
		var red = new Color(1, 0, 0);
		var blue = new Color(0, 0, 1);
		var green = new Color(0, 1, 0);
		style.normal.textColor = red;
		Engine.drawn.Clear();
		OGUI.DrawOutline(new Rect(10, 10, 100, 20), "hi", style, blue);
		OGUI.DrawOutline(new Rect(10, 10, 100, 20), "hi", style, blue, green);
		Assert.All(Engine.drawn, d => Assert.Equal("hi", d.text));
		// Each call draws the text in the outline color offset by 2 to the left, right, above and
		// below, then once at the rect itself. The first call uses the style's red for that last
		// draw, the second the green it was given.
		Assert.Equal(new float[] { 8, 12, 10, 10, 10, 8, 12, 10, 10, 10 }, Engine.drawn.Select(d => d.rect.x));
		Assert.Equal(new float[] { 10, 10, 8, 12, 10, 10, 10, 8, 12, 10 }, Engine.drawn.Select(d => d.rect.y));
		Assert.Equal(new[] { blue, blue, blue, blue, red, blue, blue, blue, blue, green }, Engine.drawn.Select(d => d.color));
		Assert.Equal(red, style.normal.textColor);
	}
}
