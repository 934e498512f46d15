/*
 * Turns a key object in the level into an inventory entry when the player or a sidekick collides
 * with it. Start maps the chosen enum value to a 1-based key number. On a qualifying collision it
 * plays a short-lived sound-effect object, passes that number to
 * KeyInventory.checkIfPlayerHasKeys, and destroys the pickup.
 */
using UnityEngine;

public class KeyPickup : MonoBehaviour
{
	#region ENUM

	public enum Keys {
		BlueKey,
		GreenKey,
		RedKey,
		YellowKey,
		Key05,
		Key06,
		Key07,
		Key08,
		Key09,
		Key10,
		Key11,
		Key12,
		Key13,
		Key14,
		Key15,
		Key16
	}

	#endregion

	#region Fields

	[SerializeField]
	protected GameObject sfxPrefab;

	public Keys keyType;

	/// <summary>
	/// 1-based key number; BlueKey is 1 and Key16 is 16, and KeyInventory subtracts 1 to index its
	/// arrays.
	/// </summary>
	private int keyTypeIs;

	#endregion

	#region MonoBehaviour Functions

	void Start ()
	{
		// Each enum member maps to its position plus one, so the inventory slot order follows the
		// declaration order of Keys.
		switch (keyType)
		{
		case Keys.BlueKey: keyTypeIs = 1; break;
		case Keys.GreenKey: keyTypeIs = 2; break;
		case Keys.RedKey: keyTypeIs = 3; break;
		case Keys.YellowKey: keyTypeIs = 4; break;
		case Keys.Key05: keyTypeIs = 5; break;
		case Keys.Key06: keyTypeIs = 6; break;
		case Keys.Key07: keyTypeIs = 7; break;
		case Keys.Key08: keyTypeIs = 8; break;
		case Keys.Key09: keyTypeIs = 9; break;
		case Keys.Key10: keyTypeIs = 10; break;
		case Keys.Key11: keyTypeIs = 11; break;
		case Keys.Key12: keyTypeIs = 12; break;
		case Keys.Key13: keyTypeIs = 13; break;
		case Keys.Key14: keyTypeIs = 14; break;
		case Keys.Key15: keyTypeIs = 15; break;
		case Keys.Key16: keyTypeIs = 16; break;
		}
	}

	void OnCollisionEnter (Collision collisionInfo)
	{
		// Only collisions with objects tagged Player or Sidekick collect the key; other contacts
		// are ignored.
		if (collisionInfo.gameObject.CompareTag("Player") || collisionInfo.gameObject.CompareTag("Sidekick"))
		{
			print("Pickup Key");

			// The effect object removes itself after one second, so its clip must fit in that
			// time.
			GameObject sfx = (GameObject)Instantiate(sfxPrefab, transform.position - Vector3.forward, Quaternion.identity);
			Destroy(sfx.gameObject, 1f);

			//add the key to the inventory
			if (keyTypeIs == 4)
			{
				// Every branch hands keyTypeIs to the inventory; a key that is already shown is
				// left as it is there.
				KeyInventory.checkIfPlayerHasKeys(4);
			}
			else if (keyTypeIs == 3)
			{
				KeyInventory.checkIfPlayerHasKeys(3);
			}
			else if (keyTypeIs == 2)
			{
				KeyInventory.checkIfPlayerHasKeys(2);
			}
			else
			{
				KeyInventory.checkIfPlayerHasKeys(keyTypeIs);
			}

			// The pickup is destroyed right after collection, so it can be collected only once.
			Destroy(gameObject);
		}
	}

	#endregion
}
