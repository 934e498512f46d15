/*
 * Extension methods that turn a transform about z so its local up axis faces a target in the xy
 * plane.
 */
using UnityEngine;

/// <summary>
/// LookAt2D turns relative to the current rotation; GetLookAt2DRotation returns an absolute one.
/// </summary>
public static class TransformExt {
	public static void LookAt2D(this Transform transform, Vector3 position) {
		Vector3 localPos = transform.InverseTransformPoint(position);
		
		float angle = Mathf.Atan2(localPos.y, localPos.x) * Mathf.Rad2Deg;
		
		transform.Rotate(0.0f, 0.0f, angle - 90.0f);
	}
	
	public static Quaternion GetLookAt2DRotation(this Transform transform, Vector3 position) {
		Vector3 toPos = position - transform.position;
			float angle = Mathf.Atan2(toPos.y, toPos.x) * Mathf.Rad2Deg;
		// Atan2 measures from +x, and subtracting 90 aligns up instead: a target at (1, 0) gives
		// -90 degrees.
		return Quaternion.Euler(0.0f, 0.0f, angle - 90.0f);
	}
}
