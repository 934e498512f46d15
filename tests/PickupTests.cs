/*
 * Checks that pickups are taken only by the player, hold their effects for their set time, and
 * that the depth fixer pins an object's z. Pickup builds each one as an object with a sphere
 * collider, with the component's fields set through Kit.With. The player is brought onto pickups
 * either by axis input or by setting its position. A pickup counts as taken when it converts to
 * false, which is how Unity's bool conversion treats a destroyed object.
 */
using UnityEngine;
using Xunit;

public class PickupTests : GameTest
{
	static T Pickup<T>(string name, Vector3 at, params object[] fields) where T : MonoBehaviour
	{
		GameObject go = new GameObject(name);
		go.transform.position = at;
		go.AddComponent<SphereCollider>();
		return Kit.With(go.AddComponent<T>(), fields);
	}

	[Fact]
	public void SpeedPowerUpBoostsThePlayerOnceAndAnotherWaitsWhileItRuns()
	{
		Player player = null;
		PowerUpSpeed first = null, second = null;
		Host.BuildScene(() =>
		{
			Kit.Camera();
			player = Kit.Player(Vector3.zero);
			first = Pickup<PowerUpSpeed>("Speed", new Vector3(1.5f, 0f, 0f), "_speedRateMultiplier", 2f, "_lengthOfPowerupInSeconds", 1f);
			second = Pickup<PowerUpSpeed>("Speed", new Vector3(3f, 0f, 0f), "_speedRateMultiplier", 3f, "_lengthOfPowerupInSeconds", 1f);
		});
		// Walking at 5 units/s the player takes the first at 0.1 s, then runs over the second.
		Host.SetAxis("Horizontal", 1f);
		// At 5 units/s, 0.4 s brings the player to x = 2, past the first pickup. The second, at 3,
		// is still there because a speed boost is running.
		Host.StepSeconds(0.4f);
		Assert.False(first);
		Assert.True(second);
		Assert.True(Player.rapidSpeedEnabled);
		Assert.Equal(2f, Player.adjustableSpeedRate);
		// Trace: 5 units/s times the first pickup's multiplier of 2 gives 10.
		Assert.Equal(new Vector3(10f, 0f, 0f), player.rigidbody.velocity);

		Host.SetAxis("Horizontal", 0f);
		Host.StepSeconds(1f);
		Assert.False(Player.rapidSpeedEnabled);
		// Moving away and back gives the player a fresh contact with the second pickup once the
		// first boost has ended. That pickup then sets its own rate of 3.
		player.transform.position = new Vector3(6f, 0f, 0f);
		Host.Step();
		player.transform.position = new Vector3(3f, 0f, 0f);
		Host.Step();
		Assert.False(second);
		Assert.Equal(3f, Player.adjustableSpeedRate);
	}

	[Fact]
	public void PrizeAndShurikenPowerUpAreTakenByThePlayerOnly()
	{
		Player player = null;
		GenericEnemy enemy = null;
		CollectablePrize prize = null, timed = null;
		PowerUpShuriken shuriken = null;
		Host.BuildScene(() =>
		{
			Kit.Camera();
			player = Kit.Player(new Vector3(-5f, 0f, 0f));
			enemy = Kit.Enemy(new Vector3(5f, 0f, 0f));
			prize = Pickup<CollectablePrize>("Prize", new Vector3(5f, 0.8f, 0f), "explodeAnimPrefab", Kit.Prefab("Sparkle"));
			shuriken = Pickup<PowerUpShuriken>("Shuriken", new Vector3(5f, -0.8f, 0f), "_damagerPrefab", Kit.Prefab("Shurikens"));
			timed = Pickup<CollectablePrize>("Prize", new Vector3(0f, 5f, 0f), "disappearAfterSomeTime", true, "DestroyInSeconds", 2f);
		});
		Host.Step();
		Assert.True(prize);
		Assert.True(shuriken);

		// Until now the enemy sat on both pickups without taking them. It is moved off before the
		// player is put in its place.
		enemy.transform.position = new Vector3(20f, 0f, 0f);
		player.transform.position = new Vector3(5f, 0f, 0f);
		Host.Step();
		Assert.False(prize);
		Assert.Contains("PRIZE COLLECTED!", Host.Logs);
		// The effects appear at their pickup's x and y with z of -1.
		Assert.Equal(new Vector3(5f, 0.8f, -1f), GameObject.Find("Sparkle(Clone)").transform.position);
		Assert.False(shuriken);
		Assert.Equal(new Vector3(5f, -0.8f, -1f), GameObject.Find("Shurikens(Clone)").transform.position);

		Assert.True(timed);
		// The timed prize removes itself after its 2 s even though nobody touches it.
		Host.StepSeconds(2f);
		Assert.False(timed);
	}

	[Fact]
	public void PowerUpIsHeldAtItsDepth()
	{
		GameObject powerUp = new GameObject("PowerUp");
		powerUp.transform.position = new Vector3(1f, 2f, 3f);
		powerUp.AddComponent<PowerupFixZAxisOnSpawn>();
		// After one frame the z is forced to 0.75 while x and y stay.
		Host.Step();
		Assert.Equal(new Vector3(1f, 2f, 0.75f), powerUp.transform.position);

		// Put back within the second it repeats on.
		powerUp.transform.position = new Vector3(1f, 2f, -2f);
		Host.StepSeconds(1f);
		Assert.Equal(new Vector3(1f, 2f, 0.75f), powerUp.transform.position);
	}
}
