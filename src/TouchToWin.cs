using UnityEngine;

/// <summary>
/// The goal of the TouchGameObject win conditions: the level's touch is done once the player
/// touches it.
/// </summary>
public class TouchToWin : MonoBehaviour
{
	void OnCollisionEnter(Collision collisionInfo)
	{
		if (collisionInfo.gameObject.CompareTag("Player"))
		{
			LevelControl.touchToWinComplete = true;
		}
	}
}
