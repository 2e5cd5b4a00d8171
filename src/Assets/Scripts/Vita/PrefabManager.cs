/*
 * Holds inspector caches of sprites and prefabs, plus a static object list shared by all
 * instances. Its coroutine scans the chara folder under Assets/Resources with file-system calls
 * and loads each prefab, one at a time, into CachePrefab.
 */
using UnityEngine;
using System.Collections;

public class PrefabManager : MonoBehaviour
{
    public static System.Collections.Generic.List<GameObject> objlist = new System.Collections.Generic.List<GameObject>();

    // 他から取れるように
    public Sprite[] CacheImage;
    public GameObject[] body_prefab;
    public GameObject[] face_prefab;
    public GameObject[] CachePrefab;

    string[] fs;
    ResourceRequest resReq;

    // Use this for initialization
    void Start()
    {

    }

    void OnEnable()
    {

    }

    IEnumerator StartPreLoadData()
    {
        string folderPath = "Assets/Resources/chara";
        // The path is relative to the working directory, so the scan finds files only where that
        // folder exists on disk. Yielding the array just waits one frame.
        yield return fs = System.IO.Directory.GetFiles(folderPath, "*", System.IO.SearchOption.AllDirectories);
        // Fixed capacity: a 2001st prefab would throw IndexOutOfRangeException.
        CachePrefab = new GameObject[2000];
        int num = 0;

        foreach (string filepath in fs)
        {
            // Turns a file path into a Resources path. Example:
            // Assets/Resources/chara/a/body.prefab becomes chara/a/body once the extension is
            // removed.
            string path = filepath.Replace("Assets/Resources/", string.Empty);
            if (System.IO.Path.GetExtension(path) != ".meta")
            {
                if (path.IndexOf(".prefab") != -1)
                {
                    resReq = Resources.LoadAsync<GameObject>(path.Replace(".prefab", string.Empty));
                    // Polls once per frame, so prefabs load one after another rather than in
                    // parallel.
                    while (!resReq.isDone)
                    {
                        yield return 0;
                    }
                    CachePrefab[num] = resReq.asset as GameObject;
                    num++;
                }
            }
        }
    }
    // Update is called once per frame
    void Update()
    {

    }
}
