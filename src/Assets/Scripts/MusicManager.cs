/*
 * Plays music across scenes from one persistent object set up on the title screen, whose volume is
 * the product of a local fade level, a global level and a per-type level. PlayTrack fades out the
 * current track via EndCurrentTrack and waits for it to stop. It then starts a named clip from
 * Resources, or the clip PreloadTrack picked at random for the current skin. Update applies the
 * levels to both sources every frame.
 */
using UnityEngine; using System.IO; using System.Collections; using System.Collections.Generic;

public class MusicManager : MonoBehaviour
{

    public AudioSource ourAudio;
    public AudioSource preloadedAudio;
    public AudioSource titleAltAudio;

    [Range(0, 1)]
    public float localLevel;
    [Range(0, 1)]
    public float globalLevel;
    public MusicState musicState;
    public MusicType musicType;
    [Range(0, 1)]
    public float musicTypeLevel = 1f;

    static MusicManager musicMgrInstance;

    public Title ourTitle;

    public List<string> inGameTrackNames;
    public List<string> inGameDBTrackNames;

    public SkinMode ourSkinMode;

    // Use this for initialization
    void Start()
    {


        // Setup runs only in the TitleScreen scene; the first instance becomes the static one and
        // a later copy destroys its own object.
        if (Application.loadedLevelName == "TitleScreen")
        {
            DontDestroyOnLoad(this);
            if (musicMgrInstance == null)
            {
                musicMgrInstance = this;
            }
            else
            {
                DestroyObject(gameObject);
            }

            localLevel = 1f;
            musicTypeLevel = 1f;
            SetMusicType(MusicType.Menu);

            ourAudio.clip = Resources.Load("Music/Kickmen ThemeLoop") as AudioClip;
            ourAudio.Play();
            musicState = MusicState.Playing;

            SetAppropriatetitleMusic();

        }



    }

    public void SetAppropriatetitleMusic()
    {
        if (ourTitle.ourSkinMode == SkinMode.DeathBall)
        {
            ourAudio.mute = true;
            titleAltAudio.mute = false;
        }
        else
        {
            ourAudio.mute = false;
            titleAltAudio.mute = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (ourTitle != null)
        {
            ourSkinMode = ourTitle.ourSkinMode;
        }


        // InGame eases the type level toward 0.42 by 0.5% of the gap per frame, so the rate
        // depends on frame rate; Menu jumps straight back to full.
        switch (musicType)
        {
            case MusicType.Menu:
                musicTypeLevel = 1f;
                break;

            case MusicType.InGame:
                musicTypeLevel = Mathf.Lerp(musicTypeLevel, 0.42f, 0.005f);
                break;
        }

        // Both sources share one volume, so muting decides which of them is heard.
        ourAudio.volume = (1f * localLevel * globalLevel * musicTypeLevel);
        titleAltAudio.volume = (1f * localLevel * globalLevel * musicTypeLevel);

    }

    public void SetMusicType(MusicType t)
    {
        musicType = t;
    }

    public void PlayTrack(string Trackname)
    {
        StartCoroutine(DoPlayTrack(Trackname));
    }

    public void PreloadTrack()
    {
        // Only Normal and DeathBall skins load a clip; any other skin leaves the previous preload
        // in place. The int Range excludes its upper bound, so every list index can be picked.
        if (ourSkinMode == SkinMode.Normal)
        {
            string Trackname = inGameTrackNames[Random.Range(0, inGameTrackNames.Count)];
            preloadedAudio.clip = Resources.Load("Music/" + Trackname) as AudioClip;
        } else if (ourSkinMode == SkinMode.DeathBall)
        {
            string Trackname = inGameDBTrackNames[Random.Range(0, inGameDBTrackNames.Count)];
            preloadedAudio.clip = Resources.Load("Music/DBtracks/" + Trackname) as AudioClip;
        }
    }

    IEnumerator DoPlayTrack(string Trackname)
    {
        Debug.Log("PLaying Track " + Trackname);
        EndCurrentTrack(0.1f);
        while (ourAudio.isPlaying)
        {
            // quick end 
            yield return null;
        }

        yield return new WaitForSeconds(1f);
        // "PRELOADED" is a reserved name that takes the clip chosen earlier by PreloadTrack
        // instead of loading one.
        if (Trackname != "PRELOADED")
        {
            ourAudio.clip = Resources.Load("Music/" + Trackname) as AudioClip;
        } else
        {
            ourAudio.clip = preloadedAudio.clip;
        }
        localLevel = 1f;
        musicTypeLevel = 1f;
        ourAudio.mute = false;
        ourAudio.Play();
        titleAltAudio.mute = true;
        musicState = MusicState.Playing;
    }

    public void EndCurrentTrack(float speed)
    {
        // When nothing is playing no fade starts, and the wait loop in DoPlayTrack ends as soon as
        // the source is not playing.
        if (musicState != MusicState.Playing)
            return;
        StartCoroutine(DoEndTrack(speed));
    }

    IEnumerator DoEndTrack(float speed)
    {
        // Each frame removes a fraction speed of the level; at 0.1 from full, 0.9^22 is about
        // 0.098, so about 22 frames pass before the source is stopped.
        while (localLevel > 0.1f)
        {
            localLevel = Mathf.Lerp(localLevel, 0, speed);
            yield return null;
        }
        localLevel = 0f;
        ourAudio.Stop();
        musicState = MusicState.Stopped;
        Debug.Log("Music stopped");
    }
}
