/*
 * Switches between tabs so that only the selected index shows its ON object, and every other tab
 * shows its OFF object. Background objects with the same index are toggled in the same way.
 * ChangeTab also passes the new index to any assigned scene managers: the CG mode gets the raw
 * index, while the gacha and event managers get the index plus one. AddNumChangeTab steps the
 * selection forward or back and wraps around at either end.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TabManager : MonoBehaviour
{
	[System.Serializable]
	public class Tab{
		public GameObject ON;
		public GameObject OFF;
		public GameObject Icon;
	}

	public int tabNo;
	public List<Tab> tabList = new List<Tab>();
	// Tabの背景
	public List<GameObject> bgList = new List<GameObject>();

	public int prevNo = -1;

	public CGmode_NBPT cgmode;
	public GachaManager gachaManager;
	public EventManager eventManager;

	void Awake () {
		ChangeTab(tabNo);
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void ChangeTab(int no){
		// prevNo starts at -1, so the call from Awake applies for any non-negative tabNo.
		// Repeating a call with the current index does nothing, and that includes the manager
		// calls.
		if( prevNo != no ){
			tabNo = no;
			prevNo = no;

			for (int i = 0; i < tabList.Count; i++) {
				if( i == tabNo ){
					tabList[i].ON.SetActive(true);
					tabList[i].OFF.SetActive(false);
				}else{
					tabList[i].ON.SetActive(false);
					tabList[i].OFF.SetActive(true);				
				}
			}

			if( bgList.Count>0 ){
				for( int i = 0; i < bgList.Count; i++ ){
					if( i == tabNo ){
						bgList[i].SetActive(true);
					}else{
						bgList[i].SetActive(false);
					}
				}
			}

			if(cgmode != null)
			{
				cgmode.SetStillLine(tabNo);
			}

			if(gachaManager != null)
			{
				gachaManager.SetGachaList(tabNo + 1);
			}

			if(eventManager != null)
			{
				eventManager.SetEventList(tabNo + 1);
			}
		}
	}

	public void AddNumChangeTab(int add){
		// Only a single step past either end wraps; it is not a modulo. With 3 tabs, 0 + (-1) = -1
		// becomes 2 and 2 + 1 = 3 becomes 0, but 0 + (-5) also becomes 2.
		int num = tabNo +add ;
		if( num < 0 )
		{
			num = tabList.Count - 1;
		}
		if( num >= tabList.Count )
		{
			num = 0;
		}
		ChangeTab(num);
	}

}
