/*
 * Builds the shop list screen. It fetches the server's list of shop registration file names,
 * downloads and parses each file's JSON into shop_dataList, then creates one row per record under
 * contentObj showing management id, type, name and price. Each row's edit button stores its record
 * in CreateShopManager.static_data and loads the ShopManager scene, and each delete button removes
 * the server file and rebuilds every row. Blocking and coroutine variants exist for both the fetch
 * and the delete flow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

public class CreateShopList : MonoBehaviour
{
    [SerializeField] GameObject contentObj;

    [SerializeField] GameObject shopListObjectPrefab;

    /// <summary>
    /// Records behind the visible rows, in the same order as the file names they were fetched from;
    /// the edit buttons read entries from it by index.
    /// </summary>
    CreateShopManager.ShopRegistrationDataList shop_dataList = new CreateShopManager.ShopRegistrationDataList();


    // Start is called before the first frame update
    void Start()
    {
        // Blocking fetch at start, so the list is filled before the first frame is drawn.
        GetShopRegistrationList();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Must run under StartCoroutine. Yielding on Send suspends until each request finishes,
    /// keeping the frame loop responsive.
    /// </summary>
    public IEnumerator GetShopRegistrationListCoroutine()
    {
        // Emptied before refilling so that row index, record index and file name index stay equal.
        shop_dataList.data.Clear();

        UnityWebRequest www = UnityWebRequest.Get("http://registry.example/sharefile/Test/php/GetShopRegistrationList.php");

        //通信終了までIEnumeratorで一時停止
        yield return www.Send();
        
        // A JSON array of file names; zero names leaves the list empty and creates no rows.
        string[] allNames = LitJson.JsonMapper.ToObject<string[]>(www.downloadHandler.text);

        WWWForm form = new WWWForm();

        for (int i = 0; i < allNames.Length; i++)
        {
            // Path.GetFileName strips any directory part, so "x/Shop_2.json" is sent as
            // "Shop_2.json".
            form.AddField("filename", System.IO.Path.GetFileName(allNames[i]));
            www = UnityWebRequest.Post("http://registry.example/sharefile/Test/php/GetShopRegistrationData.php", form);
            
            //通信終了までIEnumeratorで一時停止
            yield return www.Send();
            
            Debug.Log(www.downloadHandler.text);

            // LitJson maps the JSON keys onto the ShopRegistrationData fields of the same name.
            CreateShopManager.ShopRegistrationData shopRegistrationData = LitJson.JsonMapper.ToObject<CreateShopManager.ShopRegistrationData>(www.downloadHandler.text);
            shop_dataList.data.Add(shopRegistrationData);
        }

        for(int i = 0; i < shop_dataList.data.Count; i++)
        {
            GameObject shopListObject = Instantiate(shopListObjectPrefab, new Vector3(0, 0, 0), this.transform.rotation);
            shopListObject.name = "shopListObject_" + i;
            // Parenting with false keeps the prefab's local position and scale under the scroll
            // content.
            shopListObject.transform.SetParent(contentObj.transform, false);
            CreateShopListObjectScript sph = shopListObject.GetComponent<CreateShopListObjectScript>();
            sph.text_managementID.text = shop_dataList.data[i].management_id;
            sph.text_type.text = shop_dataList.data[i].type.ToString();
            sph.text_name.text = shop_dataList.data[i].itemName;
            sph.text_price.text = shop_dataList.data[i].price.ToString();

            // A per-iteration copy so each button keeps its own row number; with the loop variable
            // captured, every button would use the value left after the loop ends.
            int n = i;
            sph.button_hensyu.onClick.AddListener(() => EditShopRegistrationData(shop_dataList.data[n]));
            sph.button_delete.onClick.AddListener(() => DeleteShopRegistrationData(allNames[n]));
        }

    }

    /// <summary>
    /// Blocking twin of the coroutine above. It waits on each request in a loop, so the calling
    /// frame does not finish until every file has been downloaded.
    /// </summary>
    public void GetShopRegistrationList()
    {
        shop_dataList.data.Clear();

        UnityWebRequest www = UnityWebRequest.Get("http://registry.example/sharefile/Test/php/GetShopRegistrationList.php");

        //通信終了までwhileループ
        www.Send();
        // Waits here until the response body is available for parsing.
        while (www.isDone == false) { }
        
        string[] allNames = LitJson.JsonMapper.ToObject<string[]>(www.downloadHandler.text);

        WWWForm form = new WWWForm();

        for (int i = 0; i < allNames.Length; i++)
        {
            form.AddField("filename", System.IO.Path.GetFileName(allNames[i]));
            www = UnityWebRequest.Post("http://registry.example/sharefile/Test/php/GetShopRegistrationData.php", form);
            
            //通信終了までwhileループ
            www.Send();
            while (www.isDone == false) { }
            
            Debug.Log(www.downloadHandler.text);

            CreateShopManager.ShopRegistrationData shopRegistrationData = LitJson.JsonMapper.ToObject<CreateShopManager.ShopRegistrationData>(www.downloadHandler.text);
            shop_dataList.data.Add(shopRegistrationData);
        }

        for(int i = 0; i < shop_dataList.data.Count; i++)
        {
            GameObject shopListObject = Instantiate(shopListObjectPrefab, new Vector3(0, 0, 0), this.transform.rotation);
            shopListObject.name = "shopListObject_" + i;
            shopListObject.transform.SetParent(contentObj.transform, false);
            CreateShopListObjectScript sph = shopListObject.GetComponent<CreateShopListObjectScript>();
            sph.text_managementID.text = shop_dataList.data[i].management_id;
            sph.text_type.text = shop_dataList.data[i].type.ToString();
            sph.text_name.text = shop_dataList.data[i].itemName;
            sph.text_price.text = shop_dataList.data[i].price.ToString();

            int n = i;
            sph.button_hensyu.onClick.AddListener(() => EditShopRegistrationData(shop_dataList.data[n]));
            sph.button_delete.onClick.AddListener(() => DeleteShopRegistrationData(allNames[n]));
        }

    }

    public void EditShopRegistrationData(CreateShopManager.ShopRegistrationData data)
    {
        // Handed over through a static field because the scene load below replaces this scene's
        // objects.
        CreateShopManager.static_data = data;

        SceneManager.LoadScene("ShopManager");
    }

    /// <summary>
    /// Removes the server file, destroys every row and repopulates the list, so stale rows never
    /// remain next to fresh ones after the frame ends.
    /// </summary>
    public void DeleteShopRegistrationData(string filename)
    {
        WWWForm form = new WWWForm();
        Debug.Log(filename);
        form.AddField("filename", System.IO.Path.GetFileName(filename));
        UnityWebRequest www = UnityWebRequest.Post("http://registry.example/sharefile/Test/php/DeleteShopRegistrationData.php", form);
        
        //通信終了までwhileループ
        www.Send();
        while (www.isDone == false) { }
        
        Debug.Log(www.downloadHandler.text);

        // The objects are destroyed at the end of the frame, while the rebuild below adds new rows
        // right away.
        List<GameObject> tagObjList = GetAllChildren.GetAll(contentObj);
        foreach(GameObject tagObj in tagObjList)
        {
            Destroy(tagObj);
        }

        GetShopRegistrationList();
    }


    /// <summary>
    /// Coroutine delete that waits on the request without blocking, then starts the coroutine
    /// rebuild.
    /// </summary>
    public IEnumerator DeleteShopRegistrationDataCoroutine(string filename)
    {
        WWWForm form = new WWWForm();
        Debug.Log(filename);
        form.AddField("filename", System.IO.Path.GetFileName(filename));
        UnityWebRequest www = UnityWebRequest.Post("http://registry.example/sharefile/Test/php/DeleteShopRegistrationData.php", form);
        
        //通信終了までIEnumeratorで一時停止
        yield return www.Send();
        
        Debug.Log(www.downloadHandler.text);

        List<GameObject> tagObjList = GetAllChildren.GetAll(contentObj);
        foreach(GameObject tagObj in tagObjList)
        {
            Destroy(tagObj);
        }

        StartCoroutine(GetShopRegistrationListCoroutine());

    }

    /// <summary>
    /// Loads the editor scene without setting CreateShopManager.static_data, so the editor receives
    /// no record from this screen.
    /// </summary>
    public void EditNewEventRegistrationData()
    {
        SceneManager.LoadScene("ShopManager");
    }

}
