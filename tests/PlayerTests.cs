/*
 * Drives the Player through axis, mouse and button input and through the static power-up fields on
 * Player and Sidekick. Checks cover velocity, aim, firing from pools, damage and death, and timed
 * power-ups running out. The helpers at the end are shared: Keys adds a one-key KeyInventory,
 * EnemyBullet fires an enemy bullet down onto a player at the origin, and Count tallies pool
 * bullets by clone name. Static fields are assigned directly between steps, so where those
 * assignments sit among the Host steps decides from which frame they apply.
 */
using InControl;
using PathologicalGames;
using UnityEngine;
using Xunit;

public class PlayerTests : GameTest
{
	[Fact]
	public void LeftStickSetsVelocityAndSpeedPowerUpMultipliesIt()
	{
		Player player = null;
		Host.BuildScene(() =>
		{
			Kit.Camera();
			player = Kit.Player(Vector3.zero);
		});
		Host.SetAxis("Horizontal", 1f);
		Host.Step();
		// Full axis input gives a base speed of 5 units/s.
		Assert.Equal(new Vector3(5f, 0f, 0f), player.rigidbody.velocity);
		Assert.True(player.GetComponent<Animator>().GetBool(AnimatorPropertyKeys.Moving));

		Player.rapidSpeedEnabled = true;
		Player.adjustableSpeedRate = 2f;
		Player.lengthOfRapidSpeedInSeconds = 10f;
		Host.Step();
		// Trace: base 5 times an adjustableSpeedRate of 2 gives 10.
		Assert.Equal(new Vector3(10f, 0f, 0f), player.rigidbody.velocity);
	}

	[Fact]
	public void ReticuleFollowsTheMouseAndThePlayerFacesIt()
	{
		Player player = null;
		Host.BuildScene(() =>
		{
			Kit.Camera();
			player = Kit.Player(Vector3.zero);
		});
		// Screen 1024x768 and camera size 5 at the origin: 0.8 of the width is x = 4.
		Host.SetMousePosition(new Vector3(1024f * 0.8f, 384f, 0f));
		Host.Step(2);
		// The player's up vector, not its right, is what points at the reticule.
		Assert.True(Vector3.Distance(player.ReticuleTransform.position, new Vector3(4f, 0f, -1f)) < 1e-4f);
		Assert.True(Vector3.Distance(player.transform.up, Vector3.right) < 1e-4f);
		LineRenderer line = player.GetComponentsInChildren<LineRenderer>()[0];
		// The aim line's second point lies at x = 8, twice the reticule's distance of 4.
		Assert.True(Vector3.Distance(line.GetPosition(1), new Vector3(8f, 0f, 0f)) < 1e-3f);

		// Far off, the reticule stops at the smaller viewport side times 1.4: 10 × 1.4 = 14.
		Host.SetMousePosition(new Vector3(1024f * 10f, 384f, 0f));
		Host.Step();
		Assert.True(Vector3.Distance(player.ReticuleTransform.position, new Vector3(14f, 0f, -1f)) < 1e-3f);
	}

	[Fact]
	public void HeldFireSpawnsPooledBulletsAtTheFireRateAndReusesThem()
	{
		Player player = null;
		SpawnPool pool = null;
		CameraController camera = null;
		Host.BuildScene(() =>
		{
			camera = Kit.Camera();
			Bullet bullet = Kit.BulletPrefab("Bullet", pooled: true);
			pool = Kit.Pool(bullet.gameObject);
			player = Kit.With(Kit.Player(Vector3.zero), "bulletPrefab", bullet);
			new GameObject("Wall").AddComponent<BoxCollider>().transform.position = new Vector3(0f, 3.2f, 0f);
		});
		Host.SetMousePosition(new Vector3(512f, 768f, 0f)); // straight above the player
		Host.SetMouseButton(0, true);
		Host.Step();
		Bullet shot = pool.GetComponentsInChildren<Bullet>()[0];
		Assert.True(player.GetComponent<AudioSource>().isPlaying);
		// One shot gives 10 particles; the second shot brings the count to 20.
		Assert.Equal(10, player.GetComponentsInChildren<ParticleSystem>()[0].particleCount);
		Assert.True(player.GetComponent<Animator>().GetBool(AnimatorPropertyKeys.Fire));
		// The gun kicks the camera 0.1 along the player's facing.
		Assert.True(Vector3.Distance(camera.transform.position, new Vector3(0f, 0.1f, -10f)) < 1e-4f);

		// The wall sends the bullet back to the pool; the gun waits 0.5 s between shots.
		Host.StepSeconds(0.46f);
		// The bullet flies up into the wall at y = 3.2 and is inactive again within 0.46 s.
		Assert.False(shot.gameObject.activeSelf);
		Host.StepSeconds(0.1f);
		// By 0.56 s the 0.5 s wait has passed and the same pooled bullet is active again. The
		// pool's single child shows that no new copy was made.
		Assert.True(shot.gameObject.activeSelf);
		Assert.Equal(1, pool.transform.childCount);
		Assert.Equal(20, player.GetComponentsInChildren<ParticleSystem>()[0].particleCount);
	}

