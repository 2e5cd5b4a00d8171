/*
 * Holds the game's shared state in static fields and keeps two gauges and a login-bonus window in
 * step with the local clock through PlayerPrefs. Nested serializable classes give the shapes of
 * data exchanged with a server, and static fields near the middle hold the latest instance of many
 * of them. Gauge methods first run a recover-time check, which refills the gauge to 5 once a
 * stored reset moment has passed, and only then apply the change and store it. The lookup helpers
 * at the end search those cached instances by story, event, present or side-story ID. The event
 * helpers key on the route ID saved under "nbpt_event_route_id", so eventStatus, eventEndGet and
 * characterGet must be loaded before they are called.
 */
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.S3;
using LitJson;
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.SocialPlatforms.Impl;
using UnityEngine.UI;

/// <summary>
/// Every field and helper is static, so all scenes and all instances of this component share one
/// copy of the state for the life of the process. Gauges and timestamps are also written to
/// PlayerPrefs so they survive a restart; the cached server objects are not.
/// </summary>
public class NBPTMainSystem : MonoBehaviour {
    /// <summary>
    /// Six rows of two voice keys each; a caller picks a row, then one of its two entries, so the
    /// indices must stay in 0..5 and 0..1 or the lookup throws IndexOutOfRangeException.
    /// </summary>
    public static string[][] cmVoiceArray = new string[][] {
        new string[]{ "ID1_com001", "ID1_com002"},
        new string[] { "ID2_com001", "ID2_com002" },
        new string[] { "ID3_com001", "ID3_com002" },
        new string[] { "ID4_com001", "ID4_com002" },
        new string[] { "ID5_com001", "ID5_com002" },
        new string[] { "ID6_com001", "ID6_com002" }
    };

    /// <summary>
    /// Shared object references that start null; nothing in this class assigns them, so a reader
    /// must check for null first.
    /// </summary>
    public static GameObject eventSystemObj = null;
    public static UnityIAP unityIAP = null;
    public static Purchaser purchaser = null;
    /// <summary>
    /// Null until an array is assigned; any MyData created gets empty strings and an affection of 0
    /// from its field initialisers rather than nulls.
    /// </summary>
    public static MyData[] mydata;
    /// <summary>
    /// A zero-based index into characterGet.characters, not a character ID; the default 1 selects
    /// the second entry. GetCurrentScenarioStatus and both SetCurrentScenarioStatus_ helpers index
    /// with it, so it must stay below the array length.
    /// </summary>
    public static int selectCharaNumber = 1;
    /// <summary>
    /// StoryGaugeSet writes this value and mirrors it to the PlayerPrefs key "nbpt_story_gauge". It
    /// holds 5 until StoryGaugeInit loads the stored value.
    /// </summary>
    public static int storyGauge = 5;
    /// <summary>
    /// Local time at which the next check refills the story gauge. Until SetStoryGaugeResetNextTime
    /// runs it holds default(DateTime), which is in the past, so the first permitted check refills
    /// at once.
    /// </summary>
    public static DateTime StoryGaugeResetNextDateTime;
    public static int storyGaugeMax = 5;
    /// <summary>
    /// MiniGameGaugeSet writes this value and mirrors it to "nbpt_minigame_gauge"; it holds 5 until
    /// MiniGameGaugeInit loads the stored value.
    /// </summary>
    public static int miniGameGauge = 5;
    /// <summary>
    /// Next mini-game refill moment; SetMiniGameGaugeResetNextTime sets it to 05:00 or 17:00, so
    /// the mini-game gauge can refill twice a day.
    /// </summary>
    public static DateTime MiniGameGaugeResetNextDateTime;
    public static int miniGameGaugeMax = 5;
    /// <summary>
    /// Kept in memory only: the Diamond methods never write it to PlayerPrefs, so each process
    /// starts at 0 until one of them sets it.
    /// </summary>
    public static int diamond = 0;

    public static bool isPrologue = false;

    public static bool isShowAffectionPOP = false;
    public static int beforeAffection = 0;
    public static int nowAffection = 0;
    public static bool isIAPSale;
    public static bool isIAPInitialize = false;
    public static bool isIAPInitializeFailed = false;
    /// <summary>
    /// CheckLoginBonusTime sets this once the midnight after the last saved claim has passed; in
    /// this class only SaveLoginBonusTime sets it back to false.
    /// </summary>
    public static bool isLoginBonus = false;
    public static bool isEndPOPShow = false;
    public static bool isSideStoryPlay = false;
    public static bool isEventStoryPlay = false;
    public static bool isShowMentalTips = false;
    /// <summary>
    /// Starts as an empty string rather than null, so Length and equality checks work before any
    /// scenario has been chosen.
    /// </summary>
    public static string nextScenarioID = string.Empty;
    public static bool isTopToMyPageFirst = true;
    public static bool isShowInsentiveAvailable = false;
    public static bool isStressCheckPromotion = false;
    /// <summary>
    /// These three request objects are created eagerly and shared, so callers can fill fields
    /// without a null check; values set for one scenario stay until they are overwritten.
    /// </summary>
    public static ScenarioFinish_Post scenarioFinish_Post = new ScenarioFinish_Post();
    public static SideStoryFinish_Post sideStoryFinish_Post = new SideStoryFinish_Post();
    public static EventScenarioEnd_Post eventScenarioEnd_Post = new EventScenarioEnd_Post();
    public static bool isDebugTopLoaded = false;

    /// <summary>
    /// The hour field is int?, so when nothing sets it it stays null, which differs from an
    /// explicit 0.
    /// </summary>
    [Serializable]
    public class APIError
    {
        public string errors;
        public int? hour;
    }

    [Serializable]
    public class HomeVoiceGet
    {
        public HomeVoiceData[] voices;
    }
    /// <summary>
    /// Field names, including conditonScenairoID and conditonText, are used exactly as spelled;
    /// AlbumVoiceData repeats this layout and adds two flags.
    /// </summary>
    [Serializable]
    public class HomeVoiceData
    {
        public string voiceID;
        public string charaID;
        public string category;
        public string conditonScenairoID;
        public string conditonText;
        public string description;
        public string text;
        public string comment;
        public string commentImage;
        public string voiceFile;
    }

    [Serializable]
    public class AlbumVoiceGet
    {
        public AlbumVoiceData[] voices;
    }
    /// <summary>
    /// The same layout as HomeVoiceData plus the have and listened booleans, which default to false
    /// when they are not set.
    /// </summary>
    [Serializable]
    public class AlbumVoiceData
    {
        public string voiceID;
        public string charaID;
        public string category;
        public string conditonScenairoID;
        public string conditonText;
        public string description;
        public string text;
        public string comment;
        public string commentImage;
        public string voiceFile;
        public bool have;
        public bool listened;
    }

    [Serializable]
    public class ShopItemGet
    {
        public ShopItemData[] shopitems;
    }
    /// <summary>
    /// Numeric fields are int?, so an absent value reads as null instead of 0; a reader must test
    /// HasValue or compare with == before casting, because casting a null int? throws
    /// InvalidOperationException.
    /// </summary>
    [Serializable]
    public class ShopItemData
    {
        public string shopItemID;
        public int shopType;
        public string shopItemName;
        public string shopItemDescription;
        public string imagePath;
        public int? enable;
        public int? paidPrice;
        public int? pointPrice;
        public string targetPlatform;
        public string targetCountry;
        public int? purchaseLimit;
        public int? purchasedCount;
        public string[] characterIDs;
        public ShopItemDataDetail[] items;
    }
    [Serializable]
    public class ShopItemDataDetail
    {
        public string itemID;
        public string itemName;
        public string itemImagePath;
        public string itemDescription;
        public string categoryID;
        public string categoryTitle;
        public string sideStoryID;
        public int? totalAmount;
    }

    [Serializable]
    public class CheckGet
    {
        public CheckGetHistory[] history;
    }

    /// <summary>
    /// One past check: A to D and all are each a CheckGetHistoryData with its own answer list,
    /// score, level and comment, and the counts are nullable.
    /// </summary>
    [Serializable]
    public class CheckGetHistory
    {
        public int? id;
        public int? stressCheckCount;
        public int? resumeCount;
        public string date;
        public string memo;
        public CheckGetHistoryData A;
        public CheckGetHistoryData B;
        public CheckGetHistoryData C;
        public CheckGetHistoryData D;
        public CheckGetHistoryData all;
    }
    [Serializable]
    public class CheckGetHistoryData
    {
        public CheckGetHistoryDataAnswer[] answers;
        public int? score;
        public string level;
        public string comment;
    }
    [Serializable]
    public class CheckGetHistoryDataAnswer
    {
        public int? questionNumber;
        public string question;
        public string itemDescription;
        public string item;
        public CheckGetHistoryDataAnswerSelection selection;
    }
    [Serializable]
    public class CheckGetHistoryDataAnswerSelection
    {
        public int? score;
        public string title;
    }

    /// <summary>
    /// Four question groups, each an array of questions with their own selection lists;
    /// CheckFinish_Post sends back one int array per group under the same letters.
    /// </summary>
    [Serializable]
    public class CheckStart
    {
        public CheckStartQuestion[] questionA;
        public CheckStartQuestion[] questionB;
        public CheckStartQuestion[] questionC;
        public CheckStartQuestion[] questionD;
    }

