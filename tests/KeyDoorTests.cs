/*
 * Tests key pickups, the stacked key inventory icons, doors that open by touch or with a key,
 * contact damage from an enemy, and the two pusher scripts. Keys lie along the x axis, and the
 * player is moved onto each in turn with one step per key. Inventory state is read from
 * KeyInventory's statics, which GameTest restores before each test.
 */
using UnityEngine;
using Xunit;

public class KeyDoorTests : GameTest
{
	/// <summary>A KeyInventory showing five key icons: blue, green, red, yellow, key 5.</summary>
	static GameObject[] Inventory()
	{
		GameObject go = new GameObject("Keys");
		GameObject[] icons = new GameObject[5];
		// Five children named Icon1 to Icon5, passed as keyList in that order.
		for (int i = 0; i < icons.Length; i++) icons[i] = Kit.Child(go, "Icon" + (i + 1));
		Kit.With(go.AddComponent<KeyInventory>(), "keyList", icons);
		return icons;
	}

	static void Key(KeyPickup.Keys type, float x)
	{
		GameObject go = new GameObject(type.ToString());
		go.transform.position = new Vector3(x, 0f, 0f);
		go.AddComponent<SphereCollider>();
		// keyType is set directly after the fields, choosing which inventory slot the pickup
		// fills.
		Kit.With(go.AddComponent<KeyPickup>(), "sfxPrefab", Kit.Prefab("KeySfx")).keyType = type;
	}

	static DoorTouchToOpen Door()
	{
		// Touches the player at the origin.
		GameObject go = new GameObject("Door");
		// 0.9 is less than the player sphere's 0.5 radius plus the unit box's 0.5 half width, so
		// the colliders overlap.
		go.transform.position = new Vector3(0.9f, 0f, 0f);
		go.AddComponent<BoxCollider>();
		go.AddComponent<SpriteRenderer>();
		return Kit.With(go.AddComponent<DoorTouchToOpen>(), "deathPrefab", Kit.Prefab("Debris"));
	}

	static GameObject Body(Vector3 at)
	{
		GameObject go = new GameObject("Body");
		go.transform.position = at;
		go.AddComponent<Rigidbody>();
		go.AddComponent<SphereCollider>();
		return go;
	}

	[Fact]
	public void PickedKeysAreShownStackedAndFlaggedAndResetClearsThem()
	{
		Player player = null;
		GameObject[] icons = null;
		Host.BuildScene(() =>
		{
			Kit.Camera();
			player = Kit.Player(Vector3.zero);
			icons = Inventory();
			Key(KeyPickup.Keys.RedKey, 3f);
			Key(KeyPickup.Keys.GreenKey, 6f);
			Key(KeyPickup.Keys.RedKey, 9f);
			Key(KeyPickup.Keys.Key05, 12f);
		});
		// A first frame with no key touched must leave every icon hidden.
		Host.Step();
		Assert.All(icons, icon => Assert.False(icon.activeSelf));
		foreach (float x in new[] { 3f, 6f, 9f, 12f })
		{
			player.transform.position = new Vector3(x, 0f, 0f);
			Host.Step();
		}
		// Both red keys share the name RedKey, so a null Find means both pickups were removed.
		Assert.Null(GameObject.Find("RedKey"));
		Assert.NotNull(GameObject.Find("KeySfx(Clone)"));
		// Slots by key type: green is index 1, red is 2 and Key05 is 4.
		Assert.Equal(new[] { false, true, true, false, true }, KeyInventory.myListOfKeyValues);
		Assert.True(icons[1].activeSelf && icons[2].activeSelf && icons[4].activeSelf);
		// Icons stack 45 units down in pick order: red first at 0, then green at −45, then Key05
		// at −90.
		Assert.Equal(Vector3.zero, icons[2].transform.localPosition);
		Assert.Equal(new Vector3(0f, -45f, 0f), icons[1].transform.localPosition);
		Assert.Equal(new Vector3(0f, -90f, 0f), icons[4].transform.localPosition);
		// The second red key does not stack.
		Assert.Equal(3, KeyInventory.numOfActiveKeys);

		// Adding ResetTheThings after the pickups, then one step, clears the icons, flags and
		// count.
		new GameObject("Reset").AddComponent<ResetTheThings>();
		Host.Step();
		Assert.All(icons, icon => Assert.False(icon.activeSelf));
		Assert.Equal(new bool[5], KeyInventory.myListOfKeyValues);
		Assert.Equal(0, KeyInventory.numOfActiveKeys);
	}

