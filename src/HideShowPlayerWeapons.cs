/*
 * Keeps exactly one of the player's weapon models visible, matching the static
 * Player.currentWeaponType. Awake applies the current type once, and Update re-applies it only
 * when the type differs from the last one applied. Each application deactivates every weapon
 * object, then activates the one for the current type. The knife and chainsaw objects may be left
 * unassigned. When they are, selecting those types leaves no weapon visible.
 */
using UnityEngine;

public class HideShowPlayerWeapons : MonoBehaviour {

	// game objects
	public GameObject weaponGun;
	public GameObject weaponMachineGun;
	public GameObject weaponShotgun;
	public GameObject weaponSuperShotgun;
	public GameObject weaponRocketLauncher;
	public GameObject weaponFlamethrower;
	public GameObject weaponGrenade;
	public GameObject weaponLightning;
	public GameObject weaponKnife;
	public GameObject weaponChainsaw;


	/// <summary>
	/// The weapon type last shown; it is compared each frame so that SetActive calls happen only on
	/// a change.
	/// </summary>
	private WeaponType lastWeaponType;

	// Use this for initialization
	void Awake () {
	
		UpdateWeaponType();

	}
	
	// Update is called once per frame
	void Update () {
		// Polling here means a weapon change made anywhere shows up within one frame.
		if (Player.currentWeaponType != lastWeaponType) {
			UpdateWeaponType();
		}
	}

	/// <summary>
	/// Everything is hidden first so that exactly one weapon stays active. The knife and chainsaw
	/// are optional and are skipped when unassigned.
	/// </summary>
	private void UpdateWeaponType()
	{
		// Recorded before the switch, so an unexpected type logs its error once rather than every
		// frame.
		lastWeaponType = Player.currentWeaponType;
		this.weaponGun.gameObject.SetActive(false);
		this.weaponMachineGun.gameObject.SetActive(false);
		this.weaponShotgun.gameObject.SetActive(false);
		this.weaponSuperShotgun.gameObject.SetActive(false);
		this.weaponRocketLauncher.gameObject.SetActive(false);
		this.weaponFlamethrower.gameObject.SetActive(false);
		this.weaponGrenade.gameObject.SetActive(false);
		this.weaponLightning.gameObject.SetActive(false);

		//Sidekick
		if (weaponKnife != null)
		{
			this.weaponKnife.gameObject.SetActive(false);
		}

		if (weaponChainsaw != null)
		{
			this.weaponChainsaw.gameObject.SetActive(false);
		}


		switch(Player.currentWeaponType)
		{
		case WeaponType.Gun: 
			this.weaponGun.gameObject.SetActive(true);
			break;
		case WeaponType.MachineGun: 
			this.weaponMachineGun.gameObject.SetActive(true);
			break;
		case WeaponType.Shotgun: 
			this.weaponShotgun.gameObject.SetActive(true);
			break;
		case WeaponType.SuperShotgun: 
			this.weaponSuperShotgun.gameObject.SetActive(true);
			break;
		case WeaponType.RocketLauncher: 
			this.weaponRocketLauncher.gameObject.SetActive(true);
			break;
		case WeaponType.Flamethrower: 
			this.weaponFlamethrower.gameObject.SetActive(true);
			break;
		case WeaponType.Grenade: 
			this.weaponGrenade.gameObject.SetActive(true);
			break;
		case WeaponType.Lightning: 
			this.weaponLightning.gameObject.SetActive(true);
			break;
		case WeaponType.Knife: 
			// Knife and chainsaw stay hidden if unassigned, since everything was already
			// deactivated above.
			if (weaponKnife != null) this.weaponKnife.gameObject.SetActive(true);
			break;
		case WeaponType.Chainsaw: 
			if (weaponChainsaw != null) this.weaponChainsaw.gameObject.SetActive(true);
			break;

		// Unknown types leave every weapon hidden after the deactivation pass.
		default:
			Debug.LogError(string.Format("Unexpected weapon type '{0}'.", Player.currentWeaponType));
			break;
		}
	}
}
