/*
 * Tests GenericEnemy, its Rock, Spider and Ghost variants, sandbags, armor shards and contact
 * damage, all in an arena with a camera and a 5 HP player at the origin. Enemy bullets use speed 0
 * and carry a per-test tag, so shots stay where they are fired and can be counted with
 * FindGameObjectsWithTag. Walls are scaled box colliders placed between enemy and player. Tests
 * advance time through Host and check bullet counts, velocities, colours, spawned prefabs and HP.
 */
using System;
using UnityEngine;
using Xunit;

public class EnemyTests : GameTest
{
	static Vector3 V(float x, float y) { return new Vector3(x, y, 0f); }

	// The player at the origin; build adds the rest.
	static Player Arena(Action build)
	{
		Player player = null;
		Host.BuildScene(() =>
		{
			Kit.Camera();
			player = Kit.Player(Vector3.zero, 5);
			// build runs inside the same scene build, after the camera and the player exist.
			build();
		});
		return player;
	}

	// A bullet that stays where it is fired.
	static Bullet Shot(string tag)
	{
		Bullet bullet = Kit.BulletPrefab(tag, speed: 0f);
		// Kit.Prefab leaves the prefab Untagged, so the tag is set here to let All(tag) find the
		// fired clones.
		bullet.gameObject.tag = tag;
		return bullet;
	}

	static GameObject[] All(string tag) { return GameObject.FindGameObjectsWithTag(tag); }

	/// <summary>
	/// Limits enemy sight to 4 units; the field name is matched by Host.Set exactly as the script
	/// spells it.
	/// </summary>
	static readonly object[] SeesOnly4 = { "enemyVisionLimitedToDistanceOfPlayer", true, "maxDisatanceEnemyCanSeePlayer", 4f };

	static GenericEnemy Armed(Vector3 at, string shot, params object[] fields)
	{
		// Turns on shooting with a large turn rate and a tagged static bullet; the extra fields
		// are applied afterwards, so they can override these.
		return Kit.With(Kit.With(Kit.Enemy(at), "shoots", true, "turnRate", 9000f, "bulletPrefab", Shot(shot)), fields);
	}

	static void Wall(float x, float y, float width = 1f, float height = 3f)
	{
		GameObject wall = new GameObject("Wall");
		wall.transform.position = V(x, y);
		wall.transform.localScale = new Vector3(width, height, 1f);
		// The collider takes its size from localScale, so a 1 × 3 wall blocks the line between
		// enemy and player.
		wall.AddComponent<BoxCollider>();
	}

	// A player's bullet fired up from 0.3 units short of the target's collider: it hits this frame.
	static void ShootUpAt(Component target)
	{
		// Spawning 0.8 below the target puts the bullet 0.5 (the sphere radius) plus 0.3 short of
		// the collider; at the default speed of 20 it reaches the collider within the next step.
		UnityEngine.Object.Instantiate(Kit.BulletPrefab("Shot"), target.transform.position - V(0f, 0.8f), Quaternion.identity);
		Host.Step();
	}

	static GameObject Body(string tag, Vector3 at)
	{
		GameObject go = new GameObject(tag);
		go.tag = tag;
		go.transform.position = at;
		go.AddComponent<Rigidbody>();
		go.AddComponent<SphereCollider>();
		return go;
	}

	/// <summary>
	/// Builds a critter of the given type with an Animator, an AudioSource and spit, blood and
	/// death prefabs; damage tests find the death prefab's clones by the "Splat" tag.
	/// </summary>
	static MonoBehaviour Critter(Type kind, Vector3 at)
	{
		GameObject go = Body("Enemy", at);
		go.AddComponent<Animator>();
		go.AddComponent<AudioSource>();
		return Kit.With((MonoBehaviour)go.AddComponent(kind), "bulletPrefab", Shot("Spit"), "bloodPrefab", Kit.Prefab("Blood", "Blood"),
			"deathPrefab", Kit.Prefab("Splat", "Splat"), "turnRate", 9000f);
	}