	[Fact]
	public void ShotgunsFireThreeAndFivePelletsLightningOneBoltAndRapidFireDividesTheWait()
	{
		SpawnPool pool = null;
		Host.BuildScene(() =>
		{
			Kit.Camera();
			Bullet pellet = Kit.BulletPrefab("Pellet", pooled: true), super = Kit.BulletPrefab("SuperPellet", pooled: true);
			Bullet bolt = Kit.BulletPrefab("Bolt", pooled: true);
			bolt.gameObject.tag = "Bolt";
			pool = Kit.Pool(pellet.gameObject, super.gameObject, bolt.gameObject);
			Kit.With(Kit.Player(Vector3.zero, weapon: WeaponType.Shotgun), "shotgunBulletPrefab", pellet, "superShotgunBulletPrefab", super,
				"lightningBulletPrefab", bolt);
		});
		// With a fire rate of 2, each 0.5 s wait becomes 0.25 s.
		Player.rapidFireEnabled = true;
		Player.adjustableFireRate = 2f;
		Player.lengthOfRapidFireInSeconds = 10f;
		Host.SetMouseButton(0, true);
		Host.Step();
		Assert.Equal(3, Count(pool, "Pellet(Clone)"));

		// Rapid fire halves the 0.5 s wait; by then the weapon is the super shotgun.
		Player.currentWeaponType = WeaponType.SuperShotgun;
		Host.StepSeconds(0.2f);
		Assert.Equal(0, Count(pool, "SuperPellet(Clone)"));
		Host.StepSeconds(0.1f);
		Assert.Equal(1, Count(pool, "SuperPellet(Clone)"));
		// Trace: the first shotgun shot makes 3 Pellet copies. The super shotgun's five then add
		// one SuperPellet and four more Pellet copies, giving 3 + 4.
		Assert.Equal(3 + 4, Count(pool, "Pellet(Clone)"));

		// Lightning fires one pooled bolt a shot.
		Player.currentWeaponType = WeaponType.Lightning;
		// Another 0.25 s, one halved wait, brings the next shot, now a single bolt.
		Host.StepSeconds(0.25f);
		Assert.Single(GameObject.FindGameObjectsWithTag("Bolt"));
		Assert.Equal(1, Count(pool, "Bolt(Clone)"));
	}

	[Fact]
	public void EnemyBulletsHurtThePlayerAndTheLastOneKillsIt()
	{
		Player player = null;
		LevelControl level = null;
		SpriteRenderer arm = null;
		Host.BuildScene(() =>
		{
			Kit.Camera();
			level = Kit.Level(LevelControl.WinConditions.None);
			Keys();
			player = Kit.Player(Vector3.zero, hp: 2);
			// Die gives each sprite a Rigidbody, which Unity refuses beside the player's own.
			Object.Destroy(player.GetComponent<SpriteRenderer>());
			arm = Kit.Child(player.gameObject, "Arm").AddComponent<SpriteRenderer>();
		});
		Host.Step();
		KeyInventory.checkIfPlayerHasKeys(1);
		EnemyBullet();
		Host.Step();
		// Trace: 2 HP minus one bullet leaves 1. The hit brings blood, a sound and a red flash on
		// every sprite, here the arm.
		Assert.Equal(1, player.HP);
		Assert.NotNull(GameObject.Find("Blood(Clone)"));
		Assert.True(player.GetComponent<AudioSource>().isPlaying);
		Assert.Equal(Color.red, arm.color);
		Host.StepSeconds(0.5f); // five flashes of 0.05 s red and 0.033 s white
		Assert.Equal(Color.white, arm.color);

		EnemyBullet();
		Host.Step();
		// The second bullet takes the player to 0 HP and destroys it. The arm is detached, stays
		// red and is given a velocity.
		Assert.True(player == null);
		Assert.NotNull(GameObject.Find("PlayerDeath(Clone)"));
		Assert.Null(arm.transform.parent);
		Assert.Equal(Color.red, arm.color);
		Assert.NotEqual(Vector3.zero, arm.rigidbody.velocity);
		// Once the player dies, no key is active and the first key value reads false.
		Assert.Equal(0, KeyInventory.numOfActiveKeys);
		Assert.False(KeyInventory.myListOfKeyValues[0]);
		Host.StepSeconds(1.1f);
		// The game-over message appears within 1.1 s of the death.
		Assert.Equal("You Died!", Host.Get<TextMesh>(level, "gameOverText").text);
	}