    [Serializable]
    public class CheckStartQuestion
    {
        public int? id;
        public string question;
        public string itemDescription;
        public string item;
        public CheckStartQuestionSelection[] selections;
    }

    [Serializable]
    public class CheckStartQuestionSelection
    {
        public int? id;
        public string title;
    }

    /// <summary>
    /// Reuses CheckGetHistoryData for the A to D and all results, so a finished check has the same
    /// result shape as a history entry, plus addPoint.
    /// </summary>
    public class CheckFinish
    {
        public int? id;
        public int? stressCheckCount;
        public int? addPoint;
        public string date;
        public string memo;
        public int? resumeCount;
        public CheckGetHistoryData A;
        public CheckGetHistoryData B;
        public CheckGetHistoryData C;
        public CheckGetHistoryData D;
        public CheckGetHistoryData all;
    }
    /// <summary>
    /// resumeCount is a plain int, so unlike the nullable fields elsewhere it is 0 when never set.
    /// </summary>
    [Serializable]
    public class CheckFinish_Post
    {
        public string lang;
        public int[] answerA;
        public int[] answerB;
        public int[] answerC;
        public int[] answerD;
        public int resumeCount;
    }

    [Serializable]
    public class CheckIncentive
    {
        public string[] incentiveAvailable;
        public CheckIncentivePlayCount playCount;
    }
    [Serializable]
    public class CheckIncentivePlayCount
    {
        public int A;
        public int B;
        public int C;
        public int all;
    }

    [Serializable]
    public class GachaGet
    {
        public GachaData[] gachas;
    }
    [Serializable]
    public class GachaData
    {
        public string gachaID;
        public string name;
        public string description;
        public string[] characterIDs;
        public int? usePaidPoint;
        public string openAt;
        public string closeAt;
        public string imagePath;
        public int? itemCount;
        public int? haveItemCount;
    }

    /// <summary>
    /// present is an array, and each GachaPresent carries its own items list.
    /// </summary>
    [Serializable]
    public class GachaPlay
    {
        public string gachaID;
        public int? afterPaidPoint;
        public GachaPresent[] present;
    }
    [Serializable]
    public class GachaPresent
    {
        public int? presentID;
        public string presentTitle;
        public string presentDescription;
        public string presentImagePath;
        public string sendingDate;
        public string availableDate;
        public GachaPresentItem[] items;
    }
    [Serializable]
    public class GachaPresentItem
    {
        public string itemMID;
        public string itemName;
        public string itemDescription;
        public string itemImagePath;
        public string itemStillID;
        public string itemSideStoryID;
        public int? amount;
    }
    /// <summary>
    /// Here the gachas field holds a single GachaDetailData, not an array as in GachaGet.
    /// </summary>
    [Serializable]
    public class GachaDetail
    {
        public GachaDetailData gachas;
    }
    [Serializable]
    public class GachaDetailData
    {
        public string gachaID;
        public string[] characterIDs;
        public int? usePaidPoint;
        public string openAt;
        public string closeAt;
        public string imagePath;
        public int? itemCount;
        public int? haveItemCount;
        public GachaDetailItem[] items;
    }
    [Serializable]
    public class GachaDetailItem
    {
        public string itemDetailID;
        public string presentID;
        public string presentTitle;
        public string presentDescription;
        public string imagePath;
        public bool have;
        public GachaDetailItemDetail[] items;
    }
    [Serializable]
    public class GachaDetailItemDetail
    {
        public string itemMID;
        public string itemName;
        public string itemDescription;
        public string itemImagePath;
        public string itemStillID;
        public string itemSideStoryID;
        public int? amount;
    }

    [Serializable]
    public class StaminaAdd
    {
        public int? point;
    }

    /// <summary>
    /// selections lists the answer options, each with a nullable id.
    /// </summary>
    [Serializable]
    public class MiniGameGet
    {
        public string minigameID;
        public int? requireStamina;
        public string question;
        public MiniGameSelection[] selections;
    }
    [Serializable]
    public class MiniGameSelection
    {
        public int? id;
        public string selection;
    }

    /// <summary>
    /// selections is a single object here, not an array as in MiniGameGet; skipCpunt is a plain
    /// int, so it defaults to 0.
    /// </summary>
    [Serializable]
    public class MiniGamePlay
    {
        public string mainStoryID;
        public int? mainStoryMissionPoint;
        public string eventStoryID;
        public int? eventStoryMissionPoint;
        public int skipCpunt;
        public string mingameID;
        public string question;
        public MiniGamePlaySelection selections;
        public string tips;
    }
    [Serializable]
    public class MiniGamePlaySelection
    {
        public int? id;
        public string title;
    }

    [Serializable]
    public class MentalTipsGet
    {
        public MentalTipsData[] tips;
    }
    [Serializable]
    public class MentalTipsData
    {
        public string tipsID;
        public string title;
        public string[] characterIDs;
        public string content;
    }

    [Serializable]
    public class EventGet
    {
        public NBPTEvent[] events;
    }
    /// <summary>
    /// characterIDs is jagged, an array of ID arrays. GetJoiningEvent treats status 1 as the joined
    /// event, and GetEventCurrentBannerPath splits eventMainImages on ';'.
    /// </summary>
    [Serializable]
    public class NBPTEvent
    {
        public string eventID;
        public string title;
        public int? limitTime;
        public string description;
        public string[][] characterIDs;
        public string eventMainImages;
        public int? needCoin;
        public int? progress;
        public int? status;
    }

    /// <summary>
    /// accept is a string and selectableStories is searched by the GetEventPrologue…FromEventStart
    /// helpers.
    /// </summary>
    [Serializable]
    public class EventStart
    {
        public string accept;
        public EventSelectableStory[] selectableStories;
    }
    [Serializable]
    public class EventSelectableStory
    {
        public string eventStoryID;
        public string storyTitle;
        public string imagePath;
        public string[] characterIDs;
        public string firstScenarioID;
        public int? enable;
        public EventSelectableStoryEnd[] ends;
        public EventSelectableStoryStage[] stages;
    }
    [Serializable]
    public class EventSelectableStoryEnd
    {
        public string endID;
        public string entTitle;
        public string endType;
        public string presentID;
        public bool cleared;
    }
    [Serializable]
    public class EventSelectableStoryStage
    {
        public string eventStageID;
        public int? stage;
        public string stageTitle;
        public bool cleared;
    }

    /// <summary>
    /// Mirrors ScenarioStart without the readRoute flags: two routes, each with its required
    /// mission and story points, scenario data and description, then three choices, each with its
    /// scenario data and story-point gain.
    /// </summary>
    [Serializable]
    public class EventScenarioStart
    {
        public string eventScenarioID;
        public string eventStoryID;
        public string title;
        public int? stage;
        public int? story;
        public int? requiredTicket;
        public int? route1RequiredMissionPoint;
        public int? route1RequiredStoryPoint;
        public string route1ScenarioData;
        public string route1ScenarioDescription;
        public int? route2RequiredMissionPoint;
        public int? route2RequiredStoryPoint;
        public string route2ScenarioData;
        public string route2ScenarioDescription;
        public string choice1Item;
        public string choice1ScenarioData;
        public int? choice1GetStoryPoint;
        public string choice2Item;
        public string choice2ScenarioData;
        public int? choice2GetStoryPoint;
        public string choice3Item;
        public string choice3ScenarioData;
        public int? choice3GetStoryPoint;
        public string afterChoiceScenarioData;
        public int? routeChoice = 1; //1:route1, 2:route2
    }

    /// <summary>
    /// still is a single EventScenarioEndStill here, while ScenarioFinish carries an array of
    /// stills.
    /// </summary>
    [Serializable]
    public class EventScenarioEnd
    {
        public string eventStoryID;
        public string firstScenarioID;
        public string clearPresentID;
        public EventScenarioEndNextScenario[] nextScenarios;
        public int? currentStoryPoint;
        public EventScenarioEndStill still;
        public string[] specialPresentIDs;
        public string status;
        public int? restTime;
    }
    [Serializable]
    public class EventScenarioEndNextScenario
    {
        public string eventScenarioID;
        public int? requiredTicket;
        public int? route1RequiredMissionPoint;
        public int? route1RequiredStoryPoint;
        public int? route2RequiredMissionPoint;
        public int? route2RequiredStoryPoint;
        public int? stage;
        public int? story;
    }
    [Serializable]
    public class EventScenarioEndStill
    {
        public string stillID;
        public string title;
        public string imagePath;
    }
    [Serializable]
    public class EventScenarioEnd_Post
    {
        public string scenarioID;
        public int? choice;
        public int? route;
    }

