/*
 * Updates the on-screen health display, wave caption and per-level kill and rescue counters each
 * frame from static state on Player and LevelControl. Health is shown either as a meter scaled by
 * the fraction of HP left or as a row of heart sprites, depending on meterBasedOnPercentage. Start
 * reads the maximum HP once and zeroes the optional counter texts. After that, Update rewrites a
 * counter only when its value has changed.
 */
using UnityEngine;

/// <summary>
/// Updates a heart display on player HP changes.
/// </summary>
public class HUD : MonoBehaviour {
	#region Fields

	[SerializeField]
	protected SpriteRenderer[] heartIcons;
	
	[SerializeField]
	protected Sprite goodHeart;

	[SerializeField]
	protected Sprite badHeart;

	[SerializeField]
	protected TextMesh[] waveTextMeshes;

	[SerializeField]
	protected bool meterBasedOnPercentage;

	[SerializeField]
	protected GameObject meterGameObject;

	[SerializeField]
	protected TextMesh enemiesKillText;

	[SerializeField]
	protected TextMesh sidekicksRescuedText;


	float maxHP;
	float percentHP;

	/// <summary>
	/// Cached values of the counter texts; -1 means the text mesh is unassigned or Start has not
	/// run yet, so a real count of 0 still differs from it.
	/// </summary>
	private int _enemiesKillTextValue = -1;
	private int _sidekicksRescuedTextValue = -1;


	#endregion

	#region Properties

	/// <summary>
	/// Gets or sets a string displayed as the wave text.
	/// </summary>
	public string WaveText {
		// Every mesh gets the same string in the setter, so reading the first one is enough.
		get { return waveTextMeshes[0].text; }
		set {
			foreach (TextMesh tm in waveTextMeshes) {
				tm.text = value;
			}
		}
	}

	#endregion

	#region MonoBehaviour

	void Start() {
		// Read once here, so a later change to Player.maxHP does not rescale the meter.
		maxHP = Player.maxHP;
		Debug.Log("maxHP=" + maxHP);

		if (enemiesKillText != null) {
			enemiesKillText.text = "0";
			_enemiesKillTextValue = 0;
		}

		if (sidekicksRescuedText != null) {
			sidekicksRescuedText.text = "0";
			_sidekicksRescuedTextValue = 0;
		}

	}

	void Update() {

		// percentHP = [0.0 - 1.0]
		if (meterBasedOnPercentage) {
			// Scales only the X axis; for example HP 3 of a maxHP of 5 gives 0.6, a meter at 60%
			// width.
			percentHP = Player.Current.HP / maxHP;
			meterGameObject.transform.localScale = new Vector3(percentHP,1,1);
		} else {
			int numIcons = heartIcons.Length;
			for (int i=0; i<numIcons; ++i) {
				// Heart i is full when its index is below the current HP; with 4 icons and HP 2,
				// icons 0 and 1 are full and icons 2 and 3 are empty.
				heartIcons[i].sprite = (i < Player.Current.HP) ? goodHeart : badHeart;
			}
		}


		int numOfKillsOnThisLevel = LevelControl.killsOnThisLevel;
		int numOfRescuesOnThisLevel = LevelControl.rescuesOnThisLevel;
		// The ToString allocation and text update happen only when the count differs from the
		// cached value.
		if (enemiesKillText != null && _enemiesKillTextValue != numOfKillsOnThisLevel) { enemiesKillText.text = numOfKillsOnThisLevel.ToString(); _enemiesKillTextValue = numOfKillsOnThisLevel; }
		if (sidekicksRescuedText != null && _sidekicksRescuedTextValue != numOfRescuesOnThisLevel) { sidekicksRescuedText.text = numOfRescuesOnThisLevel.ToString(); _sidekicksRescuedTextValue = numOfRescuesOnThisLevel; }
	}
	#endregion
}
