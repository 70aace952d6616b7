/*
 * Rewinds and restarts a list of AudioSources when the game's checkpoint ID matches _resetID,
 * optionally fading them out first and resetting their AudioPeer band peaks. ResetSource can also
 * be run from the inspector context menu.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ResetAudio : MonoBehaviour
{
    public List<AudioSource> _sources;
    
    public enum Operator
    {
        Equal, HigherEqual
    }

    public bool _changeVolume = true;
    public bool _resetFreqBandHighest;
    public float _volume = 1;
    public bool _play = true;
    public float _fadeTime;
    public int _resetID;
    public Operator _operator;

    [ContextMenu("ResetSource")]
    public void ResetSource()
    {
        // && binds before ||, so this is "equal in Equal mode, or at least equal in HigherEqual
        // mode". Example: _resetID 2 with HigherEqual resets at checkpoint 3.
        if (GameManager._instance._checkpointID == _resetID && _operator == Operator.Equal ||
            GameManager._instance._checkpointID >= _resetID && _operator == Operator.HigherEqual)
        {
            foreach (AudioSource aS in _sources)
            {
                if (_changeVolume)
                {
                    // Each source fades to 0 over _fadeTime and is reset only when its own fade
                    // completes.
                    DOTween.To(() => aS.volume, x => aS.volume = x, 0, _fadeTime).Play().OnComplete(() => ResetSource(aS));
                }
                else
                {
                    ResetSource(aS);
                }
            }
        }
    }

    void ResetSource(AudioSource source)
    {
        source.time = 0f;
        if (_changeVolume) source.volume = _volume;
        if (_play) source.Play();

        if (_resetFreqBandHighest)
        {
            // Needs an AudioPeer on the same object as the source when _resetFreqBandHighest is
            // set.
            AudioPeer _aP = source.GetComponent<AudioPeer>();
            _aP.AudiopeerReset();
        }
    }
}