	static SpriteRenderer Part(Component of, string tag = "Untagged")
	{
		// A child sprite whose tag is set through Kit.With, so death code can treat tagged parts
		// differently.
		return Kit.With(Kit.Child(of.gameObject, "Part"), "tag", tag).AddComponent<SpriteRenderer>();
	}

	static Sandbag Bag(Vector3 at)
	{
		GameObject go = Body("Prop", at);
		go.AddComponent<SpriteRenderer>();
		// The blood prefab is tagged "Blood" and the death prefab "Dust", so the asserts can count
		// them.
		return Kit.With(go.AddComponent<Sandbag>(), "bloodPrefab", Kit.Prefab("Blood", "Blood"), "deathPrefab", Kit.Prefab("Dust", "Dust"));
	}

	[Fact]
	public void EnemyTurnsToThePlayerAndFiresOneBulletAfterEachPause()
	{
		Arena(() => Armed(V(5f, 0f), "Bolt"));
		// 0.26 s facing the player, the shot; then 0.5 s pause, a frame and 0.26 s more: 1.06 s.
		Host.StepSeconds(0.3f);
		// Fired from x = 5 at the player on the origin, the bullet's up must point along −x.
		Assert.True(Assert.Single(All("Bolt")).transform.up == -Vector3.right);
		Host.StepSeconds(0.7f);
		// At 1.0 s the second shot, due at 1.06 s, has not come yet; by 1.1 s it has.
		Assert.Single(All("Bolt"));
		Host.StepSeconds(0.1f);
		Assert.Equal(2, All("Bolt").Length);
	}

	[Fact]
	public void MultishotFansItsBulletsRoundTheMuzzle()
	{
		Arena(() =>
		{
			GenericEnemy enemy = Armed(V(0f, -5f), "Bolt");
			// Three bullets over a 90° spread, fired together because the delay is off, from a
			// muzzle child.
			Kit.With(enemy, "bulletsToShoot", 3, "multiShotRadius", 90f, "useMultiShotDelay", false,
				"muzzle", Kit.Child(enemy.gameObject, "Muzzle").transform, "speakSFX", new AudioClip[0]);
		});
		Host.StepSeconds(0.3f);
		GameObject[] shots = All("Bolt");
		Assert.Equal(3, shots.Length);
		// Each bullet i is expected at 30 × (i + 1) degrees: 30, 60 and 90.
		for (int i = 0; i < 3; i++) Assert.True(Quaternion.Angle(shots[i].transform.rotation, Quaternion.Euler(0f, 0f, 30f * (i + 1))) < 0.01f);
	}

	[Fact]
	public void PlayerGunFiresFromTheProjectilesPoolAtItsOwnRate()
	{
		Transform pool = null;
		Arena(() =>
		{
			Bullet round = Shot("Round");
			// Kit.Pool names the pool "Projectiles", the pool the enemy's gun draws from.
			pool = Kit.Pool(round.gameObject).transform;
			GenericEnemy enemy = Armed(V(0f, -5f), "Bolt");
			enemy.gameObject.AddComponent<Animator>();
			Kit.With(enemy, "enemyFiresPlayerWeapon", true, "weaponType", WeaponType.Gun, "isBulletPrefabsPooled", true, "gunBulletPrefab", round,
				"gunFireSFX", enemy.gameObject.AddComponent<AudioSource>(), "gunFireRate", 0.2f, "bulletSpawnPoint", Kit.Child(enemy.gameObject, "Barrel").transform);
		});
		Host.StepSeconds(0.3f);
		// A pooled round is parented under the pool's transform rather than left at the scene
		// root.
		Assert.Same(pool, Assert.Single(All("Round")).transform.parent);
		// Its 0.2 s replaces the 0.5 s pause: the next shot comes at 0.76 s, not 1.06 s.
		Host.StepSeconds(0.6f);
		Assert.Equal(2, All("Round").Length);
	}

