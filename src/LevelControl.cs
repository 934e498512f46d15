/*
 * Runs a level: it spawns enemy waves, watches the chosen win condition, and plays the game-over
 * or level-complete sequence. Awake turns the WinConditions value into a string, and Start and
 * Update branch on that string. Start is a coroutine that shows the opening text and may wait
 * before enemy counting begins. It then spawns each wave and waits until every spawned enemy is
 * gone. Update sets the static isLevelComplete flag when a condition is met, and the next Update
 * starts doLevelComplete. That coroutine saves progress and loads the next scene. Static fields
 * carry kill and rescue counts and flags set by other code, and Awake and Start reset them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One wave's settings: the caption shown before it, and up to five enemy prefabs with a count for
/// each, spawned in order 1 to 5.
/// </summary>
[System.Serializable]
public class Wave {
	public string text;
	public GameObject prefabEnemy1;
	public int numEnemy1;
	public GameObject prefabEnemy2;
	public int numEnemy2;
	public GameObject prefabEnemy3;
	public int numEnemy3;
	public GameObject prefabEnemy4;
	public int numEnemy4;
	public GameObject prefabEnemy5;
	public int numEnemy5;
}

/// <summary>
/// The last instance to run Awake is kept in a static field, so the static GameOver works only
/// after a LevelControl has awakened in the scene.
/// </summary>
public class LevelControl : MonoBehaviour {
	#region ENUM

	public enum WinConditions {
		None,
		DefeatAllWaves,
		KillAllEnemies,
		DefeatWavesAndKillEnemies,
		TouchGameObject,
		KillSpecificEnemy,
		KillSpecificEnemyAndTouchGameobject
	}
	#endregion



	/// <summary>
	/// Static, so other scripts can end the level by setting it; Start clears it because statics
	/// keep their values across scene reloads.
	/// </summary>
	public static bool isLevelComplete = false;
	private bool hasLevelCompleteSequenceBeenStarted = false;

    //stores the highest save level for the level select menu
    public static int highestSavedLevel;

    // which level are we on, used for saving down which is the highest level player was on
    public int thisLevelNumberIs;

	//Which win condition to use
	public WinConditions winConditionType;

	/// <summary>
	/// String form of winConditionType, set in Awake; every win check compares against these exact
	/// strings.
	/// </summary>
	private string selectedWinCondition;

	[SerializeField]
	private string killSpecificEnemyGameObject;
	private GameObject searchForSpecificEnemyToKillInGame;
	private bool stopDoingThis = false;

	//animation objects
	[SerializeField]
	protected Animator levelCompleteAnimation;
	[SerializeField]
	protected AudioClip levelCompleteSfx;
	[SerializeField]
	protected Animator gameOverAnimation;
	[SerializeField]
	protected AudioClip gameOverSfx;

	public TextMesh gameOverText;
	public TextMesh gameOverTextDropShadow;
	public static string gameOverTextMessage = "You Died!";

	public bool showStartTextForNoneWaveLevel = false;
	public string startTextForNoneWaveLevel;


	[SerializeField]
	protected Transform spawnPoint;
	[SerializeField]
	protected Wave[] waves;
	private bool allWavesHaveBeenDefeated = false;
	private bool runWavesOnThisLevel;
	/// <summary>
	/// Index of the current wave, 0-based; the flashing caption shows it plus one.
	/// </summary>
	protected int waveNumber;
	[SerializeField]
	protected HUD hud;
	[SerializeField]
	protected GameObject spawnEffect;
	[SerializeField]
	protected AudioClip msgSFX;

	//Kill All Enemies Win COndition
	public int numEnemiesOnSceneToWin = 0;
	/// <summary>
	/// Refreshed from the Enemy tag count only while counting is active for the kill-all
	/// conditions.
	/// </summary>
	public static int numEnemiesOnScene = 0;
	private bool startCountingEnemies = false;

	private GameObject[] enemyList;
	private bool allEnemiesHaveBeenKilled = false;

	//Touch Game Objects win condition
	public static bool touchToWinComplete = false;

	//number of kills/rescues
	public static int killsOnThisLevel;
	/// <summary>
	/// Reset in Awake, shown by HUD each frame, and added to the saved totals by SaveStats.
	/// </summary>
	public static int rescuesOnThisLevel;


	protected static LevelControl instance;

	//time variables
	public float waitSecondsBeforeGameOverRestart = 2f;
	public float secondsToWaitBeforeLevelComplete = 1f;

	public string gotoSceneNameOnComplete = "LevelComplete-001";

	public float timeToWaitBeforeCountingBegins = 30f;

	#region static

	/// <summary>
	/// Runs the game-over coroutine on the stored instance.
	/// </summary>
	public static void GameOver() {
		instance.StartCoroutine(instance._gameOver());
	}		
	#endregion

	// _gameOver
	protected IEnumerator _gameOver() {
		// Stats are saved before any wait, so this attempt's kills and rescues are kept even
		// though the scene is reloaded.
		SaveStats();

		yield return new WaitForSeconds(1); // wait for player to fall off-screen

		AudioSource.PlayClipAtPoint(gameOverSfx, Vector3.zero);


		if (gameOverText != null) {
			gameOverText.text = gameOverTextMessage;
		}
		if (gameOverTextDropShadow != null) {
			gameOverTextDropShadow.text = gameOverTextMessage;
		}

		if (gameOverAnimation != null) {
			gameOverAnimation.SetTrigger(AnimatorPropertyKeys.GameOver); 
		}

		yield return new WaitForSeconds(waitSecondsBeforeGameOverRestart);
		// Reloads the current scene, which runs Awake again and zeroes the per-level counters.
		Application.LoadLevel(Application.loadedLevel);
	}

	#region MonoBehavior


	void Awake () {
		instance = this;

        //i forgot to add this for all the maps
        LevelControl.highestSavedLevel = PlayerPrefs.GetInt("highestLevel");

        // PlayerPrefs.GetInt returns 0 when the key has never been saved, so a fresh install
        // starts at level 0.
        print("Highest Saved Level = " + highestSavedLevel);

		// Enum values not listed leave selectedWinCondition null, and then none of the string
		// checks match.
		switch(this.winConditionType)
		{
		case WinConditions.None:
			selectedWinCondition = "None";
			break;
		case WinConditions.DefeatAllWaves:
			selectedWinCondition = "DefeatAllWaves";
			break;
		case WinConditions.KillAllEnemies:
			selectedWinCondition = "KillAllEnemies";
			break;
		case WinConditions.DefeatWavesAndKillEnemies:
			selectedWinCondition = "DefeatWavesAndKillEnemies";
			break;
		case WinConditions.TouchGameObject:
			selectedWinCondition = "TouchGameObject";
			break;

		case WinConditions.KillSpecificEnemy:
			selectedWinCondition = "KillSpecificEnemy";
			break;
		case WinConditions.KillSpecificEnemyAndTouchGameobject:
			selectedWinCondition = "KillSpecificEnemyAndTouchGameobject";
			break;
		}

		print("Win Condition = " + selectedWinCondition);

		// Zeroed here, before any Start or Update can count, so totals from a previous attempt do
		// not carry over.
		killsOnThisLevel = 0;
		rescuesOnThisLevel = 0;
	}

	void Update() {

		// StartCoroutine runs doLevelComplete up to its first yield at once, so the started flag
		// is set this frame and the sequence is not started twice.
		if (isLevelComplete && !hasLevelCompleteSequenceBeenStarted) {
			StartCoroutine(this.doLevelComplete());
		}

		// Enemy counting begins only after Start has waited timeToWaitBeforeCountingBegins
		// seconds.
		if (selectedWinCondition == "KillAllEnemies" || selectedWinCondition == "DefeatWavesAndKillEnemies") {
			if (startCountingEnemies) {
				enemyList = GameObject.FindGameObjectsWithTag("Enemy");
				numEnemiesOnScene = enemyList.Length;
				
				// The condition holds once the remaining enemies are at or below the threshold;
				// with numEnemiesOnSceneToWin 2 and 2 tagged enemies left, it is met.
				allEnemiesHaveBeenKilled = numEnemiesOnSceneToWin >= numEnemiesOnScene;
				if (numEnemiesOnSceneToWin >= numEnemiesOnScene) {
					
					if (selectedWinCondition == "DefeatWavesAndKillEnemies") {//if the win cond is to wait for the waves and kill all enemies
						//was every wave defeated?
						if (allWavesHaveBeenDefeated) {//yes
							isLevelComplete = true;
						}
					} else if (selectedWinCondition == "KillAllEnemies") {//win cond is just to kill enemies w/o waves
						isLevelComplete = true;
					}	
				}
			}
		}
		
		//has player touched the object 
		if (selectedWinCondition == "TouchGameObject") {
			if (touchToWinComplete) {
				isLevelComplete = true;
			}
		}


		//Look for a specific enemy, if not found level complete
		if (selectedWinCondition == "KillSpecificEnemy") {
			// GameObject.Find matches active objects by name, so the enemy counts as killed once
			// no active object has that name.
			searchForSpecificEnemyToKillInGame = GameObject.Find(this.killSpecificEnemyGameObject);

			if (searchForSpecificEnemyToKillInGame == null) {
				isLevelComplete = true;
			} 
		}

		//Look for a specific enemy, if not found level complete
		if (selectedWinCondition == "KillSpecificEnemyAndTouchGameobject") {
			searchForSpecificEnemyToKillInGame = GameObject.Find(this.killSpecificEnemyGameObject);
			
			// Both parts must hold in the same frame: the named object is gone and
			// touchToWinComplete has been set.
			if (searchForSpecificEnemyToKillInGame == null && touchToWinComplete) {
				isLevelComplete = true;
			} 
		}

	}


	protected IEnumerator displayWaveNumber(int num) {
		// Flashes "WAVE n" 32 times, on for 0.02 s and off for 0.02 s, about 1.28 s in all, and
		// ends with the text cleared.
		for (int i=0; i<32; ++i) {

			hud.WaveText = "WAVE "+num;
			yield return new WaitForSeconds(0.02f);
			hud.WaveText = string.Empty;
			yield return new WaitForSeconds(0.02f);
		}
		
		yield break;
	}

	protected IEnumerator Start() {

		//DEBUG reset some bools and text
		LevelControl.isLevelComplete = false;
		// The touch flag is static as well, so it is cleared here for each fresh load of the
		// level.
		LevelControl.touchToWinComplete = false;
		
		gameOverTextMessage = "You Died!";
				
		if (showStartTextForNoneWaveLevel) {
			// The half-second delay comes before the sound and the opening caption.
			yield return new WaitForSeconds(0.5f);
			
			if(this.msgSFX != null)
			{
				AudioSource.PlayClipAtPoint(this.msgSFX, Vector3.zero);
			}
			
			hud.WaveText = startTextForNoneWaveLevel;
			yield return new WaitForSeconds(3);
			hud.WaveText = string.Empty;
		}

		if (selectedWinCondition == "KillAllEnemies" || selectedWinCondition == "DefeatWavesAndKillEnemies") {
			// This wait is inside Start, so the first wave also starts only after it ends.
			yield return new WaitForSeconds(timeToWaitBeforeCountingBegins); //wait xxx seconds to count enemies
			startCountingEnemies = true;
		}
		
		// With no waves configured the loop below never runs, and only the Update checks can
		// finish the level.
		if (waves.Length > 0) {
			runWavesOnThisLevel = true;
		}
		while (runWavesOnThisLevel) {

			if (selectedWinCondition == "DefeatAllWaves" || selectedWinCondition == "DefeatWavesAndKillEnemies") {
				
				// Reached after the last wave is cleared; when enemies remain,
				// allWavesHaveBeenDefeated lets Update finish the level once the count drops low
				// enough.
				if (waveNumber >= waves.Length) {
					
					if (selectedWinCondition == "DefeatWavesAndKillEnemies") {//if the win cond is to wait for the waves and kill all enemies
						//was every enemy killed?
						
						if(allEnemiesHaveBeenKilled) {//yes
							isLevelComplete = true;
						} else {//no
							allWavesHaveBeenDefeated = true;
						}
					} else if (selectedWinCondition == "DefeatAllWaves") {//win the level with just the waves
						isLevelComplete = true;
						runWavesOnThisLevel = false;
					}
				}
			}

			List<GameObject> enemies = new List<GameObject>();
			// A 1.5 s pause comes between the cleared check above and the next wave's caption.
			yield return new WaitForSeconds(1.5f);

			
			Wave wave = null;
			// Ends the loop for every win condition once all waves are used up.
			if (waveNumber >= waves.Length) {
				runWavesOnThisLevel = false;
				break;
			} else {
				wave = waves[waveNumber];
			}
			
			AudioSource.PlayClipAtPoint(this.msgSFX, Vector3.zero);
			
			hud.WaveText = wave.text;
			yield return new WaitForSeconds(3);
			hud.WaveText = string.Empty;
			
			yield return new WaitForSeconds(1);
			// Runs alongside spawning, so the wave number flashes while enemies appear.
			StartCoroutine(displayWaveNumber(waveNumber + 1));
			
			
			
			for (int i=0; i<wave.numEnemy1; ++i) {
				// Each enemy appears at a random point within one unit of the spawn point in X and
				// Y, with 0.1 s between spawns and a spawn effect that is destroyed after 2 s.
				Vector3 pos = spawnPoint.position + (Vector3) Random.insideUnitCircle*1f;
				
				enemies.Add((GameObject)Instantiate(wave.prefabEnemy1, pos, Quaternion.identity));
				Destroy(Instantiate(this.spawnEffect,pos,Quaternion.identity),2f);
				
				yield return new WaitForSeconds(0.1f);
			}
			
			for (int i=0; i<wave.numEnemy2; ++i) {
				Vector3 pos = spawnPoint.position + (Vector3) Random.insideUnitCircle*1f;
				
				enemies.Add((GameObject)Instantiate(wave.prefabEnemy2, pos, Quaternion.identity));
				Destroy(Instantiate(this.spawnEffect,pos,Quaternion.identity),2f);
				
				yield return new WaitForSeconds(0.1f);
			}
			
			for (int i=0; i<wave.numEnemy3; ++i) {
				
				Vector3 pos = spawnPoint.position + (Vector3) Random.insideUnitCircle*1f;
				
				enemies.Add((GameObject)Instantiate(wave.prefabEnemy3, pos, Quaternion.identity));
				Destroy(Instantiate(this.spawnEffect,pos,Quaternion.identity),2f);
				
				yield return new WaitForSeconds(0.1f);
			}
			
			for (int i=0; i<wave.numEnemy4; ++i) {
				
				Vector3 pos = spawnPoint.position + (Vector3) Random.insideUnitCircle*1f;
				
				enemies.Add((GameObject)Instantiate(wave.prefabEnemy4, pos, Quaternion.identity));
				Destroy(Instantiate(this.spawnEffect,pos,Quaternion.identity),2f);
				
				yield return new WaitForSeconds(0.1f);
			}
			
			for (int i=0; i<wave.numEnemy5; ++i) {
				
				Vector3 pos = spawnPoint.position + (Vector3) Random.insideUnitCircle*1f;
				
				enemies.Add((GameObject)Instantiate(wave.prefabEnemy5, pos, Quaternion.identity));
				Destroy(Instantiate(this.spawnEffect,pos,Quaternion.identity),2f);
				
				yield return new WaitForSeconds(0.1f);
			}
			
		
			// Checks every frame until all enemies spawned by this wave are destroyed; destroyed
			// Unity objects compare equal to null, so enemies from earlier waves do not hold this
			// wave back.
			bool wait = true;			
			while (wait) {
				int aliveCount = 0;
				foreach (GameObject e in enemies) {
					if (e != null) {
						aliveCount++;
					}
				}
				if (aliveCount == 0) {
					wait = false;
				}			
				
				yield return 0;
			}
			
			// Advanced only after the wave is cleared, so the check at the top of the loop sees
			// the finished count.
			waveNumber++;
		}
	}

    //last function out of unity, saves the game, if the new level being complete is a higher level, and also loads the next level
	private IEnumerator doLevelComplete() {
		// The started flag is set first, before any yield, which keeps Update from starting the
		// sequence a second time.
		if (LevelControl.isLevelComplete) {
			hasLevelCompleteSequenceBeenStarted = true;
			
			Player.lengthOfChangeWeaponInSeconds = 0f;
			Player.lengthOfRapidFireInSeconds = 0f;
			Player.lengthOfInvincibilityInSeconds = 0f;
			Player.lengthOfRapidSpeedInSeconds = 0f;

			KeyInventory.ResetAllKeys();

            //if this level is higher than the highest saved level, save it as the new highest
            if (this.thisLevelNumberIs > highestSavedLevel)
            {
                // A higher level number also marks that level as completed, so the check below
                // then reports it as already done.
                PlayerPrefs.SetInt("highestLevel", this.thisLevelNumberIs);

                PlayerPrefs.SetInt("level" + this.thisLevelNumberIs, 1);

                PlayerPrefs.Save();

                print("New Highest Level Has Been Saved!");
            }

            // A level without a saved entry reads as 0, meaning not completed yet.
            int hasThisLevelBeenCompletedYet = PlayerPrefs.GetInt("level" + this.thisLevelNumberIs);

            if (hasThisLevelBeenCompletedYet == 0)
            {
                PlayerPrefs.SetInt("level" + this.thisLevelNumberIs, 1);
				PlayerPrefs.Save();
                print("Level " + this.thisLevelNumberIs + " Has Been Saved!");
            }
            else
            {
                print("This level has already been completed!");
            }

			// The trigger name must match a parameter in the level-complete animator.
			levelCompleteAnimation.SetTrigger("level complete");
			
			AudioSource.PlayClipAtPoint(this.levelCompleteSfx, Vector3.zero);
			
			// save stats (if extant)
			SaveStats();
			
			// The scene in gotoSceneNameOnComplete loads only after this delay, giving time for
			// the animation and sound.
			yield return new WaitForSeconds(secondsToWaitBeforeLevelComplete);
			
			Application.LoadLevel(gotoSceneNameOnComplete);
		}
	}

    /// <summary>
    /// Raises the per-level kill count shown by HUD and added to the saved total.
    /// </summary>
    public static void IncrementKillTotal()
    {
        killsOnThisLevel++;
    }

    public static void IncrementRescueTotal()
    {
        rescuesOnThisLevel++;
    }

    /// <summary>
    /// Adds this level's kills and rescues to the running totals in PlayerPrefs, where missing keys
    /// read as 0. It is called on both game over and level complete, and each call adds the current
    /// per-level counts.
    /// </summary>
    public static void SaveStats()
    {
        //get the kills/rescues from last saving and add kills/rescues of this level and save it

        int updatedKillTotal = PlayerPrefs.GetInt("totalEnemiesKilled");
        // For example, a saved total of 40 plus 5 kills this level saves 45.
        updatedKillTotal += killsOnThisLevel;
        PlayerPrefs.SetInt("totalEnemiesKilled", updatedKillTotal);

        int updatedRescueTotal = PlayerPrefs.GetInt("totalCommandosRescued");
        updatedRescueTotal += rescuesOnThisLevel;
        PlayerPrefs.SetInt("totalCommandosRescued", updatedRescueTotal);

        PlayerPrefs.Save();
    }

	#endregion
}