	[Fact]
	public void HitsOnAnInvincibleOrFinishedPlayerAreIgnoredAndADoubleKillDiesOnce()
	{
		Player player = null;
		Host.BuildScene(() =>
		{
			Kit.Camera();
			Kit.Level(LevelControl.WinConditions.None);
			Keys();
			player = Kit.Player(Vector3.zero, hp: 1);
			Object.Destroy(player.GetComponent<SpriteRenderer>());
		});
		Host.Step();
		// Invincibility and a completed level each block damage. Neither hit changes HP or
		// produces blood or sound.
		Player.invincibilityEnabled = true;
		player.TakeDamage(Vector3.zero, Vector3.zero, 1);
		Player.invincibilityEnabled = false;
		LevelControl.isLevelComplete = true;
		player.TakeDamage(Vector3.zero, Vector3.zero, 1);
		Assert.Equal(1, player.HP);
		Assert.Null(GameObject.Find("Blood(Clone)"));
		Assert.False(player.GetComponent<AudioSource>().isPlaying);

		// Two hits in one frame both land on zero HP, but the game ends once.
		LevelControl.isLevelComplete = false;
		player.TakeDamage(Vector3.zero, Vector3.zero, 5);
		player.TakeDamage(Vector3.zero, Vector3.zero, 1);
		Host.StepSeconds(1.1f);
		Assert.Single(Host.ClipsPlayedAtPoint); // the game-over sound
	}

	[Fact]
	public void TimedPowerUpsEndAfterTheirLengthAndReset()
	{
		Player player = null;
		Host.BuildScene(() =>
		{
			Kit.Camera();
			player = Kit.Player(Vector3.zero);
			// An object tagged Damager is expected to be removed when the weapon change ends.
			new GameObject("Shurikens").tag = "Damager";
		});
		Host.Step();
		// All five power-ups last 1 s. At 0.9 s they still apply, with the scale at 2 on x and y
		// and z left at 1.
		Player.rapidSpeedEnabled = Player.rapidFireEnabled = Player.invincibilityEnabled = Player.playerScaleEnabled = Player.changeWeaponEnabled = true;
		Player.adjustableSpeedRate = Player.adjustableFireRate = Player.newPlayerScale = 2f;
		Player.lengthOfRapidSpeedInSeconds = Player.lengthOfRapidFireInSeconds = Player.lengthOfInvincibilityInSeconds = 1f;
		Player.lengthOfPlayerScaleInSeconds = Player.lengthOfChangeWeaponInSeconds = 1f;
		Player.currentWeaponType = WeaponType.Shotgun;
		Host.StepSeconds(0.9f);
		Assert.True(Player.rapidSpeedEnabled && Player.rapidFireEnabled && Player.invincibilityEnabled && Player.changeWeaponEnabled);
		Assert.Equal(new Vector3(2f, 2f, 1f), player.transform.localScale);
		Assert.NotNull(GameObject.FindWithTag("Damager"));

		// By 1.1 s each flag is off, the rates are back to 1, the scale is 1, the weapon is Gun
		// and the Damager object is gone.
		Host.StepSeconds(0.2f);
		Assert.False(Player.rapidSpeedEnabled || Player.rapidFireEnabled || Player.invincibilityEnabled || Player.playerScaleEnabled || Player.changeWeaponEnabled);
		Assert.Equal(1f, Player.adjustableSpeedRate);
		Assert.Equal(1f, Player.adjustableFireRate);
		Assert.Equal(Vector3.one, player.transform.localScale);
		Assert.Equal(WeaponType.Gun, Player.currentWeaponType);
		Assert.Null(GameObject.FindWithTag("Damager"));
	}