    [Serializable]
    public class EventStatus
    {
        public EventStatusScenarioStatus[] scenarioStatus;
        public int? restTime;
    }
    /// <summary>
    /// One entry per event route, matched against the "nbpt_event_route_id" preference by the
    /// GetEventCurrent… helpers; a null stage or story makes GetEventCurrentRouteProgressTitle
    /// return its fixed label.
    /// </summary>
    [Serializable]
    public class EventStatusScenarioStatus
    {
        public string eventStoryID;
        public string imagePath;
        public string[] characterIDs;
        public string currentEventScenarioID;
        public int? stage;
        public int? story;
        public string currentStageID;
        public int? currentStageStoryCount;
        public int? currentStoryPoint;
        public int? currentMissionPoint;
        public EventStatusScenarioStatusNextScenario[] nextScenarios;
    }
    [Serializable]
    public class EventStatusScenarioStatusNextScenario
    {
        public string eventScenarioID;
        public int? requiredTicket;
        public int? route1RequiredMissionPoint;
        public int? route1RequiredStoryPoint;
        public int? route2RequiredMissionPoint;
        public int? route2RequiredStoryPoint;
        public int? stage;
        public int? story;
    }

    [Serializable]
    public class EventEnd
    {
        public string accept;
    }

    [Serializable]
    public class EventStoryPointAdd
    {
        public int? point;
        public int? addStoryPoint;
        public int? currentStoryPoint;
    }

    /// <summary>
    /// Read by GetEventCurrentEnds and GetEventCurrentCommonFirstScenarioID, which search
    /// eventStories by route ID.
    /// </summary>
    [Serializable]
    public class EventEndGet
    {
        public string eventID;
        public string title;
        public EventEndGetEventStory[] eventStories;
        public string status;
        public int? restTime;
    }
    [Serializable]
    public class EventEndGetEventStory
    {
        public string eventStoryID;
        public string storyTitle;
        public string imagePath;
        public string[] characterIDs;
        public EventEndGetEventStoryStage[] stages;
        public EventEndGetEventStoryEnd[] ends;
    }
    [Serializable]
    public class EventEndGetEventStoryStage
    {
        public string stageID;
        public string title;
        public bool cleared;
        public string firstScenarioID;
    }
    [Serializable]
    public class EventEndGetEventStoryEnd
    {
        public string endID;
        public string endTitle;
        public string endType;
        public string presentID;
        public bool cleared;
    }

    /// <summary>
    /// Each reward result has its own status string and nullable remainTime, alongside the overall
    /// status and restTime.
    /// </summary>
    [Serializable]
    public class EventRewardStatus
    {
        public string status;
        public int? restTime;
        public EventStatusRewardResult[] rewardResults;
    }
    [Serializable]
    public class EventStatusRewardResult
    {
        public string rewardID;
        public string imagePath;
        public string rewardType;
        public string requiredStoryID;
        public string requiredRouteType;
        public string rewardStatus;
        public int? remainTime;
    }

    /// <summary>
    /// Same layout as EventMissionPointAdd; they are separate types so that the main-story and
    /// event results can be cached in separate fields.
    /// </summary>
    [Serializable]
    public class MissionPointAdd
    {
        public int? point;
        public int? addMissionPoint;
        public int? currentMissionPoint;
    }

    [Serializable]
    public class EventMissionPointAdd
    {
        public int? point;
        public int? addMissionPoint;
        public int? currentMissionPoint;
    }

    /// <summary>
    /// Wraps an array of Purchaser.PurchaseProduct under the field name list.
    /// </summary>
    [Serializable]
    public class IAPList
    {
        public Purchaser.PurchaseProduct[] list;
    }

    [Serializable]
    public class StoreItemGet
    {
        public StoreItem[] storeItems;
    }
    [Serializable]
    public class StoreItem
    {
        public string storeItemID;
        public string presentID;
        public bool isSale;
        public int? purchaseLimit;
        public int? order;
        public string openAt;
        public string closeAt;
        public int? endHour;
        public string imagePath;
        public int? purchaseCount;
    }
    [Serializable]
    public class StoreItemLog
    {
        public string storeItemID;
        public int? purchaseCount;
    }

    /// <summary>
    /// scenarioStatus is searched by story ID in GetUserStatusScenarioStatus and
    /// GetCurrentScenarioStatus, and the two SetCurrentScenarioStatus_ helpers change its points in
    /// place.
    /// </summary>
    [Serializable]
    public class UserStatus
    {
        public int? userID;
        public string userCreatedAt;
        public string firstName;
        public string lastName;
        public int? point;
        public string birthday;
        public int? coin;
        public int? coinFragments;
        public string platform;
        public ScenarioStatus[] scenarioStatus;
    }
    [Serializable]
    public class ScenarioStatus
    {
        public string storyID;
        public string currentScenarioID;
        public int? stage;
        public int? story;
        public int? currentStoryPoint;
        public int? currentMissionPoint;
        public NextScenarios[] nextScenarios;
    }
    [Serializable]
    public class NextScenarios
    {
        public string scenarioID;
        public int? requiredTicket;
        public int? route1RequiredMissionPoint;
        public int? route1RequiredStoryPoint;
        public int? route2RequiredMissionPoint;
        public int? route2RequiredStoryPoint;
        public int? stage;
        public int? story;
    }

    [Serializable]
    public class NameSave
    {
        public int? userID;
        public string firstName;
        public string lastName;
    }

    [Serializable]
    public class LoginBonusGet
    {
        public int? currentDay;
        public LoginBonus[] loginBonus;
        public LoginBonus[] loginLoop;
    }
    [Serializable]
    public class LoginBonus
    {
        public int? day;
        public string presentID;
        public string presentTitle;
        public int? itemCount;
        public string presentDescription;
        public string presentImagePath;
    }

    [Serializable]
    public class LoginBonusAdd
    {
        public int? currentDay;
        public int? presentID;
        public string presentTitle;
        public string presentDescription;
        public string presentImagePath;
        public string sendingDate;
        public string availableDate;
        public LoginBonusItem[] items;
    }
    [Serializable]
    public class LoginBonusItem
    {
        public string itemMID;
        public string itemName;
        public string itemDescription;
        public string itemImagePath;
        public int? amount;
    }


    /// <summary>
    /// A three-level tree, story to stage to scenario, with a read flag on each scenario;
    /// CheckScenarioReaded and CheckMainScenarioAllReaded walk every level.
    /// </summary>
    [Serializable]
    public class StoryStatus
    {
        public StoryStatusScenarioData[] scenarioData;
    }
    [Serializable]
    public class StoryStatusScenarioData
    {
        public string storyID;
        public StoryStatusStage[] stages;
    }
    [Serializable]
    public class StoryStatusStage
    {
        public string stageID;
        public int? stage;
        public StoryStatusStageScenario[] scenarios;
    }
    [Serializable]
    public class StoryStatusStageScenario
    {
        public string scenarioID;
        public int? story;
        public bool read;
    }


    [Serializable]
    public class CharacterGet
    {
        public CharacterData[] characters;
    }
    /// <summary>
    /// GetEventCurrentRouteProgressTitle joins lastName before firstName with no separator when it
    /// builds a route label.
    /// </summary>
    [Serializable]
    public class CharacterData
    {
        public string characterID;
        public string firstName;
        public string lastName;
        public string nickname;
        public int? enable;
        public string storyID;
    }

    /// <summary>
    /// The initialisers give empty strings and an affection of 0, so a new instance has no null
    /// fields.
    /// </summary>
    [Serializable]
    public class MyData
    {
        public string charaID = string.Empty;
        public string storyID = string.Empty;
        public string progress = string.Empty;
        public string scenario = string.Empty;
        public int? affection = 0;
    }

    /// <summary>
    /// readRoute1 and readRoute2 are plain bools, so they read false when not set.
    /// </summary>
    [Serializable]
    public class ScenarioStart
    {
        public string scenarioID;
        public string storyID;
        public string title;
        public int? stage;
        public int? story;
        public int? requiredTicket;
        public int? route1RequiredMissionPoint;
        public int? route1RequiredStoryPoint;
        public string route1ScenarioData;
        public string route1ScenarioDescription;
        public int? route2RequiredMissionPoint;
        public int? route2RequiredStoryPoint;
        public string route2ScenarioData;
        public string route2ScenarioDescription;
        public string choice1Item;
        public string choice1ScenarioData;
        public int? choice1GetStoryPoint;
        public string choice2Item;
        public string choice2ScenarioData;
        public int? choice2GetStoryPoint;
        public string choice3Item;
        public string choice3ScenarioData;
        public int? choice3GetStoryPoint;
        public string afterChoiceScenarioData;
        public int? routeChoice = 1; //1:route1, 2:route2
        public bool readRoute1;
        public bool readRoute2;
    }

    /// <summary>
    /// still is an array here, and tips is a single object.
    /// </summary>
    [Serializable]
    public class ScenarioFinish
    {
        public string storyID;
        public string firstScenarioID;
        public string clearPresentID;
        public ScenarioFinish_NextScenarios[] nextScenarios;
        public int? currentStoryPoint;
        public ScenarioFinish_Still[] still;
        public ScenarioFinish_Tips tips;
        public string[] insentiveAvailableChecks;
    }
    [Serializable]
    public class ScenarioFinish_NextScenarios
    {
        public string scenarioID;
        public int? requiredTicket;
        public int? route1RequiredMissionPoint;
        public int? route1RequiredStoryPoint;
        public int? route2RequiredMissionPoint;
        public int? route2RequiredStoryPoint;
        public int? stage;
        public int? story;
    }
    [Serializable]
    public class ScenarioFinish_Still
    {
        public string stillID;
        public string title;
        public string imagePath;
    }
    [Serializable]
    public class ScenarioFinish_Tips
    {
        public string tipsID;
        public string content;
        public string[] characterIDs;
    }

