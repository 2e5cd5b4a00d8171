/*
 * Plays the effect named by audioFileName through AudioManager on each enable and calls StopSE
 * with the same 7 on disable. The stop coroutine runs on the manager because an object being
 * deactivated cannot start coroutines of its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class AutoOnEnablePlaySound : MonoBehaviour
{
    private AudioManager audiomanager;
    public string audioFileName;

    // Use this for initialization
    void Awake()
    {
        audiomanager = AudioManager.Instance;
    }

    void OnEnable()
    {
        StopAllCoroutines();
        StartCoroutine(PlaySE());
    }

    void OnDisable()
    {
        audiomanager.StartCoroutine(audiomanager.StopSE(7, 0));
    }

    IEnumerator PlaySE()
    {
        yield return audiomanager.PlaySE(audioFileName, 7);
    }
}
