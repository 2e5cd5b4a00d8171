/*
 * Lets the user pick a birthday from year, month and day dropdowns and sends it to the server.
 * Each dropdown's index 0 is a placeholder, and yearList, monthList and dayList turn a selected
 * index into its number. Update enables DecideButton only when all three are past the placeholder,
 * and DropDownDayUpdate rebuilds the days for the chosen year and month. Regist starts
 * RegistCoroutine, which posts the date and reloads the user status. It then loads the Stopover
 * scene with Story as the next scene, stopping at the first failed request.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;
using UnityEngine.Networking;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BirthdayMenu : MonoBehaviour
{
    private Dropdown dropDownYear = null;
    private Dropdown dropDownMonth = null;
    private Dropdown dropDownDay = null;
    public Button DecideButton;

    /// <summary>
    /// Filled once by DropDownInit: index 0 holds 1919 under the placeholder, followed by each
    /// listed year.
    /// </summary>
    private List<int> yearList = new List<int>();
    private List<int> monthList = new List<int>();
    /// <summary>
    /// Filled only by DropDownDayUpdate, with 0 at index 0 so each later index equals its day.
    /// </summary>
    private List<int> dayList = new List<int>();

    // Use this for initialization
    void Start ()
    {
        dropDownYear = GameObject.Find("DropdownYear").GetComponent<Dropdown>();
        dropDownMonth = GameObject.Find("DropdownMonth").GetComponent<Dropdown>();
        dropDownDay = GameObject.Find("DropdownDay").GetComponent<Dropdown>();

        DropDownInit();

        string message = "次の画面で誕生日を登録してください。";
        message += "\n登録した誕生日にアプリを起動すると、キャラクターからのお祝いボイスを聴くことができます。";
        message += "\n一度登録した誕生日は変更することができませんので、ご注意ください。";
        // The dialog runs as its own coroutine, so Start does not wait for it to close.
        StartCoroutine(FileManager.myDialog.ShowDialogCLOSE(message, string.Empty, MyDialog.POPSIZE.SS));
    }


    /// <summary>
    /// Polled every frame, so the button follows the selections without needing change callbacks.
    /// </summary>
    void Update()
    {
        //いずれかのドロップダウンが未選択なら、誕生日登録ボタンを非アクティブにする
        if (dropDownYear.value == 0 ||
            dropDownMonth.value == 0 ||
            dropDownDay.value == 0)
        {
            DecideButton.interactable = false;
        }
        else
        {
            DecideButton.interactable = true;
        }
    }


    /// <summary>
    /// ドロップダウンのリストを初期化
    /// </summary>
    public void DropDownInit()
    {
        //年
        if (dropDownYear)
        {
            dropDownYear.ClearOptions();
            List<string> yearStrList = new List<string>();

            DateTimeOffset now = DateTimeOffset.Now;
            int presentYear = now.Year;
            int year = 1919;  //スタートの年代
            yearStrList.Add("年");      //初期値には年の表記を
            yearList.Add(year);
            // Example: with now.Year equal to Y, the options run from 1920 to Y−1, so the current
            // year is never offered.
            for (year++; year < presentYear; year++)
            {
                yearStrList.Add(year + "年");
                yearList.Add(year);
            }

            dropDownYear.AddOptions (yearStrList);
            dropDownYear.value = 0;
        }

        //月
        if (dropDownMonth)
        {
            dropDownMonth.ClearOptions();
            List<string> monthStrList = new List<string>();

            // Month 0 sits under the placeholder, so an index from 1 to 12 maps to that same
            // month.
            int month = 0;
            monthStrList.Add("月");      //初期値には月の表記を
            monthList.Add(month);
            for (month++; month <= 12; month++)
            {
                monthStrList.Add(month + "月");
                monthList.Add(month);
            }

            dropDownMonth.AddOptions(monthStrList);
            dropDownMonth.value = 0;
        }

        //日
        if (dropDownDay)
        {
            // Only the placeholder is added; real days appear once DropDownDayUpdate runs with
            // both a year and a month chosen.
            dropDownDay.ClearOptions();
            List<string> dayStrList = new List<string>();
            dayStrList.Add("日");      //初期値には日を表記
            dropDownDay.AddOptions(dayStrList);
            dropDownDay.value = 0;
        }
    }


    /// <summary>
    /// ドロップダウンの日付を選択した年/月に合わせて更新
    /// </summary>
    public void DropDownDayUpdate()
    {
        //年月が片方が未選択なら日付もデフォにする
        if (dropDownYear.value == 0 ||
            dropDownMonth.value == 0)
        {
            // dayList is left unchanged here; with the day back at index 0 the button stays off
            // and Regist returns early, so dayList is not read.
            dropDownDay.ClearOptions();
            List<string> dayStrList = new List<string>();
            dayStrList.Add("日");      //初期値には日を表記

            dropDownDay.AddOptions(dayStrList);
            dropDownDay.value = 0;
            return;

        }

        if (dropDownDay)
        {
            dropDownDay.ClearOptions();
            dayList.Clear();
            List<string> dayStrList = new List<string>();

            // Both indices are nonzero at this point, so month is between 1 and 12.
            int year = yearList[dropDownYear.value];
            int month = monthList[dropDownMonth.value];

            //デフォルトでは31日にする
            int presentMonthDay = 31;

            switch (month)
            {
                //選択なしなら0
                case 0:
                    presentMonthDay = 0;
                    break;

                //通常月なら31
                case 1:
                case 3:
                case 5:
                case 7:
                case 8:
                case 10:
                case 12:
                    presentMonthDay = 31;
                    break;

                //　2月はうるう年を考慮する
                case 2:
                    //デフォルトでは28日
                    presentMonthDay = 28;
                    Debug.Log("year % 4 = " + year % 4);
                    Debug.Log("year % 100 = " + year % 100);
                    Debug.Log("year % 400 = " + year % 400);
                    //4で割り切れ、かつ100で割り切れない年、もしくは400で割り切れる年は閏年
                    if (year % 4 == 0 && year % 100 != 0)
                    {
                        // Examples: 1924 is divisible by 4 and not by 100, so it gets 29; 2000
                        // fails this test but is caught by the 400 check below.
                        presentMonthDay = 29;
                    }
                    if (year % 400 == 0)
                    {
                        presentMonthDay = 29;
                    }

                    break;

                //4，6，9，11月は30日
                case 4:
                case 6:
                case 9:
                case 11:
                    presentMonthDay = 30;
                    break;
            }

            int day = 0;
            dayStrList.Add("日");      //初期値には日を表記
            dayList.Add(day);
            // Day 0 sits under the placeholder, so index n maps to day n; February of a leap year
            // gives indices 1 to 29.
            for (day++; day <= presentMonthDay; day++)
            {
                dayStrList.Add(day + "日");
                dayList.Add(day);
            }

            dropDownDay.AddOptions(dayStrList);
            // The day resets to the placeholder after every year or month change, so the user must
            // pick a day again.
            dropDownDay.value = 0;
        }
    }





    public void Regist()
    {
        // Same check as Update, so a call made while any placeholder is selected sends nothing.
        if (dropDownYear.value == 0 ||
            dropDownMonth.value == 0 ||
            dropDownDay.value == 0)
        {
            return;
        }
        StartCoroutine(RegistCoroutine());        
    }

    private IEnumerator RegistCoroutine()
    {
        IEnumerator coroutine = null;

        // Input is switched off during the requests and switched back on only on the failure
        // paths; on success the scene load follows instead.
        NBPTMainSystem.eventSystemObj.SetActive (false);

        WWWForm form = new WWWForm();

        string YYYY = yearList[dropDownYear.value].ToString();
        string MM = monthList[dropDownMonth.value].ToString();
        string DD = dayList[dropDownDay.value].ToString();
        //0詰めで文字数を調整
        YYYY = int.Parse(YYYY).ToString("0000");
        MM = int.Parse(MM).ToString("00");
        DD = int.Parse(DD).ToString("00");
        //形を整えて渡す
        form = new WWWForm();
        form.AddField("birthday", (YYYY + "-" + MM + "-" + DD));
        form.AddField("lang", "ja");
        Debug.Log("birthday　：　" + YYYY + "-" + MM + "-" + DD);
        // The last value yielded by Post is read as a bool; false means the request failed and the
        // flow stops here.
        coroutine = MyWebRequest.Post("user/birthday/save", MyWebRequest.ErrorDialogType.YESNO, form, true,null,null);
        yield return StartCoroutine(coroutine);
        if (!(bool)coroutine.Current)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }
        // userデータも再度読み込む
        coroutine = MyWebRequest.Post("user/status", MyWebRequest.ErrorDialogType.YESNO, null,true,null,null);
        yield return StartCoroutine(coroutine);
        if (!(bool)coroutine.Current)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        // nextScene is assigned before the Stopover scene starts loading.
        Stopover.nextScene = "Story";
        SceneManager.LoadSceneAsync("Stopover");
    }
}