	[Fact]
	public void AWallOrTheDistanceLimitHidesThePlayerAndRockSpiderAndGhostStandStill()
	{
		MonoBehaviour rock = null, spider = null, ghost = null;
		Arena(() =>
		{
			// Each enemy below sits behind a wall or outside its 4 unit sight, except Near at 3
			// units.
			Armed(V(5f, 0f), "Walled");
			Wall(2.5f, 0f);
			Armed(V(0f, 5f), "Far", SeesOnly4);
			Armed(V(-3f, 0f), "Near", SeesOnly4);
			rock = Critter(typeof(Rock), V(0f, -5f));
			Wall(0f, -2.5f, 3f, 1f);
			spider = Critter(typeof(Spider), V(5f, 5f));
			Wall(2.5f, 2.5f, 1f, 1f);
			ghost = Critter(typeof(Ghost), V(-5f, -5f));
			Wall(-2.5f, -2.5f, 1f, 1f);
		});
		Host.StepSeconds(1.5f);
		Assert.Empty(All("Walled"));
		Assert.Empty(All("Far"));
		// Near is the only one that sees the player: after 1.5 s it has fired at 0.26 s and 1.06
		// s.
		Assert.Equal(2, All("Near").Length);
		// The three critters each have a wall between them and the player, so none move or spit.
		Assert.True(rock.rigidbody.velocity == Vector3.zero && spider.rigidbody.velocity == Vector3.zero && ghost.rigidbody.velocity == Vector3.zero);
		Assert.Empty(All("Spit"));
	}

	[Fact]
	public void AggressiveEnemyClosesInAndADefensiveOneBacksOffIntoAWallThatStopsIt()
	{
		GenericEnemy aggressive = null, defensive = null;
		Arena(() =>
		{
			// mode names the behaviour flag to set to true; equal speed bounds fix the move speed
			// at 4.
			Func<Vector3, string, GenericEnemy> mover = (at, mode) => Kit.With(Kit.Enemy(at), mode, true, "isEnemyStationary", false,
				"minMoveSpeed", 4f, "maxMoveSpeed", 4f, "timeMoveBetweenShotsMin", 1f, "timeMoveBetweenShotsMax", 1f);
			aggressive = mover(V(5f, 0f), "isEnemyAggressive");
			defensive = mover(V(0f, 5f), "isEnemyDefensive");
			// 0.75 behind it, within wallStopDistance.
			Wall(0f, 6f, 4f, 0.5f);
		});
		Host.Step();
		// At most a unit of jitter on the 5 unit offset.
		Assert.Equal(4f, aggressive.rigidbody.velocity.magnitude, 3);
		Assert.True(Vector3.Dot(aggressive.rigidbody.velocity.normalized, -Vector3.right) > 0.97f);
		// The defensive enemy would back away in +y, but the wall behind it keeps its velocity at
		// zero.
		Assert.True(defensive.rigidbody.velocity == Vector3.zero);
	}

	[Fact]
	public void ShotEnemyBleedsFlashesRedAndDiesIntoItsDeathEffect()
	{
		GenericEnemy enemy = null;
		GameObject meter = null;
		Arena(() =>
		{
			enemy = Kit.Enemy(V(0f, 5f));
			meter = Kit.Child(enemy.gameObject, "Meter");
			Kit.With(enemy, "bloodPrefab", Kit.Prefab("Blood", "Blood"), "deathPrefab", Kit.Prefab("Boom", "Boom"),
				"showHealthMeter", true, "healthMeterGameObject", meter, "addToKillTotalOnDeath", true);
		});
		// A first frame lets the scene start before the shot is fired.
		Host.Step();
		ShootUpAt(enemy);
		Assert.Single(All("Blood"));
		Assert.Equal(Color.red, enemy.GetComponent<SpriteRenderer>().color);
		Host.StepSeconds(0.1f);
		Assert.Equal(Color.white, enemy.GetComponent<SpriteRenderer>().color);
		// One hit from the default 2 HP leaves half health, so the meter's x scale is 0.5.
		Assert.Equal(0.5f, meter.transform.localScale.x);

		// The shot lands in the frame of the killing hit: it dies once.
		enemy.TakeDamage(enemy.transform.position, Vector3.up, 1);
		ShootUpAt(enemy);
		Assert.True(enemy == null);
		Assert.Single(All("Boom"));
		// killsOnThisLevel is a static that GameTest restores, so one kill reads as 1.
		Assert.Equal(1, LevelControl.killsOnThisLevel);
	}

