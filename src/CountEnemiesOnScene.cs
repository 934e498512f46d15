/*
 * After a start delay, counts the objects tagged Enemy every frame. Once the count is at or below
 * numEnemiesOnSceneToWin, it loads gotoSceneNameOnComplete after a further delay.
 */
using UnityEngine;
using System.Collections;

public class CountEnemiesOnScene : MonoBehaviour {	
	public bool wantToCountEnemiesOnScene;
	public int numEnemiesOnSceneToWin;
	/// <summary>
	/// Static, so the latest count is shared by all instances.
	/// </summary>
	static public int numEnemiesOnScene;

	private bool startCountingEnemies = false;
	
	private GameObject[] enemyList;
	
	public string gotoSceneNameOnComplete;
	public float timeToWaitBeforeCountingBegins = 30.0f;
	public float secondsToWaitBeforeLevelComplete = 1.0f;
    

	protected IEnumerator Start()
	{
		yield return new WaitForSeconds(timeToWaitBeforeCountingBegins);
		startCountingEnemies = true;
	}

	protected IEnumerator LevelComplete()
	{
		yield return new WaitForSeconds(secondsToWaitBeforeLevelComplete);
		Application.LoadLevel(gotoSceneNameOnComplete);
	}	
    
	
	private void Update()
	{
		if(wantToCountEnemiesOnScene && startCountingEnemies)
		{	
			enemyList =  GameObject.FindGameObjectsWithTag("Enemy");
			numEnemiesOnScene = enemyList.Length;
			
			if (numEnemiesOnSceneToWin>=numEnemiesOnScene)
			{
				StartCoroutine(LevelComplete());
				// Clearing the flag stops the counting, so the level load starts only once.
				startCountingEnemies = false;
			}	
		}
		
	}	
}
