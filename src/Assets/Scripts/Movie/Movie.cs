/*
 * Plays the opening movie full screen, marks it as watched, then loads the scene named in
 * nextscene. Start silences sound effects, music and voice first. It then stores 1 in
 * ADVManager.AlreadyRead_Movie under the movie's name without extension, which the movie room
 * scripts read to unlock entries. Update loads nextscene when Cross is pressed while canskip
 * holds, or once its frame counter passes 60.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
public class Movie : MonoBehaviour
{
    public static bool moviePlayerMode = false;
    FileManager filemanager;
    AudioManager audiomanager;
    public static string nextscene = "Title";
    public static bool canskip = true;

    /// <summary>
    /// Checked before it is incremented, so the automatic scene change happens on the 62nd Update
    /// call, when time is 61.
    /// </summary>
    int time = 0;
    private void Awake()
    {
        filemanager = FileManager.Instance;
        audiomanager = AudioManager.Instance;
    }

    void Start()
    {
        StartCoroutine(audiomanager.StopSEAll(0));
        StartCoroutine(audiomanager.StopBGM(0));
        audiomanager.StopVoice(0);
        QualitySettings.vSyncCount = 1;

        string movieName = "_kbo_op.mp4";

        Handheld.PlayFullScreenMovie(movieName, Color.black, FullScreenMovieControlMode.CancelOnInput);
        ADVManager.AlreadyRead_Movie[System.IO.Path.GetFileNameWithoutExtension(movieName)] = 1;
    }

    private void OnDestroy()
    {
        QualitySettings.vSyncCount = 1;
        moviePlayerMode = false;
    }


    void Update()
    {
        if (canskip && Input.GetButtonDown("Cross"))
        {
            SceneManager.LoadScene(nextscene);
        }
        if (time > 60)
        {
            canskip = true;
            SceneManager.LoadScene(nextscene);
        }
        time++;
    }

    private void OnGUI()
    {
    }

    public bool MovieisPlaying()
    {
        return false;
    }
}
