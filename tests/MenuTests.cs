/*
 * Covers the HUD, the stats screen and its reset button, the title sequence and the scene-changing
 * components. They are driven through simulated mouse clicks and through PlayerPrefs values set
 * before the scene is built. Click presses and releases the left button over two steps, so every
 * click also moves time forward by two frames. Tagged makes bare tagged objects for the enemy
 * counters to find.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class MenuTests : GameTest
{
	/// <summary>
	/// The press and the release each get a frame of their own.
	/// </summary>
	static void Click()
	{
		Host.SetMouseButton(0, true);
		Host.Step();
		Host.SetMouseButton(0, false);
		Host.Step();
	}

	static GameObject Tagged(string name, string tag)
	{
		return new GameObject(name) { tag = tag };
	}

	[Fact]
	public void HeartsFollowPlayerHPAndCountersFollowKillsAndRescues()
	{
		Player player = null;
		HUD hud = null;
		Host.BuildScene(() =>
		{
			Kit.Camera();
			player = Kit.Player(Vector3.zero);
			hud = Kit.Hud();
		});
		Host.Step();
		SpriteRenderer[] hearts = Host.Get<SpriteRenderer[]>(hud, "heartIcons");
		// A fresh player's 3 HP shows as three good hearts.
		Assert.Equal(new[] { "good", "good", "good" }, Array.ConvertAll(hearts, h => h.sprite.name));

		player.TakeDamage(Vector3.zero, Vector3.zero, 2);
		LevelControl.IncrementKillTotal();
		LevelControl.IncrementKillTotal();
		LevelControl.IncrementRescueTotal();
		Host.Step();
		// Two damage leaves 1 of 3 HP, so one heart stays good and two turn bad.
		Assert.Equal(new[] { "good", "bad", "bad" }, Array.ConvertAll(hearts, h => h.sprite.name));
		Assert.Equal("2", Host.Get<TextMesh>(hud, "enemiesKillText").text);
		Assert.Equal("1", Host.Get<TextMesh>(hud, "sidekicksRescuedText").text);
	}

	[Fact]
	public void MeterShrinksToTheShareOfHPLeft()
	{
		Player player = null;
		HUD hud = null;
		Host.BuildScene(() =>
		{
			Kit.Camera();
			player = Kit.Player(Vector3.zero, hp: 4);
			hud = Kit.With(Kit.Hud(), "meterBasedOnPercentage", true);
		});
		Host.Step();
		player.TakeDamage(Vector3.zero, Vector3.zero, 1);
		Host.Step();
		// Trace: 1 damage out of 4 HP leaves 3/4, so the meter's x scale is 0.75 and y and z stay
		// at 1.
		Assert.Equal(new Vector3(0.75f, 1f, 1f), Host.Get<GameObject>(hud, "meterGameObject").transform.localScale);
	}

	[Fact]
	public void StatsShowTheSavedTotalsAndTheButtonResetsTheHighestLevel()
	{
		PlayerPrefs.SetInt("totalEnemiesKilled", 12);
		PlayerPrefs.SetInt("totalCommandosRescued", 3);
		PlayerPrefs.SetInt("highestLevel", 4);
		TextMesh kills = null, rescues = null;
		Button button = null;
		Host.BuildScene(() =>
		{
			GameObject stats = new GameObject("Stats");
			kills = Kit.Child(stats, "Kills").AddComponent<TextMesh>();
			rescues = Kit.Child(stats, "Rescues").AddComponent<TextMesh>();
			Kit.With(stats.AddComponent<DisplayStats>(), "enemiesKillText", kills, "commandosRescuedText", rescues);
			stats.AddComponent<SavePlayerPrefs>();
			button = new GameObject("Reset").AddComponent<Button>();
			button.gameObject.AddComponent<ButtonResetHighestSavedLevel>();
		});
		Host.Step();
		Assert.Equal("12", kills.text);
		Assert.Equal("3", rescues.text);
		// SavePlayerPrefs exposes the saved highest level statically once the scene has run a
		// frame.
		Assert.Equal(4, SavePlayerPrefs.currentHighestlevel);

		// The button's click event is invoked directly, with no mouse. The reset to 0 is expected
		// in PlayerPrefs and in the prefs file at once.
		button.onClick.Invoke();
		Assert.Equal(0, PlayerPrefs.GetInt("highestLevel"));
		Assert.Contains("highestLevel=0", File.ReadAllLines(Host.PrefsPath));
	}

	[Fact]
	public void TitleClicksStepThroughTheMessagesThenLoadSceneOne()
	{
		SpriteRenderer card = null;
		TextMesh text = null;
		Host.RegisterScene("Title", () =>
		{
			GameObject go = new GameObject("Title");
			card = go.AddComponent<SpriteRenderer>();
			text = Kit.Child(go, "Text").AddComponent<TextMesh>();
			Kit.With(go.AddComponent<Title>(), "titleCardSprite", card, "messages", new[] { "Once", "Twice" }, "textMesh", text);
		});
		Host.RegisterScene("Level1", () => new GameObject("Level1"));
		Host.LoadScene(0);
		// Clicks in the first 0.5 s are ignored.
		Click();
		Host.StepSeconds(0.5f);
		// The card is still showing at 0.54 s, after the ignored click and half a second of steps.
		Assert.True(card.enabled);

		// The first click that counts hides the card and shows the first message.
		Click();
		Assert.False(card.enabled);
		Assert.Equal("Once", text.text);
		// And for 0.25 s after each message.
		Click();
		Assert.Equal("Once", text.text);
		// 0.3 s is just past the 0.25 s lockout after a message.
		Host.StepSeconds(0.3f);
		Click();
		Assert.Equal("Twice", text.text);

		Host.StepSeconds(0.3f);
		// A click after the last message starts the load of scene 1. The load is not immediate but
		// lands within 0.6 s.
		Click();
		Assert.Equal(0, Application.loadedLevel);
		Host.StepSeconds(0.6f);
		Assert.Equal(1, Application.loadedLevel);
	}

	[Fact]
	public void AnarchyButtonClickLoadsTheNamedScene()
	{
		// Scene 0 is Menu and scene 1 is Credits, so loading Credits by name shows up as
		// loadedLevel 1.
		Host.RegisterScene("Menu", () => new GameObject("Menu").AddComponent<AnarchyButtonPress>().sceneName = "Credits");
		Host.RegisterScene("Credits", () => new GameObject("Credits"));
		Host.LoadScene(0);
		// Five frames without a click leave the menu in place. A click then loads Credits within
		// its own two frames.
		Host.Step(5);
		Assert.Equal(0, Application.loadedLevel);
		Click();
		Assert.Equal(1, Application.loadedLevel);
		Assert.NotNull(GameObject.Find("Credits"));
	}

	[Fact]
	public void CountEnemiesOnSceneLoadsTheSceneOnceTheEnemiesAreGone()
	{
		GameObject enemy = null;
		Host.RegisterScene("Arena", () =>
		{
			CountEnemiesOnScene counter = new GameObject("Counter").AddComponent<CountEnemiesOnScene>();
			counter.wantToCountEnemiesOnScene = true;
			counter.timeToWaitBeforeCountingBegins = 1f;
			counter.gotoSceneNameOnComplete = "Next";
			enemy = Tagged("Enemy", "Enemy");
		});
		Host.RegisterScene("Next", () => new GameObject("Next"));
		Host.LoadScene(0);
		Host.StepSeconds(2f);
		// At 2 s counting is on, but the enemy is still alive, so the scene stays.
		Assert.Equal(0, Application.loadedLevel);
		Object.Destroy(enemy);
		// secondsToWaitBeforeLevelComplete is 1 s.
		Host.StepSeconds(0.9f);
		Assert.Equal(0, Application.loadedLevel);
		Host.StepSeconds(0.2f);
		Assert.Equal(1, Application.loadedLevel);
	}

	/// <summary>
	/// Checks that once the count reaches its target, the counter places an Exit at its own x and y
	/// with z of -1, removes the objects tagged Spawner and DestroyThis, and then spawns a single
	/// Elite a second later.
	/// </summary>
	[Fact]
	public void CountEnemiesOnSceneSpawnDestroyOpensTheWayAndSpawnsOneElite()
	{
		GameObject[] doomed = null;
		Host.BuildScene(() =>
		{
			GameObject go = new GameObject("Counter");
			go.transform.position = new Vector3(3f, 0f, 0f);
			CountEnemiesOnSceneSpawnDestroy counter = Kit.With(go.AddComponent<CountEnemiesOnSceneSpawnDestroy>(),
				"touchToLoadLevelPrefab", Kit.Prefab("Exit", "Exit"), "eliteEnemyPrefab", Kit.Prefab("Elite", "Elite"));
			counter.wantToCountEnemiesOnScene = true;
			counter.numEnemiesOnSceneToWin = 1;
			counter.timeToWaitBeforeCountingBegins = 1f;
			GameObject wall = Tagged("Wall", "DestroyThis");
			// The wall has a child, so its removal covers a whole hierarchy.
			Kit.Child(wall, "Brick");
			doomed = new[] { Tagged("Spawner A", "Spawner"), Tagged("Spawner B", "Spawner"), wall, Tagged("Enemy", "Enemy") };
			// This second enemy is not in doomed; it survives to make the count 1, which meets the
			// target.
			Tagged("Enemy", "Enemy");
		});
		// One enemy left meets the target of 1, but counting begins at 1 s.
		Object.Destroy(doomed[3]);
		Host.StepSeconds(0.9f);
		Assert.Null(GameObject.FindWithTag("Exit"));

		Host.StepSeconds(0.2f);
		Assert.Equal(new Vector3(3f, 0f, -1f), GameObject.FindWithTag("Exit").transform.position);
		Assert.All(doomed, go => Assert.True(go == null));
		Assert.Null(GameObject.FindWithTag("Elite"));
		Host.StepSeconds(1f);
		Assert.Single(GameObject.FindGameObjectsWithTag("Elite"));
	}
}
