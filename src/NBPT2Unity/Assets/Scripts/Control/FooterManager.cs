/*
 * Keeps the footer and the free movie-reward balloons in step with the active scene and the free
 * watch recovery time. Awake subscribes to scene loads, so each later load shows or hides the
 * shared static footerObj and refreshes the balloons; Update also refreshes the balloons every
 * frame. PushEvent disables the shared event system object and asks the server for event data.
 * Depending on the result it opens the event route selection scene, shows an event popup, or loads
 * the Event scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FooterManager : MonoBehaviour
{
    /// <summary>
    /// Shared by every FooterManager; while it is null, CheckFooter leaves the footer alone.
    /// </summary>
    public static GameObject footerObj;

    public GameObject moviereward_ballon;
    public GameObject moviereward_ballon_nextTime;
    public UnityEngine.UI.Text moviereward_ballon_nextTimeText;

    public GameObject eventTapPOP;
    public ChangeSceneAsync changeSceneAsync;

    private void OnSceneLoaded(Scene scene, LoadSceneMode sceneMode)
    {
        CheckFooter(scene);
        UpdateFREE();
    }

    void Awake()
    {
        // Subscribing here means OnSceneLoaded runs for every scene loaded after this object
        // wakes.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void Start()
    {
    }

    void Update()
    {
        UpdateFREE();
    }

    private void UpdateFREE()
    {
        // The difference turns negative once the recovery time has passed. For example, recovery
        // at 10:30 and now 09:15 gives 1 h 15 min, shown as "01 時間 15 分".
        var diff = NBPTMainSystem.GetWatchRecoveryTime_FREE() - System.DateTime.Now;
        moviereward_ballon_nextTimeText.text =
            diff.Hours.ToString("00") + " 時間 " +
            diff.Minutes.ToString("00") + " 分";

        // now
        if (diff.TotalMinutes < 0)
        {
            moviereward_ballon.SetActive(true);
            moviereward_ballon_nextTime.SetActive(false);
        }
        else
        {
            moviereward_ballon.SetActive(false);
            moviereward_ballon_nextTime.SetActive(true);
        }

        // Checked after the branch above so that it overrides it: the next-time balloon only ever
        // shows on the MyPage scene.
        if (SceneManager.GetActiveScene().name != "MyPage")
        {
            moviereward_ballon_nextTime.SetActive(false);
        }
    }

    private void CheckFooter(Scene scene)
    {
        if (footerObj != null)
        {
            if (NBPTMainSystem.isPrologue)
            {
                footerObj.SetActive(false);
            }
            else
            {
                // Outside the prologue, HeaderHooterCommonScript decides per scene whether the
                // footer type is visible.
                footerObj.SetActive(HeaderHooterCommonScript.CheckHeaderFooter(scene, HeaderHooterCommonScript.Type.Footer));
            }
        }
    }

    private IEnumerator CheckFooterCoroutine(Scene scene)
    {
        // Polls once per frame until the given scene is active, then applies the same rule as
        // CheckFooter.
        while (SceneManager.GetActiveScene() != scene)
        {
            yield return null;
        }

        if (NBPTMainSystem.isPrologue)
        {
            footerObj.SetActive(false);
        }
        else
        {
            footerObj.SetActive(HeaderHooterCommonScript.CheckHeaderFooter(scene, HeaderHooterCommonScript.Type.Footer));
        }
    }

    public void PushEvent()
    {
        // Disabled before the coroutine starts, so no further tap lands before the request begins.
        NBPTMainSystem.eventSystemObj.SetActive(false);
        StartCoroutine(PushEventCoroutine());
    }

    private IEnumerator PushEventCoroutine()
    {
        NBPTMainSystem.eventSystemObj.SetActive(false);

        IEnumerator coroutine;
        coroutine = MyWebRequest.Post(
            "event/get",
            MyWebRequest.ErrorDialogType.YESNO,
            null,
            true,
            null,
            null);

        yield return StartCoroutine(coroutine);
        // The nested request leaves its bool result in Current; false means the request did not
        // succeed, so input is restored and nothing else happens.
        if (!(bool)coroutine.Current)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        NBPTMainSystem.NBPTEvent joiningEvent = NBPTMainSystem.GetJoiningEvent();
        if (joiningEvent != null)
        {
            // A joined event with no stored route id sends the player to route selection; input
            // stays off while the scene changes.
            if (PlayerPrefs.GetString("nbpt_event_route_id", string.Empty) == string.Empty)
            {
                changeSceneAsync.LoadSceneAsync("EventRoute");
                changeSceneAsync.SetReturnScene();
                yield break;
            }

            // An event is already joined and a route is stored, so the popup appears and input
            // comes back.
            NBPTMainSystem.eventSystemObj.SetActive(true);
            eventTapPOP.SetActive(true);
        }
        else
        {
            // With no joined event, the event scene opens and SetReturnScene records where to come
            // back to.
            changeSceneAsync.LoadSceneAsync("Event");
            changeSceneAsync.SetReturnScene();
        }
    }
}
