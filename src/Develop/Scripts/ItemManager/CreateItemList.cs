/*
 * Builds the item list screen. It fetches the server's list of item registration file names,
 * downloads and parses each file's JSON into ir_dataList, then creates one row prefab per record
 * under contentObj and wires each row's edit and delete buttons. Blocking and coroutine variants
 * of the fetch and delete flows run the same steps in the same order, and a delete clears every
 * row and rebuilds the whole list. Editing passes the chosen record to the ItemManager scene
 * through the static ItemManager.static_data before loading that scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

public class CreateItemList : MonoBehaviour
{
    [SerializeField] GameObject contentObj;

    [SerializeField] GameObject itemListObjectPrefab;

    /// <summary>
    /// Parsed records for the rows now shown. Row i's edit button indexes into this list, so it is
    /// cleared and refilled together with the rows.
    /// </summary>
    ItemManager.ItemRegistrationDataList ir_dataList = new ItemManager.ItemRegistrationDataList();

    // Start is called before the first frame update
    void Start()
    {
        // Start uses the blocking variant, so every row exists before the first frame renders.
        GetItemRegistrationList();
    }

    // Update is called once per frame
    void Update()
    {
        
    }


    /// <summary>
    /// Blocking fetch-and-build. Each name's index in allNames is also the index of its record and
    /// its row, and the delete button relies on that.
    /// </summary>
    public void GetItemRegistrationList()
    {
        // Clearing first keeps the indices aligned when the list is rebuilt after a delete.
        ir_dataList.data.Clear();

        UnityWebRequest www = UnityWebRequest.Get("http://registry.example/sharefile/Test/php/GetItemRegistrationList.php");

        //通信終了までwhileループ
        www.Send();
        // Loops until the request finishes, so downloadHandler.text is filled when the next line
        // reads it.
        while (www.isDone == false) { }
        
        // The response is a JSON array of file names; an empty array produces no rows.
        string[] allNames = LitJson.JsonMapper.ToObject<string[]>(www.downloadHandler.text);

        WWWForm form = new WWWForm();

        for (int i = 0; i < allNames.Length; i++)
        {
            // Only the bare file name is sent; GetFileName turns "a/ItemRegistration_3.json" into
            // "ItemRegistration_3.json".
            form.AddField("filename", System.IO.Path.GetFileName(allNames[i]));
            www = UnityWebRequest.Post("http://registry.example/sharefile/Test/php/GetItemRegistrationData.php", form);
            
            //通信終了までwhileループ
            www.Send();
            while (www.isDone == false) { }
            
            Debug.Log(www.downloadHandler.text);

            // LitJson fills the public fields of ItemRegistrationData from the JSON keys with the
            // same names.
            ItemManager.ItemRegistrationData itemRegistrationData = LitJson.JsonMapper.ToObject<ItemManager.ItemRegistrationData>(www.downloadHandler.text);
            ir_dataList.data.Add(itemRegistrationData);
        }

        for(int i = 0; i < ir_dataList.data.Count; i++)
        {
            GameObject itemListObject = Instantiate(itemListObjectPrefab, new Vector3(0, 0, 0), this.transform.rotation);
            itemListObject.name = "itemListObject_" + i;
            // Passing false keeps the prefab's local layout under the content parent instead of
            // preserving its world position.
            itemListObject.transform.SetParent(contentObj.transform, false);
            ItemListObjectScript ilo = itemListObject.GetComponent<ItemListObjectScript>();
            ilo.text_managementID.text = ir_dataList.data[i].management_id;
            ilo.text_type.text = ir_dataList.data[i].type.ToString();
            ilo.text_name.text = ir_dataList.data[i].itemName;
            ilo.text_effect.text = ir_dataList.data[i].effect.ToString();

            // Copying i gives each lambda its own index. If the lambdas captured i directly, every
            // button would see the final loop value, which is one past the last row.
            int n = i;
            // The edit button passes the parsed record, and the delete button passes the server
            // file name at the same index.
            ilo.button_hensyu.onClick.AddListener(() => EditItemRegistrationData(ir_dataList.data[n]));
            ilo.button_delete.onClick.AddListener(() => DeleteItemRegistrationData(allNames[n]));
        }
        
    }

    /// <summary>
    /// Coroutine version of the same flow that must be started with StartCoroutine. Each yield on
    /// Send resumes after the request finishes, so frames keep rendering in between.
    /// </summary>
    public IEnumerator GetItemRegistrationListCoroutine()
    {
        ir_dataList.data.Clear();

        UnityWebRequest www = UnityWebRequest.Get("http://registry.example/sharefile/Test/php/GetItemRegistrationList.php");

        //通信終了までIEnumeratorで一時停止
        yield return www.Send();
        
        string[] allNames = LitJson.JsonMapper.ToObject<string[]>(www.downloadHandler.text);

        WWWForm form = new WWWForm();

        for (int i = 0; i < allNames.Length; i++)
        {
            form.AddField("filename", System.IO.Path.GetFileName(allNames[i]));
            www = UnityWebRequest.Post("http://registry.example/sharefile/Test/php/GetItemRegistrationData.php", form);
            
            //通信終了までIEnumeratorで一時停止
            yield return www.Send();
            
            Debug.Log(www.downloadHandler.text);

            ItemManager.ItemRegistrationData itemRegistrationData = LitJson.JsonMapper.ToObject<ItemManager.ItemRegistrationData>(www.downloadHandler.text);
            ir_dataList.data.Add(itemRegistrationData);
        }

        for(int i = 0; i < ir_dataList.data.Count; i++)
        {
            GameObject itemListObject = Instantiate(itemListObjectPrefab, new Vector3(0, 0, 0), this.transform.rotation);
            itemListObject.name = "itemListObject_" + i;
            itemListObject.transform.SetParent(contentObj.transform, false);
            ItemListObjectScript ilo = itemListObject.GetComponent<ItemListObjectScript>();
            ilo.text_managementID.text = ir_dataList.data[i].management_id;
            ilo.text_type.text = ir_dataList.data[i].type.ToString();
            ilo.text_name.text = ir_dataList.data[i].itemName;
            ilo.text_effect.text = ir_dataList.data[i].effect.ToString();

            int n = i;
            ilo.button_hensyu.onClick.AddListener(() => EditItemRegistrationData(ir_dataList.data[n]));
            ilo.button_delete.onClick.AddListener(() => DeleteItemRegistrationData(allNames[n]));
        }

    }

    public void EditItemRegistrationData(ItemManager.ItemRegistrationData ir_data)
    {
        // ItemManager.Start reads this static field, and InitItemManager sets it back to null
        // after filling the form.
        ItemManager.static_data = ir_data;

        SceneManager.LoadScene("ItemManager");
    }

    /// <summary>
    /// Deletes one file on the server, then removes every row and rebuilds the list from a fresh
    /// fetch, so the screen matches the server.
    /// </summary>
    public void DeleteItemRegistrationData(string filename)
    {
        WWWForm form = new WWWForm();
        Debug.Log(filename);
        form.AddField("filename", System.IO.Path.GetFileName(filename));
        UnityWebRequest www = UnityWebRequest.Post("http://registry.example/sharefile/Test/php/DeleteItemRegistrationData.php", form);
        
        //通信終了までwhileループ
        www.Send();
        while (www.isDone == false) { }
        
        Debug.Log(www.downloadHandler.text);

        // Destroy takes effect at the end of the frame, so the old rows briefly exist alongside
        // the rebuilt rows added by the call below.
        List<GameObject> tagObjList = GetAllChildren.GetAll(contentObj);
        foreach(GameObject tagObj in tagObjList)
        {
            Destroy(tagObj);
        }

        GetItemRegistrationList();
    }


    /// <summary>
    /// Non-blocking delete. It starts the list coroutine rather than calling it, so the rebuild
    /// runs as this behaviour's own coroutine.
    /// </summary>
    public IEnumerator DeleteItemRegistrationDataCoroutine(string filename)
    {
        WWWForm form = new WWWForm();
        Debug.Log(filename);
        form.AddField("filename", System.IO.Path.GetFileName(filename));
        UnityWebRequest www = UnityWebRequest.Post("http://registry.example/sharefile/Test/php/DeleteItemRegistrationData.php", form);
        
        //通信終了までIEnumeratorで一時停止
        yield return www.Send();
        
        Debug.Log(www.downloadHandler.text);

        List<GameObject> tagObjList = GetAllChildren.GetAll(contentObj);
        foreach(GameObject tagObj in tagObjList)
        {
            Destroy(tagObj);
        }

        StartCoroutine(GetItemRegistrationListCoroutine());
    }

    /// <summary>
    /// Opens the editor with no record. The form stays empty because static_data is null unless an
    /// edit has just set it, and an empty id makes saving request a new id.
    /// </summary>
    public void EditNewItemRegistrationData()
    {
        SceneManager.LoadScene("ItemManager");
    }

}
