// Stand-in for Unity's audio (AudioSource, AudioClip, AudioType, UnityEngine.Audio.AudioMixer/AudioMixerGroup):
// no sound is made, but the state is kept: a playing source's time runs with the (unscaled) simulated clock, a
// non-looping clip stops at its end, mixer floats keep their values. WAV data gives a clip its real length and samples;
// other or missing audio gives a one-second silent clip.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Audio;

namespace UnityEngine
{
    /// <summary>
    /// No comment needed here.
    /// </summary>
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, MPEG = 13, OGGVORBIS = 14, WAV = 20 }

    public sealed class AudioClip : Object
    {
        float[] pcm;    // interleaved samples; null: silence
        public int samples { get; private set; } = 44100;
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        AudioClip() { }

        /// <summary>
        /// When offsetSamples plus the buffer runs past the clip's end, this stub fills the rest of
        /// data with zeros, whereas Unity wraps around and reads the remaining samples from the
        /// clip's start. A silent clip (no pcm) always gives all zeros and true.
        /// </summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            int from = offsetSamples * channels, n = pcm == null ? 0 : Math.Max(0, Math.Min(data.Length, pcm.Length - from));
            if (n > 0) Array.Copy(pcm, from, data, 0, n);
            Array.Clear(data, n, data.Length - n);
            return true;
        }

        /// <summary>A clip from downloaded bytes: WAV is decoded, anything else is one silent second.</summary>
        internal static AudioClip FromFile(byte[] b, string name)
        {
            if (b == null || b.Length == 0) return null;
            AudioClip clip = new AudioClip { name = name };
            if (b.Length < 12 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF" || Encoding.ASCII.GetString(b, 8, 4) != "WAVE") return clip;
            int format = 1, bits = 16, pos = 12;
            while (pos + 8 <= b.Length)
            {
                string id = Encoding.ASCII.GetString(b, pos, 4);
                int size = BitConverter.ToInt32(b, pos + 4), body = pos + 8;
                if (id == "fmt " && body + 16 <= b.Length)
                {
                    format = BitConverter.ToUInt16(b, body);
                    clip.channels = Math.Max(1, (int)BitConverter.ToUInt16(b, body + 2));
                    clip.frequency = BitConverter.ToInt32(b, body + 4);
                    bits = BitConverter.ToUInt16(b, body + 14);
                    if (format == 0xFFFE && body + 26 <= b.Length) format = BitConverter.ToUInt16(b, body + 24);
                }
                else if (id == "data")
                {
                    int bytesPer = Math.Max(1, bits / 8), n = Math.Max(0, Math.Min(size, b.Length - body)) / bytesPer;
                    float[] pcm = new float[n];
                    for (int i = 0, p = body; i < n; i++, p += bytesPer)
                        pcm[i] = bits == 8 ? (b[p] - 128) / 128f
                            : bits == 16 ? BitConverter.ToInt16(b, p) / 32768f
                            : bits == 24 ? (b[p] | (b[p + 1] << 8) | ((sbyte)b[p + 2] << 16)) / 8388608f
                            : format == 3 ? BitConverter.ToSingle(b, p) : BitConverter.ToInt32(b, p) / 2147483648f;
                    clip.pcm = pcm;
                    clip.samples = n / clip.channels;
                    break;
                }
                if (size < 0) break;
                pos = body + size + (size & 1);
            }
            return clip;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        AudioClip clipRef;
        bool playing, paused;
        float startedAt, position, oneShotUntil = -1f, oneShotLeft;
        float vol = 1f;

        static float Now { get { return Time.unscaledTime; } }

        public AudioClip clip
        {
            get { return clipRef; }
            set { if (!ReferenceEquals(value, clipRef)) { playing = paused = false; position = 0f; } clipRef = value; }
        }
        public bool loop { get; set; }
        public float volume { get { return vol; } set { vol = Mathf.Clamp(value, 0f, 1f); } }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        // where the clip is now; ends a non-looping clip that has run out
        float Position()
        {
            if (!playing) return position;
            float len = clipRef != null ? clipRef.length : 0f, t = Now - startedAt;
            if (len <= 0f) { playing = false; return position = 0f; }
            if (loop) return t % len;
            if (t >= len) { playing = false; return position = 0f; }
            return t;
        }

        public float time { get { return Position(); } }

        public bool isPlaying { get { Position(); return playing || Now < oneShotUntil; } }

        public void Play()
        {
            if (clipRef == null) return;
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            if (playing || paused) position = 0f;
            playing = true; paused = false;
            startedAt = Now - position;
        }

        public void PlayOneShot(AudioClip oneShot) { PlayOneShot(oneShot, 1f); }
        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
            if (oneShot == null) { Debug.LogError("PlayOneShot was called with a null AudioClip."); return; }
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            oneShotUntil = Math.Max(oneShotUntil, Now + oneShot.length);
        }

        public void Stop() { playing = paused = false; position = oneShotLeft = 0f; oneShotUntil = -1f; }

        public void Pause()
        {
            float p = Position();
            if (Now < oneShotUntil) { oneShotLeft = oneShotUntil - Now; oneShotUntil = -1f; }
            if (playing) { position = p; playing = false; paused = true; }
        }

        public void UnPause()
        {
            if (oneShotLeft > 0f) { oneShotUntil = Now + oneShotLeft; oneShotLeft = 0f; }
            if (paused) { paused = false; playing = true; startedAt = Now - position; }
        }

        internal override void ResetRuntimeState() { Stop(); }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, AudioMixerGroup> groups = new Dictionary<string, AudioMixerGroup>();

        AudioMixer() { }

        /// <summary>
        /// Any name is accepted and stored here, so this always returns true; Unity's AudioMixer
        /// returns false for a name that isn't an exposed parameter and keeps nothing.
        /// </summary>
        public bool SetFloat(string name, float value) { floats[name] = value; return true; }

        /// <summary>The value last set; an exposed parameter never set reads 0 (0 dB, the mixer's default level).</summary>
        public bool GetFloat(string name, out float value)
        {
            // An unknown name reads 0 and returns true in this stub, where Unity returns false.
            if (!floats.TryGetValue(name, out value)) value = 0f;
            return true;
        }

        /// <summary>
        /// Each distinct subPath gets one group made on first request and reused afterwards, with
        /// null or empty mapped to a group named "Master". The result always has exactly one
        /// element, so a path that Unity would find no match for (an empty array) still yields a
        /// group here.
        /// </summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            string key = string.IsNullOrEmpty(subPath) ? "Master" : subPath;
            if (!groups.TryGetValue(key, out AudioMixerGroup g)) groups[key] = g = new AudioMixerGroup { name = key };
            return new[] { g };
        }
    }

    public class AudioMixerGroup : Object
    {
        internal AudioMixerGroup() { }
    }
}
