/*
 * Plays audio on three channels, each an AudioSource paired with a clip table looked up by the
 * string form of the caller's key. UI and Sound clips play as one-shots at a given volume. Music
 * changes run as a coroutine that fades the current track out, swaps the clip and fades it back
 * in. Start applies the saved music and effects volumes from PlayerPrefs to the mixer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

[System.Serializable]
public class AudioManager : MonoBehaviour
{
	/// <summary>
	/// Only the first Awake sets this, so later managers leave it pointing at the first one.
	/// </summary>
	public static AudioManager instanse;

	public enum AudioType
	{
		UI
		, Sound
		, Music
	}

	[System.Serializable]
	public class AudioClass
	{
		[System.Serializable]
		public class AudioClipClass : JDictionary<string, AudioClip>{ }
		public AudioSource audioSource;
		public AudioClipClass audioClipDic;
	}

	[System.Serializable]
	public class JDic : JDictionary<AudioType, AudioClass>{ }

	public JDic audioDic;

	public AudioMixer audioMixer;

	public Coroutine MusicFadeCoroutine;

	void Awake()
	{
		if(instanse == null){
			instanse = this;
		}
	}

	void Start () {
		gameObject.AddComponent<AudioSource>();
		gameObject.GetComponent<AudioSource>().loop = false;
		gameObject.GetComponent<AudioSource>().mute = false;

		// Both default to -40 when nothing is saved and are passed unchanged to the mixer's
		// exposed "musicVol" and "fxVol" parameters.
		float _musicVol = PlayerPrefs.GetFloat("musicVol", -40f);
		float _fxVol = PlayerPrefs.GetFloat("fxVol", -40f);

		audioMixer.SetFloat("musicVol", _musicVol);
		audioMixer.SetFloat("fxVol", _fxVol);
	}

	public void Stop()
	{
		foreach (var item in audioDic.Values)
		{
			item.audioSource.Stop();
		}
	}

	/// <summary>
	/// Matching over the keys instead of indexing means a channel missing from audioDic is skipped
	/// rather than throwing.
	/// </summary>
	public void Stop(AudioType source)
	{
		foreach (var item in audioDic.Keys)
		{
			if (item == source)
			{
				audioDic[item].audioSource.Stop();
			}
		}
	}

	/// <summary>
	/// The clip table must hold an entry named exactly as audioClipDicKey.ToString().
	/// </summary>
	public void Play(UI audioClipDicKey, float volume = 1f)
	{
		AudioClass audioSource = audioDic[AudioType.UI];
		audioSource.audioSource.volume = volume;
		audioSource.audioSource.PlayOneShot(audioSource.audioClipDic[audioClipDicKey.ToString()]);
	}

	public void Play(Sound audioClipDicKey, float volume = 1f)
	{
		AudioClass audioSource = audioDic[AudioType.Sound];
		audioSource.audioSource.volume = volume;
		audioSource.audioSource.PlayOneShot(audioSource.audioClipDic[audioClipDicKey.ToString()]);
	}

	/// <summary>
	/// Stopping a running fade lets the new one start from whatever volume the old one reached, so
	/// there is no jump.
	/// </summary>
	public void Play(Music audioClipDicKey)
	{
		AudioClass audioSource = audioDic[AudioType.Music];

		if (MusicFadeCoroutine != null)
		{
			StopCoroutine(MusicFadeCoroutine);
			MusicFadeCoroutine = null;
		}
		MusicFadeCoroutine = StartCoroutine(MusicFadeIE(audioSource, audioClipDicKey.ToString()));
	}

	public float GetLength(UI uI)
	{
		AudioClass audioSource = audioDic[AudioType.UI];

		return audioSource.audioClipDic[uI.ToString()].length;
	}

	public float GetLength(Sound sound)
	{
		AudioClass audioSource = audioDic[AudioType.Sound];
		
		return audioSource.audioClipDic[sound.ToString()].length;
	}

	public float GetLength(Music music)
	{
		AudioClass audioSource = audioDic[AudioType.Music];
		
		return audioSource.audioClipDic[music.ToString()].length;
	}

	/// <summary>
	/// Volume moves by deltaTime/2 per frame, which is 0.5 per second: a full 1→0 fade takes 2
	/// seconds, and 0→1 takes 2 more.
	/// </summary>
	IEnumerator MusicFadeIE(AudioClass ac, string audioClipDicKey)
	{
		while (true)
		{
			ac.audioSource.volume -= Time.deltaTime / 2f;
			if (ac.audioSource.volume <= 0f)
			{
				ac.audioSource.volume = 0f;
				break;
			}
			yield return null;
		}

		// One extra frame at silence before the clip is swapped.
		yield return null;
		try
		{
			ac.audioSource.clip = ac.audioClipDic[audioClipDicKey];
		}
		catch (System.Collections.Generic.KeyNotFoundException ex)
		{
			Debug.LogError(audioClipDicKey + "\n" + ex.StackTrace);
		}

		ac.audioSource.Play();

		while (true)
		{
			ac.audioSource.volume += Time.deltaTime / 2f;
			if (ac.audioSource.volume >= 1f)
			{
				ac.audioSource.volume = 1f;
				break;
			}
			yield return null;
		}

		// Cleared so Play sees that no fade is running.
		MusicFadeCoroutine = null;
	}
}
