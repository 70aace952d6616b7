/*
 * Turns the spectrum of the attached AudioSource into eight frequency bands each frame and scales
 * them to 0..1 against per-band peaks. Update calls OnUpdate, which runs GetSpectrumAudioSource,
 * MakeFrequencyBand, BandBuffer, CreateAudioBands and GetAmplitude in that order. Each step reads
 * arrays that the step before it filled. The public arrays are read by other components, and both
 * entry points are virtual so a subclass can replace the whole pipeline.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]

public class AudioPeer : MonoBehaviour
{
    [HideInInspector] public AudioSource audiosource;
    public float _Amplitude;
    public float _AmplitudeBuffer;
    private float _AmplitudeHighest;

    /// <summary>
    /// Holds 512 spectrum bins filled by GetSpectrumData; MakeFrequencyBand consumes exactly 512,
    /// so changing the length breaks the band split.
    /// </summary>
    public float[] samples = new float[512];
    public float[] freqBand = new float[8];
    public float[] bandBuffer = new float[8];
    /// <summary>
    /// Per-band fall step for bandBuffer. It is reset to 0.005 on each new rise and grows by 20%
    /// every frame the band stays below its buffer.
    /// </summary>
    private float[] bufferDecrease = new float[8];

    /// <summary>
    /// Per-band peaks used as divisors; seeded from _audioProfile and only ever raised until
    /// AudiopeerReset.
    /// </summary>
    private float[] freqBandHighest = new float[8];
    public float[] audioBand = new float[8];
    public float[] audioBandBuffer = new float[8];

    /// <summary>
    /// Starting peaks per band, so early quiet frames are not scaled up to 1 against a near-zero
    /// peak. AudioProfile reads its first eight entries.
    /// </summary>
    public float[] _audioProfile = new float[8];

    // Start is called before the first frame update
    void Start()
    {
        OnStart();
    }

    /// <summary>
    /// Caches the AudioSource that RequireComponent guarantees, then seeds the band peaks when a
    /// profile is set.
    /// </summary>
    public virtual void OnStart()
    {
        audiosource = GetComponent<AudioSource>();


        if (_audioProfile.Length > 0)
        {
            AudioProfile();
        }
    }

    // Update is called once per frame
    void Update()
    {
        OnUpdate();
    }

    public virtual void OnUpdate()
    {
        // A silent source zeroes all band arrays but leaves _Amplitude and the peaks as they were.
        if (audiosource.volume <= 0)
        {
            for (int i = 0; i < 8; i++)
            {
                audioBand[i] = 0;
                audioBandBuffer[i] = 0;

                freqBand[i] = 0;
                bandBuffer[i] = 0;
            }
        }

        else
        {
            GetSpectrumAudioSource();
            MakeFrequencyBand();
            BandBuffer();
            CreateAudioBands();
            GetAmplitude();
        }
    }

    void AudioProfile()
    {
        for (int i = 0; i < 8; i++)
        {
            freqBandHighest[i] = _audioProfile[i];
        }
    }

    /// <summary>
    /// Sums the eight scaled bands, so the sum lies between 0 and 8 before it is divided.
    /// </summary>
    void GetAmplitude()
    {
        float _CurrentAmplitude = 0;
        float _CurrentAmplitudeBuffer = 0;
        for (int i = 0; i < 8; i++)
        {
            _CurrentAmplitude += audioBand[i];
            _CurrentAmplitudeBuffer += audioBandBuffer[i];
        }
        if (_CurrentAmplitude > _AmplitudeHighest)
        {
            _AmplitudeHighest = _CurrentAmplitude;
        }
        // Dividing by the loudest sum seen so far keeps _Amplitude within 0..1.
        // Before anything is heard the loudest sum is 0, and so is the amplitude.
        _Amplitude = _AmplitudeHighest > 0 ? _CurrentAmplitude / _AmplitudeHighest : 0;
        _AmplitudeBuffer = _AmplitudeHighest > 0 ? _CurrentAmplitudeBuffer / _AmplitudeHighest : 0;
    }

    void CreateAudioBands()
    {
        for (int i = 0; i < 8; i++)
        {
            // The peak is raised before dividing, so audioBand never exceeds 1 in the frame that
            // sets a new peak.
            if (freqBand[i] > freqBandHighest[i])
            {
                freqBandHighest[i] = freqBand[i];
            }
            // A band that has had no energy yet has a peak of 0 and reads 0.
            audioBand[i] = freqBandHighest[i] > 0 ? (freqBand[i] / freqBandHighest[i]) : 0;
            audioBandBuffer[i] = freqBandHighest[i] > 0 ? (bandBuffer[i] / freqBandHighest[i]) : 0;
        }
    }

    void GetSpectrumAudioSource()
    {
        audiosource.GetSpectrumData(samples, 0, FFTWindow.Blackman);
    }

    void BandBuffer()
    {
        for (int q = 0; q < 8; q++)
        {
            // Example: a band reading 0.4 above its buffer sets the buffer to 0.4. On later
            // quieter frames the buffer falls by 0.005, 0.006, 0.0072 and so on, a decay that
            // speeds up until the band rises again.
            if (freqBand[q] > bandBuffer[q])
            {
                bandBuffer[q] = freqBand[q];
                bufferDecrease[q] = 0.005f;
            }

            if (freqBand[q] < bandBuffer[q])
            {
                bandBuffer[q] -= bufferDecrease[q];
                bufferDecrease[q] *= 1.2f;
            }
        }
    }

    void MakeFrequencyBand()
    {
        int count = 0;

        for (int i = 0; i < 8; i++)
        {
            float average = 0;
            // Band i takes 2^(i+1) bins: 2, 4, 8 up to 256, which total 510. Band 7 takes two more
            // so that all 512 bins are used.
            int sampleCount = (int)Mathf.Pow(2, i) * 2;
            if (i == 7)
            {
                sampleCount += 2;
            }

            for (int j = 0; j < sampleCount; j++)
            {
                // Each bin is weighted by its 1-based index, which lifts higher bins. The sum is
                // divided by count, the running total of bins used so far (2 after band 0, 6 after
                // band 1), not by this band's own size.
                average += samples[count] * (count + 1);
                count++;
            }
            average /= count;

            freqBand[i] = average * 10;
        }
    }
    public void AudiopeerReset()
    {
        // Replaces every array with a new zeroed one, clears the amplitude peak and re-seeds band
        // peaks from _audioProfile, so scaling starts over. Code holding the old array references
        // keeps the old values.
        for (int i = 0; i < freqBandHighest.Length; i++)
        {
            samples = new float[512];
            freqBand = new float[8];
            bandBuffer = new float[8];
            bufferDecrease = new float[8];

            freqBandHighest = new float[8];
            audioBand = new float[8];
            audioBandBuffer = new float[8];

            _Amplitude = 0;
            _AmplitudeBuffer = 0;
            _AmplitudeHighest = 0;

            AudioProfile();
        }
    }

}