    /// <summary>
    /// Nullable choice and route, so an unset choice stays null rather than 0.
    /// </summary>
    [Serializable]
    public class ScenarioFinish_Post
    {
        public string scenarioID;
        public int? choice;
        public int? route;
    }

    [Serializable]
    public class StoryGet
    {
        public Story[] stories;
    }

    /// <summary>
    /// stages is walked by CheckStressCheckPromo, which looks at stage number and cleared.
    /// </summary>
    [Serializable]
    public class Story
    {
        public string storyID;
        public string storyTitle;
        public string characterID;
        public string firstScenarioID;
        public int? enable;
        public StoryEnd[] ends;
        public Stage[] stages;
    }
    [Serializable]
    public class StoryEnd
    {
        public string endID;
        public string entTitle;
        public string endType;
        public string presentID;
        public bool cleared;
    }
    [Serializable]
    public class Stage
    {
        public string stageID;
        public int? stage;
        public string stageTitle;
        public bool cleared;
    }

    [Serializable]
    public class StageGet
    {
        public StageScenario[] scenarios;
    }

    [Serializable]
    public class StageScenario
    {
        public string scenarioID;
        public string title;
        public int? story;
        public bool readRoute1;
        public bool readRoute2;
    }

    [Serializable]
    public class SideStoryGet
    {
        public SideStoryData[] sideStories;
    }
    [Serializable]
    public class SideStoryData
    {
        public string sideStoryID;
        public string[] characterIDs;
        public string title;
        public string category;
        public string imagePath;
        public bool have;
        public bool read;
    }

    [Serializable]
    public class SideStoryStart
    {
        public string sideStoryID;
        public string[] characterIDs;
        public string title;
        public string route1ScenarioData;
        public string route1ScenarioDescription;
        public string route2ScenarioData;
        public string route2ScenarioDescription;
        public string choice1Item;
        public string choice1ScenarioData;
        public string choice2Item;
        public string choice2ScenarioData;
        public string choice3Item;
        public string choice3ScenarioData;
        public string afterChoiceScenarioData;
        public int? routeChoice = 1; //1:route1, 2:route2
    }
    [Serializable]
    public class SideStoryFinish_Post
    {
        public string sideStoryID;
    }

    [Serializable]
    public class Register
    {
        public int userID;
        public string userToken; //free type
        public string transferCode;
    }

    [Serializable]
    public class StillGet
    {
        public StillData[] stills;
    }
    [Serializable]
    public class StillData
    {
        public string stillID;
        public string title;
        public string storyID;
        public string characterID;
        public string[] characterIDs;
        public string conditionScenarioID;
        public int conditionRoute;
        public string imagePath;
        public bool enable;
    }

    /// <summary>
    /// assets is a List rather than an array, so entries can be added or removed after the object
    /// is filled.
    /// </summary>
    [Serializable]
    public class AssetGet
    {
        public string timestamp;
        public System.Collections.Generic.List<Assets> assets;
    }
    [Serializable]
    public class Assets
    {
        public string assetID;
        public string lang;
        public string fileURL;
    }

    [Serializable]
    public class InfoGet
    {
        public System.Collections.Generic.List<Info> info;
    }
    /// <summary>
    /// id starts at 0, and enable and forceView are plain ints, so unset values read 0 rather than
    /// null.
    /// </summary>
    [Serializable]
    public class Info
    {
        public int id = 0;
        public string infoTitle;
        public string infoOpenDate;
        public string infoCloseDate;
        public string infoData;
        public string category;
        public string scene;
        public int enable;
        public int forceView;
        public string targetPlatform;
        public string targetCountry;
        public string image_url;
        public string banner_image_url;
    }

    [Serializable]
    public class BannerGet
    {
        public BannerData[] banners;
    }
    [Serializable]
    public class BannerData
    {
        public string bannerID;
        public string imagePath;
        public string description;
        public string scene;
        public int enable;
        public string targetPlatform;
        public string targetCountry;
    }

    [Serializable]
    public class PresentAdd
    {
        public string presentID;
        public string presentTitle;
        public string presentDescription;
        public string sendingDate;
        public string availableDate;
        public PresentItem[] items;
    }
    [Serializable]
    public class PresentGet
    {
        public PresentList[] presents;
    }
    [Serializable]
    public class PresentUse
    {
        public PresentItem[] items;
    }
    [Serializable]
    public class PresentList
    {
        public string presentID;
        public string presentTitle;
        public string presentDescription;
        public string presentImagePath;
        public string presentDate;
        public string availableDate;
        public int? status;
        public string receivedDate;
        public PresentItem[] items;
    }
    /// <summary>
    /// Nullable before and after counts sit next to amount, for both the item and a sub-item.
    /// </summary>
    [Serializable]
    public class PresentItem
    {
        public string itemMID;
        public string itemName;
        public int? effect;
        public string itemDescription;
        public string itemImagePath;
        public int? amount;
        public int? beforeNumberOfItem;
        public int? afterNumberOfItem;
        public int? beforeNumberOfSubItem;
        public int? afterNumberOfSubItem;
    }

    [Serializable]
    public class AddStoryGauge
    {
        public int? point;
        public int? addGauge;
    }

    [Serializable]
    public class AddStoryPoint
    {
        public int? point;
        public int? addStoryPoint;
        public int? currentStoryPoint;
    }

    [Serializable]
    public class AssetBundleList
    {
        public AssetBundleInfo[] list;
    }
    [Serializable]
    public class AssetBundleInfo
    {
        public string fileName;
        public string category;
    }

    [Serializable]
    public class TransferDo
    {
        public int? userID;
        public string userToken;
        public string transferCode;
    }

    [Serializable]
    public class AppVersions
    {
        public AppVersion[] versions;
    }
    [Serializable]
    public class AppVersion
    {
        public string platform;
        public string version;
    }

    [Serializable]
    public class TimeGet
    {
        public TimeGetData time;
    }
    /// <summary>
    /// date is kept as a string; nothing in this class parses it.
    /// </summary>
    [Serializable]
    public class TimeGetData
    {
        public string date;
        public int? timezone_type;
        public string timezone;
    }

    /// <summary>
    /// A const, so its value is compiled into every place that reads it.
    /// </summary>
    public const string appVersion = "1.0.0";

    /// <summary>
    /// Caches of the most recent instance of each data shape, null until assigned; the helpers
    /// below read storyStatus, userStatus, characterGet, eventGet, eventStart, eventStatus,
    /// eventEndGet, eventScenarioStart, presentGet, sideStoryGet and storyGet from here.
    /// </summary>
    public static StillGet stillGet;
    public static StoryStatus storyStatus;
    public static ScenarioStart scenarioStart;
    public static ScenarioFinish scenarioFinish;
    public static StoryGet storyGet;
    public static StageGet stageGet;
    public static AssetGet assetGet;
    public static InfoGet infoGet;
    public static PresentAdd presentAdd;
    public static PresentGet presentGet;
    public static PresentUse presentUse;
    public static AssetBundleList assetBundleList;
	public static AppVersions appVersions;
    public static AddStoryGauge addStoryGauge;
    public static AddStoryPoint addStoryPoint;
    public static TimeGet timeGet;
    public static CharacterGet characterGet;
    public static UserStatus userStatus;
    public static LoginBonusGet loginBonusGet;
    public static LoginBonusAdd loginBonusAdd;
    public static NameSave nameSave;
    public static StoreItemGet storeItemGet;
    public static GachaGet gachaGet;
    public static GachaPlay gachaPlay;
    public static GachaDetail gachaDetail;
    public static SideStoryGet sideStoryGet;
    public static SideStoryStart sideStoryStart;
    public static EventGet eventGet;
    public static EventStart eventStart;
    public static EventScenarioStart eventScenarioStart;
    public static EventScenarioEnd eventScenarioEnd;
    public static EventStatus eventStatus;
    public static EventEnd eventEnd;
    public static EventStoryPointAdd eventStoryPointAdd;
    public static EventEndGet eventEndGet;
    public static EventRewardStatus eventRewardStatus;

    public static MiniGameGet miniGameGet;
    public static MiniGamePlay miniGamePlay;

    public static MissionPointAdd missionPointAdd;
    public static EventMissionPointAdd eventMissionPointAdd;

    public static MentalTipsGet mentalTipsGet;

    public static CheckGet checkGet;
    public static CheckStart checkStart;
    public static CheckFinish checkFinish;
    public static CheckIncentive checkIncentive;
    public static StaminaAdd staminaAdd;

    public static HomeVoiceGet homeVoiceGet;
    public static AlbumVoiceGet albumVoiceGet;
    public static ShopItemGet shopItemGet;

    public static BannerGet bannerGet;
    public static APIError apiError;
    /// <summary>
    /// Null until an array of Purchaser.PurchaseProduct is assigned.
    /// </summary>
    public static Purchaser.PurchaseProduct[] purchaseProducts;

    private void Start()
    {
    }

    /// <summary>
    /// Static and not readonly, so it can be replaced while running.
    /// </summary>
    public static string apiURL = "https://api.example/api/";
    /// <summary>
    /// Both start as empty strings rather than null.
    /// </summary>
    public static string userToken = string.Empty;
    public static string deviceID = string.Empty;
    public static bool isUpdate = false;

