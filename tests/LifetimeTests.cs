/*
 * Checks components that remove or despawn their objects after a time, on a condition or by
 * chance, including pooled despawners whose timer must start over each time the pool hands an
 * object out again. Make adds a component to a new object and sets its fields through Kit.With.
 * StepTo moves to an absolute Time.time, so assertions can be written against the times the
 * components are set to.
 */
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;
using Xunit;

public class LifetimeTests : GameTest
{
	static GameObject Make<T>(string name, params object[] fields) where T : Component
	{
		GameObject go = new GameObject(name);
		Kit.With(go.AddComponent<T>(), fields);
		return go;
	}

	/// <summary>
	/// Subtracts the current Time.time to get a step length. For example, at 1 s, StepTo(1.04f)
	/// steps 0.04 s.
	/// </summary>
	static void StepTo(float time) { Host.StepSeconds(time - Time.time); }

	[Fact]
	public void ObjectsAreRemovedAtTheirTimeOrCondition()
	{
		// These are set on the type, not on an instance, before the scene is built. They give Arm
		// a window of 1.5 s to 1.9 s.
		DestroyBodyPartsAfterSomeRandomTimeOut.DestroyInSecondsRangeLow = 1.5f;
		DestroyBodyPartsAfterSomeRandomTimeOut.DestroyInSecondsRangeHigh = 1.9f;
		GameObject timed = null, ranged = null, arm = null, bomb = null, husk = null, piece = null, sure = null;
		List<GameObject> crates = new List<GameObject>();
		Host.BuildScene(() =>
		{
			timed = Make<DestroyAfterSomeTimeOut>("Timed", "DestroyInSeconds", 1f);
			ranged = Make<DestroyAfterSomeRandomTimeOut>("Ranged", "DestroyInSecondsRangeLow", 2f, "DestroyInSecondsRangeHigh", 3f);
			arm = Make<DestroyBodyPartsAfterSomeRandomTimeOut>("Arm");
			bomb = Make<ExplodeAfterSomeTimeOut>("Bomb", "DestroyInSeconds", 1f, "deathPrefab", Kit.Prefab("Blast"));
			bomb.transform.position = new Vector3(2f, 0f, 0f);
			husk = Make<DestroyIfNoChildren>("Husk");
			piece = Kit.Child(husk, "Piece");
			// A DestroyChance of 1 keeps the object, as the check after the first frame shows.
			sure = Make<DestroyOnChance>("Kept", "DestroyChance", 1);
			// Thirty crates with the default chance are expected to leave about ten survivors. The
			// 4 to 16 bound allows for chance.
			for (int i = 0; i < 30; i++) crates.Add(Make<DestroyOnChance>("Crate"));
		});
		// Everything starts in the first frame, at 0.02 s.
		Host.Step();
		GameObject blast = GameObject.Find("Blast(Clone)");
		// The Blast copy already exists after the first frame, at the bomb's x and y with z of -1.
		// It is gone together with the bomb by 1.04 s.
		Assert.Equal(new Vector3(2f, 0f, -1f), blast.transform.position);
		Assert.False(husk == null);
		Assert.False(sure == null);
		// DestroyChance 3 removes 2 in 3.
		Assert.InRange(crates.FindAll(crate => crate != null).Count, 4, 16);

		// Once its only child is destroyed, the husk removes itself; two steps cover the delayed
		// Destroy.
		Object.Destroy(piece);
		Host.Step(2);
		Assert.True(husk == null);

		// Timers started at 0.02 s: the 1 s ones end at 1.02 s, so they are still present at 1 s
		// and gone at 1.04 s. Arm ends between 1.52 s and 1.92 s, and Ranged by 3.02 s.
		StepTo(1f);
		Assert.False(timed == null);
		StepTo(1.04f);
		Assert.True(timed == null && bomb == null && blast == null);
		Assert.False(arm == null);
		StepTo(2f);
		Assert.True(arm == null);
		Assert.False(ranged == null);
		StepTo(3.04f);
		Assert.True(ranged == null);
	}

	[Fact]
	public void PooledObjectsDespawnAfterTheirTimeEachTimeTheyAreReused()
	{
		GameObject spark = Kit.Prefab("Spark"), ember = Kit.Prefab("Ember");
		spark.AddComponent<DespawnAfterSomeTimeOut>().DespawnInSeconds = 1f;
		Kit.With(ember.AddComponent<DespawnAfterSomeRandomTimeOut>(), "DespawnInSecondsRangeLow", 2f, "DespawnInSecondsRangeHigh", 3f);
		SpawnPool pool = null;
		Host.BuildScene(() => pool = Kit.Pool(spark, ember));

		List<Transform> firstRound = null;
		for (int round = 0; round < 2; round++)
		{
			// On the second round the pool must hand back the same two transforms, so the
			// despawners run again on reused objects.
			List<Transform> spawned = new List<Transform> { pool.Spawn(spark, Vector3.zero, Quaternion.identity), pool.Spawn(ember, Vector3.zero, Quaternion.identity) };
			if (round == 0) firstRound = spawned;
			else Assert.Equal(firstRound, spawned);

			// The delay starts in the next frame, at Start the first time and at Update on reuse.
			Host.StepSeconds(1f);
			Assert.True(spawned[0].gameObject.activeSelf);
			// Exactly 1 s after the spawn the spark is still active; two more frames cover the
			// one-frame delay before its timer starts.
			Host.Step(2);
			Assert.False(spawned[0].gameObject.activeSelf);
			Assert.True(spawned[1].gameObject.activeSelf);
			// About 3 s after the spawn the ember is past its upper bound of 3 s.
			Host.StepSeconds(2f);
			Assert.False(spawned[1].gameObject.activeSelf);
		}
		Assert.DoesNotContain(Host.Logs, line => line.StartsWith("Error"));
	}
}
