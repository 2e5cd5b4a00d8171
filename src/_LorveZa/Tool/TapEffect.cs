/*
 * Shows a tap effect wherever the mouse or touch goes down, and a smaller trail while it drags. It
 * is a persistent singleton that is created on first access. Awake loads the effect prefab and a
 * dedicated camera prefab from Resources. It keeps that camera for converting screen positions to
 * world positions, and it builds a pool of ten inactive effect objects on layer 31. Update reuses
 * the pool in turn: each press, and each drag step, activates the next object, moves it to the
 * pointer and starts its animation through TapEffectPut.
 */
using UnityEngine;

public class TapEffect : MonoBehaviour
{

    private GameObject Effect01;
    private GameObject PutFolder;

    private Camera sspjCamera;
    private float mx;
    private float my;

    private int i;

    private int max = 10;
    private int NowCount = 0;

    /// <summary>
    /// The array length must match max. NowCount indexes it and wraps at max.
    /// </summary>
    private GameObject[] EffectObj = new GameObject[10];

    //タッチのドラッグで動いているか
    private float SaveX = -1.0f;
    /// <summary>
    /// -1 in both fields means no press is being tracked; the drag branch runs only while both hold
    /// a real position.
    /// </summary>
    private float SaveY = -1.0f;

    private static TapEffect mInstance;
    /// <summary>
    /// Builds the host object on first access. AddComponent runs Awake at once, so the camera and
    /// pool exist before the instance is returned. DontDestroyOnLoad keeps the effect alive across
    /// scene loads.
    /// </summary>
    public static TapEffect Instance
    {
        get
        {
            if (mInstance == null)
            {
                GameObject obj = new GameObject();
                obj.name = "TapEffect";

                obj.transform.SetLocalPositionZ(80);

                obj.layer = 31;

                mInstance = obj.AddComponent<TapEffect>();
                DontDestroyOnLoad(obj);               
            }

            Assert.NonNull(mInstance);
            return (mInstance);
        }
    }

    // 初期化処理 Awake
    void Awake()
    {
        Effect01 = (GameObject)Resources.Load("Prefab/TapEffect");
        PutFolder = this.gameObject;

        GameObject TapEffectCameraPrefab = (GameObject)Resources.Load("Prefab/TapEffectCamera");
        GameObject TapEffectCamera = Instantiate(TapEffectCameraPrefab, new Vector3(0, 0, 0), this.transform.rotation);
        TapEffectCamera.name = "TapEffectCamera";
        DontDestroyOnLoad(TapEffectCamera);

        sspjCamera = TapEffectCamera.GetComponent<Camera>();

        for (i = 0; i < max; i++)
        {
            EffectObj[i] = Instantiate(Effect01);
            EffectObj[i].transform.parent = PutFolder.transform;
            EffectObj[i].SetActive(false);
            EffectObj[i].layer = 31;
        }
    }

    // 更新処理 Update
    void Update()
    {
        //MouseDown
        if (Input.GetMouseButtonDown(0))
        {
            mx = Input.mousePosition.x;
            my = Input.mousePosition.y;

            Vector3 pos = sspjCamera.ScreenToWorldPoint(new Vector3(mx, my, 0));

            EffectObj[NowCount].SetActive(true);
            EffectObj[NowCount].transform.localPosition = new Vector3(pos.x, pos.y, 0);
            EffectObj[NowCount].GetComponent<TapEffectPut>().AnimeStart();
            EffectObj[NowCount].layer = 31;
            // Round-robin slot. After index 9 it wraps to 0, so an 11th tap reuses the first
            // object even if that object's animation is still playing.
            NowCount++;
            if (NowCount >= max)
            {
                NowCount = 0;
            }

            // The press point becomes the drag anchor. On this same frame the distance check below
            // sees 0, so no trail effect spawns yet.
            SaveX = mx;
            SaveY = my;
        }

        if (Input.GetMouseButtonUp(0))
        {
            SaveX = -1.0f;
            SaveY = -1.0f;
        }

        //マウスドラッグで動いている場合
        if (SaveX != -1 && SaveY != -1)
        {
            Vector2 MoveA = new Vector2(SaveX, SaveY);
            Vector2 MoveB = new Vector2(Input.mousePosition.x, Input.mousePosition.y);


            // An effect spawns only once the pointer is at least 2 screen pixels from the anchor.
            // The anchor then moves to the new point, so a slow drag leaves one effect about every
            // 2 pixels.
            float Dis = Vector2.Distance(MoveA, MoveB);
            if (Dis >= 2)
            {
                mx = Input.mousePosition.x;
                my = Input.mousePosition.y;

                Vector3 pos = sspjCamera.ScreenToWorldPoint(new Vector3(mx, my, 0));

                EffectObj[NowCount].SetActive(true);
                EffectObj[NowCount].transform.localPosition = new Vector3(pos.x, pos.y, 0);
                // Drag trail effects are drawn at 0.3 scale.
                EffectObj[NowCount].transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
                EffectObj[NowCount].GetComponent<TapEffectPut>().AnimeStart();
                EffectObj[NowCount].layer = 31;

                SaveX = mx;
                SaveY = my;

                NowCount++;
                if (NowCount >= max)
                {
                    NowCount = 0;
                }
            }
        }
    }
}