    /// <summary>
    /// The refill check runs first so that an overdue daily reset happens before the addition; in
    /// the other order the reset would later overwrite the added value. It returns false and leaves
    /// the gauge alone only when the sum is negative: gauge 2 with value -3 gives -1. There is no
    /// upper limit, so gauge 5 plus 3 stores 8.
    /// </summary>
    public static bool StoryGaugeAdd(int value = 1)
    {
        StoryGaugeRecoverTimeCheck();

        int temp = storyGauge + value;
        if (temp < 0) return false;
        StoryGaugeSet(temp);
        return true;
    }

    /// <summary>
    /// Spending fails rather than going below zero: gauge 1 with value 2 gives -1, so it returns
    /// false and nothing changes. Because the refill check runs first, spending just after the
    /// reset moment draws from a refilled 5.
    /// </summary>
    public static bool StoryGaugeDec(int value = 1)
    {
        StoryGaugeRecoverTimeCheck();

        int temp = storyGauge - value;
        if (temp < 0) return false;
        StoryGaugeSet(temp);
        return true;
    }

    /// <summary>
    /// In this class this is the only method that assigns storyGauge, and it refuses negative
    /// values. It writes the key without calling PlayerPrefs.Save, so the value reaches disk at the
    /// next Save call, such as the one in StoryGaugeRecoverTimeCheck, or when the application
    /// quits.
    /// </summary>
    public static bool StoryGaugeSet(int value)
    {
        int temp = value;
        if (temp < 0) return false;
        storyGauge = temp;
        PlayerPrefs.SetInt("nbpt_story_gauge", storyGauge);
        return true;
    }

    /// <summary>
    /// Reading can change the gauge, because a pending refill is applied before the value is
    /// returned.
    /// </summary>
    public static int StoryGaugeGet()
    {
        StoryGaugeRecoverTimeCheck();

        return storyGauge;
    }


    /// <summary>
    /// Same rules as StoryGaugeAdd with the mini-game gauge and its own refill check: no upper
    /// limit, and false only on a negative sum.
    /// </summary>
    public static bool MiniGameGaugeAdd(int value = 1)
    {
        MiniGameGaugeRecoverTimeCheck();

        int temp = miniGameGauge + value;
        if (temp < 0) return false;
        MiniGameGaugeSet(temp);
        return true;
    }

    /// <summary>
    /// Mini-game gauge 0 with value 1 gives -1, so this returns false; the refill check runs first
    /// here too.
    /// </summary>
    public static bool MiniGameGaugeDec(int value = 1)
    {
        MiniGameGaugeRecoverTimeCheck();

        int temp = miniGameGauge - value;
        if (temp < 0) return false;
        MiniGameGaugeSet(temp);
        return true;
    }

    /// <summary>
    /// Writes "nbpt_minigame_gauge" without calling Save, in the same way as StoryGaugeSet.
    /// </summary>
    public static bool MiniGameGaugeSet(int value)
    {
        int temp = value;
        if (temp < 0) return false;
        miniGameGauge = temp;
        PlayerPrefs.SetInt("nbpt_minigame_gauge", miniGameGauge);
        return true;
    }

    /// <summary>
    /// Applies a pending mini-game refill before returning the value.
    /// </summary>
    public static int MiniGameGaugeGet()
    {
        MiniGameGaugeRecoverTimeCheck();

        return miniGameGauge;
    }

    /// <summary>
    /// Same non-negative rule as the gauges, but there is no time check and nothing is written to
    /// PlayerPrefs.
    /// </summary>
    public static bool DiamondAdd(int value = 1)
    {
        int temp = diamond + value;
        if (temp < 0) return false;
        diamond = temp;
        return true;
    }

    public static bool DiamondDec(int value = 1)
    {
        int temp = diamond - value;
        if (temp < 0) return false;
        diamond = temp;
        return true;
    }

    /// <summary>
    /// Rejects negative values and otherwise replaces the balance outright.
    /// </summary>
    public static bool DiamondSet(int value)
    {
        int temp = value;
        if (temp < 0) return false;
        diamond = temp;
        return true;
    }

    /// <summary>
    /// The gauge rises only when the diamonds can be paid. Diamond 3 with value 2 leaves 1 diamond
    /// and adds 2 to the gauge; diamond 1 with value 2 returns false and changes neither.
    /// </summary>
    public static bool ConsumeTheDiamondAndRecoverTheStoryGauge(int value = 1)
    {
        bool result = DiamondDec(value);
        if (result)
        {
            StoryGaugeAdd(value);
        }

        return result;
    }

    /// <summary>
    /// Order matters: the next reset time is computed from the stored last-refill stamp before the
    /// gauge is loaded, defaulting to 5 on a first run. StoryGaugeSet does not run the refill
    /// check, so loading alone never triggers a refill.
    /// </summary>
    public static void StoryGaugeInit()
    {
        SetStoryGaugeResetNextTime();
        StoryGaugeSet(PlayerPrefs.GetInt("nbpt_story_gauge", 5));
    }

    /// <summary>
    /// Same order as StoryGaugeInit, using the mini-game stamp keys and "nbpt_minigame_gauge".
    /// </summary>
    public static void MiniGameGaugeInit()
    {
        SetMiniGameGaugeResetNextTime();
        MiniGameGaugeSet(PlayerPrefs.GetInt("nbpt_minigame_gauge", 5));
    }

    /// <summary>
    /// Does nothing while ApplicationManager.isCheckOK is false, so the gauge neither refills nor
    /// gets stamped until that flag turns true. Once the local time passes
    /// StoryGaugeResetNextDateTime, the gauge is set to a flat 5, the current moment is stored as
    /// the new last-refill stamp, and the next reset time is derived from that stamp.
    /// </summary>
    public static void StoryGaugeRecoverTimeCheck()
    {
        if (ApplicationManager.isCheckOK == false)
        {
            return;
        }

        // Both sides of the comparison are local times, so the reset follows the device's time
        // zone.
        DateTime now = DateTime.Now;

        TimeSpan t = StoryGaugeResetNextDateTime - now;

        bool resetGauge = false;
        // A negative span means the reset moment has passed: reset 05:00 and now 05:01 gives -1
        // minute, while 04:59 gives +1 and leaves the gauge unchanged.
        if (t.TotalMinutes < 0)
        {
            // This overwrites rather than adds, so a gauge of 8 also drops to 5 at the refill.
            StoryGaugeSet(5);
            resetGauge = true;
        }

        if (resetGauge)
        {
            // PlayerPrefs has no date type, so the moment is stored as six int keys, which
            // SetStoryGaugeResetNextTime reads back to rebuild the DateTime.
            PlayerPrefs.SetInt("nbpt_last_date_time_year", now.Year);
            PlayerPrefs.SetInt("nbpt_last_date_time_month", now.Month);
            PlayerPrefs.SetInt("nbpt_last_date_time_day", now.Day);
            PlayerPrefs.SetInt("nbpt_last_date_time_hour", now.Hour);
            PlayerPrefs.SetInt("nbpt_last_date_time_minute", now.Minute);
            PlayerPrefs.SetInt("nbpt_last_date_time_second", now.Second);
            // This Save also writes the gauge value that StoryGaugeSet stored above.
            PlayerPrefs.Save();

            // Computed from the stamp just written, so the next reset is the first 05:00 after
            // now.
            SetStoryGaugeResetNextTime();
        }
    }

    /// <summary>
    /// Same flow as StoryGaugeRecoverTimeCheck, but with the _minigame stamp keys and reset times
    /// at both 05:00 and 17:00.
    /// </summary>
    public static void MiniGameGaugeRecoverTimeCheck()
    {
        if (ApplicationManager.isCheckOK == false)
        {
            return;
        }

        DateTime now = DateTime.Now;

        TimeSpan t = MiniGameGaugeResetNextDateTime - now;

        bool resetGauge = false;
        if (t.TotalMinutes < 0)
        {
            MiniGameGaugeSet(5);
            resetGauge = true;
        }

        if (resetGauge)
        {
            PlayerPrefs.SetInt("nbpt_last_date_time_year_minigame", now.Year);
            PlayerPrefs.SetInt("nbpt_last_date_time_month_minigame", now.Month);
            PlayerPrefs.SetInt("nbpt_last_date_time_day_minigame", now.Day);
            PlayerPrefs.SetInt("nbpt_last_date_time_hour_minigame", now.Hour);
            PlayerPrefs.SetInt("nbpt_last_date_time_minute_minigame", now.Minute);
            PlayerPrefs.SetInt("nbpt_last_date_time_second_minigame", now.Second);
            PlayerPrefs.Save();

            SetMiniGameGaugeResetNextTime();
        }
    }

