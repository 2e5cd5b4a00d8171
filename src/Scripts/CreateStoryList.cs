/*
 * Builds a scrolling list of scenarios. It fetches the scenario file names from a tool server,
 * then fetches each scenario's JSON one by one, parses it into CreateStoryManager.StoryData, and
 * instantiates one row per scenario under contentObj. Each row's edit button hands its StoryData
 * to CreateStoryManager.static_data and loads the StoryManager scene. Its delete button posts the
 * file name for deletion, destroys all rows and rebuilds the list. Row i pairs
 * storyDataList.data[i] with sa_list[i], since both follow the order of the name list.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.UI;
using LitJson;

public class CreateStoryList : MonoBehaviour
{

    /// <summary>
    /// Holds the parsed scenarios of the latest load; each load clears it first, so reloading after
    /// a delete does not duplicate entries.
    /// </summary>
    CreateStoryManager.StoryDataList storyDataList = new CreateStoryManager.StoryDataList();

    [SerializeField]
    private GameObject contentObj;
    [SerializeField]
    private GameObject storyListObjectPrefab;


    // Use this for initialization
    void Start()
    {
        GetScenarioList();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void GetScenarioList()
    {
        storyDataList.data.Clear();
        UnityWebRequest www = UnityWebRequest.Get("http://tool-server.example/sharefile/Test/php/GetScenarioList.php");
        www.Send();

        // The synchronous methods spin on the main thread until each request is done, so the frame
        // stalls for the whole load; the Coroutine variants yield instead.
        while (!www.isDone) { }

        // The response is parsed as a JSON array of file names; Path.GetFileName below strips any
        // directory part before each name is posted.
        string[] sa_list = JsonMapper.ToObject<string[]>(www.downloadHandler.text);

        WWWForm form = new WWWForm();

        for (int i = 0; i < sa_list.Length; i++)
        {

            form.AddField("filename", Path.GetFileName(sa_list[i]));

            www = UnityWebRequest.Post("http://tool-server.example/sharefile/Test/php/GetScenarioData.php", form);
            www.Send();

            while (!www.isDone) { }

            Debug.Log(www.downloadHandler.text);

            // One StoryData is added per name, so storyDataList.data and sa_list have the same
            // length and order for the row loop.
            CreateStoryManager.StoryData tmpData = JsonMapper.ToObject<CreateStoryManager.StoryData>(www.downloadHandler.text);

            storyDataList.data.Add(tmpData);

        }

        for (int i = 0; i < storyDataList.data.Count; i++)
        {
            GameObject storyListObject;

            storyListObject = Instantiate(storyListObjectPrefab, new Vector3(0, 0, 0), transform.rotation);
            storyListObject.name = "storyListObject_" + i;
            storyListObject.transform.SetParent(contentObj.transform, false);

            CreateStoryListObjectScript csloScript = storyListObject.GetComponent<CreateStoryListObjectScript>();
            csloScript.text_managementID.text = storyDataList.data[i].management_id;
            csloScript.text_title.text = storyDataList.data[i].title;
            csloScript.text_targetChara.text = storyDataList.data[i].targetChara;
            csloScript.text_stage.text = storyDataList.data[i].stage.ToString();
            csloScript.text_storyNo.text = storyDataList.data[i].storyNo.ToString();

            // j copies the loop index so that each listener keeps its own row; capturing i would
            // give every button the final value of i.
            int j = i;
            csloScript.button_hensyu.onClick.AddListener(() => EditScenarioData(storyDataList.data[j]));
            csloScript.button_delete.onClick.AddListener(() => DeleteScenarioData(sa_list[j]));
        }
    }

    public IEnumerator GetScenarioListCoroutine()
    {
        storyDataList.data.Clear();
        // Same flow as GetScenarioList, but each request yields across frames instead of spinning.
        UnityWebRequest www = UnityWebRequest.Get("http://tool-server.example/sharefile/Test/php/GetScenarioList.php");
        yield return www.Send();

        string[] sa_list = JsonMapper.ToObject<string[]>(www.downloadHandler.text);

        WWWForm form = new WWWForm();

        for (int i = 0; i < sa_list.Length; i++)
        {

            form.AddField("filename", Path.GetFileName(sa_list[i]));

            www = UnityWebRequest.Post("http://tool-server.example/sharefile/Test/php/GetScenarioData.php", form);
            yield return www.Send();

            Debug.Log(www.downloadHandler.text);

            CreateStoryManager.StoryData tmpData = JsonMapper.ToObject<CreateStoryManager.StoryData>(www.downloadHandler.text);

            storyDataList.data.Add(tmpData);

        }

        for (int i = 0; i < storyDataList.data.Count; i++)
        {
            GameObject storyListObject;

            storyListObject = Instantiate(storyListObjectPrefab, new Vector3(0, 0, 0), transform.rotation);
            storyListObject.name = "storyListObject_" + i;
            storyListObject.transform.SetParent(contentObj.transform, false);

            CreateStoryListObjectScript csloScript = storyListObject.GetComponent<CreateStoryListObjectScript>();
            csloScript.text_managementID.text = storyDataList.data[i].management_id;
            csloScript.text_title.text = storyDataList.data[i].title;
            csloScript.text_targetChara.text = storyDataList.data[i].targetChara;
            csloScript.text_stage.text = storyDataList.data[i].stage.ToString();
            csloScript.text_storyNo.text = storyDataList.data[i].storyNo.ToString();

            int j = i;
            csloScript.button_hensyu.onClick.AddListener(() => EditScenarioData(storyDataList.data[j]));
            csloScript.button_delete.onClick.AddListener(() => DeleteScenarioData(sa_list[j]));
        }


    }

    public void EditScenarioData(CreateStoryManager.StoryData data)
    {
        // Set before LoadScene so the value is already in place when the StoryManager scene
        // starts.
        CreateStoryManager.static_data = data;

        SceneManager.LoadScene("StoryManager");
    }

    public void DeleteScenarioData(string filename)
    {
        WWWForm form = new WWWForm();
        Debug.Log(filename);

        form.AddField("filename", Path.GetFileName(filename));

        UnityWebRequest www = UnityWebRequest.Post("http://tool-server.example/sharefile/Test/php/DeleteScenarioData.php", form);
        www.Send();

        while (!www.isDone)
        {
        }

        Debug.Log(www.downloadHandler.text);

        // Destroy is deferred to the end of the frame, so the old rows still exist when
        // GetScenarioList adds the new ones in the same call.
        List<GameObject> deleteObjects = GetAllChildren.GetAll(contentObj);

        foreach (GameObject obj in deleteObjects)
        {
            Destroy(obj);
        }

        GetScenarioList();

    }
    public IEnumerator DeleteScenarioDataCoroutine(string filename)
    {
        WWWForm form = new WWWForm();
        Debug.Log(filename);

        form.AddField("filename", Path.GetFileName(filename));

        UnityWebRequest www = UnityWebRequest.Post("http://tool-server.example/sharefile/Test/php/DeleteScenarioData.php", form);
        yield return www.Send();

        Debug.Log(www.downloadHandler.text);

        List<GameObject> deleteObjects = GetAllChildren.GetAll(contentObj);

        foreach (GameObject obj in deleteObjects)
        {
            Destroy(obj);
        }

        // After the yielded delete request, this still calls the blocking GetScenarioList to
        // rebuild.
        GetScenarioList();

    }

    public void EditNewItemRegistrationData()
    {
        // Opens the editor without touching CreateStoryManager.static_data.
        SceneManager.LoadScene("StoryManager");
    }
}
