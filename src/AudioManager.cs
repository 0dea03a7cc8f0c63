/*
 * Loads the sound effects into a native Android audio pool when the object wakes, then plays them
 * by index unless the sound preference is off. The static instance is set in Awake, so callers
 * cannot use it before then.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour {
    public enum AudioTypes
    {
        CLICK, FIND_WORD, FIREWORKS, GAIN_COIN, LETTER_POP, LETTER_SELECT, LEVEL_COMPLETE, POPUP, SCREENSHOT, SPIN_MACHINE, USE_HINT, VIDEO
    }
    public static AudioManager instance;
    public AudioSource[] sounds;
    public List<int> soundIds;


    // Use this for initialization
    private void Awake () {
        instance = this;
        soundIds = new List<int>();
        LoadSounds();	
	}

    private void LoadSounds() {
        AndroidNativeAudio.makePool(12);
        // Load order must match the AudioTypes order, because PlaySound indexes soundIds by the
        // enum value; GAIN_COIN, for example, plays coin-counter.wav.
        soundIds.Add(AndroidNativeAudio.load("SE/click.wav", false));
        soundIds.Add(AndroidNativeAudio.load("SE/find-word.wav", false));
        soundIds.Add(AndroidNativeAudio.load("SE/fireworks.wav", false));
        soundIds.Add(AndroidNativeAudio.load("SE/coin-counter.wav", false));
        soundIds.Add(AndroidNativeAudio.load("SE/letter-pop.wav", false));
        soundIds.Add(AndroidNativeAudio.load("SE/letter-select.wav", false));
        soundIds.Add(AndroidNativeAudio.load("SE/level-completed.wav", false));
        soundIds.Add(AndroidNativeAudio.load("SE/popup-message.wav", false));
        soundIds.Add(AndroidNativeAudio.load("SE/screenshot.wav", false));
        soundIds.Add(AndroidNativeAudio.load("SE/spin-machine.wav", false));
        soundIds.Add(AndroidNativeAudio.load("SE/hint-2.wav", false));
        soundIds.Add(AndroidNativeAudio.load("SE/ui_accept_3.wav", false));
    }

    public void PlaySound(int id) {
        // Sound plays unless the "sound" preference holds a value other than 1.
        if (PlayerPrefs.GetInt ("sound", 1) == 1) {
            AndroidNativeAudio.play(soundIds[id]);
        }
    }
}
