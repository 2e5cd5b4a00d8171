/*
 * Shows one tip object from TipsList at a time by activating the chosen index and deactivating the
 * rest, picked at random without repeating or stepped forward and back with wraparound; prevNo
 * carries the shown index between calls.
 */
using System.Collections.Generic;
using UnityEngine;
 
public class TipsScript : MonoBehaviour {
    public List<GameObject> TipsList = new List<GameObject>();
    int prevNo = -1;
	void Awake () {
        // 最初に表示させておく
        TipsList[0].SetActive(true);
        prevNo = 0;
	}
 
	void Start () {
		
	}
 
    // 他のUIはfalseに
    public void RandomShow() {
        int nextno = Random.Range(0, TipsList.Count);
        // 被らないように
        while (nextno == prevNo && TipsList.Count > 1)
        {
            nextno = Random.Range(0, TipsList.Count);
        }
        for(int i = 0; i < TipsList.Count; i++) {
            if(i==nextno)
                TipsList[i].SetActive(true);
            else
                TipsList[i].SetActive(false);
        }

        prevNo = nextno;
    }

    // 他のUIはfalseに
    public void ChangeTipsAdd()
    {
        int nextno = prevNo+1;
        // Wraps past the end, e.g. with 3 tips index 2 goes to 0.
        if (nextno >= TipsList.Count) nextno = 0;

        for (int i = 0; i < TipsList.Count; i++)
        {
            if (i == nextno)
                TipsList[i].SetActive(true);
            else
                TipsList[i].SetActive(false);
        }

        prevNo = nextno;
    }

    public void ChangeTipsDec()
    {
        int nextno = prevNo - 1;
        // Wraps below zero, e.g. with 3 tips index 0 goes to 2.
        if (nextno < 0) nextno = TipsList.Count - 1;

        for (int i = 0; i < TipsList.Count; i++)
        {
            if (i == nextno)
                TipsList[i].SetActive(true);
            else
                TipsList[i].SetActive(false);
        }

        prevNo = nextno;
    }

}
