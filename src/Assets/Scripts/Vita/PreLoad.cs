using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Only holds prefab and image references set in the inspector. It has no behaviour of its own.
/// </summary>
[ExecuteInEditMode]
public class PreLoad : MonoBehaviour
{
    // リソースのパス
    public string resourcespath;
    // あらかじめプレハブを全部全部
    public GameObject[] CachePrefab;
    public Image[] CacheImage;

    // Use this for initialization
    void Start()
    {

    }

    void OnEnable()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
