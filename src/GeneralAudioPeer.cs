/*
 * Merges several AudioPeer components into one set of bands and one amplitude. Its own spectrum is
 * never read: OnUpdate replaces the base pipeline with a per-band maximum over the peers whose
 * source is audible, plus a mean of their amplitudes.
 */
using UnityEngine;

public class GeneralAudioPeer : AudioPeer
{
    public AudioPeer[] audiopeers;

    /// <summary>
    /// Left empty so no AudioSource is cached and no profile is applied; every value comes from the
    /// peers.
    /// </summary>
    public override void OnStart()
    {

    }

    public override void OnUpdate()
    {
        GetBands();
        GetAverageAmplitude();
    }

    void GetAverageAmplitude()
    {
        float _Current = 0;
        for (int i = 0; i < audiopeers.Length; i++)
        {
            _Current += audiopeers[i]._Amplitude;
        }
        // Averages over all peers, audible or not; a muted peer still adds its last amplitude.
        // _AmplitudeBuffer is not set here.
        _Amplitude = _Current / audiopeers.Length;
    }

    void GetBands()
    {
        for (int i = 0; i < 8; i++)
        {
            float _max = 0;

            for (int j = 0; j < audiopeers.Length; j++)
            {
                // A peer whose source volume is 0 is skipped. If every peer is muted, the band
                // reads 0.
                if (audiopeers[j].audioBand[i] > _max && audiopeers[j].audiosource.volume > 0)
                {
                    _max = audiopeers[j].audioBand[i];
                }
            }
            audioBand[i] = _max;
        }

        for (int i = 0; i < 8; i++)
        {
            float _max = 0;

            for (int j = 0; j < audiopeers.Length; j++)
            {
                if (audiopeers[j].audioBandBuffer[i] > _max && audiopeers[j].audiosource.volume > 0)
                {
                    _max = audiopeers[j].audioBandBuffer[i];
                }
            }
            audioBandBuffer[i] = _max;
        }

        for (int i = 0; i < 8; i++)
        {
            float _max = 0;

            for (int j = 0; j < audiopeers.Length; j++)
            {
                if (audiopeers[j].freqBand[i] > _max && audiopeers[j].audiosource.volume > 0)
                {
                    _max = audiopeers[j].freqBand[i];
                }
            }
            freqBand[i] = _max;
        }

        for (int i = 0; i < 8; i++)
        {
            float _max = 0;

            for (int j = 0; j < audiopeers.Length; j++)
            {
                if (audiopeers[j].bandBuffer[i] > _max && audiopeers[j].audiosource.volume > 0)
                {
                    _max = audiopeers[j].bandBuffer[i];
                }
            }
            bandBuffer[i] = _max;
        }
    }
}
