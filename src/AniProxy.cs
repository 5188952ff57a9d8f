/*
 * Wraps a Unity Animation and remembers which clip was last requested through CrossFade or Play,
 * and the Time.time of that request. IsPlaying checks that remembered name, not the Animation's
 * own state. So a finished clip still reports true, and a clip started directly on the Animation
 * reports false.
 */
using UnityEngine;

public class AniProxy {

	private Animation animation;
	private string currentAniName;
	/// <summary>
	/// Stays -1 until the first CrossFade or Play call.
	/// </summary>
	private float lastPlayTimeStamp = -1;

	public AniProxy(Animation animation) {
		this.animation = animation;
	}

    public AnimationState this[string name] {
        get{
            return this.animation[name];
        }
    }
	
	public void CrossFade(string aniName) {

		string oldAni = currentAniName;

		animation.CrossFade(aniName);
		currentAniName = aniName;

		logPlay(oldAni, aniName);

	}
	
	public void CrossFade(string aniName, float fadeLength) {

		string oldAni = currentAniName;

		animation.CrossFade(aniName, fadeLength);
		currentAniName = aniName;

		logPlay(oldAni, aniName);
	}
	
	public void Play(string aniName) {

		string oldAni = currentAniName;

		animation.Play(aniName);
		currentAniName = aniName;

		logPlay(oldAni, aniName);
	}

	private void logPlay(string oldAni, string newAni) {
        lastPlayTimeStamp = Time.time;
	}

	public float getLastPlayTime() {
		return lastPlayTimeStamp;
	}

	public WrapMode wrapMode {
		
		get {
			return animation.wrapMode;
		}
		set {
			animation.wrapMode = value;
		}
	}

	public bool IsPlaying(string aniName){
		if (aniName == null) {
			return false;
		}
		// Before any play currentAniName is null, so any non-null name returns false.
		return string.Compare(aniName, currentAniName) == 0;
	}
}
