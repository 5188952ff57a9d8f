using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sounds by name through its audio source.
/// </summary>
public class Audio : MonoBehaviour {
	public enum STATE_AUDIO_NAME {
		BUTTON,
		PLAY_GAME_BACK,
		BACKGROUND,
		WIN,
		WHISTLING_SCORE,
		WHISTLING_END,
		SPIKE_OUR,
		SPIKE_OTHER,
		DIG_BALL_OUR,
		DIG_BALL_OTHER,
		MALE_SPIKE,
		MALE_DIG,
		FEMALE_SPIKE,
		FEMALE_DIG
	}

	public static Audio instance;
	public AudioSource source;
	private Dictionary<STATE_AUDIO_NAME, AudioClip> clips = new Dictionary<STATE_AUDIO_NAME, AudioClip>();

	void Awake() {
		instance = this;
	}

	public void playSound(STATE_AUDIO_NAME sound) {
		AudioClip clip;
		if (!clips.TryGetValue(sound, out clip)) {
			// There are no sound files: each sound is a blank clip of its name.
			clip = new AudioClip();
			clip.name = sound.ToString();
			clips[sound] = clip;
		}
		source.PlayOneShot(clip);
	}
}