	[Fact]
	public void SidekickPowerUpsEndAfterTheirLengthToo()
	{
		Sidekick[] sidekicks = new Sidekick[2];
		Host.BuildScene(() =>
		{
			Kit.Camera();
			Kit.Player(Vector3.zero);
			for (int i = 0; i < sidekicks.Length; i++)
			{
				GameObject go = new GameObject("Sidekick");
				go.AddComponent<Rigidbody>();
				go.AddComponent<Animator>();
				sidekicks[i] = Kit.With(go.AddComponent<Sidekick>(), "startingHP", 3, "sidekickHasNoWeapons", true, "showHealthMeter", false,
					"lineRenderer", Kit.Child(go, "Aim").AddComponent<LineRenderer>());
			}
			new GameObject("Shurikens").tag = "Damager";
		});
		Host.Step();
		Sidekick.rapidSpeedEnabled = Sidekick.rapidFireEnabled = Sidekick.invincibilityEnabled = Sidekick.playerScaleEnabled = Sidekick.changeWeaponEnabled = true;
		Sidekick.newPlayerScale = 2f;
		Sidekick.lengthOfRapidSpeedInSeconds = Sidekick.lengthOfRapidFireInSeconds = Sidekick.lengthOfInvincibilityInSeconds = 1f;
		Sidekick.lengthOfPlayerScaleInSeconds = Sidekick.lengthOfChangeWeaponInSeconds = 1f;
		// The weapon is per sidekick and private, so it is set through Host rather than statically
		// like the flags.
		foreach (Sidekick sidekick in sidekicks) Host.Set(sidekick, "currentWeaponType", WeaponType.Shotgun);
		Host.StepSeconds(0.9f);
		// Both sidekicks read the one static scale, so both grow to 2.
		Assert.All(sidekicks, sidekick => Assert.Equal(new Vector3(2f, 2f, 1f), sidekick.transform.localScale));

		Host.StepSeconds(0.2f);
		Assert.False(Sidekick.rapidSpeedEnabled || Sidekick.rapidFireEnabled || Sidekick.invincibilityEnabled || Sidekick.playerScaleEnabled || Sidekick.changeWeaponEnabled);
		Assert.All(sidekicks, sidekick => Assert.Equal(Vector3.one, sidekick.transform.localScale));
		Assert.All(sidekicks, sidekick => Assert.Equal(WeaponType.Gun, Host.Get<WeaponType>(sidekick, "currentWeaponType")));
		Assert.Null(GameObject.FindWithTag("Damager"));

		// Taken again, it runs its whole length for every sidekick.
		Sidekick.rapidFireEnabled = true;
		Sidekick.lengthOfRapidFireInSeconds = 1f;
		Host.StepSeconds(0.9f);
		Assert.True(Sidekick.rapidFireEnabled);
	}

	[Fact]
	public void TouchedEnemiesTakeTouchDamageOncePerInterval()
	{
		GenericEnemy enemy = null;
		Host.BuildScene(() =>
		{
			Kit.Camera();
			Kit.With(Kit.Player(Vector3.zero), "damageInflictedOnTouch", 1);
			// The enemy overlaps the player. Its own touch damage of 0 means only the enemy loses
			// HP.
			enemy = Kit.With(Kit.Enemy(new Vector3(0.8f, 0f, 0f), hp: 3), "damageInflictedOnTouch", 0);
		});
		// The interval is 2 s.
		Host.StepSeconds(1.9f);
		// Trace: 3 HP until past the 2 s interval, 2 after it, and 1 after the second interval,
		// between 4 s and 4.3 s.
		Assert.Equal(3, Host.Get<int>(enemy, "_hp"));
		Host.StepSeconds(0.3f);
		Assert.Equal(2, Host.Get<int>(enemy, "_hp"));
		Host.StepSeconds(1.8f);
		Assert.Equal(2, Host.Get<int>(enemy, "_hp"));
		Host.StepSeconds(0.3f);
		Assert.Equal(1, Host.Get<int>(enemy, "_hp"));
	}

	[Fact]
	public void TouchedPropsTakeTouchDamageToo()
	{
		Sandbag crate = null;
		Host.BuildScene(() =>
		{
			Kit.Camera();
			Kit.With(Kit.Player(Vector3.zero), "damageInflictedOnTouch", 2);
			GameObject go = new GameObject("Crate");
			go.tag = "Prop";
			go.transform.position = new Vector3(0.8f, 0f, 0f);
			go.AddComponent<Rigidbody>();
			go.AddComponent<SphereCollider>();
			crate = Kit.With(go.AddComponent<Sandbag>(), "startingHP", 3, "damageInflictedOnTouch", 0,
				"bloodPrefab", Kit.Prefab("CrateChips"), "deathPrefab", Kit.Prefab("CrateDebris"));
		});
		Host.StepSeconds(2.2f);
		// One touch of 2 damage in 2.2 s takes the crate from 3 HP to 1.
		Assert.Equal(1, Host.Get<int>(crate, "_hp"));
	}

	static void Keys()
	{
		GameObject go = new GameObject("Keys");
		Kit.With(go.AddComponent<KeyInventory>(), "keyList", new[] { Kit.Child(go, "Key1") });
	}

	static void EnemyBullet()
	{
		// Just above the player, heading down: it hits in its first frame.
		Object.Instantiate(Kit.BulletPrefab("EnemyBullet"), new Vector3(0f, 0.8f, 0f), Quaternion.Euler(0f, 0f, 180f));
	}

	/// <summary>
	/// Matches by clone name among the Bullet components under the pool's transform.
	/// </summary>
	static int Count(SpawnPool pool, string name)
	{
		return System.Array.FindAll(pool.GetComponentsInChildren<Bullet>(), b => b.name == name).Length;
	}
}
