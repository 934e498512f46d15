/*
 * After a start delay, counts the objects tagged Enemy every frame. Once few enough remain, it
 * spawns the touch-to-load prefab and removes the spawners and the DestroyThis object, then spawns
 * an elite enemy after a delay.
 */
using UnityEngine;
using System.Collections;

public class CountEnemiesOnSceneSpawnDestroy : MonoBehaviour {	
	public bool wantToCountEnemiesOnScene;
	public int numEnemiesOnSceneToWin;
	static public int numEnemiesOnScene;

	private bool startCountingEnemies = false;
	private bool stopDoingThis = false;
	
	private GameObject[] enemyList;

    [SerializeField]
    protected GameObject touchToLoadLevelPrefab;
    [SerializeField]
    protected GameObject eliteEnemyPrefab;

	public float timeToWaitBeforeCountingBegins = 30.0f;
	public bool killAllSpawners = true;
	public float secondsToWaitBeforeLevelComplete = 1.0f;
    

	protected IEnumerator Start()
	{
		yield return new WaitForSeconds(timeToWaitBeforeCountingBegins);
		startCountingEnemies = true;
	}

	protected IEnumerator LevelComplete()
	{
		// Update keeps starting this coroutine every frame while the count stays low, so this flag
		// lets only the first run act; every later run ends at once.
		if(!stopDoingThis)
		{
			stopDoingThis = true;
			Instantiate(touchToLoadLevelPrefab, transform.position - Vector3.forward, Quaternion.identity);
			
			if(killAllSpawners == true)
			{
				Debug.Log("Killed All Spawners");
				GameObject[] gos = GameObject.FindGameObjectsWithTag("Spawner");
				foreach(GameObject go in gos) 
				{
					Destroy(go.gameObject);
				}
			}
            
			// FindWithTag returns a single object, so only one object tagged DestroyThis is
			// removed.
			GameObject parentTagObject = GameObject.FindWithTag("DestroyThis");
			Destroy(parentTagObject);
			Debug.Log("Destroying those tagged DestroyThis");
			
			yield return new WaitForSeconds(secondsToWaitBeforeLevelComplete);
			Debug.Log("Elite enemy spawned");
			Instantiate(eliteEnemyPrefab, transform.position - Vector3.forward, Quaternion.identity);
		}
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
			}	
		}
		
	}	
}
