/*
 * Spawns a pair of prefab instances at its own position on a repeating timer, with the start delay
 * and interval randomised in Awake. It blinks its own sprite and its children's sprites between
 * two colours, switching to red and white some seconds before spawning starts. With killGameObject
 * set it destroys itself after the first pair. Otherwise it spawns until it tracks
 * maximumSpawnCount live instances, and destroys the ones it still tracks when it is destroyed. A
 * static register of enabled spawners lets ResetSpawners restart the spawn timer of each one.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShrapnelExplodeAfterSomeTime : MonoBehaviour 
{
	public Transform myPrefabs1, myPrefabs2;
	public float delayUntilSpawnerBecomesActive = 3;
	public float minDelayUntilSpawnerBecomesActive = 2;
	public float maxDelayUntilSpawnerBecomesActive = 4;
	public float spawnFrequency = 2;
	public float minSpawnFrequency = 1;
	public float maxSpawnFrequency = 3;
	public int maximumSpawnCount = 5;

	public int flipCoin;

	public float warnBlink = 1.75f;

	[SerializeField] protected bool killGameObject = true;
	private SpriteRenderer _spriteRenderer;

	private List<Transform> _activeInstances = new List<Transform>();
	
	public Color colorStart = new Color(1,1,1,1);
	public Color colorEnd = new Color(1,1,1,1);
	public float duration = 0.1f;
	public float startBlinking = 0.5f;
	public float blinkThisLong = 1.5f;
	
	public static readonly HashSet<ShrapnelExplodeAfterSomeTime> Register = new HashSet<ShrapnelExplodeAfterSomeTime>();
	
	public static void ResetSpawners()
	{
		foreach (var spawner in Register)
		{
			
			// Cancels and restarts only the spawn timer, reusing the delay and interval chosen in
			// Awake; the WarningColor timer keeps running.
			spawner.CancelInvoke("CheckSpawnPowerUp");
			spawner.InvokeRepeating("CheckSpawnPowerUp", spawner.delayUntilSpawnerBecomesActive, spawner.spawnFrequency);
		}
	}
	
	void Awake()
	{
		_spriteRenderer = GetComponent<SpriteRenderer>();
		spawnFrequency = Random.Range(minSpawnFrequency, maxSpawnFrequency);
		delayUntilSpawnerBecomesActive = Random.Range(minDelayUntilSpawnerBecomesActive, maxDelayUntilSpawnerBecomesActive);
		// The warning starts warnBlink seconds before the first spawn. For example, a delay of 3
		// with warnBlink 1.75 starts it after 1.25 seconds.
		InvokeRepeating("WarningColor", delayUntilSpawnerBecomesActive - warnBlink, spawnFrequency);
		InvokeRepeating("CheckSpawnPowerUp", delayUntilSpawnerBecomesActive, spawnFrequency);
	}
	
	void OnEnable()
	{
		Register.Add(this);
	}

	void OnDisable()
	{
		Register.Remove(this);
	}
	
	void OnDestroy()
	{
		foreach (Transform instance in _activeInstances)
		{
			if (instance != null) Destroy(instance.gameObject);
		}
		
		_activeInstances.Clear();
	}

	void WarningColor()
	{
		colorStart = new Color(1,0,0,1);
		colorEnd = new Color(1,1,1,1);
	}
	
	void Update()
	{
		// t runs from 0 to 1 and back every 2 × duration seconds, which is 0.2 s at the default.
		// Both default colours are white, so nothing visibly blinks until WarningColor changes
		// them.
		float t = Mathf.PingPong(Time.time, duration) / duration;
		_spriteRenderer.color = Color.Lerp(colorStart, colorEnd, t);
		
		foreach (SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>())
		{
			sr.color = Color.Lerp(colorStart, colorEnd, t);
			_spriteRenderer.color = Color.Lerp(colorStart, colorEnd, t);
		}
	}


	void CheckSpawnPowerUp()
	{

		_activeInstances.RemoveAll(instance => instance == null);

		// The check runs before a pair is added, so the tracked count can exceed the maximum by
		// one. With a maximum of 5, a count of 4 passes and becomes 6.
		if (_activeInstances.Count >= maximumSpawnCount) return;
		
		Transform shrapnelInstance1 = (Transform) Instantiate(myPrefabs1, transform.position, Quaternion.Euler(0, 0, Random.Range(0, 0)));
		Transform shrapnelInstance2 = (Transform) Instantiate(myPrefabs2, transform.position, Quaternion.Euler(0, 0, Random.Range(0, 0)));
		
		_activeInstances.Add(shrapnelInstance1);
		_activeInstances.Add(shrapnelInstance2);
		
		// With killGameObject the instances just spawned are let go, so OnDestroy leaves them.
		if (killGameObject)
		{
			_activeInstances.Clear();
			Destroy(gameObject);
		}
	}
}