	[Fact]
	public void TouchingADoorOpensIt()
	{
		DoorTouchToOpen door = null;
		Host.BuildScene(() =>
		{
			Kit.Camera();
			Kit.Player(Vector3.zero);
			Inventory();
			door = Door();
		});
		// A door reacts once damageInterval (2 s) has passed.
		Host.StepSeconds(2.1f);
		Assert.True(door == null);
		Assert.NotNull(GameObject.Find("Debris(Clone)"));
	}

	[Fact]
	public void LockedDoorOpensOnlyWithItsKeyAndAnAnimatedOneStays()
	{
		DoorTouchToOpen door = null;
		Host.BuildScene(() =>
		{
			Kit.Camera();
			Kit.Player(Vector3.zero);
			Inventory();
			door = Kit.With(Door(), "doorRequiresKey", true, "playAnimationOnOpen", true);
			door.keyTypeRequiredToOpen = DoorTouchToOpen.Keys.Key05;
			door.gameObject.AddComponent<Animator>();
		});
		Host.Step();
		// The door needs Key05; after this call with 3, the door stays shut and logs that it is
		// locked.
		KeyInventory.checkIfPlayerHasKeys(3);
		Host.StepSeconds(2.1f);
		Assert.Contains("The door is locked!", Host.Logs);
		Assert.NotNull(door.collider);

		KeyInventory.checkIfPlayerHasKeys(5);
		Host.Step();
		// After the call with 5, the door loses its collider but keeps its sprite, because it
		// plays an animation.
		Assert.True(door.collider == null);
		Assert.NotNull(door.GetComponent<SpriteRenderer>());
		Animator animator = door.GetComponent<Animator>();
		Assert.True(animator.GetBool("IsOpening"));
		Assert.False(animator.GetBool("Open"));
		Host.StepSeconds(0.5f);
		// Open is set 0.5 s after IsOpening.
		Assert.True(animator.GetBool("Open"));
	}

	[Fact]
	public void TouchingAnEnemyCostsTheCurrentPlayerOneHPAnInterval()
	{
		Player player = null;
		Host.BuildScene(() =>
		{
			Kit.Camera();
			player = Kit.Player(Vector3.zero);
			// The hurt script sits on the player and reacts to touching the Enemy-tagged blob.
			Kit.With(player.gameObject.AddComponent<EnemyHurtsPlayerOnTouch>(), "bloodPrefab", Kit.Prefab("Blood"));
			GameObject enemy = new GameObject("Blob") { tag = "Enemy" };
			enemy.transform.position = new Vector3(0.5f, 0f, 0f);
			enemy.AddComponent<SphereCollider>();
		});
		// damageInterval is 2 s.
		Host.StepSeconds(1.9f);
		// The default 3 HP drops by one just after 2 s, and again only after a further 2 s.
		Assert.Equal(3, player.HP);
		Host.StepSeconds(0.2f);
		Assert.Equal(2, player.HP);
		Host.StepSeconds(1.8f);
		Assert.Equal(2, player.HP);
		Host.StepSeconds(0.3f);
		Assert.Equal(1, player.HP);
	}

	[Fact]
	public void PushersPushTheBodiesInsideAlongTheirUpAndForwardAxes()
	{
		Rigidbody up = null, forward = null, outside = null;
		Host.BuildScene(() =>
		{
			GameObject pusher = new GameObject("Pusher");
			// Turned a quarter left, its up is world left.
			pusher.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
			pusher.AddComponent<EnemyPusher>().pushForce = 10f;
			GameObject alt = new GameObject("PusherAlt");
			alt.transform.position = new Vector3(10f, 0f, 0f);
			alt.AddComponent<EnemyPusherAlt>().pushForce = 10f;
			// This body sits inside the rotated pusher; the one at x = 5 is outside both pushers.
			up = Body(Vector3.zero).rigidbody;
			forward = Body(new Vector3(10f, 0f, 0f)).rigidbody;
			outside = Body(new Vector3(5f, 0f, 0f)).rigidbody;
		});
		Host.Step(5);
		// The rotated pusher's up is world left, so the body moves along −x.
		Assert.Equal(new Vector3(-1f, 0f, 0f), up.velocity.normalized);
		Assert.Equal(Vector3.forward, forward.velocity.normalized);
		Assert.Equal(Vector3.zero, outside.velocity);
	}
}
