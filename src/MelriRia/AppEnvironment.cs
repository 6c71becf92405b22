/*
 * Root application behaviour that boots the game and handles its lifecycle. Start creates the
 * Player and either adopts a stage already in the scene or loads the first one, then sets up the
 * collect-bonus component, ads, billing, special gifts, daily sales, Facebook and rating prompts,
 * and publishes itself through the static instance. The single Player object is handed to stages,
 * analytics, ads and services, and ReplaceStage swaps the current stage, destroying the previous
 * one. Collect and the pause handler keep the collect timer, the player's next collect date and
 * local notifications in step. Collect and special-gift changes are re-raised as this object's
 * events, and Update turns the Android back key into an exit dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using SmartLocalization;
using MelriRia;
using System;
using ChartboostSDK;
using UnityEngine.Advertisements;

namespace MelriRia
{
public class AppEnvironment : MonoBehaviour
{
    /// <summary>
    /// MinValue means no pause has been recorded yet, so the first resume skips the five-minute
    /// return check.
    /// </summary>
    private DateTime lastApplicationQuitTime = DateTime.MinValue;
    private bool isFacebookInited = false;
    private Player player;
    private CoinStoreService coinStoreService;
    private SpecialGiftService specialGiftService;
    private CollectComponent collectComponent;
    private AbstractStage stage;
    /// <summary>
    /// Extra body messages that are mixed in only for non-generic collect notifications.
    /// </summary>
    private List<string> bonusTimeNotificationMessages = new List<string> { "WOW, it’s already been 3 hours? It’s time for your next bonus. Get it now." };

    private List<string> collectNotificationMessages = new List<string> {
                                                                         "Your coins are waiting. Come and get them!",
                                                                         "Coins are waiting. Collect now!",
                                                                         "Your BONUS COINS are waiting! Get ‘em while they’re hot.",
                                                                         "Your bonus coins are waiting! Don’t miss out!",
                                                                         "Know what time it is? BONUS TIME! Don’t miss out!",
                                                                         "Tick tock, don’t have a shock… But you’re ready for another BONUS. Get it now!",
                                                                         "Collect your free coins now.",
                                                                         "Collect your bonus coins now!",
                                                                         "Your BONUS coins are waiting. Act now!"
                                                                     };

    /// <summary>
    /// Headers and bodies are passed to LanguageManager as lookup keys before they are shown.
    /// </summary>
    private string[] collectNotificationsHeaders = new[]
    {
       "Your bonus is ready!",
       "READY FOR A BONUS?",
       "BOOST YOUR BALANCE.",
       "BONUS TIME!",
       "Take a bonus break.",
       "KACHING",
       "Psst…"
    };
    
    //Events
    public event Action<string, bool> onCollectChange;
    public event Action<int, int> onSpecialGift;

    /// <summary>
    /// Assigned at the start of Start, so instance stays null until this object's Start has run.
    /// </summary>
    static AppEnvironment _instance;
    public static AppEnvironment instance
    {
        get { return _instance; }
    }

    private void Start()
    {
        _instance = this;
        //Setting FPS
        Application.targetFrameRate = 60;
        UnityEngine.Screen.sleepTimeout = SleepTimeout.NeverSleep;

        ScreenManager.sharedManager();
        // The player must exist before any stage is initialised, because InitStageScript hands it
        // to the stage.
        player = new Player();
        AnalyticsManager.sharedManager().setPlayer(player);
        // A stage already placed in the scene under the name stage is adopted; otherwise the
        // configured first stage is loaded.
        var stageObject = GameObject.Find("stage");
        if (stageObject != null)
        {
            AbstractStage stageScript = stageObject.GetComponent<AbstractStage>();
            InitStageScript(stageScript, StageOpenTriggerType.OnApplicationLaunch);
            this.stage = stageScript;
        }
        else
        {
            ReplaceStage(GameConfig.data.FIRST_STAGE, StageOpenTriggerType.OnApplicationLaunch);
        }
        AnalyticsManager.sharedManager().logEvent("Session Start");
        AnalyticsManager.sharedManager().reportEvent("SESSION_START", Reporter.makeStandardReport(player));

        GameObject collectObject = new GameObject("collectComponent");
        collectComponent = (CollectComponent)collectObject.AddComponent(typeof(CollectComponent));
        // The handler is subscribed before the next collect date is set, so any change raised by
        // that call is already forwarded.
        collectComponent.onCollectChange += OnCollectChange;
        collectComponent.setNextCollectDate(player.getNextCollectDate());
        // Parenting to this object ties the collect component's lifetime to it.
        collectObject.transform.parent = transform;

        NotificationManager.ClearRecivedNotifications();


        GameSettingsManager.sharedManager();

        BillingManager.sharedManager();

        AdManager adManager = AdManager.instance;
        adManager.setPlayer(player);
        adManager.LoadAdUrl(player);
        adManager.LoadShouldDisplayAds(player);


        specialGiftService = new SpecialGiftService();
        // Any gift is applied only when the service calls back.
        specialGiftService.checkForSpecialGift(player, () => manageSpecialGift());

        coinStoreService = new CoinStoreService();
        // When the daily sale has loaded, its promo image is handed to the ad manager and the sale
        // promo is opened.
        coinStoreService.LoadDailySale(player, () =>
        {
            adManager.setSalePromoImageURL(coinStoreService.salePromoImageURL);
            adManager.openSalePromo();
        });

        if (!string.IsNullOrEmpty(GameConfig.data.APPSFLYER_DEV_KEY))
        {
            AppsFlyer.setCustomerUserID(player.getDeviceId());
        }

        adManager.ShowInterstitial("Application UnPause", true);

        Debug.Log("Starting Facebook");
        // The init callback only sets isFacebookInited, which gates FB.ActivateApp on later
        // resumes.
        FB.Init(() => onFBInit(), GameConfig.data.FB_APP_ID, true, true, true, false, true);

        AnalyticsManager.sharedManager().logEvent("App finished Loading");

        //Unirate
        SetupUnirate();
    }

    /// <summary>
    /// Gets the name of the current stage.
    /// </summary>
    /// <returns>The stage name.</returns>
    public string getStageName()
    {
        return stage.getStageName();
    }

    public void ReplaceStageAsync(string stageName, StageOpenTriggerType openTriggerType, System.Action OnReplaceStageComplete)
    {
        // Loads the stage prefab asynchronously, then runs the same swap as ReplaceStage and calls
        // OnReplaceStageComplete once the new stage is initialised.
        ResourceManager.sharedManager.LoadPrefabAsync("stage", stageName, stagePrefab =>
        {
            this.ReplaceStage(stagePrefab, openTriggerType, OnReplaceStageComplete);
        });
    }

    public void ReplaceStage(string stageName, StageOpenTriggerType openTriggerType)
    {
        GameObject stagePrefab = ResourceManager.sharedManager.LoadPrefab("stage", stageName);
        // This path loads synchronously and passes no completion callback.
        ReplaceStage(stagePrefab, openTriggerType, null);
    }
    private void ReplaceStage(GameObject stagePrefab, StageOpenTriggerType openTriggerType, System.Action OnReplaceStageComplete)
    {
        // The new stage is instantiated before the old one is destroyed. Unity's Destroy takes
        // effect at the end of the frame, so stage.getStageName still reads the old stage for
        // UnloadStage.
        GameObject stageObject = (GameObject)Instantiate(stagePrefab);
        
        if (stage != null)
        {
            Destroy(stage.gameObject);
            ResourceManager.sharedManager.UnloadStage(stage.getStageName());
        }
        // The stage script may sit on a child of the prefab root rather than on the root itself.
        AbstractStage stageScript = stageObject.GetComponentInChildren<AbstractStage>();
        InitStageScript(stageScript, openTriggerType);
        this.stage = stageScript;
        // Runs after the old stage is released so that its assets can be freed.
        Resources.UnloadUnusedAssets();
        if (OnReplaceStageComplete != null)
        {
            OnReplaceStageComplete();
        }
    }

    private void InitStageScript(AbstractStage stageScript, StageOpenTriggerType openTriggerType)
    {
        stageScript.setPlayer(player);
        stageScript.setOpenTriggerType(openTriggerType);
    }

    /// <summary>
    /// Re-raises the collect component's label and availability to subscribers of onCollectChange,
    /// and does nothing when there are none.
    /// </summary>
    private void OnCollectChange(string newLabel, bool canCollect)
    {
        if (onCollectChange != null)
        {
            onCollectChange(newLabel, canCollect);
        }
    }

    private void SetupUnirate()
    {
        UniRate.Create();
        // The prompt waits for five significant events, with the day, use and weekly-use
        // thresholds set to zero, a two-day remind period and no prompt at launch.
        UniRate.Instance.eventsUntilPrompt = 5;
        UniRate.Instance.daysUntilPrompt = 0.0f;
        UniRate.Instance.usesUntilPrompt = 0;
        UniRate.Instance.usesPerWeekForPrompt = 0.0f;
        UniRate.Instance.remindPeriod = 2f;
        UniRate.Instance.autoLocalization = false;
        UniRate.Instance.promptAtLaunch = false;
        UniRate.Instance.onlyPromptIfLatestVersion = false;
        // A customised prompt view is used, and both attempts and refusals to rate are logged to
        // analytics.
        UniRate.Instance.useCustomizedPromptView = true;
        UniRate.Instance.OnUserAttemptToRate += () => 
        {
            AnalyticsManager.instance.logEvent("rate was pressed");
        };
        UniRate.Instance.OnUserDeclinedToRate += () => 
        {
            AnalyticsManager.instance.logEvent("rate was declined");
        };
    }

    /// <summary>
    /// Gets the coin packs from the coinStoreService.
    /// </summary>
    /// <returns>The coin packs.</returns>
    public List<CoinPackData> getCoinPacks()
    {
        return coinStoreService.coinPacks;
    }

    /// <summary>
    /// Gets the default coin pack name from the coinStoreService.
    /// </summary>
    /// <returns>The default coin pack.</returns>
    public string getDefaultCoinPack()
    {
        return coinStoreService.defaultCoinPack;
    }

    private void manageSpecialGift()
    {
        // Called from checkForSpecialGift's callback, both at start and on each resume.
        if (specialGiftService.HasSpecialGift())
        {
            SpecialGift gift = specialGiftService.GetSpecialGift();
            openSpecialGiftScreen(gift);
        }
        else
        {
            Debug.Log("no special gift for user");
        }
    }

    private void openSpecialGiftScreen(SpecialGift gift)
    {
        // Coins and levels are granted to the player before onSpecialGift is raised with the same
        // amounts.
        player.addBalance(gift.Coins);
        player.addLevel(gift.Levels);
        if (onSpecialGift != null)
        {
            onSpecialGift(gift.Coins, gift.Levels);
        }
        Debug.Log(gift.Message);
    }

    private void onFBInit()
    {
        isFacebookInited = true;
    }

    private void OnEnable()
    {
        Debug.Log("On Enabled is called");
        // Runs each time the component is enabled, which first happens before Start. It caches
        // Chartboost more-apps content if none is cached, initialises Unity Ads when a game id is
        // set and the platform supports it, and starts AppsFlyer tracking when a dev key is set.
        if (!Chartboost.hasMoreApps(CBLocation.Default))
        {
            Chartboost.cacheMoreApps(CBLocation.Default);
        }
        if (!string.IsNullOrEmpty(GameConfig.data.UNITY_ADS_GAME_ID))
        {
            if (Advertisement.isSupported)
            {
                Advertisement.allowPrecache = true;
                Advertisement.Initialize(GameConfig.data.UNITY_ADS_GAME_ID, false);
                Debug.Log("UnityAds initialized");
            }
            else
            {
                Debug.Log("UnityAds: Platform not supported");
            }
        }
        if (!string.IsNullOrEmpty(GameConfig.data.APPSFLYER_DEV_KEY))
        {
            AppsFlyer.setAppsFlyerKey(GameConfig.data.APPSFLYER_DEV_KEY);
            AppsFlyer.trackAppLaunch();
        }
    }

    /// <summary>
    /// Gets the collect amount for a given level.
    /// </summary>
    /// <returns>The collect amount.</returns>
    /// <param name="level">Level.</param>
    public int getCollectAmountForLevel(int level)
    {
        return collectComponent.getCollectBonus(level);
    }

    /// <summary>
    /// Checks if the user can collect.
    /// </summary>
    /// <returns><c>true</c>, if user can collect, <c>false</c> otherwise.</returns>
    public bool canCollect()
    {
        return collectComponent.canCollect();
    }

    /// <summary>
    /// Called when user collect the bonus. Add the bonus, set new collect time and notifications.
    /// </summary>
    public void Collect()
    {
        // The bonus is taken from the player's level at the moment of collecting.
        int collectBonus = collectComponent.getCollectBonus(player.getLevel());
        player.addBalance(collectBonus);
        
        // The new date is saved on the player and then read back into the collect component, so
        // both hold the same value before notifications are rescheduled.
        DateTime nextCollectDate = collectComponent.makeNextCollectDate();
            
        player.setNextCollectDate(nextCollectDate);
        collectComponent.setNextCollectDate(player.getNextCollectDate());
        setAllCollectionNotifications();

        
        // The collected amount is logged as a string parameter.
        Dictionary<string, string> eventParameters = new Dictionary<string, string>
        {
            {
                "collectAmount", collectBonus.ToString()
            }
        };

        AnalyticsManager.sharedManager().logEvent("Collect Pressed", eventParameters);
    }

    /// <summary>
    /// Sets the collection notification.
    /// </summary>
    /// <param name="delay">Delay.</param>
    /// <param name="isGeneric">If set to <c>true</c> is generic.</param>
    private void setCollectNotification(int delay, bool isGeneric)
    {
        // A random header and body are picked, translated and then scheduled with the given delay.
        string header = LanguageManager.Instance.GetTextValue(getRandomCollectionNotificationHeader());
        string body = LanguageManager.Instance.GetTextValue(getRandomCollectionNotificationBody(isGeneric));
        NotificationManager.SendNotification(header, body, delay);
    }

    /// <summary>
    /// Gets the random collection notification body.
    /// </summary>
    /// <returns>The random collection notification body.</returns>
    /// <param name="isGeneric">If set to <c>true</c> is a generic.</param>
    private string getRandomCollectionNotificationBody(bool isGeneric)
    {
        // Works on a copy, so the stored lists are never changed. A non-generic call draws from
        // the nine collect messages plus the bonus-time message, ten in all, while a generic call
        // draws from the nine alone.
        List<string> messages = new List<string>(collectNotificationMessages);
        if (!isGeneric)
        {
            for (int i = 0; i < bonusTimeNotificationMessages.Count; i++)
            {
                messages.Add(bonusTimeNotificationMessages[i]);
            }
        }
        int len = messages.Count;
        System.Random random = new System.Random();
        // The upper bound of Next is exclusive, so the index runs from 0 to len-1.
        int index = random.Next(0, len);
        return messages[index];
    }

    /// <summary>
    /// Gets the random collection notification header.
    /// </summary>
    /// <returns>The random collection notification header.</returns>
    private string getRandomCollectionNotificationHeader()
    {
        int len = collectNotificationsHeaders.Length;
        System.Random random = new System.Random();
        int index = random.Next(0, len);
        return collectNotificationsHeaders[index];
    }

    /// <summary>
    /// Detects if player performs any spin.
    /// </summary>
    /// <returns>true if player perform any spin, false otherwise.</returns>
    private bool isPlayerPerformAnySpin()
    {
        // True unless both score and level still equal their initial values, so any change to
        // either counts as having spun.
        return !(player.getScore() == GameData.INITIAL_SCORE & player.getLevel() == GameData.INITIAL_LEVEL);
    }

    /// <summary>
    /// Called every frame. Used for back button detection.
    /// </summary>
    private void Update()
    {
        bool isAndroid = Application.platform == RuntimePlatform.Android;
        // On Android the back key arrives as Escape.
        if (isAndroid && Input.GetKeyDown(KeyCode.Escape))
        {
            
            // Back presses are ignored while a Chartboost impression is on screen.
            if (Chartboost.isImpressionVisible()) return;
            
            if (!isPlayerPerformAnySpin())
            {
                // Players who have not spun yet see an interstitial before the exit dialog.
                AdManager.instance.ShowInterstitial("pressed back with score '0'", true);
            }

            Dialog d = DialogManager.sharedManager().displayDialog(DialogManager.EXIT_DIALOG_NAME, "Are you sure you want to exit?", "Yes", "No", GameConfig.data.FIRST_STAGE);
            // displayDialog can return null, in which case nothing is paused.
            if (d != null)
            {
                // The pause and both button handlers use the same exit key, so either answer
                // releases the pause before the app quits or continues.
                PauseManager.sharedManager().Pause("exit");
                d.onButton1Press = () =>
                {
                    Debug.Log("Exit");
                    PauseManager.sharedManager().UnPause("exit");
                    AnalyticsManager.sharedManager().logEvent("Application Quit");
                    AnalyticsManager.sharedManager().endSession();
                    Application.Quit();
                };
                d.onButton2Press = () => PauseManager.sharedManager().UnPause("exit");
            }
        }
    }

    /// <summary>
    /// Raises the application pause event.
    /// </summary>
    /// <param name="isApplicationPaused">If set to <c>true</c> is application paused.</param>
    private void OnApplicationPause(bool isApplicationPaused)
    {
        Debug.Log("Application Paused:" + isApplicationPaused);
        if (isApplicationPaused)
        {
            // Records when the app went to the background, for the five-minute check on resume.
            lastApplicationQuitTime = System.DateTime.Now;
            AnalyticsManager.sharedManager().endSession();
            // Collect notifications are scheduled on pause only when canCollect returns true.
            if (collectComponent.canCollect())
            {
                setAllCollectionNotifications();
            }
        }
        else
        {
            // On resume, received notifications are cleared first. If the app was in the
            // background for at least five minutes, the daily sale is reloaded and an interstitial
            // is shown; a 4.9-minute pause skips both.
            NotificationManager.ClearRecivedNotifications();


            if (lastApplicationQuitTime != DateTime.MinValue)
            {
                double timeSinceQuit = System.DateTime.Now.Subtract(lastApplicationQuitTime).TotalMinutes;
                if (timeSinceQuit >= 5d)
                {
                    Debug.Log("Application return from background");
                    if (coinStoreService != null)
                    {
                        coinStoreService.LoadDailySale(player, () =>
                        {
                            AdManager.instance.setSalePromoImageURL(coinStoreService.salePromoImageURL);
                            AdManager.instance.openSalePromo();
                        });
                    }

                    AdManager.instance.ShowInterstitial("Application UnPause", true);
                }
            }
            

            // Billing, the analytics session and the special-gift check then run on every resume,
            // however long the app was away.
            BillingManager.sharedManager().Wake();
            AnalyticsManager.sharedManager().startSession();
            if (player != null)
            {
                AnalyticsManager.sharedManager().reportEvent("SESSION_START", Reporter.makeStandardReport(player));
            }
            if (specialGiftService != null)
            {
                specialGiftService.checkForSpecialGift(player, () => manageSpecialGift());
            }
            AnalyticsManager.sharedManager().logEvent("Session Start");

            // ActivateApp is called only after the Facebook init callback has fired.
            if (isFacebookInited)
                FB.ActivateApp();
        }
    }

    /// <summary>
    /// Sets the all collection notifications.
    /// </summary>
    public void setAllCollectionNotifications()
    {
        // The delay is the collect component's initial interval in hours, converted to whole
        // seconds: 3 hours gives 10800 and 1.5 hours gives 5400.
        int[] delays = new int[1];
        float initialBonusHoursInterval = collectComponent.getInitialBonusHoursInterval();
        delays[0] = (int)(System.Math.Round(initialBonusHoursInterval * 3600));
        // Pending notifications are cancelled first, so repeated calls do not stack collect
        // notifications.
        NotificationManager.CancelAllNotifications();
        // The first delay gets a non-generic body, which may be the bonus-time message; later
        // delays get generic bodies.
        setCollectNotification(delays[0], false);
        for (int i = 1; i < delays.Length; i++)
        {
            setCollectNotification(delays[i], true);
        }
    }
}
}
