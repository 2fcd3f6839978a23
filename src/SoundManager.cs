/*
 * Keeps a sound on/off setting in PlayerPrefs. At Start it applies the setting by choosing the
 * menu icon and starting or stopping the welcome sound, and every effect played through PlaySound
 * depends on it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SoundManager : MonoBehaviour {

	public static SoundManager Instance;

	private const string IS_SOUND = "isSound";

	public AudioSource welcomeSound;
	public AudioSource button;
	public AudioSource ruby;
	public AudioSource gameOver;
    public AudioSource freeze;
    public AudioSource bounce;
    public AudioSource celebrate;
    public AudioSource notEnoughRuby;
    public AudioSource bonus;

	public AudioSource wheelRotation;
	public AudioSource wheelRotationFinish;
	public AudioSource wheelRotationHook;
	public AudioSource wheelStopRotation;

	public AudioSource prefect01;
	public AudioSource prefect02;
	public AudioSource prefect03;
	public AudioSource prefectGrow;

	public Sprite soundOnSprite;
	public Sprite soundOffSprite;

    public static bool isSound;

	void Awake () {
		if (Instance == null) {
			Instance = this;
		}
	}

	void Start () {
		CheckSound ();
	}

	public void CheckSound () {
		// A stored 0 means sound is on, so an unset key starts a new install with sound enabled.
		if (PlayerPrefs.GetInt (IS_SOUND) == 0) {
            isSound = true;
			ContextMenu.Instance.UISound.sprite = soundOnSprite;
			welcomeSound.Play ();
			StartCoroutine (LowerBgSound ());
		} else {
			isSound = false;
			ContextMenu.Instance.UISound.sprite = soundOffSprite;
			welcomeSound.Stop ();
		}
	}

	IEnumerator LowerBgSound () {
		yield return PV.S1;
	}

	/// <summary>
	/// Flips the setting, saves it, swaps the icon and reports the new state to the caller; turning
	/// sound off also stops the welcome sound.
	/// </summary>
	public void ToggleSound (System.Action<bool> isSoundOn) {
		if (isSound) {
            isSound = false;
			PlayerPrefs.SetInt (IS_SOUND, 1);
			ContextMenu.Instance.UISound.sprite = soundOffSprite;
			welcomeSound.Stop ();
            isSoundOn(false);
		} else {
            isSound = true;
			PlayerPrefs.SetInt (IS_SOUND, 0);
			ContextMenu.Instance.UISound.sprite = soundOnSprite;
            isSoundOn (true);
		}
	}

    /// <summary>
    /// Skips playback when sound is off or no source is assigned.
    /// </summary>
    public void PlaySound(AudioSource audio) {
        if (isSound && audio != null)
            audio.Play();
    }

}
