/*
 * Keeps the shared header in step with scene loads and game state. Each loaded scene goes through
 * CheckHeader. Update mirrors the IAP sale flag and feeds the mini-game gauge ratio into a
 * GaugeMaskScript whenever the gauge count changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class HeaderManager : MonoBehaviour {
    /// <summary>
    /// Static, so it is shared by every HeaderManager. CheckHeader does nothing at all while it is
    /// null, including the return-button loop.
    /// </summary>
    public static GameObject headerObj;

    public GameObject IAPSaleIcon;
    public GameObject PurchaseGemsPrefab;
    private GameObject PurchaseGems;

    public GaugeMaskScript MiniGameGauge_GaugeMaskScript;

    public GameObject[] retButtons;

    private void OnSceneLoaded(Scene scene, LoadSceneMode sceneMode) {
        CheckHeader(scene);
    }

    void Awake() {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void Start () {
    }
    /// <summary>
    /// -1 forces the first Update that has a gauge script to push the ratio.
    /// </summary>
    private int prevMiniGameGauge = -1;
    void Update ()
    {
        IAPSaleIcon.SetActive(NBPTMainSystem.isIAPSale);
        if(MiniGameGauge_GaugeMaskScript != null) {
            if(NBPTMainSystem.miniGameGauge != prevMiniGameGauge) {
                MiniGameGaugeUpdate();
            }
        }
	}

    void MiniGameGaugeUpdate() {
        // Float division gives the fill fraction: 30 of 50 gives 0.6, and 60 of 50 gives 1.2,
        // which is clamped to 1 below.
        MiniGameGauge_GaugeMaskScript.value = (float)NBPTMainSystem.miniGameGauge / (float)NBPTMainSystem.miniGameGaugeMax;
        if(MiniGameGauge_GaugeMaskScript.value > 1f) {
            MiniGameGauge_GaugeMaskScript.value = 1f;
        }
        prevMiniGameGauge = NBPTMainSystem.miniGameGauge;
    }

    public void ShowPurchaseGems() {
        PurchaseManager.type = PurchaseManager.Type.Normal;
        ReplenishManager.type = ReplenishManager.Type.Normal;
        // The first call creates the window at the origin and keeps it; later calls just
        // reactivate it. Both Type fields are reset first, even when nothing can be shown.
        if (PurchaseGems == null && PurchaseGemsPrefab != null) {
            PurchaseGems = Instantiate(PurchaseGemsPrefab, new Vector3(0f, 0f, 0f), PurchaseGemsPrefab.transform.rotation);
            PurchaseGems.name = "PurchaseGems";

            PurchaseGems.SetActive(true);
        } else if (PurchaseGems != null) {
            PurchaseGems.SetActive(true);
        }
       
    }

    void CheckHeader(Scene scene) {
        if (headerObj != null) {
            // The prologue hides the header in every scene; otherwise the Header rule of
            // HeaderHooterCommonScript decides.
            if(NBPTMainSystem.isPrologue) {
                headerObj.SetActive(false);
            }else {
                headerObj.SetActive(HeaderHooterCommonScript.CheckHeaderFooter(scene, HeaderHooterCommonScript.Type.Header));
            }
            for (int i = 0; i < retButtons.Length; i++) {
                retButtons[i].SetActive(ChangeSceneAsync.CheckExistReturnScene());
            }
        }
    }

    /// <summary>
    /// Waits until the given scene becomes active, then repeats CheckHeader's body without its null
    /// check on headerObj.
    /// </summary>
    IEnumerator CheckHeaderCoroutine(Scene scene) {
        while (SceneManager.GetActiveScene() != scene) {
            yield return null;
        }
        if (NBPTMainSystem.isPrologue) {
            headerObj.SetActive(false);
        } else {
            headerObj.SetActive(HeaderHooterCommonScript.CheckHeaderFooter(scene, HeaderHooterCommonScript.Type.Header));
        }
        for (int i = 0; i < retButtons.Length; i++) {
            retButtons[i].SetActive(ChangeSceneAsync.CheckExistReturnScene());
        }
    }
}
