using UnityEngine;

/// <summary>
/// The game's sound player: one looping music source and one for sound effects, clips loaded by
/// name. It lives on a hidden object that is kept across scene loads.
/// </summary>
public class Resound : MonoBehaviour
{
    private static Resound instance;

    private AudioSource music;
    private AudioSource sfx;

    // Volume change per second; a music fade below zero stops the music when it is silent.
    private float musicFade;
    private float sfxFade;

    private static Resound Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject speaker = new GameObject("Resound");
                DontDestroyOnLoad(speaker);

                instance = speaker.AddComponent<Resound>();
                instance.music = speaker.AddComponent<AudioSource>();
                instance.music.loop = true;
                instance.sfx = speaker.AddComponent<AudioSource>();
            }

            return instance;
        }
    }

    private static AudioClip Load(string name)
    {
        return Resources.Load<AudioClip>("Audio/" + name);
    }

    /// <summary>
    /// Plays a sound effect and returns its length. A one-shot plays over the others; otherwise it
    /// replaces the effect that the source is playing.
    /// </summary>
    public static float PlaySFX(string name, bool oneShot = true)
    {
        AudioClip clip = Load(name);

        if (oneShot)
        {
            Instance.sfx.PlayOneShot(clip);
        }
        else
        {
            Instance.sfx.clip = clip;
            Instance.sfx.Play();
        }

        return clip.length;
    }

    public static void FadeInSFX(string name)
    {
        Instance.sfx.volume = 0f;
        Instance.sfxFade = 1f;
        PlaySFX(name, false);
    }

    /// <summary>
    /// Loops the clip in place of the current music.
    /// </summary>
    public static void PlayMusic(string name)
    {
        AudioSource source = Instance.music;
        source.Stop();
        source.clip = Load(name);
        source.volume = 1f;
        Instance.musicFade = 0f;
        source.Play();
    }

    public static void StopMusic(float fade)
    {
        if (fade > 0)
        {
            Instance.musicFade = -1f / fade;
        }
        else
        {
            Instance.music.Stop();
        }
    }

    public static void FadeOutMusic()
    {
        StopMusic(1f);
    }

    private void Update()
    {
        music.volume = Mathf.Clamp01(music.volume + musicFade * Time.deltaTime);
        sfx.volume = Mathf.Clamp01(sfx.volume + sfxFade * Time.deltaTime);

        if (musicFade < 0 && music.volume <= 0)
        {
            music.Stop();
            musicFade = 0f;
        }

        if (sfx.volume >= 1)
        {
            sfxFade = 0f;
        }
    }
}
