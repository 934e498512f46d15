/*
 * Checks LevelControl's win conditions, its wave sequence, and what happens on level complete and
 * on game over. Each test builds a small scene through Kit and Host, steps frames or seconds, and
 * then checks enemy counts, HUD text, the static LevelControl.isLevelComplete flag and
 * PlayerPrefs. WaveLevel and GoalLevel build the two scene shapes most tests use. Enemy, Enemies
 * and KillAll create, count and destroy objects tagged Enemy, which is how kills happen here.
 * TouchLevel registers a numbered level scene plus a scene named Next, so completion shows up as a
 * change in Application.loadedLevel. Each test's step lengths are chosen against the timings given
 * in its comments, so changing those timings means retracing the steps.
 */
using System.IO;
using UnityEngine;
using Xunit;
using Win = LevelControl.WinConditions;

public class LevelTests : GameTest
{
	/// <summary>
	/// The first test expects grunts copies to appear for a wave: two for a wave built with 2 and
	/// one for a wave built with 1.
	/// </summary>
	static Wave Wave(string text, int grunts)
	{
		return new Wave { text = text, prefabEnemy1 = Kit.Prefab("Grunt", "Enemy"), numEnemy1 = grunts };
	}

	/// <summary>
	/// hud is only assigned inside the BuildScene callback, so the returned value is null unless
	/// that callback has run by the time BuildScene returns.
	/// </summary>
	static HUD WaveLevel(Win win, params Wave[] waves)
	{
		HUD hud = null;
		Host.BuildScene(() =>
		{
			Kit.Camera();
			Kit.Player(new Vector3(5f, 0f, 0f));
			hud = Kit.Hud();
			Kit.Level(win, hud, waves);
		});
		return hud;
	}

	static GameObject Enemy(string name)
	{
		return new GameObject(name) { tag = "Enemy" };
	}

	/// <summary>
	/// Counts every object tagged Enemy: wave spawns and objects made by Enemy alike.
	/// </summary>
	static int Enemies()
	{
		return GameObject.FindGameObjectsWithTag("Enemy").Length;
	}

