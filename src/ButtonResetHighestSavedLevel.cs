/*
 * Hooks its Button's click so that it overwrites the saved highestLevel preference with
 * resetHighestLevelTo, saves it, and logs the value read back.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonResetHighestSavedLevel : MonoBehaviour {
	/// <summary>
	/// Static, so changing it changes the value every such button writes.
	/// </summary>
	public static int resetHighestLevelTo = 0;
	
	private void Awake()
	{
        Button myButton = GetComponent<Button>();
        myButton.onClick.AddListener(OnClick);
	}
	
	private void OnClick()
	{
        PlayerPrefs.SetInt("highestLevel", resetHighestLevelTo);
        PlayerPrefs.Save();
        
		int highestSavedLevel = PlayerPrefs.GetInt("highestLevel");
		Debug.Log("Reset Highest Level To " + highestSavedLevel);
	}
	
	

}
