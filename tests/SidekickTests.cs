/*
 * Drives Sidekick components through built scenes and checks the results: velocities, facing,
 * layers, which parts are active, clones found by name, HP and meter scale. Make builds one
 * sidekick with every part it references, and BesideThePlayer places it in a started scene. Each
 * test builds a scene, then sets stick axes, mouse state or positions, then advances frames with
 * Host.Step or Host.StepSeconds before asserting, so an input only takes effect on the steps that
 * follow it.
 */
using UnityEngine;
using Xunit;

public class SidekickTests : GameTest
{
	/// <summary>A gun-carrying sidekick with a body sprite, a gun and a health meter bar in its frame.</summary>
	static Sidekick Make(Vector3 at, bool prisoner = false, int hp = 4)
	{
		GameObject go = new GameObject("Sidekick");
		go.tag = "Sidekick";
		go.transform.position = at;
		go.AddComponent<Rigidbody>();
		go.AddComponent<SphereCollider>();
		go.AddComponent<Animator>();
		Kit.Child(go, "Body").AddComponent<SpriteRenderer>();
		// One AudioSource is passed as hurtSource, gunFireSFX and prisonerFreedSFX, so a later
		// isPlaying check shows that some sound started but cannot tell which one.
		AudioSource sfx = go.AddComponent<AudioSource>();
		Sidekick sidekick = go.AddComponent<Sidekick>();
		sidekick.isPrisoner = prisoner;
		// The blood and death prefabs are marked unpooled so that they come out as plain clones,
		// which the tests find as Blood(Clone) and SidekickDeath(Clone); the meter is nested under
		// MeterFrame, and activeInHierarchy checks on it also reflect that frame's state.
		return Kit.With(sidekick, "startingHP", hp, "isBloodPrefabPooled", false, "isDeathPrefabPooled", false,
			"lineRenderer", Kit.Child(go, "Aim").AddComponent<LineRenderer>(),
			"muzzleSmoke", Kit.Child(go, "Smoke").AddComponent<ParticleSystem>(),
			"bulletSpawnPoint", Kit.Child(go, "Muzzle").transform, "bulletPrefab", Kit.BulletPrefab("SidekickBullet"),
			"sidekickGunGameObject", Kit.Child(go, "Gun"), "healthMeterGameObject", Kit.Child(Kit.Child(go, "MeterFrame"), "Meter"),
			"bloodPrefab", Kit.Prefab("Blood"), "deathPrefab", Kit.Prefab("SidekickDeath"), "prisonerFreedPrefab", Kit.Prefab("Freed"),
			"hurtSource", sfx, "hurtSFX", new[] { new AudioClip { name = "ouch" } }, "gunFireSFX", sfx, "prisonerFreedSFX", sfx);
	}

	/// <summary>A started scene: camera, player at the origin and a free sidekick 2 to its right.</summary>
	static Sidekick BesideThePlayer()
	{
		Sidekick sidekick = null;
		Host.BuildScene(() =>
		{
			Kit.Camera();
			Kit.Player(Vector3.zero);
			sidekick = Make(new Vector3(2f, 0f, 0f));
		});
		Host.Step();
		return sidekick;
	}

	static GameObject Part(Sidekick sidekick, string name)
	{
		return Host.Get<GameObject>(sidekick, name);
	}

	[Fact]
	public void SidekickMovesWithTheStickAimsAtTheReticuleAndFiresPooledOrNot()
	{
		// With no player in the scene yet, a sidekick only waits.
		Sidekick alone = null;
		// This scene has no camera or player; it only has to run a frame and be torn down without
		// failing.
		Host.BuildScene(() => alone = Make(Vector3.zero));
		Host.Step();
		Object.Destroy(alone.gameObject);
		Host.Step();

		Sidekick pooled = null, unpooled = null;
		Host.BuildScene(() =>
		{
			Kit.Camera();
			Bullet playerBullet = Kit.BulletPrefab("PlayerBullet");
			Kit.With(Kit.Player(Vector3.zero), "bulletPrefab", playerBullet);
			// The pool holds the sidekick's gun bullets under the prefab's name plus " (Pooled)".
			Kit.Pool(playerBullet.gameObject, Kit.BulletPrefab("SidekickBullet (Pooled)").gameObject);
			pooled = Make(new Vector3(2f, 0f, 0f));
			unpooled = Make(new Vector3(-2f, 0f, 0f));
			// Setting the flag after Make makes this sidekick fire the plain SidekickBullet
			// prefab, so the two sidekicks leave bullets with different names.
			unpooled.isBulletPrefabsPooled = false;
		});
		Host.SetAxis("Horizontal", 1f);
		Host.Step();
		// A full right stick gives 5 units per second along x and nothing on y or z.
		Assert.Equal(new Vector3(5f, 0f, 0f), pooled.rigidbody.velocity);
		Assert.True(pooled.GetComponent<Animator>().GetBool(AnimatorPropertyKeys.Moving));

		Host.SetAxis("Horizontal", 0f);
		Host.SetMousePosition(new Vector3(512f, 768f * 0.9f, 0f));
		Host.SetMouseButton(0, true);
		// Two frames with the left button held are enough here for both sidekicks to turn towards
		// the reticule and fire.
		Host.Step(2);
		foreach (Sidekick sidekick in new[] { pooled, unpooled })
		{
			// The aim is flattened to z = 0 because facing is checked in the XY plane, where
			// transform.up must match its direction to within 0.001.
			Vector3 aim = Player.Current.ReticuleTransform.position - sidekick.transform.position;
			aim.z = 0f;
			Assert.True(Vector3.Distance(sidekick.transform.up, aim.normalized) < 1e-3f);
		}
		Assert.NotNull(GameObject.Find("SidekickBullet (Pooled)(Clone)"));
		Assert.NotNull(GameObject.Find("SidekickBullet(Clone)"));
		Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Error: "));
	}

