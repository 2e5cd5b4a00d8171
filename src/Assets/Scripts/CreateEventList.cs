/*
 * Builds the admin list of event registrations. The list endpoint returns a JSON array of file
 * names, each name is posted to the data endpoint, and each reply is parsed with LitJson into
 * event_dataList. One prefab row per entry is added under contentObj, with buttons that edit the
 * entry, delete it or open its route list. Editing and routing hand data to other scenes through
 * static fields before loading them, while deleting posts the name, destroys the rows and rebuilds
 * the list. Each of the list-building and delete operations has a blocking version and a coroutine
 * version.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System.IO;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CreateEventList : MonoBehaviour
{
    [SerializeField]
    private GameObject contentObj;
    [SerializeField]
    private GameObject eventListObjectPrefab;

    /// <summary>
    /// Cleared at the start of each rebuild; row i shows entry i, which came from fileNames[i].
    /// </summary>
    private CreateEventManager.EventRegistrationDataList event_dataList = new CreateEventManager.EventRegistrationDataList();

    // Use this for initialization
    void Start()
    {
        GetEventRegistrationList();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void GetEventRegistrationList()
    {
        // Only the data is cleared here; existing rows must be destroyed by the caller, as the
        // delete methods do.
        event_dataList.data.Clear();

        UnityWebRequest www = UnityWebRequest.Get("http://event-admin.example/test/php/GetEventRegistrationList.php");
        www.Send();

        // Spins until the request finishes, so the frame does not advance while waiting.
        while (!www.isDone) { }

        string[] fileNames = JsonMapper.ToObject<string[]>(www.downloadHandler.text);

        WWWForm form = new WWWForm();

        for (int i = 0; i < fileNames.Length; i++)
        {
            // GetFileName drops any directory part, so "a/EventRegistration_3.json" becomes
            // "EventRegistration_3.json".
            form.AddField("filename", Path.GetFileName(fileNames[i]));
            www = UnityWebRequest.Post("http://event-admin.example/test/php/GetEventRegistrationData.php", form);
            www.Send();
            while (!www.isDone) { }

            Debug.Log(www.downloadHandler.text);

            CreateEventManager.EventRegistrationData data = JsonMapper.ToObject<CreateEventManager.EventRegistrationData>(www.downloadHandler.text);
            event_dataList.data.Add(data);
        }

        for (int i = 0; i < event_dataList.data.Count; i++)
        {
            GameObject eventListObj = Instantiate(eventListObjectPrefab, new Vector3(0, 0, 0), this.transform.rotation);
            eventListObj.name = "eventListObject_" + i;
            eventListObj.transform.SetParent(contentObj.transform, false);

            CreateEventListObjectScript eventListObj_Script = eventListObj.GetComponent<CreateEventListObjectScript>();

            eventListObj_Script.text_managementID.text = event_dataList.data[i].management_id;
            eventListObj_Script.text_name.text = event_dataList.data[i].eventName;

            // A per-iteration copy; the lambdas would otherwise share the loop variable and all
            // see its final value, Count.
            int tmp = i;
            eventListObj_Script.button_hensyu.onClick.AddListener(() =>
            {
                EditEventRegistrationData(event_dataList.data[tmp]);
            });
            // Delete and route use the raw file name from the list, while edit passes the parsed
            // data.
            eventListObj_Script.button_delete.onClick.AddListener(() => { DeleteEventRegistrationData(fileNames[tmp]); });
            eventListObj_Script.button_route.onClick.AddListener(() => { EditEventRoot_RegistrationDataList(fileNames[tmp]); });
        }
    }

    public IEnumerator GetEventRegistrationListCoroutine()
    {
        event_dataList.data.Clear();

        UnityWebRequest www = UnityWebRequest.Get("http://event-admin.example/test/php/GetEventRegistrationList.php");
        // Yields on the send so the frame keeps running instead of spinning.
        yield return www.Send();

        string[] fileNames = JsonMapper.ToObject<string[]>(www.downloadHandler.text);

        WWWForm form = new WWWForm();

        for (int i = 0; i < fileNames.Length; i++)
        {
            form.AddField("filename", Path.GetFileName(fileNames[i]));
            www = UnityWebRequest.Post("http://event-admin.example/test/php/GetEventRegistrationData.php", form);
            yield return www.Send();

            Debug.Log(www.downloadHandler.text);

            CreateEventManager.EventRegistrationData data = JsonMapper.ToObject<CreateEventManager.EventRegistrationData>(www.downloadHandler.text);
            event_dataList.data.Add(data);
        }

        for (int i = 0; i < event_dataList.data.Count; i++)
        {
            GameObject eventListObj = Instantiate(eventListObjectPrefab, new Vector3(0, 0, 0), this.transform.rotation);
            eventListObj.name = "eventListObject_" + i;
            eventListObj.transform.SetParent(contentObj.transform, false);

            CreateEventListObjectScript eventListObj_Script = eventListObj.GetComponent<CreateEventListObjectScript>();

            eventListObj_Script.text_managementID.text = event_dataList.data[i].management_id;
            eventListObj_Script.text_name.text = event_dataList.data[i].eventName;

            int tmp = i;
            eventListObj_Script.button_hensyu.onClick.AddListener(() =>
            {
                EditEventRegistrationData(event_dataList.data[tmp]);
            });
            eventListObj_Script.button_delete.onClick.AddListener(() => { DeleteEventRegistrationData(fileNames[tmp]); });
            eventListObj_Script.button_route.onClick.AddListener(() => { EditEventRoot_RegistrationDataList(fileNames[tmp]); });
        }
    }

    public void EditEventRegistrationData(CreateEventManager.EventRegistrationData data)
    {
        // CreateEventManager.Start reads this on load to fill its form.
        CreateEventManager.static_data = data;

        SceneManager.LoadScene("EventManager");
    }

    public void EditEventRoot_RegistrationDataList(string dirname)
    {
        CreateEventRoot_List.static_dirname = dirname;
        SceneManager.LoadScene("EventRoute_List");
    }

    public void DeleteEventRegistrationData(string filename)
    {
        WWWForm form = new WWWForm();
        Debug.Log(filename);
        form.AddField("filename", Path.GetFileName(filename));

        UnityWebRequest www = UnityWebRequest.Post("http://event-admin.example/test/php/DeleteEventRegistrationData.php", form);
        www.Send();

        while (!www.isDone) { }

        Debug.Log(www.downloadHandler.text);

        // Destroy takes effect at the end of the frame, so in the blocking version the old rows
        // are still present while the rebuild adds new ones.
        List<GameObject> objList = GetAllChildren.GetAll(contentObj);
        foreach (var v in objList)
        {
            Destroy(v);
        }

        GetEventRegistrationList();
    }

    public IEnumerator DeleteEventRegistrationDataCoroutine(string filename)
    {
        WWWForm form = new WWWForm();
        Debug.Log(filename);
        form.AddField("filename", Path.GetFileName(filename));

        UnityWebRequest www = UnityWebRequest.Post("http://event-admin.example/test/php/DeleteEventRegistrationData.php", form);
        yield return www.Send();

        Debug.Log(www.downloadHandler.text);

        List<GameObject> objList = GetAllChildren.GetAll(contentObj);
        foreach (var v in objList)
        {
            Destroy(v);
        }

        // The rebuild runs as its own coroutine, and this one does not wait for it.
        StartCoroutine(GetEventRegistrationListCoroutine());
    }

    public void EditNewEventRegistrationData()
    {
        // Leaves static_data unset, so CreateEventManager.Start skips filling its form.
        SceneManager.LoadScene("EventManager");
    }
}