	[Fact]
	public void AHitOrAnAlarmZoneLetsAnArmedEnemySeeThroughWallsAndTwiceAsFar()
	{
		GenericEnemy hit = null, zoned = null;
		Arena(() =>
		{
			hit = Armed(V(5f, 0f), "Hit", SeesOnly4);
			Wall(2.5f, 0f);
			zoned = Armed(V(-5f, 0f), "Zoned");
			Wall(-2.5f, 0f);
		});
		Host.StepSeconds(0.5f);
		Assert.Empty(All("Hit"));
		Assert.Empty(All("Zoned"));

		// A hit with zero direction is enough to unlock sight for this enemy in the next half
		// second.
		hit.TakeDamage(hit.transform.position, Vector3.zero, 1);
		// A trigger sphere tagged Alarm is placed on the zoned enemy.
		Body("Alarm", zoned.transform.position).GetComponent<SphereCollider>().isTrigger = true;
		Host.StepSeconds(0.5f);
		Assert.Single(All("Hit"));
		Assert.Single(All("Zoned"));
	}

	[Fact]
	public void DropsComeOnTimeAndOnDeathAndRedBodyPartsAreLeftBehind()
	{
		GenericEnemy enemy = null;
		SpriteRenderer arm = null, head = null, gun = null, shadow = null;
		Arena(() =>
		{
			// The timed drop comes after 1 s and the death drop has a 100 chance; both prefabs are
			// tagged Loot.
			enemy = Kit.With(Kit.Enemy(V(0f, 5f)), "dropItemAfterSomeTime", true, "secondsItemInSeconds", 1f,
				"dropItemAfterSomeTimePrefab", Kit.Prefab("Coin", "Loot"), "dropItemOnDeath", true, "chanceToDropItemOnDeath", 100,
				"dropItemOnDeathPrefab", Kit.Prefab("Chest", "Loot"), "leaveDeadBodyBehind", true);
			arm = Part(enemy);
			head = Part(enemy, "BlownOffHead");
			gun = Part(enemy, "DestroyThisBodyPartOnDeath");
			shadow = Part(enemy);
			shadow.gameObject.AddComponent<Shadow>();
		});
		Host.StepSeconds(0.9f);
		Assert.Empty(All("Loot"));
		// Once only, as repeatDropingItem is off.
		Host.StepSeconds(2f);
		Assert.Single(All("Loot"));

		// Two damage takes the default 2 HP to zero.
		enemy.TakeDamage(enemy.transform.position, Vector3.right, 2);
		Host.Step();
		Assert.Equal(2, All("Loot").Length);
		// The DestroyThisBodyPartOnDeath part and the Shadow part go with the enemy; the plain arm
		// is detached, given a velocity and tinted red, while the BlownOffHead part keeps white.
		Assert.True(enemy == null && gun == null && shadow == null);
		Assert.True(arm.transform.parent == null && arm.rigidbody.velocity.magnitude > 0f);
		Assert.Equal(Color.red, arm.color);
		Assert.Equal(Color.white, head.color);
	}

	[Fact]
	public void EnemiesTouchingThePlayerHurtItOncePerInterval()
	{
		Player player = Arena(() =>
		{
			// Each 0.6 from the player and over 1 from each other, so only the player is touched.
			Kit.With(Kit.Enemy(V(0f, 0.6f)), "damageInterval", 0.5f);
			// This spider neither shoots nor moves, so only its contact damage counts.
			Kit.With(Critter(typeof(Spider), V(0.52f, -0.3f)), "shoots", false, "isEnemyStationary", true, "damageInterval", 0.5f);
			Kit.With(Bag(V(-0.52f, -0.3f)), "damageInterval", 0.5f);
		});
		Host.StepSeconds(0.4f);
		Assert.Equal(5, player.HP);
		// Each once, when the contact has lasted over 0.5 s, and not again every frame after.
		Host.StepSeconds(0.3f);
		// Three touchers, one hit each, take the player from 5 to 2 HP.
		Assert.Equal(2, player.HP);
	}

