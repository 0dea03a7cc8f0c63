/*
 * Boots the game scene and then acts as the hub for menus, lists, ads and the tutorial hand. Awake
 * and Start set the static instance, start localization and the SDKs, create missing PlayerPrefs
 * defaults, and load the puzzle database and saved state. HideSplash then shows the main menu once
 * 90 levels are loaded. The class feeds three recycled lists (levels, puzzles of a level, blank
 * words on the board), and Header's menu state picks which one, so that state must be set before a
 * list is shown. Progress per language is one PlayerPrefs integer, read as level = value / 10 and
 * puzzle = value % 10.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using view.common;
using DG.Tweening;
using Facebook.Unity;
using ChartboostSDK;
using VoxelBusters.NativePlugins;

/// <summary>
/// Scene singleton exposed through the static instance. It also acts as the IItemListRecycleHandler
/// for levelItemList, puzzleItemList and boardItemList.
/// </summary>
public class GameManager : MonoBehaviour, IItemListRecycleHandler 
{
    /// <summary>
    /// Turns on the five-finger log overlay in Update and is passed to BestHTTPScript.SetVariables
    /// in Awake.
    /// </summary>
    public bool DebugMode = false;

    /// <summary>
    /// When set, Awake wipes every PlayerPrefs key before Start runs CreatePlayerPrefs, so all
    /// defaults are written again, including the first-run coin grant.
    /// </summary>
    public bool deletePlayerPrefs = false;
    /// <summary>
    /// Any other value overwrites the stored progress on every LoadPlayerProgress call.
    /// </summary>
    public int resetProgressToPuzzle; // -1 to disable

    public float aspectRatioModifier = 1f;

    public bool userInteractionEnabled = true;

    public Text versionText;

    public GameObject holder;
    public GameObject splash;
    public GameObject mainMenu;
    public GameObject gamePanel;
    public GameObject levelSelect;
    public GameObject puzzleSelect;
    public GameObject board;
    public GameObject circleMask;
    public SlidingLevelProgress progressSliding;
    public HintsItem hintsCircle;
    public GameObject animatedCoinScreen;

    public LevelItem levelItemPrefab;
    public PuzzleItem puzzleItemPrefab;
    public BlankWord blankWordItemPrefab;
    /// <summary>
    /// Zero-based level index; puzzle rows and LoadPuzzle read it.
    /// </summary>
    public int selectedLevel;
    /// <summary>
    /// Zero-based puzzle index within selectedLevel, passed to Board.ReadPuzzleData and the
    /// screenshot state.
    /// </summary>
    public int selectedPuzzle;

    /// <summary>
    /// Assigned in Awake, so other objects can reach it only after this Awake has run.
    /// </summary>
    public static GameManager instance;
    public SaveData saveData;

    public Sprite[] levelIconsArr;
    public GameObject puzzleLetterPrefab;

    public ItemList levelItemList;
    public ItemList puzzleItemList;
    public ItemList boardItemList;

    /// <summary>
    /// Row height that PopulateBlankWordList hands to boardItemList as the fixed item height.
    /// </summary>
    public int boardItemHeight;
    public int blankWordsViewType = 0;

    /// <summary>
    /// PlayerPrefs key for the current language's progress, for example "puzzleProgressEnglish". It
    /// holds level * 10 + puzzle, so 25 means level 2, puzzle 5.
    /// </summary>
    public string progressStr = string.Empty;

    /// <summary>
    /// Set true in Update when a transaction sync starts. While it is true, Update starts no
    /// further sync.
    /// </summary>
    public bool isSyncing = false;

    public CompleteProject.Purchaser purchaser;

    /// <summary>
    /// Static guard that keeps more than one five-minute rewarded-video timer from running. It also
    /// hides the "video ready" UI while a timer is pending.
    /// </summary>
    public static bool isRwdVideoTimeCoroutineActive = false;

    // Debug
    public GameObject DBBG;
    public Text DBText;
    public GameObject tutorial0GO;
    public GameObject tutorial1GO;
    public GameObject tutorial2GO;
    public GameObject hand;
    public AccountPickWindow accountPickWindow;
    public GameObject loadingScreen;

    public UnityStandardAssets.ImageEffects.BlurOptimized blurOptimized;

    /// <summary>
    /// Returned to Chartboost whenever it asks whether a rewarded video may be displayed.
    /// </summary>
    private bool showRewardedVideo = true;

    /// <summary>
    /// Milliseconds since startup, in whole seconds, last reported by SendFirstSessionTime.
    /// </summary>
    public int firstSessionTime = 0;

    /// <summary>
    /// Capped log of ad callbacks, shown in DBText by the debug overlay.
    /// </summary>
    private List<string> delegateHistory;

    void Awake()
    {
        instance = this;
        Application.targetFrameRate = 50;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Localization.Init();
        // Built from the language code before Start falls back to English. LoadPlayerProgress
        // rebuilds it from the final code.
        progressStr = "puzzleProgress" + Localization.LanguageCode;

        if (deletePlayerPrefs)
            PlayerPrefs.DeleteAll();

        // The callback runs once the SDK is ready and replays an already active Facebook login
        // into FacebookManager.
        FB.Init(delegate ()
        {
            if (FB.IsLoggedIn)
                FacebookManager.FireFBLogin(true);
        });

        versionText.text = Constants.APP_VERSION;
        BestHTTPScript.SetVariables(DebugMode);
    }

    void Start()
    {
        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID")
            .HandleNotificationOpened(HandleNotificationOpened)
        .EndInit();

        GetComponent<ControllingCameraAspectScript>().ChangeAspectRatio();
        StartCoroutine("HideSplash");

        // Only Spanish, Turkish and German are kept. Any other code becomes English before the
        // progress key and puzzle database are chosen.
        if(Localization.LanguageCode != "Spanish" && Localization.LanguageCode != "Turkish" && Localization.LanguageCode != "German")
            Localization.LanguageCode = "English";
        
        Debug.Log("Loading " + Localization.LanguageCode);
        // Must run before the ad delegates and the timer, because it creates the PlayerPrefs
        // defaults and save lists that the rest of the code reads.
        LoadPlayerProgress(Localization.LanguageCode);

        // The list must exist before SetupDelegates, because any callback writes to it through
        // AddLog.
        delegateHistory = new List<string>();
        SetupDelegates();
        // Starts the first five-minute wait before anything is cached. The cache request comes
        // from RewardedVideoTimeCoroutine, not from here.
        RewardedVideoTime();
        InitAppflyer();
    }

    public void didReceiveConversionData(string conversionData)
    {

    }

    static void HandleNotificationOpened(OSNotificationOpenedResult result)
    {

    }

    /// <summary>
    /// Subscribes the rewarded-video handlers to Chartboost's static events. Nothing here
    /// unsubscribes them.
    /// </summary>
    void SetupDelegates()
    {
        Chartboost.didFailToLoadRewardedVideo += didFailToLoadRewardedVideo;
        Chartboost.didDismissRewardedVideo += didDismissRewardedVideo;
        Chartboost.didCloseRewardedVideo += didCloseRewardedVideo;
        Chartboost.didClickRewardedVideo += didClickRewardedVideo;
        Chartboost.didCacheRewardedVideo += didCacheRewardedVideo;
        Chartboost.shouldDisplayRewardedVideo += shouldDisplayRewardedVideo;
        Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
        Chartboost.willDisplayVideo += willDisplayVideo;
    }

    /// <summary>
    /// Load failure: hides both "watch video" indicators and arms a new five-minute retry.
    /// </summary>
    void didFailToLoadRewardedVideo(CBLocation location, CBImpressionError error)
    {
        AddLog(String.Format("didFailToLoadRewardedVideo: {0} at location {1}", error, location));
        MenuPanel.instance.ShowWatchVideoAnimation(false);
        Header.instance.menuVideoImage.gameObject.SetActive(false);

        RewardedVideoTime();
    }

    void didDismissRewardedVideo(CBLocation location)
    {
        AddLog("didDismissRewardedVideo: " + location);
    }

    void didCloseRewardedVideo(CBLocation location)
    {
        AddLog("didCloseRewardedVideo: " + location);
    }

    void didClickRewardedVideo(CBLocation location)
    {
        AddLog("didClickRewardedVideo: " + location);
    }

    /// <summary>
    /// Fires when a video becomes available. The UI is shown only when no timer is pending; the
    /// header icon stays hidden while the menu is open.
    /// </summary>
    void didCacheRewardedVideo(CBLocation location)
    {
        if(isRwdVideoTimeCoroutineActive == false){
            AddLog("didCacheRewardedVideo: " + location);
            AudioManager.instance.PlaySound(11);
            if(!Header.instance.menuOpen)
                Header.instance.menuVideoImage.gameObject.SetActive(true);
            MenuPanel.instance.ShowWatchVideoAnimation(true);
        }
    }

    bool shouldDisplayRewardedVideo(CBLocation location)
    {
        AddLog("shouldDisplayRewardedVideo @" + location + " : " + showRewardedVideo);
        return showRewardedVideo;
    }

    /// <summary>
    /// Clears the indicators and pays User.watch_video_reward through the coin animation, which
    /// takes the VIDEO_REWARD transaction type.
    /// </summary>
    void didCompleteRewardedVideo(CBLocation location, int reward)
    {
        AddLog(String.Format("didCompleteRewardedVideo: reward {0} at location {1}", reward, location));
        MenuPanel.instance.ShowWatchVideoAnimation(false);
        Header.instance.menuVideoImage.gameObject.SetActive(false);

        GameManager.instance.ShowCoinAnimation(User.watch_video_reward, User.TransactionType.VIDEO_REWARD);
    }

    /// <summary>
    /// Arms the timer again as soon as a video starts. The next one is cached about five minutes
    /// later instead of right away.
    /// </summary>
    void willDisplayVideo(CBLocation location)
    {
        AddLog("willDisplayVideo: " + location);
        RewardedVideoTime();
    }

    /// <summary>
    /// Logs to the console and to delegateHistory. Once the list holds more than 20 entries,
    /// everything from index 20 on is removed, so the first 20 lines stay and later ones are
    /// dropped right after being added.
    /// </summary>
    public void AddLog(string text)
    {
        Debug.Log(text);
        delegateHistory.Add(text + "\n");
        int numLinesToRemove = delegateHistory.Count;
        if (numLinesToRemove > 20)
        {
            delegateHistory.RemoveRange(20, numLinesToRemove - 20);
        }
    }

    /// <summary>
    /// Does nothing while a timer is already pending. The flag is set before StartCoroutine, so a
    /// second call in the same frame cannot start a second coroutine.
    /// </summary>
    public void RewardedVideoTime()
    {
        if(isRwdVideoTimeCoroutineActive == false){
            isRwdVideoTimeCoroutineActive = true;
            StartCoroutine("RewardedVideoTimeCoroutine");
        }
    }

    /// <summary>
    /// Waits 300 seconds, then asks Chartboost to cache a video. When offline it re-arms itself for
    /// another 300 seconds instead, so it keeps polling until a connection exists.
    /// </summary>
    public IEnumerator RewardedVideoTimeCoroutine()
    {
        yield return new WaitForSeconds(300);

        // Cleared before caching, so the didCacheRewardedVideo that follows is allowed to show the
        // "video ready" UI.
        isRwdVideoTimeCoroutineActive = false;
        if (Application.internetReachability != NetworkReachability.NotReachable){
            Chartboost.cacheRewardedVideo(CBLocation.Default);
        }
        else{
            RewardedVideoTime();
        }
    }

    /// <summary>
    /// Sets the AppsFlyer identifiers, then asks for conversion data. The reply comes back through
    /// AppsFlyerTrackerCallbacks.
    /// </summary>
    void InitAppflyer()
    {
        //Mandatory - set your AppsFlyer’s Developer key.
        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");

        //Mandatory - set your app ID
        AppsFlyer.setAppID("YOUR_APP_ID");

        AppsFlyer.setGCMProjectNumber("YOUR_GCM_PROJECT_NUMBER");

        //Get Conversion Data
        AppsFlyerTrackerCallbacks.OnConversionDataRecieved += OnConversionDataRecieved;
        AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks");
    }

    /// <summary>
    /// Unsubscribes itself first, so only the first delivery is handled. The data is forwarded only
    /// on a first login.
    /// </summary>
    void OnConversionDataRecieved(string conversionData)
    {
        AppsFlyerTrackerCallbacks.OnConversionDataRecieved -= OnConversionDataRecieved;

        if(User.isFirstLogin){
            BestHTTPScript.OnConversionDataArrived(conversionData);
        }
    }

    /// <summary>
    /// The progress key follows Localization.LanguageCode, while langCode selects the puzzle
    /// database; callers should keep the two the same.
    /// </summary>
    public void LoadPlayerProgress(string langCode)
    {
        progressStr = "puzzleProgress" + Localization.LanguageCode;

        CreatePlayerPrefs();

        PuzzleDB.Load(langCode);
        // The saved state is loaded before CreateSaveDataLists, so any dictionary that comes back
        // null is replaced with an empty one.
        SaveLoad.loadGameState();
        CreateSaveDataLists();

        // Applied after loading, so the debug value wins over saved progress each time this runs.
        if (resetProgressToPuzzle != -1)
            PlayerPrefs.SetInt(progressStr, resetProgressToPuzzle);

        blankWordsViewType = PlayerPrefs.GetInt("blankWordsViewType");
    }

    /// <summary>
    /// Writes a default only for keys that are missing, so existing values are never reset here.
    /// Each written default also adds a note to the debug text.
    /// </summary>
    void CreatePlayerPrefs()
    {
        if (!PlayerPrefs.HasKey("coins"))
        {
            PlayerPrefs.SetInt("coins", 0);
            DBText.text += "Coins reset";
        }
        if (!PlayerPrefs.HasKey("language"))
        {
            PlayerPrefs.SetInt("language", 0);
            DBText.text += "Language reset";
        }
        if (!PlayerPrefs.HasKey("blankWordsViewType"))
        {
            PlayerPrefs.SetInt("blankWordsViewType", 0);
            DBText.text += "blankWordsViewType reset";
        }
        if (!PlayerPrefs.HasKey("notification"))
        {
            PlayerPrefs.SetInt("notification", 1);
            DBText.text += "notification reset";
        }
        if (!PlayerPrefs.HasKey("sound"))
        {
            PlayerPrefs.SetInt("sound", 1);
            DBText.text += "sound reset";
        }
        if (!PlayerPrefs.HasKey("fb_invite_count"))
        {
            PlayerPrefs.SetInt("fb_invite_count", 0);
            DBText.text += "fb_invite_count reset";
        }
        if (!PlayerPrefs.HasKey("is_rated"))
        {
            PlayerPrefs.SetInt("is_rated", 0);
            DBText.text += "is_rated reset";
        }
        if (!PlayerPrefs.HasKey("last_rate_progress"))
        {
            PlayerPrefs.SetInt("last_rate_progress", -1);
            DBText.text += "last_rate_progress reset";
        }
        if (!PlayerPrefs.HasKey("login_state"))
        {
            PlayerPrefs.SetString("login_state", "{}");
            DBText.text += "login_state reset";
        }
        // Exists only on a fresh install or after a PlayerPrefs wipe. That is the one case that
        // records the 50-coin FIRST_LOGIN transaction.
        if (!PlayerPrefs.HasKey("first_run"))
        {
            PlayerPrefs.SetInt("first_run", 1);
            DBText.text += "login_state first_run";
            User.AddTransactionData(User.TransactionType.FIRST_LOGIN, "coin", 50);
        }

        // Runs after all defaults exist, so User reads filled-in keys.
        User.RefreshData();
    }

    /// <summary>
    /// Makes sure every per-language hint and category dictionary and the transaction list are
    /// non-null. Later code can then index them without null checks.
    /// </summary>
    void CreateSaveDataLists()
    {
        if (saveData.hintsDictEnglish == null)
            saveData.hintsDictEnglish = new Dictionary<int, int[]>();
        if (saveData.hintsDictGerman == null)
            saveData.hintsDictGerman = new Dictionary<int, int[]>();
        if (saveData.hintsDictSpanish == null)
            saveData.hintsDictSpanish = new Dictionary<int, int[]>();
        if (saveData.hintsDictTurkish == null)
            saveData.hintsDictTurkish = new Dictionary<int, int[]>();

        if (saveData.categoriesDictEnglish == null)
            saveData.categoriesDictEnglish = new Dictionary<int, bool[]>();
        if (saveData.categoriesDictGerman == null)
            saveData.categoriesDictGerman = new Dictionary<int, bool[]>();
        if (saveData.categoriesDictSpanish == null)
            saveData.categoriesDictSpanish = new Dictionary<int, bool[]>();
        if (saveData.categoriesDictTurkish == null)
            saveData.categoriesDictTurkish = new Dictionary<int, bool[]>();

        if (saveData.transactionData == null)
            saveData.transactionData = new List<string>();
    }

    /// <summary>
    /// Polls every 3 seconds through Invoke until the device reports reachability, then calls
    /// User.Login once.
    /// </summary>
    public void LoginWhenConnected()
    {
        if(Application.internetReachability == NetworkReachability.NotReachable)
            this.Invoke("LoginWhenConnected", 3f);
        else
            User.Login();
    }

    void Update()
    {
        if (DebugMode)
        {
            // A fifth finger touching down toggles the log overlay. Opening it rebuilds DBText
            // from delegateHistory.
            if (Input.touchCount == 5 && Input.GetTouch(4).phase == TouchPhase.Began)
            {
                if (DBBG.gameObject.activeInHierarchy)
                {
                    DBBG.gameObject.SetActive(false);
                }
                else
                {
                    DBBG.gameObject.SetActive(true);
                    DBText.text = string.Empty;
                    for (int i = 0; i < delegateHistory.Count; i++)
                    {
                        DBText.text += delegateHistory[i];
                    }
                }
            }
        }

        // True for every frame during each fifth second (for example 10.0 to 10.99 s), so this
        // block runs on many frames in a row. The isSyncing and isLoggedIn checks keep the actions
        // from repeating.
        if(Mathf.FloorToInt(Time.time) % 5 == 0)
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                // A sync needs pending transactions and device credentials. A sync already in
                // flight blocks a new one.
                if (!isSyncing && saveData.transactionData != null && saveData.transactionData.Count > 0 && User.device_token != null && User.device_secret != null)
                {
                    Debug.Log("Sync started at " + Time.time);
                    isSyncing = true;
                    User.SyncTransactionData(true);
                }
            }
            else
            {
                if (User.isLoggedIn)
                {
                    // Cleared before LoginWhenConnected, so later checks in the same second skip
                    // this branch and start only one polling chain.
                    User.isLoggedIn = false;
                    Debug.Log("Connection lost on " + DateTime.UtcNow.ToString("o"));
                    LoginWhenConnected();
                }
            }
        }

        // The Escape key handles Android back. It is ignored while DisableUserInteraction has
        // interaction turned off.
        if (userInteractionEnabled && Input.GetKeyDown(KeyCode.Escape)) // Back button for android
        {
            // Priority order: close the side menu, otherwise cancel an open dialog, otherwise step
            // back according to the current menu state.
            if (Header.instance.menuOpen)
            {
                MenuPanel.instance.HideMenuPanel();
            }
            else if (!MessageDialog.instance.isShown)
            {
                if (Header.instance.menuState == Header.MenuState.Main)
                {
                    MessageDialog.instance.Show(MessageDialog.MessageDialogType.Quit, Localization.GetText("EXITGAMETITLE"), Localization.GetText("EXITGAME"), Localization.GetText("YES"), Localization.GetText("NO"));
                }
                else if (Header.instance.menuState == Header.MenuState.Level)
                {
                    Header.instance.LevelSelectBackButtonClicked();
                }
                else if (Header.instance.menuState == Header.MenuState.Puzzle)
                {
                    Header.instance.PuzzleSelectBackButtonClicked();
                }
                else if (Header.instance.menuState == Header.MenuState.Game)
                {
                    MessageDialog.instance.Show(MessageDialog.MessageDialogType.Quit, Localization.GetText("RETURNTOMENUTITLE"), Localization.GetText("RETURNTOMENU"), Localization.GetText("YES"), Localization.GetText("NO"));
                }
            }
            else
            {
                MessageDialog.instance.Cancelled();
            }
        }
    }

    IEnumerator HideSplash()
    {
        // Polls every frame until at least 90 levels are in PuzzleDB, then shows the main menu
        // with the side menu panel hidden.
        yield return new WaitUntil(() => PuzzleDB.Levels.Count >= 90);
        mainMenu.SetActive(true);
        MenuPanel.instance.gameObject.SetActive(false);
        Header.instance.ChangeState(Header.MenuState.Main);
        yield return null;
    }

    /// <summary>
    /// The state is switched to Level before the list is filled, because getListItem and
    /// getListItemCount branch on Header's menu state.
    /// </summary>
    public void OnPlayButtonClicked()
    {
        AudioManager.instance.PlaySound(0);

        mainMenu.SetActive(false);
        Header.instance.ChangeState(Header.MenuState.Level);

        PopulateLevelSelectScreen();
    }

    /// <summary>
    /// Sets a two-column grid sized from the holder width. For a 1242 px holder, the column is
    /// (1242 - 140) / 2 = 551, and the cell is 591 x 716.3.
    /// </summary>
    public void PopulateLevelSelectScreen()
    {
        levelSelect.SetActive(true);
        levelItemList.id = 0;
        levelItemList.listDelegate = this;
        levelItemList.colmCount = 2;
        float ui_element_width = (holder.GetComponent<RectTransform>().rect.width - 140f) / 2f;
        levelItemList.fixedItemSize = new Vector2(ui_element_width + 40f, ui_element_width * 1.3f);
        levelItemList.showingExtraItemMultiplyToRecycle = 2;

        // Scrolls to the row of the current level. For progress 25, 25 / 10 + 1 = 3,
        // GetLevelListLine(3) = 1, and the vertical position is 1 - 1 / 44 ≈ 0.977.
        levelItemList.showItems(0f, 1f - GetLevelListLine((PlayerPrefs.GetInt(progressStr) / 10) + 1) / 44f);
    }

    /// <summary>
    /// Same two-column setup as the level list but with a shorter cell, for example 591 x 606.1 for
    /// a 1242 px holder. Showing starts at the top, with a position of -1.
    /// </summary>
    public void PopulatePuzzleSelectScreen()
    {
        puzzleSelect.SetActive(true);
        puzzleItemList.id = 0;
        puzzleItemList.listDelegate = this;
        puzzleItemList.colmCount = 2;
        float ui_element_width = (holder.GetComponent<RectTransform>().rect.width - 140f) / 2f;
        puzzleItemList.fixedItemSize = new Vector2(ui_element_width + 40f, ui_element_width * 1.1f);
        puzzleItemList.showingExtraItemMultiplyToRecycle = 10;

        puzzleItemList.showItems(0f, -1f);
    }
    
    /// <summary>
    /// One full-width column of blank-word rows, each boardItemHeight tall.
    /// </summary>
    public void PopulateBlankWordList()
    {
        boardItemList.id = 0;
        boardItemList.listDelegate = this;
        boardItemList.colmCount = 1;
        boardItemList.fixedItemSize = new Vector2(1242, boardItemHeight);
        boardItemList.showingExtraItemMultiplyToRecycle = 20;

        boardItemList.showItems(0f, -1f);
    }

    /// <summary>
    /// Returns the zero-based grid row of a 1-based item in a two-column layout: 1 and 2 give 0, 3
    /// and 4 give 1. A value of 0 gives -1.
    /// </summary>
    int GetLevelListLine(int prog){
        if(prog % 2 == 0){
            return (prog / 2) - 1;
        } else {
            return ((prog + 1) / 2) - 1;
        }
    }

    /// <summary>
    /// Called by ItemList with null to create a fresh item, or with an existing object to fill it
    /// for a given index. The branch is chosen by Header's menu state; any other state returns
    /// null.
    /// </summary>
    public GameObject getListItem(int _listId, int index, GameObject itemWillUpdate)
    {
        int playerProgress = PlayerPrefs.GetInt(progressStr);

        if (Header.instance.menuState == Header.MenuState.Level)
        {
            LevelItem item;
            if (itemWillUpdate == null)
            {
                item = Instantiate(levelItemPrefab);
                item.gameObject.SetActive(true);
            }
            else
            {
                item = itemWillUpdate.GetComponent<LevelItem>();
                item.levelNo = index;
                item.levelText.text = item.levelName = PuzzleDB.Levels[index].levelName;
                float ui_element_width = (holder.GetComponent<RectTransform>().rect.width - 140f) / 2f;
                item.GetComponent<RectTransform>().sizeDelta = new Vector2((ui_element_width), (ui_element_width * 1.3f));
                if (index < levelIconsArr.Length)
                {
                    item.levelImage.sprite = levelIconsArr[index];
                    item.levelImage.rectTransform.sizeDelta = levelIconsArr[index].rect.size * .9f * (ui_element_width / 549f);
                }
                // With progress 25, levels 0 and 1 show full bars, level 2 shows 5 of 10, and
                // level 3 and above are faded to 0.25 alpha and locked.
                if (index < playerProgress / 10)
                {
                    item.levelImage.color = new Color(1f, 1f, 1f, 1f);
                    item.progressBar.Puzzle = 10;
                    item.levelButton.interactable = true;
                }
                else if (index == playerProgress / 10)
                {
                    item.levelImage.color = new Color(1f, 1f, 1f, 1f);
                    item.progressBar.Puzzle = (playerProgress % 10);
                    item.levelButton.interactable = true;
                }
                else
                {
                    item.levelImage.color = new Color(1f, 1f, 1f, .25f);
                    item.progressBar.Puzzle = 0;
                    item.levelButton.interactable = false;
                }
            }
            return item.gameObject;
        }
        else if (Header.instance.menuState == Header.MenuState.Puzzle)
        {
            PuzzleItem item;
            if (itemWillUpdate == null)
            {
                // The prefab is resized before Instantiate, so CreateLetters2D reads the square
                // width on the new instance.
                float ui_element_width = (holder.GetComponent<RectTransform>().rect.width - 140f) / 2f;
                puzzleItemPrefab.GetComponent<RectTransform>().sizeDelta = new Vector2(ui_element_width, ui_element_width);
                item = Instantiate(puzzleItemPrefab);
                CreateLetters2D(item, PuzzleDB.Levels[selectedLevel].Puzzles[index].Chars, PuzzleDB.Levels[selectedLevel].width, PuzzleDB.Levels[selectedLevel].height, index);
                item.gameObject.SetActive(true);
            }
            else
            {
                item = itemWillUpdate.GetComponent<PuzzleItem>();
                item.puzzleNo = index;
                item.puzzleName = Localization.GetText("PUZZLE") + " " + (index + 1);
                item.puzzleText.text = Localization.GetText("PUZZLE") + " " + (index + 1);
                // This width uses 144 rather than the 140 used on the create path, so a refilled
                // cell is slightly smaller than the created one.
                float ui_element_width = (holder.GetComponent<RectTransform>().rect.width - 144f) / 2f;
                item.GetComponent<RectTransform>().sizeDelta = new Vector2((ui_element_width), (ui_element_width));
                // On the current level, puzzles below progress % 10 are checked and the puzzle
                // equal to it is playable. Any other level gets everything playable and checked.
                if ((playerProgress) / 10 == selectedLevel)
                {
                    if ((playerProgress) % 10 > index)
                    {
                        item.puzzleButton.interactable = true;
                        item.checkImage.enabled = true;
                    }
                    else if ((playerProgress) % 10 == index)
                    {
                        item.puzzleButton.interactable = true;
                    }
                }
                else
                {
                    item.puzzleButton.interactable = true;
                    item.checkImage.enabled = true;
                }
            }
            return item.gameObject;
        }
        else if (Header.instance.menuState == Header.MenuState.Game)
        {
            BlankWord item;
            if (itemWillUpdate == null)
            {
                item = Instantiate(blankWordItemPrefab);
                item.gameObject.SetActive(true);
            }
            else
            {
                item = itemWillUpdate.GetComponent<BlankWord>();
                item.wordIndex = index;
                item.Word = Board.instance.currentPuzzleData.words[index];
                item.Category = Board.instance.currentPuzzleData.categories[index];
                item.blankLetterWidth = 140f;
                // Guess, category and hint state are copied from the board's own BlankWord for
                // this index, so the recycled row mirrors it.
                item.isWordGuessed = Board.instance.blankWords[index].GetComponent<BlankWord>().isWordGuessed;
                item.isCategoryRevealed = Board.instance.blankWords[index].GetComponent<BlankWord>().isCategoryRevealed;
                item.hintCount = Board.instance.blankWords[index].GetComponent<BlankWord>().hintCount;

                item.categoryText.fontSize = 64;
                item.categoryText.transform.localPosition = new Vector3(Board.instance.GetComponent<RectTransform>().rect.width / 2, -210, 0);
                item.categoryText.GetComponent<Text>().enabled = item.isCategoryRevealed;

                // Destroy Objects with tagged "BlankLetter"

                foreach (Transform childTransform in item.transform)
                {
                    if (childTransform.tag == "BlankLetter")
                    {
                        Destroy(childTransform.gameObject);
                    }
                }

                // Find first not guessed word index

                int notGuessedWordIndex = 0;
                for (int i = 0; i < Board.instance.blankWords.Count; i++)
                {
                    if (!Board.instance.blankWords[i].GetComponent<BlankWord>().isWordGuessed)
                    {
                        notGuessedWordIndex = i;
                        break;
                    }
                }

                // Create new blank letters with new letter and new properties
                for (int i = 0; i < item.Word.Length; i++)
                {
                    float xpos = i * (item.blankLetterWidth * 1.1f);
                    xpos = xpos + (Board.instance.GetComponent<RectTransform>().rect.width / 2) - ((item.Word.Length - 1.0f) / 2 * item.blankLetterWidth * 1.1f);
                    GameObject blankLetter = Instantiate(Board.instance.blankLetterPrefab, Vector3.zero, Quaternion.identity, item.transform);
                    blankLetter.transform.localPosition = new Vector3(xpos, -100, 0);
                    BlankLetter blankLetterScript = blankLetter.GetComponent<BlankLetter>();
                    blankLetterScript.letterText.text = item.Word.Substring(i, 1);
                    blankLetterScript.hintLetterText.text = item.Word.Substring(i, 1);
                    blankLetterScript.wordIndex = index;
                    blankLetterScript.GetComponent<RectTransform>().sizeDelta = new Vector2(item.blankLetterWidth, item.blankLetterWidth);
                    blankLetterScript.letterImage.GetComponent<RectTransform>().sizeDelta = new Vector2(item.blankLetterWidth, item.blankLetterWidth);
                    blankLetterScript.letterText.fontSize = 72;
                    blankLetterScript.hintLetterText.fontSize = 72;

                    if (item.isWordGuessed)
                    {
                        blankLetterScript.letterImage.gameObject.SetActive(true);
                        blankLetterScript.letterText.gameObject.SetActive(true);
                    }
                    else
                    {
                        // The first hintCount letters of an unguessed word show their hint text.
                        if (item.hintCount > i)
                        {
                            blankLetterScript.hintLetterText.gameObject.SetActive(true);
                        }
                        
                        // Only the first unguessed word gets the active sprite, which marks the
                        // word currently being played.
                        if (item.wordIndex == notGuessedWordIndex)
                        {
                            blankLetterScript.GetComponent<Image>().sprite = Board.instance.activeLetterSprite;
                        }
                    }
                }

            }
            return item.gameObject;
        }

        return null;
    }

    /// <summary>
    /// Ten puzzles per level. The level count follows the number of level icons, not PuzzleDB.
    /// </summary>
    public int getListItemCount(int listId)
    {
        if (Header.instance.menuState == Header.MenuState.Level)
        {
            // Must stay consistent with getListItem, which indexes PuzzleDB.Levels by this same
            // index.
            return levelIconsArr.Length;
        }
        else if (Header.instance.menuState == Header.MenuState.Puzzle)
        {
            return 10;
        }
        else if (Header.instance.menuState == Header.MenuState.Game)
        {
            return Board.instance.currentPuzzleData.words.Count;
        }
        return 0;
    }

    /// <summary>
    /// Builds a rows x columns letter grid inside the item's second child. The cell size is the
    /// item width divided by rows.
    /// </summary>
    public void CreateLetters2D(PuzzleItem puzzleItem, char[,] chars, int columns, int rows, int index)
    {
        // Old letters are destroyed first so a rebuilt item doesn't stack grids. Unity's Destroy
        // takes effect at the end of the frame.
        foreach (Transform childTransform in puzzleItem.transform)
        {
            if (childTransform.tag == "Letter")
            {
                Destroy(childTransform.gameObject);
            }
        }

        List<List<GameObject>> listsOfLetters = new List<List<GameObject>>();
        Transform letterPanelTransform = puzzleItem.transform.GetChild(1);

        float puzzleItemWidth = puzzleItem.GetComponent<RectTransform>().rect.width;
        float oneOverRow = 1.0f / rows;
        float puzzleLetterWidth = oneOverRow * puzzleItemWidth;
        float posOffset1 = puzzleLetterWidth / 2;
        float posOffset2 = posOffset1 - puzzleItemWidth + 6f;

        // A non-square grid is centred by shifting the panel half of the missing cells. For 4 rows
        // and 3 columns with 100 px cells, it shifts 50 px in x.
        if (rows > columns)
        {
            letterPanelTransform.localPosition = new Vector3((rows - columns) * puzzleLetterWidth / 2f, 0f, 0f);
        }
        else if (rows == columns)
        {
            letterPanelTransform.localPosition = Vector3.zero;
        }
        else
        {
            letterPanelTransform.localPosition = new Vector3(0f, (columns - rows) * puzzleLetterWidth / 2f, 0f);
        }

        for (int r = 0; r < rows; r++)
        {
            List<GameObject> listOfLetters = new List<GameObject>();
            listsOfLetters.Add(listOfLetters);
            for (int c = 0; c < columns; c++)
            {
                // Char row 0 is placed at the top. With a 400 px item and 4 rows, y runs from -44
                // for row 0 down to -344 for row 3.
                Vector3 itemPos = new Vector3(posOffset1 + c * puzzleLetterWidth, posOffset2 + ((rows - r - 1) * puzzleLetterWidth), 0);

                GameObject item = Instantiate(puzzleLetterPrefab, Vector3.zero, Quaternion.identity, letterPanelTransform);
                item.GetComponent<RectTransform>().sizeDelta = new Vector2(puzzleLetterWidth, puzzleLetterWidth);
                item.transform.localPosition = itemPos;
                item.GetComponentInChildren<Text>().text = chars[r, c].ToString();
                // Font cap shrinks with more rows: 4 rows gives 62, 2 rows is clamped to 100, and
                // 8 rows is clamped up to 36.
                item.GetComponentInChildren<Text>().resizeTextMaxSize =  Mathf.Clamp(250 / rows, 36, 100);
                item.GetComponent<PuzzleIconLetter>().letter = chars[r, c];
                // Stored row counts from the bottom, so it is the inverse of the char array's row
                // index.
                item.GetComponent<PuzzleIconLetter>().row = rows - r - 1;
                item.GetComponent<PuzzleIconLetter>().column = c;
                listOfLetters.Insert(0, item);
            }
        }

        // Moved to the last sibling so the check mark draws above the letters.
        puzzleItem.checkImage.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Hides and clears the puzzle list before the board reads the level and puzzle data for
    /// selectedLevel and selectedPuzzle.
    /// </summary>
    public void LoadPuzzle()
    {
        puzzleSelect.SetActive(false);
        puzzleItemList.removeItems();
        board.SetActive(true);

        Board.instance.ReadPuzzleData(selectedLevel, selectedPuzzle);
    }

    public void OpenAccountPickWindow(FacebookLogin newAcc)
    {
        accountPickWindow.ShowAccountPick(newAcc);
    }

    /// <summary>
    /// Subscribes before setting takePhoto, so the completion event is not missed.
    /// </summary>
    public void ScreenShoot()
    {
        blurOptimized.screenShootDone += OnScreenShootDone;
        blurOptimized.takePhoto = true;
    }

    /// <summary>
    /// Uploads the captured texture with the current level, puzzle and language. It then
    /// unsubscribes, so each ScreenShoot call uploads once.
    /// </summary>
    public void OnScreenShootDone(Texture2D t)
    {
        LoginState state = new LoginState
        {
            puzzle = selectedPuzzle.ToString(),
            level = selectedLevel.ToString(),
            lang = Localization.LanguageCode
        };

        BestHTTPScript.PostRequestUploadScreenshoot(t, state);

        blurOptimized.screenShootDone -= OnScreenShootDone;
    }

    /// <summary>
    /// The coin screen is activated before Init, so AnimatedCoin runs on an active object. An id of
    /// -1 is the default when none is given.
    /// </summary>
    public void ShowCoinAnimation(int reward, User.TransactionType reason, int id = -1){
        animatedCoinScreen.SetActive(true);
        animatedCoinScreen.GetComponent<AnimatedCoin>().Init(reward, reason, id);
    }

    public void WaitAndAuth(float time){
        StartCoroutine(WaitAndAuthCoroutine(time));
    }

    /// <summary>
    /// Refreshes User after the delay so the authentication call uses current device credentials.
    /// </summary>
    IEnumerator WaitAndAuthCoroutine(float time){
        yield return new WaitForSeconds(time);
        User.RefreshData();
        BestHTTPScript.Authenticate(User.device_token, User.device_secret);
    }

    // *** LOADING SCREEN

    public void ShowLoadingScreen(){
        loadingScreen.SetActive(true);
    }

    public void HideLoadingScreen(){
        // The screen is reset before it is deactivated, so the next ShowLoadingScreen starts from
        // the initial state.
        loadingScreen.GetComponent<LoadingScreen>().Reset();
        loadingScreen.SetActive(false);
    }

    void OnApplicationFocus(bool pauseStatus)
    {
    }

    /// <summary>
    /// Each cached native sound is unloaded before the pool itself is released.
    /// </summary>
    void OnApplicationQuit(){
        for(int i=0;i<AudioManager.instance.soundIds.Count;i++)
        {
            AndroidNativeAudio.unload(AudioManager.instance.soundIds[i]);
        }

        AndroidNativeAudio.releasePool();
    }

    public void StartFirstSessionTimer(){
        StartCoroutine(SendFirstSessionTime());
    }

    /// <summary>
    /// Reports elapsed time every 15 real seconds for as long as the object lives. Time.time is
    /// truncated to whole seconds before multiplying, so 37.8 s is sent as 37000.
    /// </summary>
    IEnumerator SendFirstSessionTime(){
        firstSessionTime = ((int)Time.time)*1000;
        BestHTTPScript.PostRequestDuration("{\"session_id\": " + User.session_id + ",\"duration\": " + firstSessionTime + "}");
        yield return new WaitForSecondsRealtime(15f);
        // Repeats by starting a new coroutine each cycle. Every StartFirstSessionTimer call
        // therefore adds another reporting chain.
        StartCoroutine(SendFirstSessionTime());
    }

    /// <summary>
    /// Tutorial steps 0, 1 and 2 point at the Play button, the first level cell and the first
    /// puzzle cell. Each later step kills the previous hand tween before starting its own loop.
    /// </summary>
    public void ShowHandIcon(int index){
        tutorial0GO.SetActive(true);

        if(index == 0){
            tutorial0GO.GetComponent<Tutorial0>().playButton.SetActive(true);
            hand.SetActive(true);
            StartHandAnim1(new Vector3(0, 0, 225), new Vector3(-200, -550, 0), new Vector3(-150, -600, 0));
        }
        else if(index == 1){
            tutorial0GO.GetComponent<Tutorial0>().playButton.SetActive(false);

            hand.transform.DOKill();

            tutorial0GO.GetComponent<Tutorial0>().levelButton.SetActive(true);
            // The tutorial button copies the list's position and the level-cell size, so it lines
            // up over the first level.
            tutorial0GO.GetComponent<Tutorial0>().levelButton.transform.position = levelItemList.GetComponent<RectTransform>().position;
            float ui_element_width = (holder.GetComponent<RectTransform>().rect.width - 144f) / 2f;
            tutorial0GO.GetComponent<Tutorial0>().levelButton.GetComponent<RectTransform>().sizeDelta = new Vector2((ui_element_width), (ui_element_width * 1.3f));

            StartHandAnim1(new Vector3(0, 0, 45), new Vector3(-100, 50, 0), new Vector3(-150, 100, 0));
        }
        else if(index == 2){
            tutorial0GO.GetComponent<Tutorial0>().levelButton.SetActive(false);

            hand.transform.DOKill();

            tutorial0GO.GetComponent<Tutorial0>().puzzleButton.SetActive(true);
            tutorial0GO.GetComponent<Tutorial0>().puzzleButton.transform.position = puzzleItemList.GetComponent<RectTransform>().position;
            float ui_element_width = (holder.GetComponent<RectTransform>().rect.width - 144f) / 2f;
            tutorial0GO.GetComponent<Tutorial0>().puzzleButton.GetComponent<RectTransform>().sizeDelta = new Vector2((ui_element_width), (ui_element_width));
            tutorial0GO.GetComponent<Tutorial0>().puzzleButton.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = Localization.GetText("PUZZLE") + " 1";
            // Fills a 2 x 2 preview from the first puzzle of level 0, each cell half the button
            // width. It reads only the top-left 2 x 2 chars.
            int i = 0;
            for(int r=0;r<2;r++){
                for(int c=0;c<2;c++){
                    tutorial0GO.GetComponent<Tutorial0>().puzzleButton.transform.GetChild(1).GetChild(i).GetComponent<RectTransform>().sizeDelta = new Vector2((ui_element_width/2f), (ui_element_width/2f));
                    tutorial0GO.GetComponent<Tutorial0>().puzzleButton.transform.GetChild(1).GetChild(i).GetComponent<RectTransform>().localPosition = new Vector3(c*(ui_element_width/2f), (-(ui_element_width/4f))-(r*(ui_element_width/2f)), 0);
                    tutorial0GO.GetComponent<Tutorial0>().puzzleButton.transform.GetChild(1).GetChild(i).GetComponent<Text>().text = PuzzleDB.Levels[0].Puzzles[0].Chars[r, c].ToString();
                    i++;
                }
            }

            StartHandAnim1(new Vector3(0, 0, 45), new Vector3(-50, 150, 0), new Vector3(-100, 200, 0));
        }
    }

    /// <summary>
    /// Starts an endless loop: Anim1 moves from pos1 to pos2 in 0.75 s, and Anim2 moves back. The
    /// loop runs until DOKill is called on the hand's transform.
    /// </summary>
    public void StartHandAnim1(Vector3 rot, Vector3 pos1, Vector3 pos2){
        hand.transform.localRotation = Quaternion.Euler(rot);
        hand.transform.localPosition = pos1;
        hand.transform.DOLocalMove(pos2, 0.75f).SetEase(Ease.InSine).OnComplete(delegate ()
        {
            StartHandAnim2(rot, pos1, pos2);
        });
    }

    public void StartHandAnim2(Vector3 rot, Vector3 pos1, Vector3 pos2){
        hand.transform.DOLocalMove(pos1, 0.75f).SetEase(Ease.OutSine).OnComplete(delegate ()
        {
            StartHandAnim1(rot, pos1, pos2);
        });
    }

    /// <summary>
    /// Starts from alpha 0 at the given scale and tweens linearly to full opacity and scale 1 over
    /// the given time.
    /// </summary>
    public void StartHandAnimAppear(Vector3 pos, float time, float scale)
    {
        hand.SetActive(true);
        hand.transform.localPosition = pos;
        hand.transform.localRotation = Quaternion.identity;
        hand.transform.localScale = new Vector3(scale, scale, scale);
        hand.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
        hand.transform.DOScale(Vector3.one, time).SetEase(Ease.Linear);
        hand.GetComponent<Image>().DOFade(1f, time).SetEase(Ease.Linear);
    }

    /// <summary>
    /// The fade's completion calls HideHand, which restores rotation, scale and opacity so the next
    /// appearance starts from clean values.
    /// </summary>
    public void StartHandAnimDisappear(float time, float scale)
    {
        hand.transform.DOScale(new Vector3(scale, scale, scale), time).SetEase(Ease.Linear);
        hand.GetComponent<Image>().DOFade(0f, time).SetEase(Ease.Linear).OnComplete(HideHand);
    }

    void HideHand(){
        hand.transform.localRotation = Quaternion.identity;
        hand.transform.localScale = Vector3.one;
        hand.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        hand.SetActive(false);
    }

    /// <summary>
    /// Must be run through StartCoroutine. Back-button handling is blocked until the wait ends.
    /// </summary>
    public IEnumerator DisableUserInteraction(float time){
        userInteractionEnabled = false;
        yield return new WaitForSeconds(time);
        userInteractionEnabled = true;
    }
}
