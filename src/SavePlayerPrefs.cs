/*
 * Reads the saved "highestLevel" from PlayerPrefs into a static field on start and prints it.
 */
using UnityEngine;

public class SavePlayerPrefs : MonoBehaviour 
{

	public static int currentHighestlevel; 

	void Start () 
	{
		currentHighestlevel = PlayerPrefs.GetInt("highestLevel");
		print("currentHighestlevel=" + currentHighestlevel);
	}

	void Update () 
	{
		
	}

	void Save () 
	{
		
	}
}
