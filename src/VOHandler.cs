/*
 * Plays voice lines from three clip lists, stepping through each with its own offset. Killed and
 * Awesome lists are shuffled on Awake and again after each full pass, while Lets Play cycles in
 * its set order. Other code reaches the handler through the static Instance.
 */
using System;
using UnityEngine;

public class VOHandler : MonoBehaviour
{
	static public VOHandler	Instance;

	public AudioSource	LetsPlayAudioSource;
	public AudioClip[]	LetsPlaySFX;
	private int			_letsPlayOffset;

	public AudioSource	KilledAudioSource;
	public AudioClip[]	KilledSFX;
	private int			_killedOffset;

	public AudioSource	AwesomeAudioSource;
	public AudioClip[]	AwesomeSFX;
	private int			_awesomeOffset;

	private void Awake()
	{
		if(Instance == null)
		{
			Instance = this;

			//jumble the order
			jumbleAudio(KilledSFX);
			jumbleAudio(AwesomeSFX);
		}
	}

	private void OnDestroy()
	{
		Instance = null;
	}

	public void PlayLetsPlay()
	{
		LetsPlayAudioSource.clip = LetsPlaySFX[_letsPlayOffset++];
		LetsPlayAudioSource.Play();
		if(_letsPlayOffset == LetsPlaySFX.Length)
			_letsPlayOffset = 0;
	}

	public void PlayKilled()
	{
		AwesomeAudioSource.Stop();

		KilledAudioSource.clip = KilledSFX[_killedOffset++];
		// Stops any awesome line first and starts this one two seconds later.
		KilledAudioSource.PlayDelayed(2.0f);

		if(_killedOffset == KilledSFX.Length)
		{
			_killedOffset = 0;
			jumbleAudio(KilledSFX);
		}
	}

	public void PlayAwesome()
	{
		// An awesome line never interrupts one already playing.
		if(AwesomeAudioSource.isPlaying)
			return;
		
		AwesomeAudioSource.clip = AwesomeSFX[_awesomeOffset++];
		AwesomeAudioSource.Play();
		if(_awesomeOffset == AwesomeSFX.Length)
		{
			_awesomeOffset = 0;
			jumbleAudio(AwesomeSFX);
		}
	}

	/// <summary>
	/// Swaps each slot with a random slot in the whole array, in place.
	/// </summary>
	private void jumbleAudio(AudioClip[] obj)
	{
		for(int i = 0; i < obj.Length; ++i )
		{
			AudioClip tmp = obj[i]; 
			int randomIndex = UnityEngine.Random.Range(0, obj.Length);
			obj[i] = obj[randomIndex];
			obj[randomIndex] = tmp;
		}
	}
}
