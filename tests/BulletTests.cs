/*
 * Checks the game's bullet scripts by driving scenes frame by frame: hits on enemies, sandbags and
 * the player, the effects they leave, and shots going back to pools. Each test builds its scene in
 * Host.BuildScene, feeds mouse and axis input through Host, and advances time with Step or
 * StepSeconds. Private health is read through Host.Get. The first test's 20 units a second and 0.4
 * units per Step put one Step at 0.02 s. Every test ends with NoErrors, which fails on any logged
 * error.
 */
using PathologicalGames;
using UnityEngine;
using Xunit;

public class BulletTests : GameTest
{
	/// <summary>
	/// Reads private health by field name. Enemies from Kit.Enemy start at 2 unless hp is given, as
	/// the asserts on untouched enemies show.
	/// </summary>
	static int Hp(GenericEnemy enemy) { return Host.Get<int>(enemy, "_hp"); }

	static Bullet Placed(Bullet prefab, Vector3 at) { return (Bullet)Object.Instantiate(prefab, at, Quaternion.identity); }

	/// <summary>
	/// Debug.LogError lines carry the "Error: " prefix in Host.Logs, so this fails if any script
	/// logged an error during the test.
	/// </summary>
	static void NoErrors() { Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Error: ")); }

	static GameObject[] Shots() { return GameObject.FindGameObjectsWithTag("Shot"); }

	/// <summary>
	/// Tagging the prefab makes every copy carry "Shot", so Shots counts the pellets fired from it.
	/// </summary>
	static Bullet Pellet()
	{
		Bullet pellet = Kit.BulletPrefab("Pellet");
		pellet.tag = "Shot";
		return pellet;
	}

	/// <summary>
	/// Shot i must be rotated step * (i + 1) degrees about z, in the order the array lists them.
	/// With step 72 the five read 72, 144, 216, 288 and 360, so the first is already one step
	/// round.
	/// </summary>
	static void AssertFanned(GameObject[] shots, float step)
	{
		for (int i = 0; i < shots.Length; i++) Assert.True(Quaternion.Angle(shots[i].transform.rotation, Quaternion.Euler(0f, 0f, step * (i + 1))) < 0.01f);
	}

	[Fact]
	public void PlayerShotFliesHitsTheEnemyLeavesAWallEffectAndGoesBackToThePool()
	{
		Bullet prefab = Kit.With(Kit.BulletPrefab("Bullet", pooled: true), "hitWallFxPrefab", Kit.Prefab("WallHit"));
		GenericEnemy enemy = null, tough = null;
		Host.BuildScene(() =>
		{
			Kit.Camera();
			Kit.Pool(prefab.gameObject);
			Kit.With(Kit.Player(Vector3.zero), "bulletPrefab", prefab);
			enemy = Kit.Enemy(new Vector3(0f, 4f, 0f));
			tough = Kit.Enemy(new Vector3(5f, 4f, 0f), hp: 5);
		});
		// x 512 is the middle of the 1024-wide screen and y 700 is high on it; the shot then flies
		// straight up the y axis.
		Host.SetMousePosition(new Vector3(512f, 700f, 0f));
		Host.SetMouseButton(0, true);
		Host.Step();
		Host.SetMouseButton(0, false);
		Transform shot = GameObject.Find("Bullet(Clone)").transform;
		// Spawned half a unit out along the aim; 20 units/s over a 0.02 s Step adds 0.4.
		Assert.Equal(new Vector3(0f, 0.5f, 0f), shot.position);
		Host.Step();
		Assert.Equal(new Vector3(0f, 0.9f, 0f), shot.position);

		// 20 units/s: seven more steps bring the ray from 3.3 to the enemy's edge at 3.5.
		Host.Step(7);
		Assert.Equal(1, Hp(enemy));
		Assert.False(shot.gameObject.activeSelf);
		// The effect sits where the shot was when its ray met the enemy, y 3.3, pulled to z -1,
		// and the pooled shot is deactivated rather than destroyed.
		Assert.Equal(new Vector3(0f, 3.3f, -1f), GameObject.Find("WallHit(Clone)").transform.position);

		// Half a second later a new click fires again, and Assert.Same shows the pool handing back
		// the same shot, not a new copy.
		Host.StepSeconds(0.5f);
		Host.SetMouseButton(0, true);
		Host.Step();
		Assert.Same(shot, GameObject.Find("Bullet(Clone)").transform);
		Assert.InRange(shot.position.y, 0.5f, 0.9f);

		// One that survives enemy hits flies on through the enemy, hitting it once.
		Bullet pierce = Placed(Kit.With(Kit.BulletPrefab("Pierce"), "bulletSurvivesEnemyHit", true), new Vector3(5f, 3f, 0f));
		// Ten Steps carry it 4 units from y 3, through the enemy at y 4. The enemy loses one of
		// its 5 hp, not one per frame of contact.
		Host.Step(10);
		Assert.Equal(4, Hp(tough));
		Assert.True(pierce.transform.position.y > 4.5f);
		NoErrors();
	}

	[Fact]
	public void GrenadeBlastsOnItsTimerHurtsWhatIsInRangeSetsOffMinesAndIsResetForReuse()
	{
		Bullet grenade = Kit.With(Kit.BulletPrefab("Grenade", true, 0f), "isGrenade", true, "grenadeExplodeAnimPrefab", Kit.Prefab("Blast"));
		// A radius-2 trigger with a Rigidbody reaches both the enemy at 1.5 and the mine at -1.5,
		// and its contacts get reported.
		grenade.GetComponent<SphereCollider>().radius = 2f;
		grenade.collider.isTrigger = true;
		grenade.gameObject.AddComponent<Rigidbody>();
		Bullet mine = Kit.With(Kit.BulletPrefab("Mine", false, 0f), "isLandMine", true, "canLandMineExplodeFromGrenade", true,
			"landMineExplodeAnimPrefab", Kit.Prefab("MineBlast"));
		GenericEnemy enemy = null;
		Host.BuildScene(() =>
		{
			Kit.Pool(grenade.gameObject);
			enemy = Kit.Enemy(new Vector3(1.5f, 0f, 0f));
			Placed(mine, new Vector3(-1.5f, 0f, 0f));
		});
		Transform thrown = PoolManager.Pools["Projectiles"].Spawn(grenade.transform, Vector3.zero, Quaternion.identity);
		// The grenade goes off after 0.9 s and by 1.1 s; until then its collider stays off and
		// nobody is hurt.
		Host.StepSeconds(0.9f);
		Assert.False(thrown.collider.enabled);
		Assert.Null(GameObject.Find("Blast(Clone)"));
		Assert.Equal(2, Hp(enemy));

		Host.StepSeconds(0.2f);
		Assert.NotNull(GameObject.Find("Blast(Clone)"));
		Assert.Equal(1, Hp(enemy));
		// The mine at -1.5 is set off by the blast because canLandMineExplodeFromGrenade is set.
		// It is destroyed and leaves its own effect.
		Assert.Null(GameObject.Find("Mine(Clone)"));
		Assert.NotNull(GameObject.Find("MineBlast(Clone)"));
		Assert.False(thrown.gameObject.activeSelf);

		// Spawning again hands back the same transform. Half a second later it is live with its
		// collider off once more, as before its first blast.
		Assert.Same(thrown, PoolManager.Pools["Projectiles"].Spawn(grenade.transform, Vector3.zero, Quaternion.identity));
		Host.StepSeconds(0.5f);
		Assert.True(thrown.gameObject.activeSelf);
		Assert.False(thrown.collider.enabled);
		NoErrors();
	}

	[Fact]
	public void BulletsHurtThePlayerByTriggerOrMineButEnemiesSetOffMinesOnlyWhenAllowed()
	{
		// layerMask 0 makes any Physics.Raycast with it skip every collider, so the flame reaches
		// the player only as a trigger.
		Bullet flame = Kit.With(Kit.BulletPrefab("Flame"), "doDamageToPlayer", true, "layerMask", (LayerMask)0);
		flame.collider.isTrigger = true;
		Bullet mine = Kit.With(Kit.BulletPrefab("Mine", false, 0f), "isLandMine", true, "doDamageToPlayer", true,
			"landMineExplodeAnimPrefab", Kit.Prefab("MineBlast"));
		Player player = null;
		GenericEnemy enemy = null;
		Bullet underEnemy = null, free = null;
		Host.BuildScene(() =>
		{
			Kit.Camera();
			player = Kit.Player(Vector3.zero);
			enemy = Kit.Enemy(new Vector3(4f, 0f, 0f));
			underEnemy = Placed(mine, new Vector3(4f, 0f, 0f));
			free = Placed(mine, new Vector3(-4f, 0f, 0f));
			Placed(flame, new Vector3(0f, -3f, 0f));
		});
		// The flame crosses the player in about half a second and hurts once.
		Host.StepSeconds(0.6f);
		Assert.Equal(2, player.HP);
		Assert.True(underEnemy);
		Assert.Equal(2, Hp(enemy));

		// The enemy standing on its mine has not set it off, but the player stepping onto the free
		// one does, losing 1 HP in one Step.
		player.transform.position = new Vector3(-4f, 0f, 0f);
		Host.Step();
		Assert.Equal(1, player.HP);
		Assert.False(free);
		Assert.NotNull(GameObject.Find("MineBlast(Clone)"));
		Assert.True(underEnemy);
		NoErrors();
	}

	[Fact]
	public void LightningHurtsTheEnemiesItTouchesASandbagInPlaceOfAnEnemy()
	{
		Bullet lightning = Kit.With(Kit.BulletPrefab("Lightning", false, 0f), "isLightning", true);
		GenericEnemy enemy = null;
		Sandbag[] sandbags = new Sandbag[2];
		Host.BuildScene(() =>
		{
			enemy = Kit.Enemy(new Vector3(3f, 0f, 0f));
			Placed(lightning, new Vector3(3f, 0.5f, 0f));
			// One tagged as an enemy, one as a prop.
			for (int i = 0; i < 2; i++)
			{
				GameObject bag = new GameObject("Sandbag");
				bag.tag = i == 0 ? "Enemy" : "Prop";
				bag.transform.position = new Vector3(-3f, 3f * i, 0f);
				// The Rigidbody lets the bag's collider pair with the lightning's, since pairs
				// with no body are skipped.
				bag.AddComponent<Rigidbody>();
				bag.AddComponent<SphereCollider>();
				sandbags[i] = Kit.With(bag.AddComponent<Sandbag>(), "startingHP", 2, "bloodPrefab", Kit.Prefab("Blood"));
				Placed(lightning, new Vector3(-3f, 3f * i + 0.5f, 0f));
			}
		});
		// Three Steps are enough: each target ends one below its starting 2, whether it is tagged
		// Enemy or Prop.
		Host.Step(3);
		Assert.Equal(1, Hp(enemy));
		Assert.All(sandbags, bag => Assert.Equal(1, Host.Get<int>(bag, "_hp")));
		NoErrors();
	}

	[Fact]
	public void ShurikensSpawnFiveAroundThePlayerFollowItAndHurtEnemiesTheyTouch()
	{
		Player player = null;
		GenericEnemy enemy = null;
		Shurikens shurikens = null;
		Host.BuildScene(() =>
		{
			Kit.Camera();
			player = Kit.Player(Vector3.zero);
			enemy = Kit.Enemy(new Vector3(3f, 0f, 0f));
			GameObject go = new GameObject("Shurikens");
			go.AddComponent<SphereCollider>();
			shurikens = Kit.With(go.AddComponent<Shurikens>(), "centerPoint", Kit.Child(go, "Center").transform,
				"shurikenPrefab", Kit.Prefab("Shuriken", "Shot").transform);
		});
		// Shurikens appear one at a time: one after the first Step, five within 0.3 s, spaced 72
		// degrees, a fifth of a turn.
		Host.Step();
		Assert.Single(Shots());
		Host.StepSeconds(0.3f);
		Assert.Equal(5, Shots().Length);
		AssertFanned(Shots(), 72f);

		player.transform.position = new Vector3(2.5f, 0f, 0f);
		Host.Step(2);
		// Two Steps after the player moves, the ring sits on it, and the enemy at 3, half a unit
		// away, is hit once.
		Assert.Equal(player.transform.position, shurikens.transform.position);
		Assert.Equal(1, Hp(enemy));
		NoErrors();
	}

	[Fact]
	public void TouchDamagersHitWhatTheirRayOrColliderMeets()
	{
		// A mask of -1 has every bit set, so its ray tests colliders on any layer.
		BulletUsedForTouchDamage touch = Kit.Prefab("Touch").AddComponent<BulletUsedForTouchDamage>();
		Kit.With(touch, "layerMask", (LayerMask)(-1));
		BulletUsedForTouchDamage aimed = null, wide = null;
		GenericEnemy ahead = null, beside = null;
		Host.BuildScene(() =>
		{
			Kit.Camera();
			Player player = Kit.Player(Vector3.zero);
			// On the player's body, so its collider pairs with enemies but not with the player.
			GameObject damager = Kit.Child(player.gameObject, "Damager");
			damager.AddComponent<SphereCollider>().radius = 1.5f;
			damager.AddComponent<ColliderEnemyDamager>();
			// A wall in its reach is touched too, and takes nothing.
			GameObject wall = new GameObject("Wall");
			wall.transform.position = new Vector3(0f, -1.8f, 0f);
			wall.AddComponent<BoxCollider>();
			ahead = Kit.Enemy(new Vector3(-6f, 9.5f, 0f));
			beside = Kit.Enemy(new Vector3(3f, 0f, 0f));
			aimed = (BulletUsedForTouchDamage)Object.Instantiate(touch, new Vector3(-6f, 0f, 0f), Quaternion.identity);
			wide = (BulletUsedForTouchDamage)Object.Instantiate(touch, new Vector3(6f, 0f, 0f), Quaternion.identity);
		});
		// The ray reaches 10 units each frame, whatever the speed.
		Host.Step();
		Assert.Equal(1, Hp(ahead));
		Assert.False(aimed);
		// wide met nothing, so it moved the full 10 units up and survives; aimed, at -6, reached
		// the enemy 9.5 above and was destroyed.
		Assert.Equal(new Vector3(6f, 10f, 0f), wide.transform.position);

		// Walking right, the damager's edge meets the enemy after a unit; staying in contact hurts no more.
		Host.SetAxis("Horizontal", 1f);
		Host.StepSeconds(0.3f);
		Host.SetAxis("Horizontal", 0f);
		Host.StepSeconds(0.5f);
		Assert.Equal(1, Hp(beside));
		NoErrors();
	}

	[Fact]
	public void ArmorShardFiresOnClickAtItsRateAndBreaksUnderEnemyTouches()
	{
		ArmorShardDamager shard = null;
		GenericEnemy enemy = null;
		Host.BuildScene(() =>
		{
			GameObject go = new GameObject("Shard");
			go.tag = "ArmorShard";
			go.AddComponent<SphereCollider>();
			shard = Kit.With(go.AddComponent<ArmorShardDamager>(), "HP", 2, "bloodPrefab", Kit.Prefab("ShardBits"),
				"bulletPrefab", Pellet(), "bulletSpawnPoint", go.transform);
			enemy = Kit.With(Kit.Enemy(new Vector3(3f, 0f, 0f), hp: 3), "damageInterval", 0f);
		});
		Host.SetMouseButton(0, true);
		Host.StepSeconds(0.4f);
		Assert.Single(Shots());
		Host.StepSeconds(0.2f);
		Assert.Equal(2, Shots().Length);
		Host.SetMouseButton(0, false);

		enemy.transform.position = new Vector3(1f, 0f, 0f);
		Host.Step();
		Assert.Equal(1, shard.HP);
		Assert.NotNull(GameObject.Find("ShardBits(Clone)"));
		Assert.Equal(2, Hp(enemy));

		// Moving away and back ends the contact and starts a new one, so the second touch counts
		// and takes the shard's last HP.
		enemy.transform.position = new Vector3(3f, 0f, 0f);
		Host.Step();
		enemy.transform.position = new Vector3(1f, 0f, 0f);
		Host.Step();
		Assert.False(shard);
		Assert.Equal(1, Hp(enemy));
		NoErrors();
	}

	[Fact]
	public void ShotgunBurstExplodesFiresAllItsPelletsFannedOverItsRadiusAndGoes()
	{
		GameObject burst = Kit.Prefab("Burst");
		Kit.With(burst.AddComponent<FireShrapnel>(), "muzzle", Kit.Child(burst, "Muzzle").transform, "multiShotRadius", 90f,
			"bulletPrefab", Pellet(), "explodePrefab", Kit.Prefab("Boom"), "speakSFX", new[] { new AudioClip() });
		GameObject fired = (GameObject)Object.Instantiate(burst, new Vector3(2f, 1f, 0f), Quaternion.identity);
		Host.Step();
		Assert.NotNull(GameObject.Find("Boom(Clone)"));
		Assert.Equal(8, Shots().Length);
		// 90 degrees over 8 pellets: 11.25 apart, the first already turned once.
		AssertFanned(Shots(), 11.25f);
		// The single speakSFX clip is played at a point once per pellet, eight in all.
		Assert.Equal(8, Host.ClipsPlayedAtPoint.Count);
		Assert.False(fired);
		NoErrors();
	}

	[Fact]
	public void DelayedBurstFiresOnePelletEachDelayAndGoesOnlyAfterTheLast()
	{
		GameObject boom = Kit.Prefab("Boom");
		GameObject burst = Kit.Prefab("Burst");
		Kit.With(burst.AddComponent<FireShrapnelDelay>(), "muzzle", Kit.Child(burst, "Muzzle").transform,
			"minBulletsToShoot", 4, "maxBulletsToShoot", 4, "multiShotRadius", 60f, "delayBetweenShots", 0.1f,
			"bulletPrefab", Pellet(), "isExplodePrefabPooled", true, "explodePrefab", boom, "speakSFX", new AudioClip[0]);
		Host.BuildScene(() => Kit.Pool(boom));
		GameObject fired = (GameObject)Object.Instantiate(burst, Vector3.zero, Quaternion.identity);
		// The pooled Boom appears with the first pellet; the rest follow one per 0.1 s delay, and
		// 60 degrees over 4 pellets puts them 15 apart.
		Host.Step();
		Assert.NotNull(GameObject.Find("Boom(Clone)"));
		Assert.Single(Shots());
		Host.StepSeconds(0.1f);
		Assert.Equal(2, Shots().Length);
		Host.StepSeconds(0.2f);
		Assert.Equal(4, Shots().Length);
		AssertFanned(Shots(), 15f);

		// The last pellet's delay still runs before the burst goes.
		Host.StepSeconds(0.08f);
		Assert.True(fired);
		Host.Step();
		Assert.False(fired);
		Assert.Equal(4, Shots().Length);
		NoErrors();
	}
}