	/// <summary>
	/// Object.Destroy takes effect at the end of the frame, so counts and completion checks made
	/// after KillAll need at least one step first.
	/// </summary>
	static void KillAll()
	{
		foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("Enemy")) Object.Destroy(enemy);
	}

	[Fact]
	public void WavesShowTheirTextSpawnTheirEnemiesAndWaitForThemToDie()
	{
		// By the timing below, the first text shows from 1.5 s to 4.5 s, so the check at 2 s sees
		// it. Its enemies appear at 5.5 s, which falls inside the next step, ending at 6 s.
		HUD hud = WaveLevel(Win.None, Wave("Here they come", 2), Wave("More", 1));
		// 1.5 s before a wave's text, shown for 3 s, then 1 s before its enemies spawn.
		Host.StepSeconds(2f);
		Assert.Equal("Here they come", hud.WaveText);
		Host.StepSeconds(4f);
		Assert.Equal(2, Enemies());
		// Ten more seconds with both enemies alive shows the next wave waits for the kills, not
		// for a timer.
		Host.StepSeconds(10f);
		Assert.Equal(2, Enemies());

		KillAll();
		// Timing restarts from the kill: at 2 s the next text is showing, and at 6 s its single
		// enemy has spawned at 5.5 s.
		Host.StepSeconds(2f);
		Assert.Equal("More", hud.WaveText);
		Host.StepSeconds(4f);
		Assert.Equal(1, Enemies());

		// With no win condition the level never completes.
		KillAll();
		Host.StepSeconds(10f);
		Assert.False(LevelControl.isLevelComplete);
	}

	[Fact]
	public void DefeatAllWavesCompletesWhenTheLastWaveIsDead()
	{
		WaveLevel(Win.DefeatAllWaves, Wave("Go", 1));
		Host.StepSeconds(10f);
		Assert.False(LevelControl.isLevelComplete);
		KillAll();
		// Three frames after the last kill are enough; completion does not wait whole seconds.
		Host.Step(3);
		Assert.True(LevelControl.isLevelComplete);
	}

	[Fact]
	public void DefeatWavesAndKillEnemiesWaitsForTheLastWave()
	{
		WaveLevel(Win.DefeatWavesAndKillEnemies, Wave("One", 1), Wave("Two", 1));
		// The 1 s counting delay, then the first wave as in the test above.
		Host.StepSeconds(7f);
		Assert.Equal(1, Enemies());
		KillAll();
		Host.StepSeconds(2f);
		// Between waves the scene holds no enemies, yet the level is not won while a wave is still
		// to come.
		Assert.False(LevelControl.isLevelComplete);

		// Six seconds after the kill, past the 5.5 s a wave needs, the second wave's enemy is
		// there.
		Host.StepSeconds(4f);
		Assert.Equal(1, Enemies());
		KillAll();
		Host.Step(3);
		Assert.True(LevelControl.isLevelComplete);
	}

	[Fact]
	public void DefeatWavesAndKillEnemiesAlsoWaitsForEnemiesOutsideTheWaves()
	{
		WaveLevel(Win.DefeatWavesAndKillEnemies, Wave("One", 1));
		Host.StepSeconds(7f);
		KillAll();
		// Created after the wave is cleared, this enemy belongs to no wave but still carries the
		// Enemy tag.
		GameObject straggler = Enemy("Straggler");
		Host.StepSeconds(3f);
		Assert.False(LevelControl.isLevelComplete);
		Object.Destroy(straggler);
		Host.Step(2);
		Assert.True(LevelControl.isLevelComplete);
	}

	[Fact]
	public void KillAllEnemiesCountsAfterTheDelayAndCompletesAtTheTarget()
	{
		// The target of 1 means the level is won once the enemy count drops to one.
		Host.BuildScene(() => Kit.Level(Win.KillAllEnemies).numEnemiesOnSceneToWin = 1);
		// An empty scene is no win before counting begins at 1 s.
		Host.StepSeconds(0.9f);
		// Zero enemies at 0.9 s would meet the target, but counting has not begun yet.
		Assert.False(LevelControl.isLevelComplete);
		GameObject first = Enemy("A");
		Enemy("B");
		Host.StepSeconds(0.6f);
		// At 1.5 s counting has begun, but two enemies are still above the target of 1.
		Assert.False(LevelControl.isLevelComplete);
		Object.Destroy(first);
		Host.Step(2);
		Assert.True(LevelControl.isLevelComplete);
	}

	// The player at the origin and a TouchToWin goal at x = 3, in a level won by win.
	static LevelControl GoalLevel(Win win)
	{
		LevelControl level = null;
		Host.BuildScene(() =>
		{
			Kit.Camera();
			Kit.Player(Vector3.zero);
			level = Kit.Level(win);
			GameObject goal = new GameObject("Goal");
			goal.transform.position = new Vector3(3f, 0f, 0f);
			// The collider is what the player's movement brings into contact with the goal.
			goal.AddComponent<BoxCollider>();
			goal.AddComponent<TouchToWin>();
		});
		return level;
	}

	/// <summary>
	/// At the 5 units/s that PlayerTests checks for full axis input, 0.6 s carries the player 3
	/// units, from the origin to the goal at x = 3. The axis is then zeroed so later steps do not
	/// keep walking.
	/// </summary>
	static void WalkOntoTheGoal()
	{
		Host.SetAxis("Horizontal", 1f);
		Host.StepSeconds(0.6f);
		Host.SetAxis("Horizontal", 0f);
	}

	[Fact]
	public void TouchGameObjectCompletesWhenThePlayerTouchesTheGoal()
	{
		GoalLevel(Win.TouchGameObject);
		Host.Step(10);
		Assert.False(LevelControl.isLevelComplete);

		// Something other than the player touching the goal does not count.
		GameObject crate = new GameObject("Crate");
		// With a Rigidbody and a collider just above the goal, the crate can reach the goal during
		// the five steps without completing the level.
		crate.AddComponent<Rigidbody>();
		crate.AddComponent<SphereCollider>();
		crate.transform.position = new Vector3(3f, 0.9f, 0f);
		Host.Step(5);
		Assert.False(LevelControl.isLevelComplete);

		WalkOntoTheGoal();
		Assert.True(LevelControl.isLevelComplete);
	}

	[Fact]
	public void KillSpecificEnemyCompletesWhenTheNamedEnemyIsGone()
	{
		GameObject boss = null;
		Host.BuildScene(() =>
		{
			Kit.With(Kit.Level(Win.KillSpecificEnemy), "killSpecificEnemyGameObject", "Boss");
			boss = Enemy("Boss");
			Enemy("Minion");
		});
		Host.Step(10);
		Assert.False(LevelControl.isLevelComplete);
		Object.Destroy(boss);
		Host.Step(2);
		Assert.True(LevelControl.isLevelComplete);
	}

	[Fact]
	public void KillSpecificEnemyAndTouchNeedsBoth()
	{
		// First the kill, then the touch; then the other way round.
		foreach (bool killFirst in new[] { true, false })
		{
			// GoalLevel rebuilds the scene on each pass. The boss's name is set through Kit.With
			// before an Enemy with that name is created.
			Kit.With(GoalLevel(Win.KillSpecificEnemyAndTouchGameobject), "killSpecificEnemyGameObject", "Boss");
			GameObject boss = Enemy("Boss");
			Host.Step();
			if (killFirst) Object.Destroy(boss);
			else WalkOntoTheGoal();
			Host.Step(5);
			Assert.False(LevelControl.isLevelComplete);

			if (killFirst) WalkOntoTheGoal();
			else Object.Destroy(boss);
			Host.Step(2);
			Assert.True(LevelControl.isLevelComplete);
		}
	}

	/// <summary>
	/// Scene 0 is the numbered level and scene 1 is Next. level is assigned in the scene callback,
	/// so it is only valid after LoadScene and the step that follows.
	/// </summary>
	static LevelControl TouchLevel(int number)
	{
		LevelControl level = null;
		Host.RegisterScene("Level" + number, () =>
		{
			level = Kit.Level(Win.TouchGameObject);
			level.thisLevelNumberIs = number;
			level.gotoSceneNameOnComplete = "Next";
		});
		Host.RegisterScene("Next", () => new GameObject("Next"));
		Host.LoadScene(0);
		Host.Step();
		return level;
	}

	[Fact]
	public void LevelCompleteSavesProgressAndStatsThenLoadsTheNextScene()
	{
		PlayerPrefs.SetInt("highestLevel", 2);
		PlayerPrefs.SetInt("totalEnemiesKilled", 10);
		// Trace: highestLevel goes from 2 to 3 because level 3 is higher. totalEnemiesKilled goes
		// from 10 to 12 with the two kills. totalCommandosRescued goes from nothing to 1.
		LevelControl level = TouchLevel(3);
		LevelControl.IncrementKillTotal();
		LevelControl.IncrementKillTotal();
		LevelControl.IncrementRescueTotal();
		LevelControl.touchToWinComplete = true;
		Host.StepSeconds(0.5f);
		Assert.Equal(3, PlayerPrefs.GetInt("highestLevel"));
		Assert.Equal(1, PlayerPrefs.GetInt("level3"));
		// Added once, though the level stays complete frame after frame.
		Assert.Equal(12, PlayerPrefs.GetInt("totalEnemiesKilled"));
		Assert.Equal(1, PlayerPrefs.GetInt("totalCommandosRescued"));
		// Reading the prefs file shows the values were written out, not just held in PlayerPrefs.
		Assert.Contains("highestLevel=3", File.ReadAllLines(Host.PrefsPath));
		Assert.True(level.GetComponent<Animator>().GetBool("level complete"));
		// Half a second in, the level is complete but Next has not loaded yet. By 1.1 s it has.
		Assert.Equal(0, Application.loadedLevel);

		Host.StepSeconds(0.6f);
		Assert.Equal(1, Application.loadedLevel);
		Assert.NotNull(GameObject.Find("Next"));
	}

	[Fact]
	public void ReplayingAnEarlierLevelKeepsTheHighestLevel()
	{
		PlayerPrefs.SetInt("highestLevel", 5);
		TouchLevel(2);
		LevelControl.touchToWinComplete = true;
		Host.Step(3);
		// The saved 5 is kept because replaying level 2 does not lower it, yet level2 is still
		// marked as done.
		Assert.Equal(5, PlayerPrefs.GetInt("highestLevel"));
		Assert.Equal(1, PlayerPrefs.GetInt("level2"));
	}

	[Fact]
	public void GameOverSavesStatsShowsTheMessageAndReloadsTheLevel()
	{
		Player player = null;
		LevelControl level = null;
		Host.RegisterScene("Level", () =>
		{
			Kit.Camera();
			player = Kit.Player(Vector3.zero);
			level = Kit.Level(Win.None);
		});
		Host.LoadScene(0);
		Host.Step();
		LevelControl.IncrementKillTotal();
		// Three damage empties the default player's HP, since 3 is the HP a fresh player has after
		// the reload.
		player.TakeDamage(Vector3.zero, Vector3.zero, 3);
		// The kill total is saved during the TakeDamage call itself, before any step.
		Assert.Equal(1, PlayerPrefs.GetInt("totalEnemiesKilled"));
		Assert.Contains("totalEnemiesKilled=1", File.ReadAllLines(Host.PrefsPath));

		Host.StepSeconds(1.5f);
		Assert.Equal("You Died!", level.gameOverText.text);
		// died keeps the old LevelControl. level is reassigned when the scene callback runs again
		// on reload, so afterwards it refers to the new scene's LevelControl.
		LevelControl died = level;
		Host.StepSeconds(2f);
		// A destroyed Unity object compares equal to null, which is how the reload shows.
		Assert.True(died == null);
		Assert.Equal(string.Empty, level.gameOverText.text);
		Assert.Equal(3, Player.Current.HP);

		// A level without the message's text meshes restarts all the same.
		died = level;
		// With both text meshes null, the check on the logs afterwards shows the restart still
		// happens without errors.
		level.gameOverText = level.gameOverTextDropShadow = null;
		Player.Current.TakeDamage(Vector3.zero, Vector3.zero, 3);
		Host.StepSeconds(3.5f);
		Assert.True(died == null);
		Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Error: "));
	}
}
