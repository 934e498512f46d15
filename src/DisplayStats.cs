/*
 * Shows the saved totals of enemies killed and commandos rescued, read once from PlayerPrefs at
 * start, in whichever text meshes are assigned.
 */
using UnityEngine;

public class DisplayStats : MonoBehaviour
{
	[SerializeField] protected TextMesh enemiesKillText;
	[SerializeField] protected TextMesh commandosRescuedText;

	// Use this for initialization
	void Start ()
	{
		// GetInt returns 0 for a key that was never saved.
		int enemiesKilled = PlayerPrefs.GetInt("totalEnemiesKilled");

		if(enemiesKillText != null)
		{
			enemiesKillText.text = enemiesKilled.ToString();
		}

		int commandosRescued = PlayerPrefs.GetInt("totalCommandosRescued");
		
		if(commandosRescuedText != null)
		{
			commandosRescuedText.text = commandosRescued.ToString();
		}

	}

}
