// Stand-in for WavUtility (a WAV helper script): only its nested AudioData, whose samples AudioManager.OnAudioRead reads.
public static class WavUtility
{
    public class AudioData
    {
        public float[] data;
    }
}
