/*
 * Edits a list of still registrations shown as prefab rows under Content, and loads or saves them
 * as one JSON file on a tool server, with the file chosen by the dropdown's index. Start loads the
 * selected file and replaces all rows with one row per entry. stillRegistrationList is kept in the
 * same order as the rows under Content: each insert or move ends in UpdateStillRegistration, which
 * rebuilds the list from sibling order and renumbers the labels. Saving walks that list in order,
 * so the JSON entries follow the on-screen order. Loading and saving share isProcessing, so
 * neither starts while the other runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine.Networking;
using LitJson;

public class CreateStillManager : MonoBehaviour {

    [SerializeField]
    private GameObject stillRegistration_prefab;
    [SerializeField]
    private GameObject Content;
    [SerializeField]
    private Dropdown dropdown_RegistrationFile;

    private List<CreateStillRegistration> stillRegistrationList = new List<CreateStillRegistration>();
    /// <summary>
    /// Counts added rows and serves as the insert position for AddStillRegistration(); any position
    /// past the end is clamped to an append.
    /// </summary>
    private int stillNum = 0;

    private bool isProcessing = false;

    [System.Serializable]
    public class StillRegistrationData
    {
        public List<StillData> data;

        /// <summary>
        /// A new object starts with an empty list, so saving with no rows writes an empty data
        /// array.
        /// </summary>
        public StillRegistrationData()
        {
            this.data = new List<StillData>() { };
        }

    }
    [System.Serializable]
    public class StillData
    {
        public string stillFileName;
        public int openType;
        public string defaultThumnail;
        public string closeThumnail;
        public string openThumnail;

    }

    // Use this for initialization
    void Start () {
        GetStillRegistrationData();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void PushStillRegistration()
    {
        StartCoroutine(PushStillRegistrationProcessing());
    }

    private IEnumerator PushStillRegistrationProcessing()
    {
        if (isProcessing)
        {
            yield break;
        }
        isProcessing = true;

        StillRegistrationData sr_data = new StillRegistrationData();

        // Reads each row's current input values in list order, which matches the sibling order
        // under Content.
        for (int i = 0; i < stillRegistrationList.Count; i++)
        {
            StillData sd = new StillData();

            sd.stillFileName = stillRegistrationList[i].stillFileName.text;
            sd.openType = stillRegistrationList[i].openType.value;
            sd.openThumnail = stillRegistrationList[i].thumnail_open.text;
            sd.closeThumnail = stillRegistrationList[i].thumnail_close.text;
            sd.defaultThumnail = stillRegistrationList[i].thumnail_default.text;

            sr_data.data.Add(sd);
        }

        // Dropdown index 0 selects StillRegistration_1.json; loading uses the same naming scheme.
        string fileName = "StillRegistration_" + (dropdown_RegistrationFile.value + 1) + ".json";
        string jsonString = JsonMapper.ToJson(sr_data);

        Debug.Log(Regex.Unescape(jsonString));

        //データをBytesに変換
        byte[] txt = Encoding.UTF8.GetBytes(jsonString);

        //送信用データの作成
        WWWForm formUp = new WWWForm();
        formUp.AddBinaryData("file", txt, fileName, "StillRegistration/json");

        //送信先URLと送信データを指定
        UnityWebRequest request = UnityWebRequest.Post("http://tool-server.example/sharefile/Test/php/UpLoadStillRegistration.php", formUp);

        //送信  
        yield return request.Send();

        //レスポンス
        if (request.isHttpError)
        {
            // An HTTP error is only logged; the flag is still cleared below, and the rows stay as
            // they are.
            Debug.Log(request.error);
        }
        else
        {
            Debug.Log(request.responseCode);
            Debug.Log(request.downloadHandler.text);
        }

        isProcessing = false;

    }

    public void GetStillRegistrationData()
    {
        StartCoroutine(GetStillRegistrationDataCoroutine());
    }

    public IEnumerator GetStillRegistrationDataCoroutine()
    {

        if (isProcessing)
        {
            yield break;
        }
        isProcessing = true;

        WWWForm form = new WWWForm();
        form.AddField("filename", System.IO.Path.GetFileName("StillRegistration_" + (dropdown_RegistrationFile.value + 1) + ".json"));
        Debug.Log("StillRegistration_" + (dropdown_RegistrationFile.value + 1) + ".json");

        UnityWebRequest www = UnityWebRequest.Post("http://tool-server.example/sharefile/Test/php/GetStillRegistrationData.php", form);
        yield return www.Send();

        // On a network or HTTP error here, or on unparseable JSON below, the existing rows are
        // kept untouched.
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
            isProcessing = false;
            yield break;
        }

        StillRegistrationData sr_data = null;
        bool parseFailed = false;
        try
        {
            sr_data = JsonMapper.ToObject<StillRegistrationData>(www.downloadHandler.text);
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
            parseFailed = true;
        }
        if (parseFailed)
        {
            isProcessing = false;
            yield break;
        }

        //削除
        stillRegistrationList.Clear();
        // Clearing the list and destroying the old rows first lets the new rows be appended from
        // index 0, so index i in the loop below is the row just added for entry i.
        InitStillRegistration();

        if (sr_data != null)
        {

            for (int i = 0; i < sr_data.data.Count; i++)
            {
                AddStillRegistration();
                stillRegistrationList[i].stillFileName.text = sr_data.data[i].stillFileName;
                stillRegistrationList[i].openType.value = sr_data.data[i].openType;
                stillRegistrationList[i].thumnail_open.text = sr_data.data[i].openThumnail;
                stillRegistrationList[i].thumnail_close.text = sr_data.data[i].closeThumnail;
                stillRegistrationList[i].thumnail_default.text = sr_data.data[i].defaultThumnail;
            }
        }
    

        isProcessing = false;
    }

    public void AddStillRegistration()
    {

        InstantiateStillRegistration(stillNum);
        stillNum++;

    }

    public void AddStillRegistration(int insertPos)
    {
        InstantiateStillRegistration(insertPos);
    }

    private void InstantiateStillRegistration(int No)
    {
        
        // Any position beyond the end is clamped to Count, so the new row is appended to the list.
        if (No > stillRegistrationList.Count)
        {
            No = stillRegistrationList.Count;
        }
        GameObject stillRegistration;

        stillRegistration = Instantiate(stillRegistration_prefab, new Vector3(0, 0, 0), transform.rotation);
        stillRegistration.name = "stillRegistration";
        stillRegistration.transform.SetParent(Content.transform, false);
        // The sibling index sets where the row appears under Content; the label and number set
        // here are redone by UpdateStillRegistration.
        stillRegistration.transform.SetSiblingIndex(No);

        CreateStillRegistration csr = stillRegistration.GetComponent<CreateStillRegistration>();
        // The label is スチル plus the one-based number passed through
        // StringWidthConverter.ConvertToFullWidth, so index 0 gives the converted "1".
        csr.stillNoText.text = "スチル" + StringWidthConverter.ConvertToFullWidth((No + 1).ToString());

        csr.stillManager = this;
        csr.stillRegistrationNo = No;

        stillRegistrationList.Insert(No, csr);
        stillNum++;
        UpdateStillRegistration();
    }

    public void ChangeInsertStillRegistration(int BaseNo, int InsertNo)
    {
        
        // InsertNo is clamped into range, so with 5 rows a value of 7 becomes 4 and -2 becomes 0.
        // Only the moved row's sibling index changes here; UpdateStillRegistration then reorders
        // the list to match.
        if (InsertNo > stillRegistrationList.Count)
        {
            InsertNo = stillRegistrationList.Count-1;            
        }
        if (InsertNo < 0)
        {
            InsertNo = 0;
        }
        Debug.Log("BaseNo = " + BaseNo);
        Debug.Log("InsertNo = " + InsertNo);
        stillRegistrationList[BaseNo].transform.SetSiblingIndex(InsertNo);

        UpdateStillRegistration();
    }

    public void UpdateStillRegistration(int RemoveNo = -1)
    {
        // The removal adjusts stillNum; the list itself is then rebuilt from Content's children,
        // so an entry stays only if its row is still parented there.
        if (RemoveNo != -1)
        {
            stillRegistrationList.RemoveAt(RemoveNo);
            stillNum--;
        }
        stillRegistrationList.Clear();
        int i = 0;
        CreateStillRegistration csr;
        // Children without a CreateStillRegistration component are skipped and take no number; i
        // counts only rows.
        foreach (Transform child in Content.transform)
        {
            if ((csr = child.GetComponent<CreateStillRegistration>()) != null)
            {


                stillRegistrationList.Add(csr);
                csr.stillNoText.text = "スチル" + StringWidthConverter.ConvertToFullWidth((i + 1).ToString());
                csr.stillRegistrationNo = i;

                i++;
            }
        }

        for (int j = 0; j < stillRegistrationList.Count; j++)
        {
            stillRegistrationList[j].stillNoText.text = "スチル" + StringWidthConverter.ConvertToFullWidth((j + 1).ToString());
            stillRegistrationList[j].stillRegistrationNo = j;
        }
    }
    public void InitStillRegistration()
    {
        for (int i = Content.transform.childCount - 1; i >= 0; i--)
        {
            Transform child = Content.transform.GetChild(i);
            if (child.GetComponent<CreateStillRegistration>() != null)
            {
                // Destroy takes effect only at the end of the frame, so each row is detached
                // first; otherwise a rebuild in the same frame would still find it under Content
                // and renumber it.
                child.SetParent(null, false);
                Destroy(child.gameObject);
            }
        }
        stillRegistrationList.Clear();
    }

}
