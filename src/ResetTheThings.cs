using UnityEngine;

public class ResetTheThings : MonoBehaviour {


	// Use this for initialization
	void Start () 
	{

		// Zeroing these lengths at level start keeps timed boosts from carrying over.
		Player.lengthOfChangeWeaponInSeconds = 0;   

		Player.lengthOfRapidFireInSeconds = 0;
		Player.lengthOfInvincibilityInSeconds = 0;
		Player.lengthOfRapidSpeedInSeconds = 0;
		KeyInventory.ResetAllKeys();  

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
