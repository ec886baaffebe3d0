/*
 * Plays randomized unit sounds in three groups. Each Play method picks a source at random from its
 * serialized list, nudges its pitch and plays it. It keeps that source as current so the matching
 * Stop method can halt it. OnDestroy stops all three current sources.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitAudio : MonoBehaviour
{
    [SerializeField]
    List<AudioSource> stressed;
    AudioSource curStressed;
    [SerializeField]
    List<AudioSource> damaged;
    AudioSource curDamaged;
    [SerializeField]
    List<AudioSource> move;
    AudioSource curMove;


    void OnDestroy()
    {
        StopStressed();
        StopDamaged();
        StopMove();
    }

    public void PlayStressed()
    {
        // Integer Random.Range excludes the maximum, so three sources give index 0, 1 or 2.
        int rdIndex = Random.Range(0, this.stressed.Count);
        curStressed = stressed[rdIndex];

        float rdPitch = Random.Range(0.95f, 1.05f);
        curStressed.pitch = rdPitch;

        curStressed.Play();
    }

    public void StopStressed()
    {
        // This is false before any Play call and for a destroyed source.
        if (curStressed)
        {
            curStressed.Stop();
        }
    }


    public void PlayDamaged()
    {
        int rdIndex = Random.Range(0, this.damaged.Count);
        curDamaged = damaged[rdIndex];

        float rdPitch = Random.Range(0.95f, 1.05f);
        curDamaged.pitch = rdPitch;

        curDamaged.Play();
    }

    public void StopDamaged()
    {
        if (curDamaged)
        {
            curDamaged.Stop();
        }
    }


    public void PlayMove()
    {
        int rdIndex = Random.Range(0, this.move.Count);
        curMove = move[rdIndex];

        // An inactive or disabled source is still kept as current but is not played.
        if (curMove.isActiveAndEnabled)
        {
            float rdPitch = Random.Range(0.95f, 1.05f);
            curMove.pitch = rdPitch;
            curMove.Play();
        }
    }

    public void StopMove()
    {
        if (curMove)
        {
            if (curMove.isActiveAndEnabled) 
            {
                if (curMove.isPlaying)
                {
                    curMove.Stop();
                }
                
            }
        }
    }
    
}
