/*
 * Contract for anything hit at a world position with a velocity and a damage amount.
 */
using UnityEngine;

public interface Damageable {
	void TakeDamage(Vector3 position, Vector3 velocity, int damageInflicted);
}