	[Fact]
	public void PrisonerTouchedByThePlayerIsFreedOnce()
	{
		Player player = null;
		Sidekick prisoner = null;
		Host.BuildScene(() =>
		{
			Kit.Camera();
			player = Kit.Player(Vector3.zero);
			prisoner = Make(new Vector3(2f, 0f, 0f), prisoner: true);
		});
		Host.Step();
		// Before the rescue the prisoner is on layer 18, with its gun inactive and its meter
		// hidden.
		Assert.Equal(18, prisoner.gameObject.layer);
		Assert.False(Part(prisoner, "sidekickGunGameObject").activeSelf);
		Assert.False(Part(prisoner, "healthMeterGameObject").activeInHierarchy);

		Host.SetAxis("Horizontal", 1f);
		Host.StepSeconds(0.5f);
		Assert.Equal(1, LevelControl.rescuesOnThisLevel);
		Assert.Equal(11, prisoner.gameObject.layer);
		Assert.True(Part(prisoner, "sidekickGunGameObject").activeSelf);
		Assert.True(Part(prisoner, "healthMeterGameObject").activeInHierarchy);
		Assert.True(prisoner.GetComponent<AudioSource>().isPlaying);
		Assert.NotNull(GameObject.Find("Freed(Clone)"));

		// The player steps off and back on: no second rescue.
		Host.SetAxis("Horizontal", 0f);
		// Moving the player 3 units straight up ends the contact, and putting it back starts a new
		// one, which must not count as a second rescue.
		player.transform.position = prisoner.transform.position + new Vector3(0f, 3f, 0f);
		Host.Step();
		player.transform.position = prisoner.transform.position;
		Host.Step();
		Assert.Equal(1, LevelControl.rescuesOnThisLevel);
	}

	[Fact]
	public void RescuesChainFromAFreeSidekickThroughAFreedPrisoner()
	{
		Sidekick first = null, second = null;
		Host.BuildScene(() =>
		{
			Kit.Camera();
			// The player starts off the row at (-3, 2), while the free sidekick and both prisoners
			// lie on y = 0 at x 0, 1.5 and 4.
			Kit.Player(new Vector3(-3f, 2f, 0f));
			Make(Vector3.zero);
			first = Make(new Vector3(1.5f, 0f, 0f), prisoner: true);
			second = Make(new Vector3(4f, 0f, 0f), prisoner: true);
		});
		Host.SetAxis("Horizontal", 1f);
		Host.StepSeconds(0.2f);
		// After 0.2 s only the first prisoner has moved to layer 11; the second, 4 units out, is
		// still on 18.
		Assert.Equal(11, first.gameObject.layer);
		Assert.Equal(18, second.gameObject.layer);

		// Once free, the first prisoner walks with the stick into the second, 0.1 s before the
		// free sidekick behind it would.
		Host.StepSeconds(0.3f);
		Assert.Equal(11, second.gameObject.layer);
		Assert.Equal(2, LevelControl.rescuesOnThisLevel);
	}

	[Fact]
	public void SidekickLeftBehindAWallWalksThePathAroundItToThePlayer()
	{
		Player player = null;
		Sidekick sidekick = null;
		Host.BuildScene(() =>
		{
			// The map, both positions and the walk check all come from PathfinderTests, so this
			// test shares its wall layout and expectations.
			PathfinderTests.Map(PathfinderTests.Wall);
			Kit.Camera();
			player = Kit.Player(PathfinderTests.BeyondWall);
			sidekick = Make(PathfinderTests.BehindWall);
		});
		PathfinderTests.AssertWalksAroundTheWall(sidekick.transform, player.transform, sidekick.navigatingToPlayerSpeed);
	}

