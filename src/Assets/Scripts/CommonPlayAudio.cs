/*
 * Forwards play and stop calls to the AudioManager singleton, which is cached in Start, so any
 * call made before Start runs finds the field null. Play methods pass the file name through, and
 * three methods use fixed system sound names. The SE, LSE and BGM stops run the manager's stop
 * routines as coroutines on this component, while StopVoice is called directly.
 */
using UnityEngine;

public class CommonPlayAudio : MonoBehaviour
{
    AudioManager audioManager;
    // Use this for initialization
    void Start ()
    {
        audioManager = AudioManager.Instance;

    }

    public void PlaySE(string filename)
    {
        audioManager.PlaySEStart(filename);
    }
    public void PlaySysSE(string filename)
    {
        audioManager.PlaySysSEStart(filename);
    }
    public void PlaySysSE_OK()
    {
        audioManager.PlaySysSEStart("sysse_ok");
    }
    public void PlaySysSE_Change()
    {
        audioManager.PlaySysSEStart("sysse_change");
    }
    public void PlaySysSE_Cancel()
    {
        audioManager.PlaySysSEStart("sysse_cancel");
    }
    public void PlayVOICE(string filename)
    {
        audioManager.PlayVoiceStart(filename);
    }
    public void PlayBGM(string filename)
    {
        audioManager.PlayBGMStart(filename);
    }
    public void PlayLSE(string filename)
    {
        audioManager.PlayLSEStart(filename);
    }
    public void StopSE(string filename)
    {
        StartCoroutine(audioManager.StopSE());
    }
    public void StopLSE(string filename)
    {
        StartCoroutine(audioManager.StopLSE());
    }
    public void StopVOICE(string filename)
    {
        audioManager.StopVoice();
    }
    public void StopBGM(string filename)
    {
        StartCoroutine(audioManager.StopBGM());
    }
}
