/*
 * Singleton audio player that survives scene loads. Awake keeps the first instance in _am and
 * destroys any later copy's whole object. Music and ambiance each track one current source and
 * stop it before starting another. Unit-selection sounds pick a random source from a list, and
 * StopAllLoops silences music, ambiance and prompt together.
 */
using System.Collections.Generic;
using UnityEngine;

// Plays the game's music, ambiances, unit selection and text prompt sounds; kept across scene loads.
public class AudioManager : MonoBehaviour
{
    private static AudioManager _am;
    public static AudioManager Am { get { return _am; } }

    [SerializeField]
    List<AudioSource> musics = new List<AudioSource>();
    AudioSource curMusic;
    [SerializeField]
    AudioSource gameOverMusic;
    [SerializeField]
    List<AudioSource> ambiances = new List<AudioSource>();
    AudioSource curAmbiance;
    [SerializeField]
    List<AudioSource> unitSel = new List<AudioSource>();
    [SerializeField]
    AudioSource textPrompt;

    private void Awake()
    {
        // Destroying the GameObject rather than the component also removes a duplicate's child
        // audio sources.
        if (_am != null && _am != this)
        {
            Destroy(gameObject);
            return;
        }
        _am = this;
        DontDestroyOnLoad(gameObject);
    }

    public void PlayMusic(int index)
    {
        StopMusic();
        // An index outside musics throws after the old track has stopped, leaving curMusic on that
        // stopped source.
        curMusic = musics[index];
        curMusic.Play();
    }

    public void PlayGameOverMusic()
    {
        StopMusic();
        curMusic = gameOverMusic;
        curMusic.Play();
    }

    void StopMusic()
    {
        if (curMusic)
        {
            curMusic.Stop();
        }
    }

    public void PlayAmbiance(int index)
    {
        if (curAmbiance)
        {
            curAmbiance.Stop();
        }
        curAmbiance = ambiances[index];
        curAmbiance.Play();
    }

    public void PlayUnitSel()
    {
        // The integer Random.Range excludes its upper bound, so any index from 0 to Count - 1 may
        // play; an empty list makes the indexing throw.
        AudioSource sel = unitSel[Random.Range(0, unitSel.Count)];
        // Pitch varies by up to 5% each play, so repeated selections do not sound identical.
        sel.pitch = Random.Range(0.95f, 1.05f);
        sel.Play();
    }

    // The prompt loops while text is typed; a new prompt does not restart it.
    public void PlayTextPrompt()
    {
        if (!textPrompt.isPlaying)
        {
            textPrompt.Play();
        }
    }

    public void StopTextPrompt()
    {
        textPrompt.Stop();
    }

    public void StopAllLoops()
    {
        StopMusic();
        if (curAmbiance)
        {
            curAmbiance.Stop();
        }
        StopTextPrompt();
    }
}