	[Fact]
	public void TouchingEnemyHurtsAnArmorShardAsItComesIntoContact()
	{
		Arena(() => Kit.With(Kit.Enemy(V(-10f, 0f)), "damageInterval", 0.1f));
		// The shard starts 10 units away with 2 HP, well out of contact.
		ArmorShardDamager shard = Kit.With(Body("ArmorShard", V(-20f, 0f)).AddComponent<ArmorShardDamager>(), "HP", 2, "bloodPrefab", Kit.Prefab("Blood"));
		// Stepping past the 0.1 s interval first means the hit on contact is not held back by the
		// timer.
		Host.StepSeconds(0.2f);
		// Moved 0.5 from the enemy, so the two 0.5 radius spheres overlap.
		shard.transform.position = V(-10.5f, 0f);
		Host.Step();
		// The shard loses its first HP on the very first frame of contact.
		Assert.Equal(1, shard.HP);
	}

	[Theory]
	[InlineData(typeof(Rock))]
	[InlineData(typeof(Ghost))]
	[InlineData(typeof(Spider))]
	public void CritterMovesFacesAndShootsAtThePlayerAndDiesAtZeroHP(Type kind)
	{
		MonoBehaviour enemy = null;
		SpriteRenderer leg = null;
		Arena(() =>
		{
			enemy = Critter(kind, V(5f, 0f));
			leg = Part(enemy);
		});
		Host.Step();
		// The critter starts moving at speed 5 in the first frame.
		Assert.Equal(5f, enemy.rigidbody.velocity.magnitude, 3);
		// Up to 1 s on the move, then 0.26 s turning to face the player.
		Host.StepSeconds(1.4f);
		Transform shot = All("Spit")[0].transform;
		// The shot faces from its spawn point toward the player on the origin.
		Assert.True(shot.up == (Vector3.zero - shot.position).normalized);

		((Damageable)enemy).TakeDamage(enemy.transform.position, Vector3.right, 1);
		((Damageable)enemy).TakeDamage(enemy.transform.position, Vector3.right, 1);
		Host.Step();
		Assert.True(enemy == null);
		Assert.Single(All("Splat"));
		// Only the spider scatters its sprites as red loose pieces.
		Assert.Equal(kind == typeof(Spider), leg != null);
		// A loose spider leg must be unparented, red and given a Rigidbody.
		if (leg != null) Assert.True(leg.transform.parent == null && leg.color.Equals(Color.red) && leg.rigidbody != null);
	}

	[Fact]
	public void ShotSandbagBleedsFlashesAndBurstsIntoItsDropAndPartsUnlessIndestructible()
	{
		Sandbag bag = null, tough = null;
		SpriteRenderer part = null;
		Arena(() =>
		{
			bag = Kit.With(Bag(V(0f, 5f)), "dropItemOnDeath", true, "chanceToDropItemOnDeath", 100,
				"dropItemOnDeathPrefab", Kit.Prefab("Chest", "Loot"), "leaveDeadBodyBehind", true);
			part = Part(bag);
			// The indestructible bag is checked through both rounds of shots.
			tough = Kit.With(Bag(V(3f, 5f)), "isIndestructible", true);
		});
		Host.Step();
		ShootUpAt(bag);
		ShootUpAt(tough);
		Assert.Equal(2, All("Blood").Length);
		Assert.Equal(Color.red, part.color);
		// The tough bag still bleeds but is expected to keep its white colour.
		Assert.Equal(Color.white, tough.GetComponent<SpriteRenderer>().color);
		Host.StepSeconds(0.1f);
		Assert.Equal(Color.white, part.color);

		bag.TakeDamage(bag.transform.position, Vector3.up, 1);
		ShootUpAt(bag);
		ShootUpAt(tough);
		Assert.True(bag == null && tough != null);
		Assert.Single(All("Dust"));
		Assert.Single(All("Loot"));
		// The bag's sprite part is detached, red and physical after the bag bursts.
		Assert.True(part.transform.parent == null && part.color.Equals(Color.red) && part.rigidbody != null);
	}
}