    /// <summary>
    /// Finds the first 05:00 after the stored last-refill stamp. Missing keys default to year 1,
    /// month 1, day 1, 00:00; that is before 05:00, so the result is 05:00 on that same day, long
    /// past, and the first permitted check refills.
    /// </summary>
    public static void SetStoryGaugeResetNextTime()
    {
        int lastYear = PlayerPrefs.GetInt("nbpt_last_date_time_year", 1);
        int lastMonth = PlayerPrefs.GetInt("nbpt_last_date_time_month", 1);
        int lastDay = PlayerPrefs.GetInt("nbpt_last_date_time_day", 1);
        int lastHour = PlayerPrefs.GetInt("nbpt_last_date_time_hour", 0);
        int lastMinute = PlayerPrefs.GetInt("nbpt_last_date_time_minute", 0);
        int lastSecond = PlayerPrefs.GetInt("nbpt_last_date_time_second", 0);

        DateTime last = new DateTime(lastYear, lastMonth, lastDay, lastHour, lastMinute, lastSecond);

        // A stamp at or after 05:00 has already passed that morning's reset, so the next one is
        // tomorrow: a stamp at 14:30 gives 05:00 the following day, and one at 03:00 gives 05:00
        // the same day.
        if (last.Hour >= 5)
        {
            try
            {
                // On a month's last day, Day + 1 makes the DateTime constructor throw
                // ArgumentOutOfRangeException, and the catch moves to day 1 of the next month.
                StoryGaugeResetNextDateTime = new DateTime(last.Year, last.Month, last.Day + 1, 5, 0, 0);
            }
            catch
            {
                // December rolls over to 1 January of the next year instead, since month 13 would
                // also throw.
                if (last.Month < 12)
                {
                    StoryGaugeResetNextDateTime = new DateTime(last.Year, last.Month + 1, 1, 5, 0, 0);
                }
                else
                {
                    StoryGaugeResetNextDateTime = new DateTime(last.Year + 1, 1, 1, 5, 0, 0);
                }
            }
        }
        else
        {
            StoryGaugeResetNextDateTime = new DateTime(last.Year, last.Month, last.Day, 5, 0, 0);
        }
    }

    /// <summary>
    /// Two resets a day, at 05:00 and 17:00, and the first one after the stamp is chosen: a stamp
    /// at 10:00 gives 17:00 the same day, 02:00 gives 05:00 the same day, and 20:00 gives 05:00 the
    /// next day.
    /// </summary>
    public static void SetMiniGameGaugeResetNextTime()
    {
        int lastYear = PlayerPrefs.GetInt("nbpt_last_date_time_year_minigame", 1);
        int lastMonth = PlayerPrefs.GetInt("nbpt_last_date_time_month_minigame", 1);
        int lastDay = PlayerPrefs.GetInt("nbpt_last_date_time_day_minigame", 1);
        int lastHour = PlayerPrefs.GetInt("nbpt_last_date_time_hour_minigame", 0);
        int lastMinute = PlayerPrefs.GetInt("nbpt_last_date_time_minute_minigame", 0);
        int lastSecond = PlayerPrefs.GetInt("nbpt_last_date_time_second_minigame", 0);

        DateTime last = new DateTime(lastYear, lastMonth, lastDay, lastHour, lastMinute, lastSecond);

        if ((last.Hour >= 5) && (last.Hour < 17))
        {
            MiniGameGaugeResetNextDateTime = new DateTime(last.Year, last.Month, last.Day, 17, 0, 0);
        }
        else if (last.Hour < 5)
        {
            MiniGameGaugeResetNextDateTime = new DateTime(last.Year, last.Month, last.Day, 5, 0, 0);
        }
        else if (last.Hour < 24)
        {
            // Hours 17 to 23 arrive here, because every earlier hour matched one of the branches
            // above; the next reset is the following morning.
            try
            {
                // Same month and year rollover as in SetStoryGaugeResetNextTime: the last day of a
                // month moves to day 1 of the next month, and December moves to 1 January.
                MiniGameGaugeResetNextDateTime = new DateTime(last.Year, last.Month, last.Day + 1, 5, 0, 0);
            }
            catch
            {
                if (last.Month < 12)
                {
                    MiniGameGaugeResetNextDateTime = new DateTime(last.Year, last.Month + 1, 1, 5, 0, 0);
                }
                else
                {
                    MiniGameGaugeResetNextDateTime = new DateTime(last.Year + 1, 1, 1, 5, 0, 0);
                }
            }
        }
    }

    /// <summary>
    /// Raises isLoginBonus once the local midnight after the last claim has passed. A claim at
    /// 23:59 makes the bonus available at 00:00, one minute later; a claim at 00:01 waits almost a
    /// full day. With no stored claim the stamp is year 1, so the flag is raised at once.
    /// </summary>
    public static void CheckLoginBonusTime()
    {
        int lastYear = PlayerPrefs.GetInt("nbpt_last_date_time_year_loginbonus", 1);
        int lastMonth = PlayerPrefs.GetInt("nbpt_last_date_time_month_loginbonus", 1);
        int lastDay = PlayerPrefs.GetInt("nbpt_last_date_time_day_loginbonus", 1);
        int lastHour = PlayerPrefs.GetInt("nbpt_last_date_time_hour_loginbonus", 0);
        int lastMinute = PlayerPrefs.GetInt("nbpt_last_date_time_minute_loginbonus", 0);
        int lastSecond = PlayerPrefs.GetInt("nbpt_last_date_time_second_loginbonus", 0);

        DateTime last = new DateTime(lastYear, lastMonth, lastDay, lastHour, lastMinute, lastSecond);
        DateTime lastNext;
        try
        {
            // Same last-day rollover as the gauge reset, but aimed at midnight.
            lastNext = new DateTime(last.Year, last.Month, last.Day + 1, 0, 0, 0);
        }
        catch
        {
            if (last.Month < 12)
            {
                lastNext = new DateTime(last.Year, last.Month + 1, 1, 0, 0, 0);
            }
            else
            {
                lastNext = new DateTime(last.Year + 1, 1, 1, 0, 0, 0);
            }
        }

        DateTime now = DateTime.Now;

        TimeSpan t = lastNext - now;
        // The flag is only ever set to true here; a true flag stays true until SaveLoginBonusTime
        // clears it.
        if (t.TotalMinutes < 0)
        {
            isLoginBonus = true;
        }
    }

    /// <summary>
    /// Stores the claim moment and clears the flag, so CheckLoginBonusTime waits again until the
    /// next midnight.
    /// </summary>
    public static void SaveLoginBonusTime()
    {
        DateTime now = DateTime.Now;

        PlayerPrefs.SetInt("nbpt_last_date_time_year_loginbonus", now.Year);
        PlayerPrefs.SetInt("nbpt_last_date_time_month_loginbonus", now.Month);
        PlayerPrefs.SetInt("nbpt_last_date_time_day_loginbonus", now.Day);
        PlayerPrefs.SetInt("nbpt_last_date_time_hour_loginbonus", now.Hour);
        PlayerPrefs.SetInt("nbpt_last_date_time_minute_loginbonus", now.Minute);
        PlayerPrefs.SetInt("nbpt_last_date_time_second_loginbonus", now.Second);
        PlayerPrefs.Save();
        isLoginBonus = false;
    }

    /// <summary>
    /// Returns the stored end of the ad-watch lockout, nothing more; the caller compares it with
    /// now. A value never stored gives year 1, day 1, 00:00, which is always in the past.
    /// </summary>
    public static DateTime GetWatchRecoveryTime_FREE()
    {
        int lastYear = PlayerPrefs.GetInt("nbpt_watch_ads_recovery_date_time_year", 1);
        int lastMonth = PlayerPrefs.GetInt("nbpt_watch_ads_recovery_date_time_month", 1);
        int lastDay = PlayerPrefs.GetInt("nbpt_watch_ads_recovery_date_time_day", 1);
        int lastHour = PlayerPrefs.GetInt("nbpt_watch_ads_recovery_date_time_hour", 0);
        int lastMinute = PlayerPrefs.GetInt("nbpt_watch_ads_recovery_date_time_minute", 0);
        int lastSecond = PlayerPrefs.GetInt("nbpt_watch_ads_recovery_date_time_second", 0);

        DateTime last = new DateTime(lastYear, lastMonth, lastDay, lastHour, lastMinute, lastSecond);

        return last;
    }

    /// <summary>
    /// Counts calls in "nbpt_watch_ads_limit_count". The sixth call resets the counter to 0 and
    /// stores now plus 12 hours as the lockout end: a stored 5 becomes count 6 and starts the
    /// lockout, while a stored 2 is written back as 3. No PlayerPrefs.Save is called here.
    /// </summary>
    public static void UpdateWatchRecoveryTime_FREE()
    {
        int count = PlayerPrefs.GetInt("nbpt_watch_ads_limit_count", 0) + 1;
        if (count == 6)
        {
            PlayerPrefs.SetInt("nbpt_watch_ads_limit_count", 0);
            // AddHours handles day, month and year rollover itself, so no try/catch is needed
            // here, unlike the Day + 1 constructions above.
            DateTime dt = DateTime.Now.AddHours(12);
            PlayerPrefs.SetInt("nbpt_watch_ads_recovery_date_time_year", dt.Year);
            PlayerPrefs.SetInt("nbpt_watch_ads_recovery_date_time_month", dt.Month);
            PlayerPrefs.SetInt("nbpt_watch_ads_recovery_date_time_day", dt.Day);
            PlayerPrefs.SetInt("nbpt_watch_ads_recovery_date_time_hour", dt.Hour);
            PlayerPrefs.SetInt("nbpt_watch_ads_recovery_date_time_minute", dt.Minute);
            PlayerPrefs.SetInt("nbpt_watch_ads_recovery_date_time_second", dt.Second);
        }
        else
        {
            // Reads the key again instead of using count; both equal the stored value plus 1.
            PlayerPrefs.SetInt("nbpt_watch_ads_limit_count", PlayerPrefs.GetInt("nbpt_watch_ads_limit_count", 0) + 1);
        }
    }

