/*
 * On Awake, gives the source a random pitch and a random clip, then plays it.
 */
using UnityEngine;

public class RndAudioOnAwake : MonoBehaviour {
	[SerializeField] protected AudioSource source;
	[SerializeField] protected AudioClip[] clips;
	[SerializeField] protected float pitchMin = 0.8f;
	[SerializeField] protected float pitchMax = 1.2f;

	private void Awake() {
		source.pitch = Random.Range(pitchMin, pitchMax);
		// The int Range excludes its max, so the index runs 0 to Length-1; clips must be
		// non-empty.
		source.clip = clips[Random.Range(0, clips.Length)];
		source.Play();
	}
}
