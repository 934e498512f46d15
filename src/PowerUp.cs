using UnityEngine;

/// <summary>
/// A pickup collected when an actor touches it. It is gone once OnActorCollect accepts the actor,
/// and stays when it refuses.
/// </summary>
public abstract class PowerUp : MonoBehaviour
{
	protected abstract bool OnActorCollect(GameObject actor);

	void OnCollisionEnter(Collision collisionInfo)
	{
		if (OnActorCollect(collisionInfo.gameObject))
		{
			Destroy(gameObject);
		}
	}
}
