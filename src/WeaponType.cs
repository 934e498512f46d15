/*
 * Weapon kinds, numbered 0 to 9 in declaration order.
 */
using UnityEngine;

public enum WeaponType {
	Gun,
	MachineGun,
	Shotgun,
	SuperShotgun,
	RocketLauncher,
	Flamethrower,
	Grenade,
	Lightning,
	Knife,
	Chainsaw
}
