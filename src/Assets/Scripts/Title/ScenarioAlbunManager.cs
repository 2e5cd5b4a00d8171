/*
 * Builds a scrollable album list inside scenarioContent from the two tab bars: main-story stages
 * and their scenarios, owned side stories by category, or tips. Clicking an entry posts a start
 * request and then either opens the route popup or loads the Main scene. Awake restores the list
 * on entry: it reopens a remembered stage's scenario list or rebuilds the top-level list. Update
 * rebuilds whenever either tab changes. Static fields carry scroll positions, tab numbers and the
 * chosen stage across the trip to Main and back. The shared event system object is switched off
 * while lists are rebuilt and requests run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using static NBPTMainSystem;
using LitJson;

public class ScenarioAlbunManager : MonoBehaviour {

	/// <summary>
	/// When true, SetStage treats every stage as read and cleared, and SetScenarioList leaves every
	/// scenario button clickable.
	/// </summary>
	[SerializeField] public bool debug = false;

	//タブ「ストーリー」「ガチャ」「イベント」など
	[SerializeField] public TabManager TAB1;
	//タブ「悠太」「大地」「奏」など
	[SerializeField] public TabManager TAB2;
	//ステージ、シナリオリストのスクロールバー
	[SerializeField] public ScrollRect scenarioScrollRect;
	//スクロールリストの中身
	[SerializeField] public GameObject scenarioContent;
	//ステージ、エピソード、シナリオボタンのプレハブ
	[SerializeField] public GameObject scenario_frame_prefab;
	//異なるタブを行き来しても位置が一緒にならないように
	public static float verticalNormalizedPosition_stages = 1f;
	/// <summary>
	/// Each list builder reads this and then resets it to 1, so a saved scenario scroll position is
	/// restored only once, right after returning from Main.
	/// </summary>
	public static float verticalNormalizedPosition_scenarios = 1f;

	//「ストーリー選択に戻る」ボタン
	[SerializeField] public Button returnStageButton;

	[SerializeField] public ChangeSceneAsync changeSceneAsync;

	[SerializeField] public GameObject POPUP_SelectRoute;

	//「選択したルートで再生」ボタン
	[SerializeField] public Button happyRouteButton;
	[SerializeField] public Button normalRouteButton;

	[SerializeField] public Button unReadButton;
	[SerializeField] public Text noHaveText;

	/// <summary>
	/// When true, builders skip entries that are already read; PushUnRead toggles it and Update
	/// clears it whenever TAB1 changes.
	/// </summary>
	private bool isUnReadOnly = false;

	/// <summary>
	/// True while one stage's scenario list is shown rather than the top-level list, so PushUnRead
	/// knows which level to rebuild.
	/// </summary>
	private bool isScenarioSelect = false;

	//TAB1、TAB2の選択状況（シーン移動で初期化）
	private int tab1No;
	/// <summary>
	/// Last seen tab numbers; Update compares them with the TabManagers' current tabNo to detect a
	/// tab change.
	/// </summary>
	private int tab2No;

	/// <summary>
	/// Tabs to reopen on the next Awake; SideStoryScenarioStart sets them before leaving for Main,
	/// and Awake resets them to 0 after use.
	/// </summary>
	public static int retTab1No = 0;
	public static int retTab2No = 0;

	/// <summary>
	/// Stage whose button was last clicked; it is copied to stage_static before leaving for Main so
	/// the scenario list can be reopened.
	/// </summary>
	private Stage stage_tmp;
	/// <summary>
	/// When non-null at Awake, the scenario list is rebuilt with isReturned true, which skips the
	/// server request and reuses the current stageGet.scenarios.
	/// </summary>
	public static Stage stage_static;

	void Awake () {

		// Tabs are applied before any list is built because InitScenarioList and SetStage read
		// TAB1.tabNo and TAB2.tabNo.
		TAB1.ChangeTab (retTab1No);
		TAB2.ChangeTab (retTab2No);

		retTab1No = 0;
		retTab2No = 0;

		if (ScenarioAlbunManager.stage_static != null) {
			StartCoroutine (SetScenarioList(ScenarioAlbunManager.stage_static, true));
			//静的stageを渡してScenarioList作成
		} else {
			// Returning from a side story keeps the saved scroll positions; any other fresh entry
			// resets both to the top before building.
			if (NBPTMainSystem.isSideStoryPlay) {
				InitScenarioList();
			} else {
				//ScenarioAlbumに初めてシーンが移り変わった時はScrollTopにする
				ScenarioAlbunManager.verticalNormalizedPosition_stages = 1f;
				ScenarioAlbunManager.verticalNormalizedPosition_scenarios = 1f;
				InitScenarioList ();
			}
		}


		TabIconUpdate ();

	}

	void Start() {

		// Recording the tabs after Awake has changed them keeps Update from treating the restored
		// tabs as a change, which would replace a reopened scenario list with the top-level list.
		this.tab1No = this.TAB1.tabNo;
		this.tab2No = this.TAB2.tabNo;

	}

	void Update () {
		// Any tab change rebuilds the top-level list. Only a TAB1 change clears the unread-only
		// filter, so switching characters keeps it.
		if ((this.TAB1.tabNo != this.tab1No) || (this.TAB2.tabNo != this.tab2No)) {

			if (this.TAB1.tabNo != this.tab1No) {
				this.isUnReadOnly = false;
			}

			this.tab1No = this.TAB1.tabNo;
			this.tab2No = this.TAB2.tabNo;

			this.returnStageButton.interactable = false;
			InitScenarioList ();
		}
		// Checked every frame. An empty content shows a placeholder message, and tab 4 uses a
		// wording of its own.
		if (this.scenarioContent.transform.childCount == 0) {
			this.noHaveText.gameObject.SetActive (true);
			if (this.TAB1.tabNo == 4) {
				noHaveText.text = "獲得済のヒントはありません";
			} else {
				noHaveText.text = "獲得済みのストーリーはありません";
			}
		} else {
			this.noHaveText.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Hides every TAB1 icon, then shows the icon of tab 1, 2 or 3 when any owned, unread side
	/// story of category gacha, event or trade exists. Other categories are ignored, and the icons
	/// of tabs 0 and 4 stay hidden.
	/// </summary>
	public void TabIconUpdate() {

		for (int i = 0; i < TAB1.tabList.Count; i++) {
			if (TAB1.tabList [i].Icon != null) {
				TAB1.tabList [i].Icon.SetActive (false);
			}
		}

		foreach (SideStoryData data in sideStoryGet.sideStories) {
			if (data.read || !data.have) {
				continue;
			}


			switch (data.category) {
			case "gacha":
				if (TAB1.tabList [1].Icon != null) {
					TAB1.tabList [1].Icon.SetActive (true);
				}
				break;
			case "event":
				if (TAB1.tabList [2].Icon != null) {
					TAB1.tabList [2].Icon.SetActive (true);
				}
				break;
			case "trade":
				if (TAB1.tabList [3].Icon != null) {
					TAB1.tabList [3].Icon.SetActive (true);
				}
				break;
			}
		}

	}

	//未読状態のみ表示ON/OFF
	private void CheckUnreadONOFF() {
		switch (TAB1.tabNo) {
        case 0:
            unReadButton.gameObject.SetActive(false);
            break;
		default:
			unReadButton.gameObject.SetActive (true);
			break;
		}
	}

	//未読状態のみ表示ON/OFF切り替え
	public void PushUnRead() {
		// Rebuilds the level currently shown. The scenario level is rebuilt with isReturned false,
		// so stage_tmp is requested from the server again.
		isUnReadOnly = !isUnReadOnly;

		if (!isScenarioSelect) {
			InitScenarioList ();
		} else {
			StartCoroutine (SetScenarioList (stage_tmp, false));
		}

	}

	//ScenarioList初期化
	public void InitScenarioList() {

		this.isScenarioSelect = false;

		// Input stays blocked while the old buttons are destroyed and the new ones are created.
		NBPTMainSystem.eventSystemObj.SetActive (false);

		//最初に全部削除
		List<GameObject> allChildren = GetAllChildren.GetAll(scenarioContent);
		foreach(GameObject child in allChildren) {
			Destroy(child);
		}


		// TAB1 selects the source: 0 lists main-story stages, 1 to 3 list owned side stories of
		// one category, and 4 lists tips.
		switch (TAB1.tabNo) {
		case 0://「ストーリー」


            // For TAB2 values 0 to 5, the common story is shown together with that character's
            // story; for example, TAB2 2 keeps main_story_common and main_story_chara_3. TAB2 6
            // shows every story.
            for (int i = 0 ; i < storyGet.stories.Length ; i++) {
                switch (TAB2.tabNo) {
				case 0://「悠太」
                    if ((storyGet.stories[i].storyID == "main_story_common")||(storyGet.stories[i].storyID == "main_story_chara_1")) {
                        SetStage (storyGet.stories[i].stages, storyGet.stories[i].storyID);
					}
					break;
				case 1://「大地」
                    if ((storyGet.stories[i].storyID == "main_story_common")||(storyGet.stories[i].storyID == "main_story_chara_2")) {
                        SetStage (storyGet.stories[i].stages, storyGet.stories[i].storyID);
                    }
					break;
				case 2://「奏」
                    if ((storyGet.stories[i].storyID == "main_story_common")||(storyGet.stories[i].storyID == "main_story_chara_3")) {
                        SetStage (storyGet.stories[i].stages, storyGet.stories[i].storyID);
                    }
					break;
				case 3://「結」
                    if ((storyGet.stories[i].storyID == "main_story_common")||(storyGet.stories[i].storyID == "main_story_chara_4")) {
                        SetStage (storyGet.stories[i].stages, storyGet.stories[i].storyID);
                    }
					break;
				case 4://「瑞生」
                    if ((storyGet.stories[i].storyID == "main_story_common")||(storyGet.stories[i].storyID == "main_story_chara_5")) {
                        SetStage (storyGet.stories[i].stages, storyGet.stories[i].storyID);
                    }
					break;
				case 5://「陽介」
                    if ((storyGet.stories[i].storyID == "main_story_common")||(storyGet.stories[i].storyID == "main_story_chara_6")) {
                        SetStage (storyGet.stories[i].stages, storyGet.stories[i].storyID);
                    }
					break;
				case 6://「ALL」
					SetStage (storyGet.stories [i].stages, storyGet.stories [i].storyID);
					break;
				}
			}
		break;
		case 1://「ガチャ」


			// Only owned side stories of category gacha are considered.
			foreach (SideStoryData sideStoryData in sideStoryGet.sideStories) {
				if (sideStoryData.category != "gacha" || !sideStoryData.have) {
					continue;
				}

					switch (TAB2.tabNo) {
					case 0://「悠太」
					case 1://「大地」
					case 2://「奏」
					case 3://「結」
					case 4://「瑞生」
					case 5://「陽介」
						for (int i = 0 ; i < sideStoryData.characterIDs.Length ; i++) {
							// Character tab n matches characters[n + 1], so tab 0 compares against
							// characters[1]. The break adds a story once even if the ID appears
							// twice.
							if (sideStoryData.characterIDs[i] == characterGet.characters[TAB2.tabNo+1].characterID) {
										SetSideStoryScenarioList (sideStoryData);
								break;
							}
						}
						break;
					case 6://「ALL」
								SetSideStoryScenarioList (sideStoryData);
						break;
					}
			}


		break;
		case 2://「イベント」


            // Same filtering as the gacha tab, applied to owned event side stories.
            foreach (SideStoryData sideStoryData in sideStoryGet.sideStories) {
                if ((sideStoryData.category != "event")||(!sideStoryData.have)) {
                    continue;
                }
					switch (TAB2.tabNo) {
						case 0://「悠太」
						case 1://「大地」
						case 2://「奏」
						case 3://「結」
						case 4://「瑞生」
						case 5://「陽介」
							for (int i = 0 ; i < sideStoryData.characterIDs.Length ; i++) {
								if (sideStoryData.characterIDs[i] == characterGet.characters[TAB2.tabNo+1].characterID) {
											SetSideStoryScenarioList (sideStoryData);
									break;
								}
							}
							break;
						case 6://「ALL」
									SetSideStoryScenarioList (sideStoryData);
							break;
					}
			}


		break;
		case 3://「グッズ」

            // Same filtering, applied to owned trade side stories.
            foreach (SideStoryData sideStoryData in sideStoryGet.sideStories) {
                if ((sideStoryData.category != "trade")||(!sideStoryData.have)) {
                    continue;
                }
				switch (TAB2.tabNo) {
					case 0://「悠太」
					case 1://「大地」
					case 2://「奏」
					case 3://「結」
					case 4://「瑞生」
					case 5://「陽介」
						for (int i = 0 ; i < sideStoryData.characterIDs.Length ; i++) {
								if (sideStoryData.characterIDs[i] == characterGet.characters[TAB2.tabNo+1].characterID) {
									SetSideStoryScenarioList (sideStoryData);
									break;
								}
						}
						break;
					case 6://「ALL」
							SetSideStoryScenarioList (sideStoryData);
						break;
				}
			}


		break;
		case 4://「ヒント」
			// Tips are filtered by character only; there is no ownership check here, unlike the
			// side story tabs.
			foreach (MentalTipsData mentalTipsData in mentalTipsGet.tips) {
				switch (TAB2.tabNo) {
				case 0://「悠太」
				case 1://「大地」
				case 2://「奏」
				case 3://「結」
				case 4://「瑞生」
				case 5://「陽介」
					for (int i = 0 ; i < mentalTipsData.characterIDs.Length ; i++) {
						if (mentalTipsData.characterIDs[i] == characterGet.characters[TAB2.tabNo+1].characterID) {
							SetMentalTipsList (mentalTipsData);
							break;
						}
					}
					break;
				case 6://「ALL」
					SetMentalTipsList (mentalTipsData);
					break;
				}
			}
		break;
		}

		// The top-level list has no parent to return to, so the return button stays disabled.
		this.returnStageButton.interactable = false;

		NBPTMainSystem.eventSystemObj.SetActive (true);
	}


	//ステージ一覧作成
	//ステージ一覧＞エピソード一覧
	private void SetStage(Stage[] stages, string storyID) {
		// Clearing the remembered stage means a later Awake builds the top-level list instead of
		// reopening a stage.
		ScenarioAlbunManager.stage_static = null;
		this.isScenarioSelect = false;

		// For each stage, isReaded marks the button clickable and isUnRead keeps it under the
		// unread-only filter. A cleared stage is read-only. An uncleared stage scans its status
		// entries until it finds both a read and an unread scenario, for example read flags [true,
		// false] set both flags and stop the search. A storyID missing from storyStatus leaves
		// moveNext true, which gives an unread, disabled button. A matching story without a
		// matching stage leaves both flags false.
		for (int i = 0 ; i < stages.Length ; i++) {

			bool isReaded = false;
			bool isArrive = false;
			bool isUnRead = false;

			bool moveNext = true;

			if (!debug) {

				if (!stages [i].cleared) {
					for (int j = 0 ; j < storyStatus.scenarioData.Length ; j++) {
						if (storyID == storyStatus.scenarioData [j].storyID) {
							moveNext = false;
							for (int k = 0; k < storyStatus.scenarioData [j].stages.Length; k++) {
								if (storyStatus.scenarioData [j].stages [k].stageID == stages [i].stageID) {
									if (storyStatus.scenarioData [j].stages [k].scenarios.Length == 0) {
										Debug.Log ("あああああ");
									}
									for (int l = 0; l < storyStatus.scenarioData [j].stages [k].scenarios.Length; l++) {
										if (storyStatus.scenarioData [j].stages [k].scenarios [l].read) {
											isReaded = true;
										} else {
											isUnRead = true;
										}
										if (isReaded && isUnRead) {
											isArrive = true;
											break;
										}
									}
								}
								if (isArrive) {
									break;
								}
							}
						}
						if (isArrive) {
							break;
						}
					}
				} else {
					isReaded = true;
					isUnRead = false;
					moveNext = false;
				}
			} else {
				isReaded = true;
				isUnRead = false;
				moveNext = false;
			}

			if (moveNext) {
				isUnRead = true;
			}


			if (this.isUnReadOnly && !isUnRead) {
				continue;
			}


			// The lambdas need a per-iteration copy; the loop variable i ends at stages.Length and
			// would index past the array when a button is clicked.
			int i_tmp = i;

			//ステージ・シナリオボタン作成
			GameObject frame_tmp=null;
			frame_tmp = Instantiate (scenario_frame_prefab, new Vector3 (0f, 0f, 0f), this.transform.rotation) as GameObject;
			frame_tmp.transform.SetParent (scenarioContent.transform,false);

			//ボタンテキスト
			frame_tmp.transform.Find ("Button/Text").GetComponent <Text> ().text = stages [i].stageTitle;

			//ボタン
			Button stage_button = frame_tmp.transform.Find ("Button").GetComponent <Button> ();
			if (isReaded) {
				stage_button.interactable = true;
			} else {
				stage_button.interactable = false;
			}

			// SetScenarioList does not read stage_tmp, so the listener order is harmless.
			// ScenarioStart reads stage_tmp later.
			stage_button.onClick.AddListener (() => StartCoroutine (SetScenarioList(stages[i_tmp], false)));
			stage_button.onClick.AddListener (() => AudioManager.Instance.PlaySysSEStart("sysse_change"));
			stage_button.onClick.AddListener (() => this.stage_tmp = stages[i_tmp]);

			// Prologue stage buttons are moved to sibling position i. This puts them ahead of
			// buttons already appended by earlier stories in the same list.
			if(storyID == "prologue_story_1"){
				frame_tmp.transform.SetSiblingIndex(i);
			}

		}
		// The layout is forced before restoring the saved stage-list scroll position, so the
		// position applies to the final content height.
		scenarioContent.GetComponent<ContentSizeFitter> ().SetLayoutVertical ();
		scenarioScrollRect.verticalNormalizedPosition = ScenarioAlbunManager.verticalNormalizedPosition_stages;
	}

	//シナリオ一覧作成
	private IEnumerator SetScenarioList (Stage stage, bool isReturned = false) {

		this.isScenarioSelect = true;


		IEnumerator coroutine = null;

		NBPTMainSystem.eventSystemObj.SetActive (false);

		if (!isReturned) {

				//通信前の現在のスクロール位置を保存（ステージ一覧に戻るため）
				ScenarioAlbunManager.verticalNormalizedPosition_stages = scenarioScrollRect.verticalNormalizedPosition;


				//ステージ別日記取得
				WWWForm form = new WWWForm();
				form.AddField ("stageID", stage.stageID);
				// The language value is split on underscores and part [1] is sent; a value like
				// xx_YY sends YY. A value without an underscore throws here.
				form.AddField ("lang", Config.GetLanguage ().Split ('_') [1]);
				coroutine = MyWebRequest.Post ("user/stage/get", MyWebRequest.ErrorDialogType.YESNO, form, true);
				yield return StartCoroutine (coroutine);
				// After the Post coroutine ends, Current holds the last value it yielded. False
				// leaves the current list in place and re-enables input.
				if (!(bool)coroutine.Current) {
					NBPTMainSystem.eventSystemObj.SetActive (true);
					yield break;
				}

		} else {
			// On return from Main, no request is made and the list is rebuilt from the stageGet
			// data already held.
			scenarioContent.GetComponent<ContentSizeFitter> ().SetLayoutVertical ();
			scenarioScrollRect.verticalNormalizedPosition = 1f;
		}

		//最初に全部削除
		List<GameObject> allChildren = GetAllChildren.GetAll(scenarioContent);
		foreach(GameObject child in allChildren) {
			Destroy(child);
		}

		for (int i = 0 ; i < stageGet.scenarios.Length ; i++) {

			// Under the unread-only filter, a scenario is kept only when neither route has been
			// read. Outside debug mode, such a scenario's button is then disabled.
			if (this.isUnReadOnly && (stageGet.scenarios [i].readRoute1 || stageGet.scenarios [i].readRoute2)) {
				continue;
			}


			int i_tmp = i;

			//ステージ・シナリオボタン作成
			GameObject frame_tmp=null;
			frame_tmp = Instantiate (scenario_frame_prefab, new Vector3 (0f, 0f, 0f), this.transform.rotation) as GameObject;
			frame_tmp.transform.SetParent (this.scenarioContent.transform,false);

			//ボタンテキスト
			frame_tmp.transform.Find ("Button/Text").GetComponent <Text> ().text = stageGet.scenarios [i].title;

			//ボタン
			Button scenario_button = frame_tmp.transform.Find ("Button").GetComponent <Button> ();
			if (!debug) {
				if (!stageGet.scenarios [i].readRoute1 && !stageGet.scenarios [i].readRoute2) {
					//通常ルートも選択ルートもfalseならボタンを押せないようにする
					scenario_button.interactable = false;
				}
			}

			// The scenario is read from stageGet when the button is clicked, not when the button
			// is created.
			scenario_button.onClick.AddListener (() => StartCoroutine (ScenarioStart(stageGet.scenarios[i_tmp])));
			scenario_button.onClick.AddListener (() => AudioManager.Instance.PlaySysSEStart("sysse_ok"));

		}
		scenarioContent.GetComponent<ContentSizeFitter> ().SetLayoutVertical ();
		// Waiting one frame lets the layout settle before the scroll position is applied; the
		// saved value is then reset to the top.
		yield return null;
		this.scenarioScrollRect.verticalNormalizedPosition = ScenarioAlbunManager.verticalNormalizedPosition_scenarios;
		ScenarioAlbunManager.verticalNormalizedPosition_scenarios = 1f;

		this.returnStageButton.interactable = true;

		NBPTMainSystem.eventSystemObj.SetActive (true);
	}

	//シナリオ選択
	private IEnumerator ScenarioStart (StageScenario scenario) {

		IEnumerator coroutine = null;

		NBPTMainSystem.eventSystemObj.SetActive (false);
		WWWForm form = new WWWForm();
		form.AddField ("scenarioID", scenario.scenarioID);
		form.AddField ("lang", Config.GetLanguage ().Split ('_') [1]);

		coroutine = MyWebRequest.Post ("user/scenario/start", MyWebRequest.ErrorDialogType.YESNO, form, true);
		yield return StartCoroutine (coroutine);
		if (!(bool)coroutine.Current) {
			NBPTMainSystem.eventSystemObj.SetActive (true);
			yield break;
		}
		// Clearing this flag makes the route popup and SelectRouteDecide treat this start as a
		// main scenario.
		NBPTMainSystem.isSideStoryPlay = false;


		// With a second route, the scene change is left to SelectRouteDecide, which saves the
		// stage and the scroll position itself.
		if (scenarioStart.route2ScenarioData != null && scenarioStart.route2ScenarioData != string.Empty) {
			//ルート2があるならポップアップ表示
			NBPTMainSystem.eventSystemObj.SetActive (true);
			ShowPOPUP_SelectRoute ();
			yield break;
		}

		// The stage is remembered so Awake reopens its scenario list after Main returns.
		if (this.stage_tmp != null) {
			ScenarioAlbunManager.stage_static = this.stage_tmp;
		}
		ScenarioAlbunManager.verticalNormalizedPosition_scenarios = scenarioScrollRect.verticalNormalizedPosition;

		ADVManager.returnScene = "ScenarioAlbum";
		changeSceneAsync.LoadSceneAsync ("Main");

	}

	//ルート２があった場合、「通常ルート」「選択したルート」ボタン出現
	private void ShowPOPUP_SelectRoute() {
		// During a side story both buttons are enabled. Otherwise each route is enabled only if it
		// has been read; for example, readRoute1 true and readRoute2 false enables only the normal
		// route.
		normalRouteButton.interactable = NBPTMainSystem.isSideStoryPlay || scenarioStart.readRoute1;
		happyRouteButton.interactable = NBPTMainSystem.isSideStoryPlay || scenarioStart.readRoute2;
		POPUP_SelectRoute.SetActive (true);
	}

	//ルート選択
	public void SelectRouteDecide (int route) {
		//route1:通常ルート
		//route2:選択したルート
		NBPTMainSystem.eventSystemObj.SetActive (false);
		// isSideStoryPlay was set by whichever start coroutine last succeeded, and it decides
		// which start data receives the choice.
		if (NBPTMainSystem.isSideStoryPlay) {
			sideStoryStart.routeChoice = route;
		} else {
			scenarioStart.routeChoice = route;
		}

		// Only main scenarios remember a stage; side stories come back to the top-level list
		// through retTab1No and retTab2No.
		if (this.stage_tmp != null && !NBPTMainSystem.isSideStoryPlay) {
			ScenarioAlbunManager.stage_static = this.stage_tmp;
		}
		ScenarioAlbunManager.verticalNormalizedPosition_scenarios = scenarioScrollRect.verticalNormalizedPosition;

		ADVManager.returnScene = "ScenarioAlbum";
		changeSceneAsync.LoadSceneAsync ("Main");
	}

	//////// サイドストーリー用メソッド

	private void SetSideStoryScenarioList (SideStoryData sideStoryData) {
		NBPTMainSystem.eventSystemObj.SetActive (false);
		// Under the unread-only filter, a read side story adds no button.
		if (isUnReadOnly && sideStoryData.read) {
			return;
		}

		//ストーリー・シナリオボタン作成
		GameObject frame_tmp=null;
		frame_tmp = Instantiate (scenario_frame_prefab, new Vector3 (0f, 0f, 0f), this.transform.rotation) as GameObject;
		frame_tmp.transform.SetParent (this.scenarioContent.transform,false);

		// A prefab with CommonReferenceScript supplies the text, button and unread mark directly.
		// Otherwise the text and button are found by path, and no unread mark is shown.
		CommonReferenceScript commonRef_tmp = frame_tmp.GetComponent<CommonReferenceScript>();
		Button scenario_button = null;
		Image markIcon = null;
		if (commonRef_tmp != null) {
			//ボタンテキスト
			commonRef_tmp.text.text = sideStoryData.title;

			scenario_button = commonRef_tmp.button;
			markIcon = commonRef_tmp.markIcon;


		} else {
			//ボタンテキスト
			frame_tmp.transform.Find ("Button/Text").GetComponent <Text> ().text = sideStoryData.title;

			scenario_button = frame_tmp.transform.Find ("Button").GetComponent <Button> ();
		}


		//未読マーク
		if (markIcon != null) {
			if (!sideStoryData.read) {
				markIcon.gameObject.SetActive (true);
			} else {
				markIcon.gameObject.SetActive (false);
			}
		}

		// The lambda captures this call's sideStoryData parameter, so no per-iteration copy is
		// needed.
		scenario_button.onClick.AddListener (() => StartCoroutine (SideStoryScenarioStart(sideStoryData)));
		scenario_button.onClick.AddListener (() => AudioManager.Instance.PlaySysSEStart("sysse_ok"));


		scenarioContent.GetComponent<ContentSizeFitter> ().SetLayoutVertical ();
		// This runs once per entry, so only the first call applies the saved position; later calls
		// apply the value 1 that the first call left behind.
		this.scenarioScrollRect.verticalNormalizedPosition = ScenarioAlbunManager.verticalNormalizedPosition_scenarios;
		ScenarioAlbunManager.verticalNormalizedPosition_scenarios = 1f;

		this.returnStageButton.interactable = true;

		NBPTMainSystem.eventSystemObj.SetActive (true);

	}

	//シナリオ選択
	private IEnumerator SideStoryScenarioStart (SideStoryData sideStoryData) {

		IEnumerator coroutine = null;

		NBPTMainSystem.eventSystemObj.SetActive (false);
		WWWForm form = new WWWForm();
		form.AddField ("sideStoryID", sideStoryData.sideStoryID);
		form.AddField ("lang", Config.GetLanguage ().Split ('_') [1]);

		coroutine = MyWebRequest.Post ("user/sidestory/start", MyWebRequest.ErrorDialogType.YESNO, form, true);
		yield return StartCoroutine (coroutine);
		if (!(bool)coroutine.Current) {
			NBPTMainSystem.eventSystemObj.SetActive (true);
			yield break;
		}

		// Clearing the stage and recording the current tabs makes Awake rebuild this tab's list on
		// return instead of reopening a stage.
		ScenarioAlbunManager.stage_static = null;

		NBPTMainSystem.isSideStoryPlay = true;
		ScenarioAlbunManager.retTab1No = TAB1.tabNo;
		ScenarioAlbunManager.retTab2No = TAB2.tabNo;

		// With a second route, the popup takes over and SelectRouteDecide loads Main.
		if (sideStoryStart.route2ScenarioData != null && sideStoryStart.route2ScenarioData != string.Empty) {
			//ルート2があるならポップアップ表示
			NBPTMainSystem.eventSystemObj.SetActive (true);
			ShowPOPUP_SelectRoute ();
			yield break;
		}

		ScenarioAlbunManager.verticalNormalizedPosition_scenarios = scenarioScrollRect.verticalNormalizedPosition;

		ADVManager.returnScene = "ScenarioAlbum";
		changeSceneAsync.LoadSceneAsync ("Main");

	}

	private void SetMentalTipsList (MentalTipsData mentalTipsData) {

		NBPTMainSystem.eventSystemObj.SetActive (false);

		GameObject frame_tmp=null;
		frame_tmp = Instantiate (scenario_frame_prefab, new Vector3 (0f, 0f, 0f), this.transform.rotation) as GameObject;
		frame_tmp.transform.SetParent (this.scenarioContent.transform,false);

		//ボタンテキスト
		frame_tmp.transform.Find ("Button/Text").GetComponent <Text> ().text = mentalTipsData.title;

		Button scenario_button = frame_tmp.transform.Find ("Button").GetComponent <Button> ();
		// A tip opens a dialog with its content; there is no request and no scene change.
		scenario_button.onClick.AddListener (() => StartCoroutine (FileManager.myDialog.ShowDialogCLOSE(mentalTipsData.content, string.Empty, MyDialog.POPSIZE.LL)));
		scenario_button.onClick.AddListener (() => AudioManager.Instance.PlaySysSEStart ("sysse_ok"));

		// As with side stories, this runs per entry, so the saved position applies only on the
		// first call.
		scenarioContent.GetComponent<ContentSizeFitter> ().SetLayoutVertical ();
		scenarioScrollRect.verticalNormalizedPosition = ScenarioAlbunManager.verticalNormalizedPosition_scenarios;
		ScenarioAlbunManager.verticalNormalizedPosition_scenarios = 1f;

		this.returnStageButton.interactable = true;

		NBPTMainSystem.eventSystemObj.SetActive (true);
	}
}
