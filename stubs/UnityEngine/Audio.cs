// Stand-in for the Unity engine (UnityEngine): audio clips, audio sources that advance in unscaled
// time, their spectrum (a windowed FFT of the clip at the play position), and the audio mixer.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FFTWindow { Blackman }

    public sealed class AudioClip : Object
    {
        float[] _data;
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return (float)samples / frequency; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, _data = new float[lengthSamples * channels] };
        }

        /// <summary>
        /// offsetSamples is ignored in this stub, which always writes from the clip's start, while
        /// Unity writes the data at that offset.
        /// </summary>
        public bool SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, _data, Math.Min(data.Length, _data.Length));
            return true;
        }

        internal float Sample(long frame)
        {
            return frame < 0 || frame >= samples ? 0 : _data[frame * channels];
        }
    }

    public sealed class AudioSource : MonoBehaviour
    {
        sealed class Voice { public AudioClip clip; public double pos; }
        sealed class State { public bool playing, paused; public double pos; public readonly List<Voice> shots = new List<Voice>(); }

        readonly State _s = new State();
        float _volume = 1;
        public AudioClip clip;
        public bool loop, playOnAwake = true;

        public float volume { get { return _volume; } set { _volume = Mathf.Clamp01(value); } }
        public bool isPlaying { get { return !_s.paused && (_s.playing || _s.shots.Count > 0); } }
        public int timeSamples { get { return (int)_s.pos; } set { Seek(value); } }
        public float time
        {
            get { return clip == null ? 0 : (float)(_s.pos / clip.frequency); }
            set { Seek(clip == null ? 0 : (double)value * clip.frequency); }
        }
        void Seek(double pos) { _s.pos = clip == null ? 0 : Math.Clamp(pos, 0, clip.samples - 1); }

        void OnEnable() { if (playOnAwake) Play(); }
        void OnDisable() { Stop(); }

        public void Play()
        {
            if (!isActiveAndEnabled) return;
            if (_s.paused) { _s.paused = false; if (_s.playing) return; }
            else if (_s.playing) _s.pos = 0;
            _s.playing = clip != null;
        }
        public void Stop() { _s.playing = _s.paused = false; _s.pos = 0; _s.shots.Clear(); }
        public void Pause() { _s.paused = true; }
        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null && isActiveAndEnabled) _s.shots.Add(new Voice { clip = clip });
        }

        internal static void AdvanceAll(float unscaledDelta)
        {
            foreach (var a in FindObjectsOfType<AudioSource>()) if (a.enabled && !a._s.paused) a.Advance(unscaledDelta);
        }

        void Advance(float dt)
        {
            _s.shots.RemoveAll(v => (v.pos += dt * v.clip.frequency) >= v.clip.samples);
            if (!_s.playing) return;
            if (clip == null) { Stop(); return; }
            double p = _s.pos + dt * clip.frequency;
            if (p < clip.samples) _s.pos = p;
            else if (loop) _s.pos = p % clip.samples;
            else Stop();
        }

        /// <summary>
        /// The channel argument is ignored here and only the first channel of each clip is read,
        /// while Unity analyses the channel asked for.
        /// </summary>
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            int n = samples.Length, m = 2 * n;
            Array.Clear(samples);
            if (!isPlaying) return;
            var re = new double[m];
            var im = new double[m];
            if (_s.playing) Mix(re, clip, _s.pos);
            foreach (var v in _s.shots) Mix(re, v.clip, v.pos);
            for (int j = 0; j < m; j++)
            {
                double x = 2 * Math.PI * j / (m - 1);
                re[j] *= 0.42 - 0.5 * Math.Cos(x) + 0.08 * Math.Cos(2 * x);
            }
            Fft(re, im);
            for (int k = 0; k < n; k++) samples[k] = (float)(Math.Sqrt(re[k] * re[k] + im[k] * im[k]) / m * _volume);
        }

        static void Mix(double[] re, AudioClip c, double pos)
        {
            for (int j = 0; j < re.Length; j++) re[j] += c.Sample((long)pos - re.Length + j);
        }

        static void Fft(double[] re, double[] im)
        {
            int n = re.Length;
            for (int i = 1, j = 0; i < n; i++)
            {
                int bit = n >> 1;
                for (; (j & bit) != 0; bit >>= 1) j ^= bit;
                j ^= bit;
                if (i < j) { (re[i], re[j]) = (re[j], re[i]); (im[i], im[j]) = (im[j], im[i]); }
            }
            for (int len = 2; len <= n; len <<= 1)
                for (int k = 0, h = len / 2; k < h; k++)
                {
                    double a = -2 * Math.PI * k / len, c = Math.Cos(a), s = Math.Sin(a);
                    for (int p = k; p < n; p += len)
                    {
                        int q = p + h;
                        double tr = re[q] * c - im[q] * s, ti = re[q] * s + im[q] * c;
                        re[q] = re[p] - tr; im[q] = im[p] - ti;
                        re[p] += tr; im[p] += ti;
                    }
                }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> _values = new Dictionary<string, float>();
        /// <summary>
        /// Any name is accepted and merely stored, with no effect on sound, while Unity returns
        /// false for a parameter the mixer does not expose.
        /// </summary>
        public bool SetFloat(string name, float value) { _values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return _values.TryGetValue(name, out value); }
    }
}
