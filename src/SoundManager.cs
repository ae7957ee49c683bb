/*
 * Plays the move and death clips through two AudioSources that Start creates only when the Sound
 * preference is 1. With sound off both stay null and the play calls do nothing.
 */
using UnityEngine;


public class SoundManager : MonoBehaviour 
{
	public static SoundManager instance;
	[SerializeField] private AudioClip moveClip;
	[SerializeField] private AudioClip dieClip;
	
	private AudioSource moveSound;
	private AudioSource dieSound;

	private void Awake() 
	{
		instance = this;
	}

	private void Start () 
	{
		int sound = PlayerPrefs.GetInt(Prefs.Sound, 1);
		if(sound == 0) return;

		moveSound = gameObject.AddComponent<AudioSource>();
		moveSound.clip = moveClip;
		// Pitch and volume are fixed here, and the death clip plays at one tenth volume.
		moveSound.pitch = 1.6f;
		
		dieSound = gameObject.AddComponent<AudioSource>();
		dieSound.clip = dieClip;
		dieSound.pitch = 1.4f;
		dieSound.volume = 0.1f;
	}
	
	public void MoveSound()
	{
		if(moveSound != null) moveSound.Play();
	}

	public void DieSound()
	{
		if(dieSound != null) dieSound.Play();
	}
}
