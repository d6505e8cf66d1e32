/*
 * Plays one random explosion clip at the effects volume with a pitch between 0.9 and 1.111, then
 * destroys its GameObject once the particles have finished and the sound has stopped.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour {

	public AudioClip[] explosions;
	private ParticleSystem	ps;
	private AudioSource myAudio;

	void Start(){
		ps = GetComponent<ParticleSystem>();
		myAudio = GetComponent<AudioSource>();
		myAudio.volume = UISettings.volumeFX;
		// The integer Random.Range excludes its upper bound, so any index of the array can be
		// chosen.
		myAudio.clip = explosions [Random.Range (0, explosions.Length)];
		myAudio.pitch = Random.Range (0.9f, 1.111f);
		myAudio.Play ();
	}

	void Update() {
		// Without a ParticleSystem, ps is null and this check never destroys the object.
		if (ps && !ps.IsAlive() && !myAudio.isPlaying)	{
			Destroy(gameObject);
		}
	}
}