    /// <summary>
    /// True only when storyStatus has an entry for sd.storyID containing sd.scenarioID with read
    /// set. A null storyStatus gives false, but sd must not be null. An unread match keeps the
    /// search going in case the same ID also appears read.
    /// </summary>
    public static bool CheckScenarioReaded(ScenarioStart sd)
    {
        if (storyStatus != null)
        {
            for (int i = 0; i < storyStatus.scenarioData.Length; i++)
            {
                if (storyStatus.scenarioData[i].storyID == sd.storyID)
                {
                    for (int j = 0; j < storyStatus.scenarioData[i].stages.Length; j++)
                    {
                        for (int k = 0; k < storyStatus.scenarioData[i].stages[j].scenarios.Length; k++)
                        {
                            if (storyStatus.scenarioData[i].stages[j].scenarios[k].scenarioID == sd.scenarioID && storyStatus.scenarioData[i].stages[j].scenarios[k].read)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Unlike CheckScenarioReaded, this reads storyStatus without a null check, so it must be
    /// loaded first. Returns the first entry with the story ID, or null when none matches.
    /// </summary>
    public static StoryStatusScenarioData GetMainScenarioStatus(string storyID)
    {
        for (int i = 0; i < NBPTMainSystem.storyStatus.scenarioData.Length; i++)
        {
            {
                if (NBPTMainSystem.storyStatus.scenarioData[i].storyID == storyID)
                {
                    return NBPTMainSystem.storyStatus.scenarioData[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Stops at the first entry with the story ID. It returns false at the first unread scenario
    /// and true when none is unread, including an entry with no stages; an ID with no entry also
    /// gives false.
    /// </summary>
    public static bool CheckMainScenarioAllReaded(string storyID)
    {
        for (int i = 0; i < NBPTMainSystem.storyStatus.scenarioData.Length; i++)
        {
            if (NBPTMainSystem.storyStatus.scenarioData[i].storyID == storyID)
            {
                StoryStatusScenarioData sssd = NBPTMainSystem.storyStatus.scenarioData[i];
                for (int j = 0; j < sssd.stages.Length; j++)
                {
                    StoryStatusStage st = sssd.stages[j];
                    for (int k = 0; k < st.scenarios.Length; k++)
                    {
                        StoryStatusStageScenario sss = st.scenarios[k];
                        if (sss.read == false)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// First scenarioStatus entry with the story ID; null when userStatus is not loaded or no entry
    /// matches.
    /// </summary>
    public static ScenarioStatus GetUserStatusScenarioStatus(string id)
    {
        if (userStatus != null)
        {
            for (int i = 0; i < userStatus.scenarioStatus.Length; i++)
            {
                if (userStatus.scenarioStatus[i].storyID == id)
                {
                    return userStatus.scenarioStatus[i];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Resolves the story ID through characterGet.characters[selectCharaNumber], so characterGet
    /// must be loaded and the index in range; a null userStatus gives null before that lookup
    /// happens.
    /// </summary>
    public static ScenarioStatus GetCurrentScenarioStatus()
    {
        if (userStatus != null)
        {
            for (int i = 0; i < userStatus.scenarioStatus.Length; i++)
            {
                if (userStatus.scenarioStatus[i].storyID == NBPTMainSystem.characterGet.characters[NBPTMainSystem.selectCharaNumber].storyID)
                {
                    return userStatus.scenarioStatus[i];
                }
            }
        }

        return null;
    }
    /// <summary>
    /// Changes the cached userStatus entry for the selected character's story, first match only;
    /// userStatus and characterGet must be loaded. Nothing is sent or saved, and when nothing
    /// matches nothing changes.
    /// </summary>
    public static void SetCurrentScenarioStatus_CurrentStoryPoint(int? value)
    {
        for (int i = 0; i < userStatus.scenarioStatus.Length; i++)
        {
            if (userStatus.scenarioStatus[i].storyID == characterGet.characters[NBPTMainSystem.selectCharaNumber].storyID)
            {
                userStatus.scenarioStatus[i].currentStoryPoint = value;
                return;
            }
        }
    }
    /// <summary>
    /// Same lookup as SetCurrentScenarioStatus_CurrentStoryPoint, but it writes the mission point.
    /// </summary>
    public static void SetCurrentScenarioStatus_CurrentMissionPoint(int? value)
    {
        for (int i = 0; i < userStatus.scenarioStatus.Length; i++)
        {
            if (userStatus.scenarioStatus[i].storyID == characterGet.characters[NBPTMainSystem.selectCharaNumber].storyID)
            {
                userStatus.scenarioStatus[i].currentMissionPoint = value;
                return;
            }
        }
    }

    /// <summary>
    /// Returns the first event whose status equals 1; a null status compares as false. Returns null
    /// when eventGet is not loaded or no event matches.
    /// </summary>
    public static NBPTEvent GetJoiningEvent()
    {
        if (eventGet != null)
        {
            for (int i = 0; i < eventGet.events.Length; i++)
            {
                if (eventGet.events[i].status == 1)
                {
                    return eventGet.events[i];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first selectable story whose eventStoryID contains "prologue" (a case-sensitive
    /// substring search), or null when eventStart is missing or nothing matches.
    /// </summary>
    public static string GetEventPrologueStoryIDFromEventStart()
    {
        if (eventStart == null)
        {
            return null;
        }
        for (int i = 0; i < eventStart.selectableStories.Length; i++)
        {
            EventSelectableStory es = eventStart.selectableStories[i];

            int ret = es.eventStoryID.IndexOf("prologue");
            if (ret != -1)
            {
                return es.eventStoryID;
            }
        }
        return null;
    }
    /// <summary>
    /// Same match as GetEventPrologueStoryIDFromEventStart, but it returns that story's
    /// firstScenarioID.
    /// </summary>
    public static string GetEventPrologueScenarioIDFromEventStart()
    {
        if (eventStart == null)
        {
            return null;
        }
        for (int i = 0; i < eventStart.selectableStories.Length; i++)
        {
            EventSelectableStory es = eventStart.selectableStories[i];

            int ret = es.eventStoryID.IndexOf("prologue");
            if (ret != -1)
            {
                return es.firstScenarioID;
            }
        }
        return null;
    }
    /// <summary>
    /// Same substring match, run against eventStatus entries instead of eventStart.
    /// </summary>
    public static string GetEventPrologueStoryIDFromEventStatus()
    {
        if (eventStatus == null)
        {
            return null;
        }
        for (int i = 0; i < eventStatus.scenarioStatus.Length; i++)
        {
            EventStatusScenarioStatus ess = eventStatus.scenarioStatus[i];

            int ret = ess.eventStoryID.IndexOf("prologue");
            if (ret != -1)
            {
                return ess.eventStoryID;
            }
        }
        return null;
    }


    /// <summary>
    /// Builds a label for the route saved in PlayerPrefs. A route without a stage or story yields
    /// only the fixed label. Otherwise it lists the route's characters and appends the current
    /// scenario title. If no entry matches the route, the result is an empty string.
    /// </summary>
    public static string GetEventCurrentRouteProgressTitle()
    {
        string text = string.Empty;

        // GetString returns an empty string when the key was never saved.
        string storyID = PlayerPrefs.GetString("nbpt_event_route_id");
        for (int s = 0; s < eventStatus.scenarioStatus.Length; s++)
        {
            EventStatusScenarioStatus ess = eventStatus.scenarioStatus[s];

            if (ess.eventStoryID == storyID)
            {
                // A null stage or a null story gives the fixed label alone, with no names and no
                // title.
                if ((ess.stage == null) || (ess.story == null))
                {
                    text += "プロローグ";
                }
                else
                {
                    // Names follow the order of ess.characterIDs; an ID that is not in
                    // characterGet adds nothing.
                    for (int i = 0; i < ess.characterIDs.Length; i++)
                    {
                        for (int c = 0; c < NBPTMainSystem.characterGet.characters.Length; c++)
                        {
                            if (ess.characterIDs[i] == NBPTMainSystem.characterGet.characters[c].characterID)
                            {
                                // The full-width space goes only between pieces, so two IDs give
                                // "name+suffix", one separator, then "name+suffix", with none at
                                // the start.
                                if (text.Length > 0)
                                {
                                    text += "　";
                                }
                                // Family name first, then given name, with no space between them,
                                // followed by the fixed suffix.
                                text += NBPTMainSystem.characterGet.characters[c].lastName + NBPTMainSystem.characterGet.characters[c].firstName + "ルート";
                            }
                        }
                    }
                    // The title comes from eventScenarioStart, not from ess, so eventScenarioStart
                    // must be non-null on this branch; one character gives "name+suffix", a
                    // full-width space, then the title.
                    text += "　" + NBPTMainSystem.eventScenarioStart.title;
                }
                // Stops at the first entry with the route ID, so any later duplicates are ignored.
                break;
            }
        }
        return text;
    }

    /// <summary>
    /// Matches only characterIDs[0]; an empty characterIDs array throws IndexOutOfRangeException.
    /// If that ID is not in characterGet, later entries with the same route ID are still tried, and
    /// null is returned at the end.
    /// </summary>
    public static CharacterData GetEventCurrentCharacterData()
    {
        string storyID = PlayerPrefs.GetString("nbpt_event_route_id");
        for (int s = 0; s < eventStatus.scenarioStatus.Length; s++)
        {
            EventStatusScenarioStatus ess = eventStatus.scenarioStatus[s];
            if (ess.eventStoryID == storyID)
            {
                for (int i = 0; i < characterGet.characters.Length; i++)
                {
                    if (ess.characterIDs[0] == characterGet.characters[i].characterID)
                    {
                        return characterGet.characters[i];
                    }
                }
            }
        }
        return null;
    }
    /// <summary>
    /// Returns an index into characterGet.characters, the same array that selectCharaNumber
    /// indexes. A return of 0 also happens when nothing matches, so 0 alone does not show that a
    /// match was found.
    /// </summary>
    public static int GetEventCurrentCharacterNumber()
    {
        string storyID = PlayerPrefs.GetString("nbpt_event_route_id");
        for (int s = 0; s < eventStatus.scenarioStatus.Length; s++)
        {
            EventStatusScenarioStatus ess = eventStatus.scenarioStatus[s];
            if (ess.eventStoryID == storyID)
            {
                for (int i = 0; i < characterGet.characters.Length; i++)
                {
                    if (ess.characterIDs[0] == characterGet.characters[i].characterID)
                    {
                        return i;
                    }
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// The current scenario ID of the first entry for the saved route, or null.
    /// </summary>
    public static string GetEventCurrentScenarioID()
    {
        string storyID = PlayerPrefs.GetString("nbpt_event_route_id");
        for (int s = 0; s < eventStatus.scenarioStatus.Length; s++)
        {
            if (eventStatus.scenarioStatus[s].eventStoryID == storyID)
            {
                return eventStatus.scenarioStatus[s].currentEventScenarioID;
            }
        }
        return null;
    }
    /// <summary>
    /// Casting the int? throws InvalidOperationException when the matching entry has no
    /// currentStoryPoint; a return of 0 means no entry matched the route.
    /// </summary>
    public static int GetEventCurrentStoryPoint()
    {
        string storyID = PlayerPrefs.GetString("nbpt_event_route_id");
        for (int s = 0; s < eventStatus.scenarioStatus.Length; s++)
        {
            if (eventStatus.scenarioStatus[s].eventStoryID == storyID)
            {
                return (int)eventStatus.scenarioStatus[s].currentStoryPoint;
            }
        }
        return 0;
    }
    /// <summary>
    /// Same rules as GetEventCurrentStoryPoint, applied to currentMissionPoint.
    /// </summary>
    public static int GetEventCurrentMissionPoint()
    {
        string storyID = PlayerPrefs.GetString("nbpt_event_route_id");
        for (int s = 0; s < eventStatus.scenarioStatus.Length; s++)
        {
            if (eventStatus.scenarioStatus[s].eventStoryID == storyID)
            {
                return (int)eventStatus.scenarioStatus[s].currentMissionPoint;
            }
        }
        return 0;
    }
    /// <summary>
    /// Entries whose nextScenarios is null are skipped, so a later entry with the same route ID can
    /// still supply the array; returns null when none does.
    /// </summary>
    public static EventStatusScenarioStatusNextScenario[] GetEventNextScenarios()
    {
        string storyID = PlayerPrefs.GetString("nbpt_event_route_id");
        for (int s = 0; s < eventStatus.scenarioStatus.Length; s++)
        {
            if (eventStatus.scenarioStatus[s].eventStoryID == storyID && eventStatus.scenarioStatus[s].nextScenarios != null)
            {
                return eventStatus.scenarioStatus[s].nextScenarios;
            }
        }
        return null;
    }

    /// <summary>
    /// A null restTime reads as 0; eventStatus itself must be loaded.
    /// </summary>
    public static int GetEventCurrentRestTime()
    {
        if (eventStatus.restTime != null)
        {
            return (int)eventStatus.restTime;
        }
        return 0;
    }

    /// <summary>
    /// Unlike the getters, this does not stop at the first match: every entry with the route ID
    /// gets the value. Only the cached copy changes.
    /// </summary>
    public static void SetEventCurrentStoryPoint(int num)
    {
        string storyID = PlayerPrefs.GetString("nbpt_event_route_id");
        for (int s = 0; s < eventStatus.scenarioStatus.Length; s++)
        {
            if (eventStatus.scenarioStatus[s].eventStoryID == storyID)
            {
                eventStatus.scenarioStatus[s].currentStoryPoint = num;
            }
        }
    }
    /// <summary>
    /// Writes the mission point to every entry with the route ID, as SetEventCurrentStoryPoint does
    /// for story points.
    /// </summary>
    public static void SetEventCurrentMissionPoint(int num)
    {
        string storyID = PlayerPrefs.GetString("nbpt_event_route_id");
        for (int s = 0; s < eventStatus.scenarioStatus.Length; s++)
        {
            if (eventStatus.scenarioStatus[s].eventStoryID == storyID)
            {
                eventStatus.scenarioStatus[s].currentMissionPoint = num;
            }
        }
    }

    /// <summary>
    /// Reads eventEndGet rather than eventStatus; returns the ends of the first story matching the
    /// route, or null.
    /// </summary>
    public static EventEndGetEventStoryEnd[] GetEventCurrentEnds()
    {
        string storyID = PlayerPrefs.GetString("nbpt_event_route_id");
        for (int s = 0; s < eventEndGet.eventStories.Length; s++)
        {
            if (eventEndGet.eventStories[s].eventStoryID == storyID)
            {
                return eventEndGet.eventStories[s].ends;
            }
        }
        return null;
    }

    /// <summary>
    /// Within the story for the saved route, returns the firstScenarioID of the first stage whose
    /// stageID contains "common"; null when the story or such a stage is missing.
    /// </summary>
    public static string GetEventCurrentCommonFirstScenarioID()
    {
        string storyID = PlayerPrefs.GetString("nbpt_event_route_id");
        for (int s = 0; s < eventEndGet.eventStories.Length; s++)
        {
            if (eventEndGet.eventStories[s].eventStoryID == storyID)
            {
                for (int i = 0; i < eventEndGet.eventStories[s].stages.Length; i++)
                {
                    int ret = eventEndGet.eventStories[s].stages[i].stageID.IndexOf("common");
                    if (ret != -1)
                    {
                        return eventEndGet.eventStories[s].stages[i].firstScenarioID;
                    }
                }
            }
        }


        return null;
    }


    /// <summary>
    /// Uses the joined event from GetJoiningEvent; returns an empty string when no event has status
    /// 1.
    /// </summary>
    public static string GetEventCurrentBannerPath()
    {
        NBPTEvent current = GetJoiningEvent();
        if (current != null)
        {
            // Splitting on ';' keeps empty pieces, so "a.png;b.png" gives two parts, and a
            // trailing ';' leaves an empty last part.
            string[] eventMainImages = current.eventMainImages.Split(';');
            if (eventMainImages.Length.Equals(0))
            {
                return string.Empty;
            }
            else
            {
                // The last part is returned: "a.png;b.png" gives "b.png", and a value without ';'
                // is returned whole.
                return eventMainImages[eventMainImages.Length - 1];
            }

        }
        return string.Empty;
    }

    /// <summary>
    /// A linear search of the cached presentGet by presentID; presentGet must be loaded, and null
    /// is returned when nothing matches.
    /// </summary>
    public static PresentList GetEventPresentInfo(string id)
    {
        for (int i = 0; i < presentGet.presents.Length; i++)
        {
            if (presentGet.presents[i].presentID == id)
            {
                return presentGet.presents[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Searches the items of every present for itemMID and returns the first hit, so an item that
    /// appears in several presents comes from the earliest present in the list.
    /// </summary>
    public static PresentItem GetEventPresentItemInfo(string id)
    {
        for (int i = 0; i < presentGet.presents.Length; i++)
        {
            for (int j = 0; j < presentGet.presents[i].items.Length; j++)
            {
                if (presentGet.presents[i].items[j].itemMID == id)
                {
                    return presentGet.presents[i].items[j];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// First side story with the ID; sideStoryGet must be loaded, and null is returned when none
    /// matches.
    /// </summary>
    public static SideStoryData GetSideStoryData(string id)
    {
        for (int i = 0; i < sideStoryGet.sideStories.Length; i++)
        {
            if (sideStoryGet.sideStories[i].sideStoryID == id)
            {
                return sideStoryGet.sideStories[i];
            }
        }

        return null;
    }

    /// <summary>
    /// True as soon as any story has a stage numbered 2 that is cleared; a null stage number
    /// compares as false. storyGet must be loaded.
    /// </summary>
    public static bool CheckStressCheckPromo()
    {
        for (int i = 0; i < NBPTMainSystem.storyGet.stories.Length; i++)
        {
            Story st = NBPTMainSystem.storyGet.stories[i];
            for (int j = 0; j < st.stages.Length; j++)
            {
                Stage stg = st.stages[j];
                if (stg.stage == 2)
                {
                    if (stg.cleared == true)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
}
