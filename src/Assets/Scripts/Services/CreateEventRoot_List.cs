/*
 * Lists the event-route registration records stored on a server for the directory in
 * static_dirname, and builds one prefab row per record under contentObj. A list request returns a
 * JSON array of file names. Each name is then posted back to fetch that record, which LitJson maps
 * into EventRoot_RegistrationData. A row's buttons either delete its file, after which the whole
 * list is fetched and rebuilt, or move to another scene, handing data over through static fields
 * of CreateEventRoot_Manager and CreateEventRoot_Scenario_List. Each fetch and delete has a form
 * that spins until the request is done and a coroutine form that yields on the send.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;

using UnityEngine.SceneManagement;
using static CreateEventRoot_Manager;        // データクラス

public class CreateEventRoot_List : MonoBehaviour
{

    /// <summary>
    /// Directory whose records are listed. Only its last path segment, from Path.GetFileName, is
    /// posted as dirname, and CreateEventRoot_Manager and CreateEventRoot_Scenario_List also read
    /// it when they build their own requests.
    /// </summary>
    public static string static_dirname;
    /// <summary>
    /// Parent of every row. The delete methods destroy what GetAllChildren.GetAll returns for it
    /// before rebuilding.
    /// </summary>
    [SerializeField]
    GameObject contentObj;                      // 追加先の親オブジェクト。
    /// <summary>
    /// Row prefab. It must carry CreateEventRoot_ListObjectScript, because each copy's texts and
    /// buttons are filled through that component.
    /// </summary>
    [SerializeField]
    GameObject eventroot_ListObjectPrefab;         // プレハブ

    /// <summary>
    /// Records from the last refresh, in the same order as the file-name array, so index i here and
    /// in dirArray name the same record.
    /// </summary>
    EventRoot_RegistrationDataList eventroot_dataList = new EventRoot_RegistrationDataList();

    // Start is called before the first frame update
    void Start()
    {
        // The list is built as soon as the scene starts, using whatever static_dirname holds at
        // that moment.
        GetEventRoot_RegistrationList();
    }

    // Update is called once per frame
    void Update()
    {
    }




    public void GetEventRoot_RegistrationList()
    {
        WWWForm post_data = new WWWForm();
        // Cleared first so that a refresh after a delete holds only the freshly fetched records
        // instead of appending them to the old ones.
        eventroot_dataList.data.Clear();

        // Path.GetFileName keeps only the last segment, so "data/events/Summer" is posted as
        // "Summer".
        post_data.AddField("dirname", Path.GetFileName(static_dirname));
        UnityWebRequest wwwApiDeclarations = UnityWebRequest.Post("http://eventdata.example/sharefile/Test/php/GetEventRoute_RegistrationList.php", post_data);
        wwwApiDeclarations.Send();

        // Spins until the request completes, so the method continues only once the response body
        // is there to parse.
        while (!wwwApiDeclarations.isDone) {}

        // The body is expected to be a JSON array of strings, one per record file. With an empty
        // array, no record request is sent and no row is built.
        string[] dirArray = JsonMapper.ToObject<string[]>(wwwApiDeclarations.downloadHandler.text);

        post_data = new WWWForm();
        // One request per file name, sent one after another, so responses are added to
        // eventroot_dataList in dirArray order.
        for (int i = 0 ; i < dirArray.Length ; i++)
        {
            post_data.AddField("dirname", Path.GetFileName(static_dirname));
            post_data.AddField("filename", Path.GetFileName(dirArray[i]));
            wwwApiDeclarations = UnityWebRequest.Post("http://eventdata.example/sharefile/Test/php/GetEventRoute_RegistrationData.php", post_data);
            wwwApiDeclarations.Send();

            while (!wwwApiDeclarations.isDone) {}

            Debug.Log(wwwApiDeclarations.downloadHandler.text);
            // LitJson maps the response's JSON keys onto EventRoot_RegistrationData fields of the
            // same names.
            EventRoot_RegistrationData data = JsonMapper.ToObject<EventRoot_RegistrationData>(wwwApiDeclarations.downloadHandler.text);
            eventroot_dataList.data.Add(data);
        }

        // A row is created for each fetched record and named by its index, as
        // eventroot_ListObject_0, eventroot_ListObject_1 and so on.
        for (int i = 0 ; i < eventroot_dataList.data.Count ; i++)
        {
            // プレハブ複製
            GameObject listObj = Instantiate(
                eventroot_ListObjectPrefab,
                new Vector3(0, 0, 0),
                this.transform.rotation
            );
            // Prefabをhierarchy上に生成した際に、名前が"(Clone)"となってしまうので、
            listObj.name = "eventroot_ListObject_"+ i;
            // content(親オブジェクト)の子要素にも設定
            listObj.transform.SetParent(contentObj.transform, false);
            // コンテンツの書き換え
            var listObjScript = listObj.GetComponent<CreateEventRoot_ListObjectScript>();

            // type is shown as its number, which is the dropdown index that
            // CreateEventRoot_Manager saved.
            listObjScript.text_managementID.text    = eventroot_dataList.data[i].management_id;
            listObjScript.text_type.text            = eventroot_dataList.data[i].type.ToString();
            listObjScript.text_name.text            = eventroot_dataList.data[i].titleName;

            // A per-iteration copy of i is captured so each row's listeners refer to their own
            // record. Capturing i itself would leave every button seeing the loop's final value,
            // one past the last index.
            int count = i;
            // Edit stores the record for CreateEventRoot_Manager and switches scenes.
            listObjScript.button_hensyu.onClick.AddListener(() =>{ 
                EditEventRoot_RegistrationData(eventroot_dataList.data[count], dirArray[count]);
            });
            listObjScript.button_delete.onClick.AddListener(() =>{ 
                DeleteEventRoot_RegistrationData(dirArray[count]);
            });
            // The scenario button passes the record's file name, which
            // CreateEventRoot_Scenario_List uses as its second directory level.
            listObjScript.button_scenario.onClick.AddListener(() =>{ 
                EditEventRoute_Scenario_RegistrationDataList(dirArray[count]);
            });
        }


    }


    /// <summary>
    /// Same fetch and build as GetEventRoot_RegistrationList, but each send is awaited by yielding,
    /// so frames keep running while requests are in flight. It has to be run with StartCoroutine.
    /// </summary>
    public IEnumerator GetEventRoot_RegistrationListCoroutine()
    {
        WWWForm post_data = new WWWForm();
        eventroot_dataList.data.Clear();

        post_data.AddField("dirname", Path.GetFileName(static_dirname));
        UnityWebRequest www = UnityWebRequest.Post("http://eventdata.example/sharefile/Test/php/GetEventRoute_RegistrationList.php", post_data);
        yield return www.Send();

        string[] dirArray = JsonMapper.ToObject<string[]>(www.downloadHandler.text);

        post_data = new WWWForm();
        for (int i = 0 ; i < dirArray.Length ; i++)
        {
            post_data.AddField("dirname", Path.GetFileName(static_dirname));
            post_data.AddField("filename", Path.GetFileName(dirArray[i]));
            www = UnityWebRequest.Post("http://eventdata.example/sharefile/Test/php/GetEventRoute_RegistrationData.php", post_data);
            yield return www.Send();

            Debug.Log(www.downloadHandler.text);
            EventRoot_RegistrationData data = JsonMapper.ToObject<EventRoot_RegistrationData>(www.downloadHandler.text);
            eventroot_dataList.data.Add(data);
        }

        for (int i = 0 ; i < eventroot_dataList.data.Count ; i++)
        {
            // プレハブ複製
            GameObject listObj = Instantiate(
                eventroot_ListObjectPrefab,
                new Vector3(0, 0, 0),
                this.transform.rotation
            );
            // Prefabをhierarchy上に生成した際に、名前が"(Clone)"となってしまうので、
            listObj.name = "eventroot_ListObject_"+ i;
            // content(親オブジェクト)の子要素にも設定
            listObj.transform.SetParent(contentObj.transform, false);
            // コンテンツの書き換え
            var listObjScript = listObj.GetComponent<CreateEventRoot_ListObjectScript>();

            listObjScript.text_managementID.text    = eventroot_dataList.data[i].management_id;
            listObjScript.text_type.text            = eventroot_dataList.data[i].type.ToString();
            listObjScript.text_name.text            = eventroot_dataList.data[i].titleName;

            int count = i;
            listObjScript.button_hensyu.onClick.AddListener(() =>{ 
                EditEventRoot_RegistrationData(eventroot_dataList.data[count], dirArray[count]);
            });
            listObjScript.button_delete.onClick.AddListener(() =>{ 
                DeleteEventRoot_RegistrationData(dirArray[count]);
            });
            listObjScript.button_scenario.onClick.AddListener(() =>{ 
                EditEventRoute_Scenario_RegistrationDataList(dirArray[count]);
            });
        }
    }




    /// <summary>
    /// Only data is used. It goes into CreateEventRoot_Manager.static_data, which that class's
    /// Start reads and InitEventRoot_Manager then clears.
    /// </summary>
    public void EditEventRoot_RegistrationData(EventRoot_RegistrationData data, string dirname) 
    {
        CreateEventRoot_Manager.static_data = data;
        SceneManager.LoadScene( "EventRoute_Manager" );
    }




    /// <summary>
    /// The chosen file name becomes CreateEventRoot_Scenario_List.static_dirname, while
    /// static_dirname of this class stays set as the first level.
    /// </summary>
    public void EditEventRoute_Scenario_RegistrationDataList(string dirname) 
    {
        CreateEventRoot_Scenario_List.static_dirname = dirname;
        SceneManager.LoadScene( "EventRoute_Scenario_List" );
    }




    //ゲームオブジェクトを検索して削除する
    public void DeleteEventRoot_RegistrationData(string filename)
    {
        // Deletes one record file on the server, then rebuilds the whole list from a fresh fetch
        // instead of removing a single row.
        WWWForm post_data = new WWWForm();

        Debug.Log(filename);
        post_data.AddField("dirname", Path.GetFileName(static_dirname));
        post_data.AddField("filename", Path.GetFileName(filename));
        UnityWebRequest wwwApiDeclarations = UnityWebRequest.Post("http://eventdata.example/sharefile/Test/php/DeleteEventRoute_RegistrationData.php", post_data);
        wwwApiDeclarations.Send();

        while (!wwwApiDeclarations.isDone) {}

        Debug.Log(wwwApiDeclarations.downloadHandler.text);

        // Everything GetAllChildren.GetAll returns for contentObj is destroyed before the rebuild,
        // so the new rows do not stack beside the old ones.
        List<GameObject> objChildren = GetAllChildren.GetAll(contentObj);
        //ゲームオブジェクトを検索して全て削除する
        foreach (GameObject obj in objChildren)
        {
            Destroy(obj);
        }
        GetEventRoot_RegistrationList();
    }


    /// <summary>
    /// Coroutine form of the delete. After the awaited response it starts
    /// GetEventRoot_RegistrationListCoroutine as a separate coroutine and ends without waiting for
    /// it.
    /// </summary>
    public IEnumerator DeleteEventRoot_RegistrationDataCoroutine(string filename)
    {
        WWWForm post_data = new WWWForm();

        Debug.Log(filename);
        post_data.AddField("dirname", Path.GetFileName(static_dirname));
        post_data.AddField("filename", Path.GetFileName(filename));
        UnityWebRequest www = UnityWebRequest.Post("http://eventdata.example/sharefile/Test/php/DeleteEventRoute_RegistrationData.php", post_data);
        yield return www.Send();

        Debug.Log(www.downloadHandler.text);

        List<GameObject> objChildren = GetAllChildren.GetAll(contentObj);
        //ゲームオブジェクトを検索して全て削除する
        foreach (GameObject obj in objChildren)
        {
            Destroy(obj);
        }
        StartCoroutine(GetEventRoot_RegistrationListCoroutine());
    }





    /// <summary>
    /// Opens the editor without setting static_data, so InitEventRoot_Manager is skipped and the
    /// fields keep their scene defaults.
    /// </summary>
    public void EditNewEventRoot_RegistrationData() 
    {
        SceneManager.LoadScene( "EventRoute_Manager" );
    }

    public void ReturnScene()
    {
        SceneManager.LoadScene( "EventList" );
    }
}
