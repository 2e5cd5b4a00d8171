/*
 * Lists the scenario records stored under one event-route record and builds a prefab row for each
 * under contentObj. Their server location has two levels: dirname1 from
 * CreateEventRoot_List.static_dirname, and dirname2 from this class's static_dirname, which
 * CreateEventRoot_List sets to the chosen record's file name before loading this scene. As in that
 * list, a JSON array of file names is fetched first, then each name is posted to fetch one
 * EventRoot_ScenarioData. Rows hand their record to CreateEventRoot_Scenario_Manager for editing,
 * or delete their file and rebuild the list. Each fetch and delete exists in a spinning form and a
 * coroutine form.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;

using UnityEngine.SceneManagement;
using static CreateEventRoot_Scenario_Manager;        // データクラス
using UnityEngine.Networking;      // ネットワークライブラリのために必要

public class CreateEventRoot_Scenario_List : MonoBehaviour
{
    /// <summary>
    /// Second directory level: the file name of the registration record whose scenarios are shown.
    /// </summary>
    public static string static_dirname;
    /// <summary>
    /// Parent of the rows. A delete destroys everything GetAllChildren.GetAll returns for it before
    /// rebuilding.
    /// </summary>
    [SerializeField]
    GameObject contentObj;                      // 追加先の親オブジェクト。

    /// <summary>
    /// Row prefab, which must carry CreateEventRoot_Scenario_ListObjectScript so its texts and
    /// buttons can be filled.
    /// </summary>
    [SerializeField]
    GameObject eventroot_Scenario_ListObjectPrefab;         // プレハブ


    /// <summary>
    /// Scenario records from the last fetch, index-aligned with that fetch's file-name array.
    /// </summary>
    private EventRoot_ScenarioList eventRoot_Scenario_List = new EventRoot_ScenarioList();
    
    // Start is called before the first frame update
    void Start()
    {
        // Builds the list on scene start, so both static directory names must already be set.
        GetScenarioList();
    }

    // Update is called once per frame
    void Update()
    {
    }




    //リストを取得
    public void GetScenarioList()
    {
        // Cleared so that a rebuild after a delete does not keep the previous records.
        eventRoot_Scenario_List.data.Clear();

        WWWForm post_data = new WWWForm();
        // Both levels are cut to their last path segment by Path.GetFileName before posting.
        post_data.AddField("dirname1", Path.GetFileName(CreateEventRoot_List.static_dirname));
        post_data.AddField("dirname2", Path.GetFileName(static_dirname));
        UnityWebRequest wwwApiDeclarations = UnityWebRequest.Post("http://eventdata.example/sharefile/Test/php/GetEventRoute_Scenario_RegistrationList.php", post_data);
        wwwApiDeclarations.Send();

        // Waits in a loop until the response is complete, so the array below is parsed from the
        // full body.
        while (!wwwApiDeclarations.isDone) {}

        // An empty JSON array leaves the list empty, and no rows are built.
        string[] dirArray = JsonMapper.ToObject<string[]>(wwwApiDeclarations.downloadHandler.text);

        post_data = new WWWForm();
        // Each file name is fetched in its own request, in array order, so data index i matches
        // dirArray index i.
        for (int i = 0 ; i < dirArray.Length ; i++)
        {
            post_data.AddField("dirname1", Path.GetFileName(CreateEventRoot_List.static_dirname));
            post_data.AddField("dirname2", Path.GetFileName(static_dirname));
            post_data.AddField("filename", Path.GetFileName(dirArray[i]));
            wwwApiDeclarations = UnityWebRequest.Post("http://eventdata.example/sharefile/Test/php/GetEventRoute_Scenario_RegistrationData.php", post_data);
            wwwApiDeclarations.Send();

            while (!wwwApiDeclarations.isDone) {}

            Debug.Log(wwwApiDeclarations.downloadHandler.text);
            EventRoot_ScenarioData data = JsonMapper.ToObject<EventRoot_ScenarioData>(wwwApiDeclarations.downloadHandler.text);
            eventRoot_Scenario_List.data.Add(data);
        }

        // Rows are named after their index, as storyListObject_0, storyListObject_1 and so on.
        for (int i = 0 ; i < eventRoot_Scenario_List.data.Count ; i++)
        {
            // プレハブ複製
            GameObject listObj = Instantiate(
                eventroot_Scenario_ListObjectPrefab,
                new Vector3(0, 0, 0),
                this.transform.rotation
            );
            // Prefabをhierarchy上に生成した際に、名前が"(Clone)"となってしまうので、
            listObj.name = "storyListObject_"+ i;
            // content(親オブジェクト)の子要素にも設定
            listObj.transform.SetParent(contentObj.transform, false);
            // コンテンツの書き換え
            var listObjScript = listObj.GetComponent<CreateEventRoot_Scenario_ListObjectScript>();

            listObjScript.text_managementID.text    = eventRoot_Scenario_List.data[i].management_id;
            listObjScript.text_title.text           = eventRoot_Scenario_List.data[i].title;
            listObjScript.text_targetChara.text     = eventRoot_Scenario_List.data[i].targetChara;
            // stage and storyNo are numbers shown as their decimal text.
            listObjScript.text_stage.text           = eventRoot_Scenario_List.data[i].stage.ToString();
            listObjScript.text_storyNo.text         = eventRoot_Scenario_List.data[i].storyNo.ToString();

            // The copied index keeps each row bound to its own record. The loop variable itself
            // would read as dirArray.Length once the loop ends.
            int count = i;
            listObjScript.button_hensyu.onClick.AddListener(() =>{ 
                EditScenarioData(eventRoot_Scenario_List.data[count]);
            });
            // Delete is given the row's file name, which is posted as filename together with both
            // directory levels.
            listObjScript.button_delete.onClick.AddListener(() =>{ 
                DeleteScenarioData(dirArray[count]);
            });
        }
    }


    /// <summary>
    /// Coroutine form that yields on each send instead of spinning, so it must be started with
    /// StartCoroutine.
    /// </summary>
    public IEnumerator GetScenarioListCoroutine()
    {
        eventRoot_Scenario_List.data.Clear();

        WWWForm post_data = new WWWForm();
        post_data.AddField("dirname1", Path.GetFileName(CreateEventRoot_List.static_dirname));
        post_data.AddField("dirname2", Path.GetFileName(static_dirname));
        UnityWebRequest www = UnityWebRequest.Post("http://eventdata.example/sharefile/Test/php/GetEventRoute_Scenario_RegistrationList.php", post_data);
        yield return www.Send();

        string[] dirArray = JsonMapper.ToObject<string[]>(www.downloadHandler.text);

        post_data = new WWWForm();
        for (int i = 0 ; i < dirArray.Length ; i++)
        {
            post_data.AddField("dirname1", Path.GetFileName(CreateEventRoot_List.static_dirname));
            post_data.AddField("dirname2", Path.GetFileName(static_dirname));
            post_data.AddField("filename", Path.GetFileName(dirArray[i]));
            www = UnityWebRequest.Post("http://eventdata.example/sharefile/Test/php/GetEventRoute_Scenario_RegistrationData.php", post_data);
            yield return www.Send();

            Debug.Log(www.downloadHandler.text);
            EventRoot_ScenarioData data = JsonMapper.ToObject<EventRoot_ScenarioData>(www.downloadHandler.text);
            eventRoot_Scenario_List.data.Add(data);
        }

        for (int i = 0 ; i < eventRoot_Scenario_List.data.Count ; i++)
        {
            // プレハブ複製
            GameObject listObj = Instantiate(
                eventroot_Scenario_ListObjectPrefab,
                new Vector3(0, 0, 0),
                this.transform.rotation
            );
            // Prefabをhierarchy上に生成した際に、名前が"(Clone)"となってしまうので、
            listObj.name = "storyListObject_"+ i;
            // content(親オブジェクト)の子要素にも設定
            listObj.transform.SetParent(contentObj.transform, false);
            // コンテンツの書き換え
            var listObjScript = listObj.GetComponent<CreateEventRoot_Scenario_ListObjectScript>();

            listObjScript.text_managementID.text    = eventRoot_Scenario_List.data[i].management_id;
            listObjScript.text_title.text           = eventRoot_Scenario_List.data[i].title;
            listObjScript.text_targetChara.text     = eventRoot_Scenario_List.data[i].targetChara;
            listObjScript.text_stage.text           = eventRoot_Scenario_List.data[i].stage.ToString();
            listObjScript.text_storyNo.text         = eventRoot_Scenario_List.data[i].storyNo.ToString();

            int count = i;
            listObjScript.button_hensyu.onClick.AddListener(() =>{ 
                EditScenarioData(eventRoot_Scenario_List.data[count]);
            });
            listObjScript.button_delete.onClick.AddListener(() =>{ 
                DeleteScenarioData(dirArray[count]);
            });
        }
    }








    /// <summary>
    /// The record is stored in CreateEventRoot_Scenario_Manager.static_data before the scene
    /// switch, which is the only handoff this method makes.
    /// </summary>
    public void EditScenarioData(EventRoot_ScenarioData data) 
    {
        //データの受け渡し
        CreateEventRoot_Scenario_Manager.static_data = data;
        SceneManager.LoadScene( "EventRoute_Scenario_Manager" );
    }





    //削除
    public void DeleteScenarioData(string filename)
    {
        // Removes one scenario file, then discards every row and rebuilds the list from a new
        // fetch.
        WWWForm post_data = new WWWForm();

        Debug.Log(filename);
        post_data.AddField("dirname1", Path.GetFileName(CreateEventRoot_List.static_dirname));
        post_data.AddField("dirname2", Path.GetFileName(static_dirname));
        post_data.AddField("filename", Path.GetFileName(filename));
        UnityWebRequest wwwApiDeclarations = UnityWebRequest.Post("http://eventdata.example/sharefile/Test/php/DeleteEventRoute_Scenario_RegistrationData.php", post_data);
        wwwApiDeclarations.Send();

        while (!wwwApiDeclarations.isDone) {}

        Debug.Log(wwwApiDeclarations.downloadHandler.text);

        // Old rows are destroyed before the rebuild so the new rows are not added beside them
        // under contentObj.
        List<GameObject> objChildren = GetAllChildren.GetAll(contentObj);
        //ゲームオブジェクトを検索して全て削除する
        foreach (GameObject obj in objChildren)
        {
            Destroy(obj);
        }
        GetScenarioList();
    }



    /// <summary>
    /// After the awaited delete, the rebuild runs as its own coroutine, so this one ends without
    /// waiting for it.
    /// </summary>
    public IEnumerator DeleteScenarioDataCoroutine(string filename)
    {
        WWWForm post_data = new WWWForm();

        Debug.Log(filename);
        post_data.AddField("dirname1", Path.GetFileName(CreateEventRoot_List.static_dirname));
        post_data.AddField("dirname2", Path.GetFileName(static_dirname));
        post_data.AddField("filename", Path.GetFileName(filename));
        UnityWebRequest www = UnityWebRequest.Post("http://eventdata.example/sharefile/Test/php/DeleteEventRoute_Scenario_RegistrationData.php", post_data);
        yield return www.Send();

        Debug.Log(www.downloadHandler.text);

        List<GameObject> objChildren = GetAllChildren.GetAll(contentObj);
        //ゲームオブジェクトを検索して全て削除する
        foreach (GameObject obj in objChildren)
        {
            Destroy(obj);
        }
        StartCoroutine(GetScenarioListCoroutine());
    }






    //新規作成用のシーンに移動
    public void EditNewEventRoute_Scenario_RegistrationData() 
    {
        // Loads the scenario editor without setting static_data, so this call hands no record
        // over.
        SceneManager.LoadScene( "EventRoute_Scenario_Manager" );
    }





    //シーン移動
    public void ReturnScene()
    {
        SceneManager.LoadScene( "EventRoute_List" );
    }
}
