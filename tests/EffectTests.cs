/*
 * Tests sprite colour effects, orbit and follow movers, random audio and animation rolls, the
 * weapon model switcher, and the FPS, cursor and joystick scripts. Each test builds a scene inside
 * Host.BuildScene, advances time with Host.Step or Host.StepSeconds, and compares transforms,
 * colours, GUI labels and logs. The helpers here create components on sprite objects with fields
 * set by name, compare vectors and colours within a tolerance, and step to an absolute time.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class EffectTests : GameTest
{
	// 2.5π rad/s turns a quarter circle in the 10 frames before the 11th Update.
	const float QuarterIn10Frames = 2.5f * (float)System.Math.PI;

	/// <summary>
	/// Compares by Euclidean distance under 1e-3 rather than exact equality, so float drift from
	/// frame stepping still passes; the message carries both values for a failing run.
	/// </summary>
	static void AssertNear(Vector3 expected, Vector3 actual)
	{
		Assert.True(Vector3.Distance(expected, actual) < 1e-3f, "expected " + expected + ", was " + actual);
	}

	/// <summary>
	/// RGB goes through the vector check, while alpha is compared on its own within 0.01.
	/// </summary>
	static void AssertNear(Color expected, Color actual)
	{
		AssertNear(new Vector3(expected.r, expected.g, expected.b), new Vector3(actual.r, actual.g, actual.b));
		Assert.Equal(expected.a, actual.a, 0.01f);
	}

	/// <summary>
	/// The SpriteRenderer is added before T, so a renderer is already on the object when T arrives.
	/// Fields are then set by name through Kit.With, as alternating name and value entries.
	/// </summary>
	static T Make<T>(string name, Vector3 at, params object[] fields) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.position = at;
		go.AddComponent<SpriteRenderer>();
		return Kit.With(go.AddComponent<T>(), fields);
	}

	static Color ColorOf(Component c) { return c.GetComponent<SpriteRenderer>().color; }

	static Color Faded(float alpha) { return new Color(1f, 1f, 1f, alpha); }

	/// <summary>
	/// Converts an absolute time into a step length: at Time.time 0.96, StepTo(1.5f) steps 0.54 s.
	/// </summary>
	static void StepTo(float time) { Host.StepSeconds(time - Time.time); }

	/// <summary>
	/// Flattens several name/value arrays into one, keeping their order; Kit.With sets fields in
	/// that order, so a later duplicate name would win.
	/// </summary>
	static object[] Concat(params object[][] parts)
	{
		List<object> all = new List<object>();
		foreach (object[] part in parts) all.AddRange(part);
		return all.ToArray();
	}

	[Fact]
	public void BlinkFadeOutAndAnarchyColorFadePingPongTheSpriteColourOnTheirTimings()
	{
		// These locals are assigned inside the BuildScene lambda so the assertions can reach the
		// components built there.
		Blink blink = null;
		FadeOut fade = null;
		AnarchyColorFade anarchy = null;
		Host.BuildScene(() =>
		{
			blink = Make<Blink>("Pickup", Vector3.zero);
			// FadeOut gets a white end colour and a 1 s delay before fading, which is why it is
			// still opaque at 0.96 s.
			fade = Make<FadeOut>("Corpse", Vector3.zero, "colorEnd", Color.white, "startFading", 1f);
			anarchy = Make<AnarchyColorFade>("Sign", Vector3.zero, "colorEnd", new Color(0f, 0f, 1f, 1f));
		});
		// At 0.96 s, neither blink nor fade has changed the sprite yet.
		StepTo(0.96f);
		AssertNear(Faded(1f), ColorOf(blink));
		AssertNear(Faded(1f), ColorOf(fade));

		// 1.5 s is the peak of a 0.1 s ping-pong and half way through a 1 s one.
		StepTo(1.5f);
		AssertNear(Faded(0f), ColorOf(fade));
		AssertNear(new Color(0.5f, 0f, 0.5f, 1f), ColorOf(anarchy));
		AssertNear(Faded(1f), ColorOf(blink));

		// Blink fades from 3.5 s to 5 s: 4.06 s is 0.06 into a 0.1 s fade.
		StepTo(4.06f);
		AssertNear(Faded(0.4f), ColorOf(blink));
		// At 5.1 s the blink window that ends at 5 s is over, and alpha is back at 1.
		StepTo(5.1f);
		AssertNear(Faded(1f), ColorOf(blink));
	}

	[Fact]
	public void MoversFollowTheirFormulas()
	{
		Vector3 c = new Vector3(1f, 2f, 3f);
		// Equal min and max values fix each random roll, so the speed and radius are known: a 3
		// unit orbit at QuarterIn10Frames.
		object[] rolls = { "minSpeed", QuarterIn10Frames, "maxSpeed", QuarterIn10Frames, "minRadius", 3f, "maxRadius", 3f };
		// With stretch 2 the x swing becomes 3 × 2 = 6, and the Y radius 1 gives the −1 that the
		// XZY and XYZ asserts expect.
		object[] yRolls = { "stretch", 2f, "YminRadius", 1f, "YmaxRadius", 1f, "YTimeBoost", 3f };
		RotateOrbitXZ xz = null;
		RotateRandomOrbitX x = null;
		RotateRandomOrbitY y = null;
		RotateRandomOrbitZ z = null;
		RotateRandomOrbitXZandY xzy = null;
		RotateRandomOrbitXYfixedZ xyz = null;
		Transform layer = null, shadow = null, player = null, follower = null;
		Host.BuildScene(() =>
		{
			xz = Make<RotateOrbitXZ>("XZ", c, "speed", QuarterIn10Frames, "radius", 2f);
			x = Make<RotateRandomOrbitX>("X", c, rolls);
			y = Make<RotateRandomOrbitY>("Y", c, rolls);
			z = Make<RotateRandomOrbitZ>("Z", c, rolls);
			xzy = Make<RotateRandomOrbitXZandY>("XZY", c, Concat(rolls, yRolls));
			// fixedZ 0.5 appears as the constant z offset in the XYZ expectation.
			xyz = Make<RotateRandomOrbitXYfixedZ>("XYZ", c, Concat(rolls, yRolls, new object[] { "fixedZ", 0.5f }));

			GameObject parallax = new GameObject("Parallax");
			parallax.transform.position = new Vector3(10f, 0f, 0f);
			layer = Kit.Child(parallax, "Layer").transform;
			layer.localPosition = new Vector3(3f, 4f, 0f);
			// The asserts below expect the layer's x and y to be zeroed, z randomised within 1 to
			// 100, and the scale set to depth × 1.1.
			layer.gameObject.AddComponent<RandomizeMyZLocation>();
			layer.gameObject.AddComponent<ScaleByZPosition>();

			GameObject enemy = new GameObject("Enemy");
			// The parent is turned 90° so the Shadow child's world rotation starts non-identity;
			// the test expects Shadow to bring it back to identity.
			enemy.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
			shadow = Kit.Child(enemy, "Shadow").transform;
			shadow.gameObject.AddComponent<Shadow>();

			player = new GameObject("Player").transform;
			// Tagged Player so FollowPlayer can find it; the follower is expected to sit on this
			// position after stepping.
			player.gameObject.tag = "Player";
			player.position = new Vector3(2f, 3f, 0f);
			follower = new GameObject("Follower").AddComponent<FollowPlayer>().transform;
		});
		Host.Step(11);
		// A quarter turn: sin 1, cos 0; y orbits swing 3 times as fast, to sin -1.
		AssertNear(c + new Vector3(2f, 0f, 0f), xz.transform.position);
		AssertNear(c + new Vector3(3f, 0f, 0f), x.transform.position);
		AssertNear(c + new Vector3(0f, 3f, 0f), y.transform.position);
		AssertNear(c + new Vector3(0f, 0f, 3f), z.transform.position);
		AssertNear(c + new Vector3(6f, -1f, 0f), xzy.transform.position);
		AssertNear(c + new Vector3(6f, -1f, 0.5f), xyz.transform.position);

		// The depth is random, so only its range is checked, and it is then reused for the exact
		// position and scale checks.
		float depth = layer.localPosition.z;
		Assert.InRange(depth, 1f, 100f);
		AssertNear(new Vector3(0f, 0f, depth), layer.localPosition);
		AssertNear(Vector3.one * depth * 1.1f, layer.localScale);
		Assert.True(Quaternion.Angle(Quaternion.identity, shadow.rotation) < 0.01f);
		AssertNear(player.position, follower.position);

		// The y orbit keeps what others move; 20 frames on it is at three quarters, sin -1.
		y.transform.position += Vector3.right;
		player.position = new Vector3(-1f, 0f, 0f);
		Host.Step(20);
		AssertNear(c + new Vector3(1f, -3f, 0f), y.transform.position);
		AssertNear(player.position, follower.position);

		// LookAt2D turns from the current facing; GetLookAt2DRotation is absolute.
		Transform turret = new GameObject("Turret").transform;
		turret.position = new Vector3(1f, 1f, 0f);
		turret.rotation = Quaternion.Euler(0f, 0f, 90f);
		// Facing 90° makes turret.up world left; looking at a point straight to the right must
		// turn up to world right.
		turret.LookAt2D(new Vector3(4f, 1f, 0f));
		AssertNear(Vector3.right, turret.up);
		// The target is straight below the turret, so the absolute rotation is 180° whatever the
		// turret's current facing.
		Assert.True(Quaternion.Angle(Quaternion.Euler(0f, 0f, 180f), turret.GetLookAt2DRotation(new Vector3(1f, -2f, 0f))) < 0.01f);
	}

	[Fact]
	public void RandomClipAndPitchPlayAnimationSpeedIsRolledAndOnlyTheCurrentWeaponShows()
	{
		string[] weapons = { "weaponGun", "weaponMachineGun", "weaponShotgun", "weaponSuperShotgun", "weaponRocketLauncher",
			"weaponFlamethrower", "weaponGrenade", "weaponLightning", "weaponKnife", "weaponChainsaw" };
		AudioClip[] clips = { new AudioClip { name = "boom1" }, new AudioClip { name = "boom2" } };
		List<GameObject> models = new List<GameObject>();
		AudioSource source = null;
		Animation fan = null;
		// Set before the scene is built so that Awake sees the shotgun, which is index 2 in the
		// models list.
		Player.currentWeaponType = WeaponType.Shotgun;
		Host.BuildScene(() =>
		{
			Kit.Camera();
			GameObject hands = Kit.Child(Kit.Player(Vector3.zero).gameObject, "Hands");
			HideShowPlayerWeapons show = hands.AddComponent<HideShowPlayerWeapons>();
			foreach (string weapon in weapons)
			{
				models.Add(Kit.Child(hands, weapon));
				// Each model is assigned to the HideShowPlayerWeapons field named after it.
				Host.Set(show, weapon, models[models.Count - 1]);
			}

			GameObject blast = new GameObject("Blast");
			source = blast.AddComponent<AudioSource>();
			// The pitch is rolled between 1.5 and 2, and the clip is one of the two clips.
			Kit.With(blast.AddComponent<RndAudioOnAwake>(), "source", source, "clips", clips, "pitchMin", 1.5f, "pitchMax", 2f);
			fan = new GameObject("Fan").AddComponent<Animation>();
			Kit.With(fan.gameObject.AddComponent<AnimationSpeed>(), "myAnimationName", "Spin", "minMySpeed", 1.5f, "maxMySpeed", 2f);
		});
		Assert.True(source.isPlaying);
		Assert.Contains(source.clip, clips);
		Assert.InRange(source.pitch, 1.5f, 2f);
		Assert.InRange(fan["Spin"].speed, 1.5f, 2f);

		// Awake showed the shotgun of the last level; once the player's Start sets the gun, Update
		// swaps to it.
		Assert.True(models[2].activeSelf);
		Host.Step();
		// Kit.Player defaults to WeaponType.Gun, so after one frame only the first model stays
		// active.
		Assert.Equal(new[] { "weaponGun" }, models.FindAll(m => m.activeSelf).ConvertAll(m => m.name));
	}

	[Fact]
	public void FpsLabelShowsTheSmoothedRateTheCursorIsShownAndJoystickNamesAreLogged()
	{
		// Names are set before the scene exists so that GetJoystickNames logs them when it starts.
		Host.SetJoystickNames("Pad One", "Pad Two");
		// The cursor is hidden first so the assertion proves that ShowMouseCursor turned it on.
		Screen.showCursor = false;
		Host.BuildScene(() =>
		{
			GameObject screen = new GameObject("Screen");
			screen.AddComponent<FPSDisplay>();
			screen.AddComponent<ShowMouseCursor>();
			screen.AddComponent<GetJoystickNames>();
		});
		Host.Step();
		// The estimate moves a tenth of the way to the 0.02 s frame: 0.002 s is 500 FPS.
		Assert.Equal(new[] { "500 FPS" }, Host.GuiLabels);
		Assert.True(Screen.showCursor);
		Assert.Equal(new[] { "Pad One", "Pad Two", "hi!" }, Host.Logs);

		// After two seconds of 0.02 s frames, the smoothed estimate has settled at 50 FPS.
		Host.StepSeconds(2f);
		Assert.Equal(new[] { "50 FPS" }, Host.GuiLabels);
	}
}
