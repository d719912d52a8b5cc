/*
 * Keeps one persistent component that loads seven clips from Resources, gives each its own
 * AudioSource and plays them when game or menu code calls through Instance. Source 0 holds the
 * looping music and sources 1 to 6 hold one effect each, so replaying an effect restarts only its
 * own source. The static hasMusic and hasSound flags gate the play calls; loadResources reads them
 * from PlayerPrefs and the Set methods rewrite and save them. loadResources must run before any
 * method that indexes audioSources.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour 
{
    private AudioClip menuMusicClip;
    private AudioClip clickMenuSound;
    private AudioClip singleMagnetRemoved;
    private AudioClip monsterRemoved;
    private AudioClip monsterHit;
    private AudioClip slide;
    private AudioClip twoMagnetRemoved;

    private AudioSource[] audioSources;
    /// <summary>
    /// Set by the first Awake to run; a later copy destroys its own GameObject.
    /// </summary>
    private static AudioManager instance;
    private static bool hasMusic;
    private static bool hasSound;

    public static AudioManager Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        // Keeps the object, and the AudioSources added to it, alive across scene loads.
        DontDestroyOnLoad(gameObject);
        if (this.gameObject != instance)
        {
            if (instance == null)
            {
                instance = this;
            }
            else
            {
                Destroy(this.gameObject);
            }
        }

        loadResources();
    }

    public void loadResources()
    {
        menuMusicClip = Resources.Load("Sound/music") as AudioClip;
        clickMenuSound = Resources.Load("Sound/clickmenus") as AudioClip;
        singleMagnetRemoved = Resources.Load("Sound/singlemagnetremoved") as AudioClip;
        monsterRemoved = Resources.Load("Sound/monstersremoved") as AudioClip;
        slide = Resources.Load("Sound/slide") as AudioClip;
        twoMagnetRemoved = Resources.Load("Sound/twomagnets") as AudioClip;
        monsterHit = Resources.Load("Sound/monsterlands") as AudioClip;

        // The sources are added to this GameObject, and the Play methods rely on the fixed index
        // each clip is given below.
        audioSources = new AudioSource[7];
        for (int index = 0; index < 7; index ++)
        {
            audioSources[index] = gameObject.AddComponent<AudioSource>();
            audioSources[index].playOnAwake = false;
        }

        // Copies the saved settings into the static flags that PlaySound and PlayMusic check.
        hasMusic = HasMusic();
        hasSound = HasSound();

        audioSources[0].clip = menuMusicClip;
        audioSources[0].volume = .7f;
        audioSources[0].loop = true;

        audioSources[1].clip = clickMenuSound;
        audioSources[2].clip = singleMagnetRemoved;
        audioSources[3].clip = monsterRemoved;
        audioSources[4].clip = slide;
        audioSources[5].clip = twoMagnetRemoved;
        audioSources[6].clip = monsterHit;
    }

    public float GetGameMusicVolume()
    {
        return audioSources[0].volume;
    }

    public void SetGameMusicVolume(float volume)
    {
        // Only a playing source is changed, so a call while the music is stopped or paused is
        // ignored.
        if(audioSources[0].isPlaying)
        {
            audioSources[0].volume = volume;
        }
    }

    public void StopGameMusic()
    {
        if (audioSources[0].isPlaying)
        {
            // Pauses rather than stops; the clip and volume stay on source 0.
            PauseSound(audioSources[0]);
        }
    }

    public void PlayGameMusic()
    {
        if (!audioSources[0].isPlaying)
        {
            PlayMusic(audioSources[0]);
        }
    }

    public void RePlayGameMusic()
    {
        // Unlike PlayGameMusic, this calls Play even while the music is playing, which restarts
        // the clip.
        PlayMusic(audioSources[0]);
    }


    public void PlayButtonClick()
    {
        PlaySound(audioSources[1]);
    }

    public void PlayMagnetRemoved()
    {
        PlaySound(audioSources[2]);
    }

    public void PlayMonsterRemoved()
    {
        PlaySound(audioSources[3]);
    }

    public void PlayMonsterSlide()
    {
        PlaySound(audioSources[4]);
    }

    public void PlayTwoMagnets()
    {
        PlaySound(audioSources[5]);
    }

    public void PlayMonsterHit()
    {
        PlaySound(audioSources[6]);
    }

    public static void SetMusicOn()
    {
        hasMusic = true;
        // Saved under the key music as 1 or 0, the values HasMusic reads back; the music source
        // itself is neither started nor stopped here.
        PlayerPrefs.SetInt("music", 1);
        PlayerPrefs.Save();
    }

    public static void SetMusicOff()
    {
        hasMusic = false;
        PlayerPrefs.SetInt("music", 0);
        PlayerPrefs.Save();
    }

    public static void SetSound(bool hasSound)
    {
        // The parameter hides the static field, so the field is named through the class.
        AudioManager.hasSound = hasSound;

        if (hasSound)
        {
            PlayerPrefs.SetInt("sound", 1);
        }
        else
        {
            PlayerPrefs.SetInt("sound", 0);
        }
        PlayerPrefs.Save();
    }

    public static void SetSoundOn()
    {
        hasSound = true;
        PlayerPrefs.SetInt("sound", 1);
        PlayerPrefs.Save();
    }

    public static void SetSoundOff()
    {
        hasSound = false;
        PlayerPrefs.SetInt("sound", 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// An unsaved key defaults to 1, so sound and music count as on until a choice is saved.
    /// </summary>
    public static bool HasSound() { return PlayerPrefs.GetInt("sound", 1) == 1; }

    public static bool HasMusic() { return PlayerPrefs.GetInt("music", 1) == 1; }

    /// <summary>
    /// When sound is off the call is dropped without a message.
    /// </summary>
    public static void PlaySound(AudioSource source)
    {
        if (hasSound)
        {
            source.Play();
        }
    }

    public static void PlayMusic(AudioSource source)
    {
        if (hasMusic)
        {
            source.Play();
        }
    }

    /// <summary>
    /// Pause and stop ignore both flags.
    /// </summary>
    public static void PauseSound(AudioSource source)
    {
        source.Pause();
    }

    public static void StopSound(AudioSource source)
    {
        source.Stop();
    }
}
