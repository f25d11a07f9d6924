/*
 * Plays short sound effects by name and mutes music and effects from saved preferences. It works
 * through a static instance and a static clip table that the first instance's Awake fills. Shot
 * picks a random clip from the named array and plays it on one of two effect sources. A shared
 * buffer drops repeats of the same name until a coroutine clears it about every 0.05 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[RequireComponent(typeof(AudioSource))]
public class AudioAssistant : MonoBehaviour {
    public static AudioAssistant main;

    AudioSource sfx;
    AudioSource sfx2;
    AudioSource music;

    public AudioClip[] clack, click, shuf, zoomin, zoomout, select, gameOver, outOfShuffles;
    static Dictionary<string, AudioClip[]> data = new Dictionary<string, AudioClip[]>();

    static List<string> mixBuffer = new List<string>();
    static float mixBufferClearDelay = 0.05f;

    public float sfxVolume = 1;

    string currentTrack;
    /// <summary>
    /// Needs at least three AudioSource components on the object: the first two for effects and the
    /// third for music.
    /// </summary>
    void Awake() {
        if (main == null) {
            main = this;
            var sources = GetComponents<AudioSource>();
            sfx = sources[0];
            sfx2 = sources[1];
            music = sources[2];
            if (PlayerPrefs.GetInt("Music", 1) == 0) music.mute = true;
            if (PlayerPrefs.GetInt("Sfx", 1) == 0) sfx.mute = sfx2.mute = true;
            data.Clear();
            data.Add("clack", clack);
            data.Add("click", click);
            data.Add("shuf", shuf);
            data.Add("zoomin", zoomin);
            data.Add("zoomout", zoomout);
            data.Add("select", select);
            data.Add("gameOver", gameOver);
            data.Add("outOfShuffles", outOfShuffles);

            StartCoroutine(MixBufferRoutine());
        }
    }

    /// <summary>
    /// Counts unscaled time, so the buffer still clears when Time.timeScale is 0. Clearing happens
    /// at window boundaries, so a repeat can be blocked for anywhere up to the delay.
    /// </summary>
    IEnumerator MixBufferRoutine() {
        float time = 0;
        while (true) {
            time += Time.unscaledDeltaTime;
            yield return 0;
            if (time >= mixBufferClearDelay) {
                mixBuffer.Clear();
                time = 0;
            }
        }
    }


    public void Shot2(string clip) {
        Shot(clip, -1);
    }

    /// <summary>
    /// Static, so it depends on main having run Awake. Unknown names and empty arrays play nothing.
    /// </summary>
    public static void Shot(string clip, int combo = -1) {
        if (data.ContainsKey(clip) && !mixBuffer.Contains(clip)) {
            if (data[clip].Length == 0) return;
            float comboPitch = 1;
            if (combo >= 0) {
                // Pitch on sfx2 rises 0.1 per combo step, so combo 3 gives 1.3. A negative combo
                // plays on sfx at that source's own pitch.
                comboPitch = 1 + 0.1f * combo;
                mixBuffer.Add(clip);
                main.sfx2.pitch = comboPitch;
                main.sfx2.PlayOneShot(data[clip][Random.Range(0, data[clip].Length)]);
            } else {
                mixBuffer.Add(clip);
                main.sfx.PlayOneShot(data[clip][Random.Range(0, data[clip].Length)]);
            }
        }
    }

    public void UpdateSfx() {
        sfx.mute = PlayerPrefs.GetInt("Sfx", 1) == 0;
        sfx2.mute = PlayerPrefs.GetInt("Sfx", 1) == 0;
    }

    public void UpdateMusic() {
        music.mute = PlayerPrefs.GetInt("Music", 1) == 0;
    }
}