	[Fact]
	public void SidekickWithNoRouteToThePlayerOrInAWallTeleports()
	{
		Player player = null;
		Sidekick sidekick = null;
		System.Action<string[]> scene = rows => Host.BuildScene(() =>
		{
			PathfinderTests.Map(rows);
			Kit.Camera();
			player = Kit.Player(PathfinderTests.BeyondWall);
			sidekick = Make(PathfinderTests.BehindWall);
		});
		// Both rows have a # in the same column, and the test expects no route: after a single
		// step the sidekick stands exactly on the player.
		scene(new[] { "...#...", "...#..." });
		Host.Step();
		Assert.Equal(player.transform.position, sidekick.transform.position);

		// On its path round the wall, the sidekick is pushed into the wall: it jumps onto the player.
		scene(PathfinderTests.Wall);
		Host.Step();
		// With a route round the wall, one step leaves it short of the player, so the later jump
		// comes from the move to (14, -6) and not from a missing route.
		Assert.NotEqual(player.transform.position, sidekick.transform.position);
		sidekick.transform.position = new Vector3(14f, -6f, 0f);
		Host.Step();
		Assert.Equal(player.transform.position, sidekick.transform.position);
	}

	[Fact]
	public void StickInterruptsNavigationOnlyNearThePlayer()
	{
		Player player = null;
		Sidekick sidekick = null;
		Host.BuildScene(() =>
		{
			PathfinderTests.Map("......", "......", "......", "......", "......", "......");
			Kit.Camera();
			player = Kit.Player(new Vector3(16f, -10f, 0f));
			sidekick = Make(new Vector3(6f, -10f, 0f));
		});
		// The player walks left towards the sidekick, which heads right along its path regardless.
		Host.SetAxis("Horizontal", -1f);
		Host.Step(10);
		// Ten frames in, the sidekick still moves right at full speed along its path, although the
		// stick points left.
		Assert.Equal(new Vector3(5f, 0f, 0f), sidekick.rigidbody.velocity);

		// They close at 10 units/s from 10 apart: within 3 after 0.7 s, the waypoint still 6 away.
		Host.StepSeconds(0.8f);
		Assert.Equal(new Vector3(-5f, 0f, 0f), sidekick.rigidbody.velocity);
		Assert.True(Vector3.Distance(sidekick.transform.position, player.transform.position) <= 3f);
	}

	[Fact]
	public void SidekickHurtFlashesShrinksItsMeterAndDies()
	{
		Sidekick sidekick = BesideThePlayer();
		SpriteRenderer body = sidekick.GetComponentsInChildren<SpriteRenderer>()[0];
		GameObject meter = Part(sidekick, "healthMeterGameObject");

		// One point of damage from 4 HP leaves 3, and the meter's x scale matches 3 / 4 = 0.75,
		// with y and z kept at 1.
		sidekick.TakeDamage(sidekick.transform.position, Vector3.right, 1);
		Host.Step();
		Assert.Equal(3, sidekick.HP);
		Assert.Equal(new Vector3(0.75f, 1f, 1f), meter.transform.localScale);
		Assert.True(sidekick.GetComponent<AudioSource>().isPlaying);
		Assert.Equal(Color.red, body.color);
		Assert.NotNull(GameObject.Find("Blood(Clone)"));

		// Five more points take HP from 3 below zero; after a step the sidekick is destroyed,
		// which Unity's overloaded equality reports as == null.
		sidekick.TakeDamage(sidekick.transform.position, Vector3.right, 5);
		Host.Step();
		Assert.True(sidekick == null);
		Assert.NotNull(GameObject.Find("SidekickDeath(Clone)"));
		// The body sprite is detached, given a Rigidbody and left red, so it outlives the
		// destroyed sidekick as a loose piece.
		Assert.Null(body.transform.parent);
		Assert.NotNull(body.GetComponent<Rigidbody>());
		Assert.Equal(Color.red, body.color);
	}

	[Fact]
	public void SidekickIgnoresDamageWhilstThePlayerIsInvincibleOrTheLevelIsComplete()
	{
		Sidekick sidekick = BesideThePlayer();
		// Each flag is set around a single hit, so each TakeDamage call tests one guard on its
		// own: with either flag set, HP stays at 4 and no Blood clone appears.
		Player.invincibilityEnabled = true;
		sidekick.TakeDamage(sidekick.transform.position, Vector3.right, 1);
		Player.invincibilityEnabled = false;
		LevelControl.isLevelComplete = true;
		sidekick.TakeDamage(sidekick.transform.position, Vector3.right, 1);
		Assert.Equal(4, sidekick.HP);
		Assert.Null(GameObject.Find("Blood(Clone)"));
	}
}
