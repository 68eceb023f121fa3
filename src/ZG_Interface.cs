/*
 * Drives the game's user interface, built from SWF movie clips, as a finite state machine. Its
 * states are loading, start page, in-game HUD and three end-of-level pages (success, failure,
 * final). StartInterface registers each state's enter, exec and exit handlers and moves to the
 * start page. After that, button handlers, messages and coroutines change State, and exit handlers
 * take their page's clips off the stage. A level goes StartLevel, Loading (stream and load the
 * scene), then IngamePage. Leaving a level loads an empty scene, then picks the success or failure
 * page from the game manager's game-over type. During play a stack of popup names pauses and
 * resumes master time for non-tutorial popups, while health, weapon, progress and achievement
 * messages update bars, flyers and the side-mission panel. PlayerPersistentData keeps level, total
 * and best score in PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;
using DALTETEC.Core.FSM;
using UnityEngine;

////////////////////////////////////////////////////////////////////
//////////////  ZEROGIDI MAIN INTERFACE  /////////////////////////
////////////////////////////////////////////////////////////////////
public class ZG_Interface : FiniteStateMachine
{
    /// <summary>
    /// Prefix for symbols in the main SWF: the trailing colon separates file from class, so SWFPath
    /// + "mcIngameClass" names a class inside that file. Clips from the animation and utility SWFs
    /// use full literal paths instead and do not follow this field.
    /// </summary>
    public string SWFPath = "Flash/zero_gravity.swf:";

    /// <summary>
    /// Request targets handed to LaunchLangEvent. The version_only and non_en ones fire on the
    /// first start-page visit, click_en_flag and return_to_original_language on flag clicks in mono
    /// mode, and the last two on the more-games button and the logo clip.
    /// </summary>
    private const string zerogravity_en_version_only = "http://ads.gameportal.example/RealMedia/ads/adstream_sx.ads/gameportal.example/zerogravity_en_version_only/184856@x01";
    private const string zerogravity_non_en = "http://ads.gameportal.example/RealMedia/ads/adstream_sx.ads/gameportal.example/zerogravity_non_en/184856@x01";
    private const string zerogravity_click_en_flag = "http://ads.gameportal.example/RealMedia/ads/adstream_sx.ads/gameportal.example/zerogravity_click_en_flag/184856@x01";
    private const string zerogravity_return_to_original_language = "http://ads.gameportal.example/RealMedia/ads/adstream_sx.ads/gameportal.example/zerogravity_return_to_original_language/184856@x01";
    private const string zerogravity_moregames_button = "http://ads.gameportal.example/RealMedia/ads/adstream_sx.ads/gameportal.example/zerogravity_moregames_button/184856@x01";
    private const string zerogravity_norronorlogo_button = "http://ads.gameportal.example/RealMedia/ads/adstream_sx.ads/gameportal.example/zerogravity_norronorlogo_button/184856@x01";
    private const string zerogravity_cs_version_only = "http://ads.gameportal.example/RealMedia/ads/adstream_sx.ads/gameportal.example/zerogravity_cs_version_only/184856@x01";
    private const string zerogravity_jp_version_only = "http://ads.gameportal.example/RealMedia/ads/adstream_sx.ads/gameportal.example/zerogravity_jp_version_only/184856@x01";
    private const string zerogravity_in_version_only = "http://ads.gameportal.example/RealMedia/ads/adstream_sx.ads/gameportal.example/zerogravity_in_version_only/184856@x01";
    private const string zerogravity_kr_version_only = "http://ads.gameportal.example/RealMedia/ads/adstream_sx.ads/gameportal.example/zerogravity_kr_version_only/184856@x01";

    // FSM states
    #region states

    public static int LevelsCount = 7;
    /// <summary>
    /// Scene names in play order; an index here is the level index carried by StartLevelMessage and
    /// used by LoadLevel, CurrentLevel and levelID. Entry 0 is the scene the play and yes buttons
    /// can enter directly when it is already loaded.
    /// </summary>
    public static string[] LevelNames =
    {
        "level_1",
        "level_2",
        "level_3",
        "level_4",
        "level_5",
        "level_6",
        "level_7"
    };

    /// <summary>
    /// State ids registered in StartInterface. Void has empty handlers and is used as a neutral
    /// state while scenes are swapped; each other id maps to one enter/exec/exit triple.
    /// </summary>
    public static int Void = -2,
                      Loading = -1,
                      StartPage = 0,
                      IngamePage = 1,
                      RewardPage = 2,
                      NegRewardPage = 3,
                      FinalRewardPage = 4;

    #endregion

    // stage
    protected Stage stage;

    /// <summary>
    /// Index of the loaded scene in LevelNames, refreshed in OnIngameEnter and SetLevelID; it is -1
    /// for an unlisted scene. Plus one it forms side-mission text keys, so index 2 reads
    /// {side_mission3}.
    /// </summary>
    protected int levelID = 1;

    public int LevelID
    {
        get { return levelID; }
    }

    public bool InputEnabled
    {
        get { return inputEnabled; }
    }

    // persistent player data
    protected PlayerPersistentData playerData;

    public PlayerPersistentData PlayerData
    {
        get { return playerData; }
    }

    // scene managers
    protected ZG_GameManager gameManager;
    protected ZG_SoundsManager soundsManager;

    protected ZG_OffgameSoundsManager offgameSoundsManager;
    protected LocalizationUtils localizationUtils;
    // player
    protected GameObject player;

    /// <summary>
    /// Worked out from the loaded scene name on each read, not from playerData, so it is -1 in the
    /// empty transition scene or any scene missing from LevelNames.
    /// </summary>
    public int CurrentLevel
    {
        get
        {
            return Array.IndexOf(LevelNames, Application.loadedLevelName);
        }
    }

    #region generic multilanguage interface vars
    protected MovieClip mcLangFlags;
    protected MovieClip mcLanguageSelectorModule;

    protected MovieClip mcFlagMenuAnim;
    protected MovieClip mcFlagMenu;
    protected MovieClip mcFlagPopup;

    protected Color timeColor;

    /// <summary>
    /// Flag clips for the menu and popup selectors, filled from children mcLang1 to mcLang13, each
    /// parked on frame i+1. In mono and eng modes the slots stay null, so code that walks the array
    /// must first check langSelType.
    /// </summary>
    protected MovieClip[] mcLang = new MovieClip[13];
    /// <summary>
    /// Chooses which of the four branches InitMultilinguageInterface runs; its integer value is
    /// also the frame the selector module stops on.
    /// </summary>
    public LangSelectorType langSelType = LangSelectorType.mono;
    /// <summary>
    /// True while the popup selector is open; OnLangEnter then ignores hovering over the main flag.
    /// </summary>
    public bool disableInputForLang;
    /// <summary>
    /// Lets each mono-mode flag request fire at most once. The first visit sets it to 1 when the
    /// non_en request goes out; the switch to English needs 1 and moves it to 2; the switch back
    /// needs 2 and moves it to 3, after which no flag click sends anything.
    /// </summary>
    public int languageEventsCounter;
    #endregion

    #region generic navigation interface vars

    protected MovieClip mcOffgame;
    protected MovieClip mcPopupOffgame;

    protected MovieClip mcPopup;
    #endregion

    #region generic score interface
    protected TextField tfLevelLabel;
    protected TextField tfTotalScoreLabel;
    protected TextField tfTotalScore;
    protected TextField tfEnergyLabel;
    protected TextField tfEnergyScore;
    protected TextField tfEnergyValue;
    protected TextField tfAccuracyLabel;
    protected TextField tfAccuracyScore;
    protected TextField tfAccuracyValue;
    protected TextField tfCurrentScoreLabel;
    protected TextField tfCurrentScore;
    #endregion

    #region general navigation button vars

    protected MovieClip btMenu;

    protected MovieClip btBack;

    protected MovieClip btTryAgain;

    protected MovieClip btPlayAgain;

    protected MovieClip mcNorronorLogo;
    #endregion
    protected string currentStateLabel;
    protected int totalGameScore;
    protected int timeSavedScore;
    /// <summary>
    /// Read by OnStartEnter before InitMultilinguageInterface clears it, so the intro animation,
    /// the automatic popup selector and the language request happen only on the first start-page
    /// visit.
    /// </summary>
    public bool firstTimeInStartPage = true;

    // start level message container
    protected StartLevelMessage startLevelMsg;

    // loading
    private MovieClip mcLoadingBar;

    private TextField tfLoading;

    #region start page vars

    // interface
    protected MovieClip mcStartpage;
    protected MovieClip mcStartpageAnim;

    // start menu buttons
    protected MovieClip btPlaySP;

    protected MovieClip mcSPUIelements;
    protected MovieClip btContinueSP;
    protected MovieClip btMoreGames;
    protected MovieClip btHighscore;

    // black fade (startpage <-> ingame)
    protected MovieClip mcBlackFade;

    // start level confirmation popup
    protected MovieClip mcSPPopup;

    protected int playButtonWidth = 80;
    protected int continueButtonWidth = 130;
    #endregion

    #region reward page vars
    protected MovieClip mcRewAnimFlare;

    protected MovieClip btContinue;

    // resume playing button
    protected bool lastReward;
    protected TextField tfTryAgainLabel;

    protected int playAgainButtonWidth = 160;
    protected int buttonsWidth = 160;
    protected int tryAgainButtonWidth = 140;
    /// <summary>
    /// Makes the first exec frame of the failure and final pages hide their buttons and submit the
    /// high score once; both enter handlers set it back to true.
    /// </summary>
    protected bool isFirstRewardUpdate = true;
    /// <summary>
    /// Run score captured on entering the failure or final page before gameManager.Score can be
    /// overwritten, so the value submitted on the first exec frame is the run's own score.
    /// </summary>
    protected int submittedScore;
    /// <summary>
    /// Master-time stamp when the reward-button delay started; -1 means no delay is running.
    /// </summary>
    protected float continueButtonsTimer = -1;
    #endregion

    #region ingame vars
    // interface
    protected MovieClip mcIngame;

    protected MovieClip mcProgressBar;

    // player check
    protected MovieClip mcPlayerCheck;

    // reach teleport flyier
    protected MovieClip mcReachTeleport;

    // button event
    protected bool btHelpEnabled = true;

    protected MovieClip btAudio;

    // audio
    protected MovieClip btSoundOff;

    protected MovieClip btSoundOn;

    // help
    protected MovieClip btHelp;

    // button events
    protected bool btQuitEnabled = true;

    protected MovieClip btPlay;

    protected MovieClip btPause;

    protected MovieClip btQuit;

    // score interface
    protected TextField tfScoreLabel;

    protected TextField tfScore;

    // crosshair move clip
    protected MovieClip mcCrosshair;

    protected MovieClip mcBarHero;

    protected MovieClip mcEnergyYellowBar;

    protected MovieClip mcEnergyRedBar;

    protected MovieClip mcBarWeapon;

    protected MovieClip mcIcoWeapon;

    protected MovieClip mcAmmoBar;

    // bomb icon
    protected MovieClip mcBombIcon;

    // bomb flyier

    protected float bombFlyierTimer = -1;

    /// <summary>
    /// Seconds between bomb reminder flyers while a bomb is held; both OnBombCollected and the
    /// countdown in OnIngameExec reload the timer with it.
    /// </summary>
    protected float bombFlyierTime = 20;

    // mcSideMission MovieClip
    protected MovieClip mcSideMission;

    // mcLightJet MovieClip
    protected MovieClip mcLightJet;

    /// <summary>
    /// Flyers still animating: CreateFlyier adds them, StopFlyier removes them at their end label,
    /// OnPause and OnResume stop and restart them together, and OnIngameExit clears the rest.
    /// </summary>
    protected List<MovieClip> flyiersList = new List<MovieClip>();

    /// <summary>
    /// Stack of open in-game popup names, newest last. A name appears at most once, because
    /// ShowPopup moves an existing name to the end instead of adding it again.
    /// </summary>
    protected LinkedList<string> popups = new LinkedList<string>();

    protected MovieClip mcPopupIngame;
    protected MovieClip mcPopupTutorial;

    // popup action buttons
    protected MovieClip btYes;

    protected MovieClip btNo;
    protected MovieClip btPlayPopup;
    protected MovieClip btPlayTutorial;

    protected MovieClip btStartGame;
    protected MovieClip mcSvolaz;
    protected MovieClip mcSvolazCombo;

    protected bool dropActive;

    protected string comboString;

    protected WeaponsManager weaponManager;

    protected VehicleTrackData playerTrackData;
    protected HealthManager playerHealthManager;

    protected Color crosshairDefaultColor;

    /// <summary>
    /// Keeps the low-energy flyer to one per drop below 0.3 health; it resets once health is back
    /// at or above 0.3.
    /// </summary>
    protected bool energyLowSent = false;
    /// <summary>
    /// Set when health first drops below 0.5, so the low-health achievement message goes out once
    /// per level.
    /// </summary>
    protected bool energyAchievementSent = false;

    protected float startPlayerPosition;
    protected float finalPlayerPosition;
    protected float progress;
    /// <summary>
    /// One-shot flags for the progress events in OnIngameExec; OnIngameEnter resets all three for
    /// each level.
    /// </summary>
    protected bool reachTeleportMessageSent = false;
    protected bool almostDoneMessageSent = false;
    protected bool halfProgressSent = false;

    /// <summary>
    /// Energy shown in the reward breakdown. It is set to 1 on entering play and replaced by the
    /// health manager's HealthValue in OnSyncFakeToHealth; its integer part times 10 is the energy
    /// bonus.
    /// </summary>
    protected float interfaceHealthValue = 100;
    protected float interfaceHealthBarScale = 1;

    /// <summary>
    /// Set by OnFinished; from then on hudAlpha drops by the frame's delta time, so the HUD reaches
    /// zero after about one second of master time.
    /// </summary>
    protected bool hudFading = false;
    protected float hudAlpha = 1;
    /// <summary>
    /// Master time when the side-mission result was shown; -1 means no result yet, which keeps the
    /// side-mission panel from fading.
    /// </summary>
    protected float sideMissionFadeTimer = -1;
    protected bool sideMissionCompleted = false;
    protected float sideMissionAlpha = 1;
    protected bool levelFinished = false;

    /// <summary>
    /// Set when the first-level tutorial opens and cleared when its play button is pressed.
    /// </summary>
    public bool TutorialVisible = false;
    #endregion

    #region offgame help vars
    protected MovieClip mcOffgameHelp;
    protected MovieClip mcPopupOffgameHelp;
    protected MovieClip btHelpBack;
    protected MovieClip btHelpSoundOn;
    protected MovieClip btHelpSoundOff;
    protected MovieClip btHelpMenu;
    protected MovieClip btHelpHelp;
    #endregion

    #region other vars
    protected Vector3 mousePos;
    #endregion
    #region unity methods

    /// <summary>
    /// Last whole progress percentage, GetPlayerTrackPerc times 100 truncated, so 0.734 gives 73.
    /// OnIngameExec only does its progress work when this value changes.
    /// </summary>
    protected int trackPerc;

    /// <summary>
    /// Whether the reach-teleport message was on screen when play paused, so OnResume can restore
    /// it; its end-frame script clears it.
    /// </summary>
    protected bool reachTeleportWasVisible = false;

    /// <summary>
    /// Master time of the last release handled by OnBtnsClick; -1 until the first one.
    /// </summary>
    protected float lastClickPressTime = -1;

    public float LastClickPressTime
    {
        get { return lastClickPressTime; }
    }

    #endregion

    #region custom methods

    /// <summary>
    /// Checked first by the button, flag and release handlers; LockInput and UnlockInput set it.
    /// </summary>
    protected bool inputEnabled = true;

    /// <summary>
    /// True while a popup is shown or the side-mission start prompt is visible; written by
    /// ShowPopup, RemovePopup and SetTfClickToStartVisibility.
    /// </summary>
    public bool interfaceIsPaused;

    /// <summary>
    /// True while the pointer is over a HUD area that SetCursorEvents registered.
    /// </summary>
    public bool cursorOnElement;

    /// <summary>
    /// Set by OnPause when the start prompt was visible, so OnResume can show it again.
    /// </summary>
    protected bool sideMissionVisible;

    #endregion

    #region unity methods

    #endregion
    #region custom methods
    #region common custom methods
    // disables all events from a button

    public void RemoveAllEventFromButton(MovieClip m)
    {
        // Drops every listener of these three kinds, not only this class's own. MOUSE_UP listeners
        // are left in place.
        m.removeAllEventListeners(MouseEvent.MOUSE_DOWN);
        m.removeAllEventListeners(MouseEvent.MOUSE_ENTER);
        m.removeAllEventListeners(MouseEvent.MOUSE_LEAVE);
    }

    // sets up the events for a multistate button
    public void SetupButton(MovieClip mc)
    {
        // Starts on the up frame. The handlers below switch the clip among the up, ov and dn
        // frames, and OnBtnsClick dispatches on the clip's name, so a button only acts if its name
        // has a case there. EnableBtnHelp and EnableBtnQuit track a flag so this is not re-run on
        // a button that is already set up.
        mc.gotoAndStop("up");
        mc.addEventListener(MouseEvent.MOUSE_UP, OnBtnsClick);
        mc.addEventListener(MouseEvent.MOUSE_DOWN, OnBtnsDown);
        mc.addEventListener(MouseEvent.MOUSE_ENTER, OnBtnsEnter);
        mc.addEventListener(MouseEvent.MOUSE_LEAVE, OnBtnsLeave);
    }

    public void DisableButton(MovieClip mc)
    {
        // Removes exactly the four handlers SetupButton adds and parks the clip on its gh frame
        // until SetupButton returns it to up.
        mc.removeEventListener(MouseEvent.MOUSE_UP, OnBtnsClick);
        mc.removeEventListener(MouseEvent.MOUSE_DOWN, OnBtnsDown);
        mc.removeEventListener(MouseEvent.MOUSE_ENTER, OnBtnsEnter);
        mc.removeEventListener(MouseEvent.MOUSE_LEAVE, OnBtnsLeave);
        mc.gotoAndStop("gh");
    }

    /* Common button operations, if the given task should be done for a given button, add it here, only the
     * first if has to remain as it is, the rest can be modified in any new if clause, also other method param
     * can be added if needed, please don't touch the code at the participation section */

    private void ButtonCommonOperations()
    {
        // Plays the click sound by message. Release handlers call it after their input check, so a
        // locked interface stays silent.
        offgameSoundsManager.SendMessage("PlayClick");
    }
    #endregion
    #region fade custom methods

    // initializes common properties between ingame and offgame fade
    private void InitFade()
    {
        // The overlay camera name is set before the stage is read. With a stage, it builds a
        // loading screen with the nav buttons and menu hidden and the loading bar on frame 100;
        // with no stage, nothing is built.
        MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
        stage = MovieClipOverlayCameraBehaviour.instance.stage;
        if (stage != null)
        {
            InitOffgame("loading");
            btBack = mcPopupOffgame.getChildByName<MovieClip>("btBack");
            HideNavBarButtons(mcOffgame);
            btMenu.visible = false;
            mcLoadingBar = mcPopupOffgame.getChildByName<MovieClip>("mcLoading");
            mcLoadingBar.gotoAndStop(100);
        }
    }

    private void PlayFade(string labelToPlay, string labelToStop) {
        // Jumps mcBlackFade to labelToPlay and plays it; the frame script at labelToStop calls
        // StopFade, which stops the clip and removes it. mcBlackFade must already be a child of
        // the stage.
        mcBlackFade.gotoAndStop(labelToPlay);
        mcBlackFade.play();
        mcBlackFade.addFrameScript(labelToStop, StopFade);
    }

    private void StopFade(CEvent evt) {
        MovieClip target = evt.currentTarget as MovieClip;
        target.stop();
        stage.removeChild(target);
    }

    #endregion

	#region multilanguage custom methods

    private void InitMultilinguageInterface() {
        // Looks inside the start page's UI, so this must run after OnStartEnter has created
        // mcStartpage.
        mcLanguageSelectorModule = mcStartpage.getChildByName<MovieClip>("mcSPUIelements").getChildByName<MovieClip>("mcLanguageSelectorModule");
        mcLangFlags = mcLanguageSelectorModule.getChildByName<MovieClip>("mcLangFlags");
        mcLanguageSelectorModule.gotoAndStop((int)langSelType);
        mcLangFlags.gotoAndStop(Localizations.Instance.currentLanguage.ToUpper());
        mcLangFlags.getChildByName<MovieClip>("mcFlagOver").visible = false;
        mcLangFlags.addEventListener(MouseEvent.CLICK, OnFlagsClick);
        mcLangFlags.addEventListener(MouseEvent.MOUSE_ENTER, OnLangEnter);
        mcLangFlags.addEventListener(MouseEvent.MOUSE_LEAVE, OnLangLeave);
        
        // True when the checked form of mcLanguage is not en. Together with mcLanguage itself, it
        // decides whether the mono selector shows and which request fires on the first visit.
        bool ballLanguageNE = !Localizations.Instance.CheckValidLanguage(Localizations.Instance.mcLanguage).Equals("en");


        switch (langSelType) {
            // The single flag always offers the other language: with English current it shows the
            // mcLanguage flag, otherwise the EN flag. Clicking it toggles through OnFlagsClick.
            case LangSelectorType.mono:             // MONO  - EN VERSION - ONLY 1 FLAG
                mcLanguageSelectorModule.visible = Localizations.Instance.mcLanguage != "en";              // ball language is diferent from EN
                mcLanguageSelectorModule.visible = ballLanguageNE;
                Debug.Log(" Localizations.Instance.currentLanguage " +Localizations.Instance.currentLanguage + " Localizations.Instance.mcLanguage " + Localizations.Instance.mcLanguage);
                if (Localizations.Instance.currentLanguage == "en")         // EN is selected
                {
                    mcLangFlags.gotoAndStop(Localizations.Instance.mcLanguage.ToUpper());
                }
                else                                                        // other language is selected
                {
                    mcLangFlags.gotoAndStop("EN");
                }
                mcLangFlags.getChildByName<MovieClip>("mcFlagOver").visible = false;            
                
                // On the first visit exactly one request goes out. The jp, cs, in and kr branches
                // are reached only when the first test fails; they and the default branch set
                // mcLanguage to en.
                if (firstTimeInStartPage)                                                       //ad counter for language event launch
                {
                    if (Localizations.Instance.mcLanguage != "en" && ballLanguageNE)                                    // ball language is diferent from EN
                    {
                        StartCoroutine(LaunchLangEvent(zerogravity_non_en));
                        languageEventsCounter++;
                    }
                    else if (Localizations.Instance.mcLanguage == "jp")                        // ball language is jp
                    {
                        StartCoroutine(LaunchLangEvent(zerogravity_jp_version_only));
                        Localizations.Instance.mcLanguage = "en";
                    }
                    else if (Localizations.Instance.mcLanguage == "cs")                        // ball language is cs
                    {
                        StartCoroutine(LaunchLangEvent(zerogravity_cs_version_only));
                        Localizations.Instance.mcLanguage = "en";
                    }
                    else if (Localizations.Instance.mcLanguage == "in")                        // ball language is in
                    {
                        StartCoroutine(LaunchLangEvent(zerogravity_in_version_only));
                        Localizations.Instance.mcLanguage = "en";
                    }
                    else if (Localizations.Instance.mcLanguage == "kr")                        // ball language is kr
                    {
                        StartCoroutine(LaunchLangEvent(zerogravity_kr_version_only));
                        Localizations.Instance.mcLanguage = "en";
                    }
                    else                                                                       // default case or ball language is en 
                    {
                        StartCoroutine(LaunchLangEvent(zerogravity_en_version_only));
                        Localizations.Instance.mcLanguage = "en";
                    }
                }

                // Reapplies the current language through Localizations after the branches above
                // may have changed mcLanguage.
                Localizations.Instance.changeLanguage(Localizations.Instance.currentLanguage);
                break;
            // Builds the thirteen flag buttons inside the drop-down animation. It starts hidden on
            // frame 1, and OnFlagsClick opens it.
            case LangSelectorType.menu:             // menu selection - idea /// scenes tbd                                      
                mcFlagMenuAnim = mcLanguageSelectorModule.getChildByName<MovieClip>("mcFlagMenuAnim");
                mcFlagMenuAnim.gotoAndStop(1);
                mcFlagMenu = mcFlagMenuAnim.getChildByName<MovieClip>("mcFlagMenu");
                for(int i = 0; i < mcLang.Length; i++) {
                    mcLang[i] = mcFlagMenu.getChildByName<MovieClip>("mcLang"+(i+1).ToString());
                    mcLang[i].gotoAndStop(i+1);
                    mcLang[i].addEventListener(MouseEvent.CLICK, OnLangClick);
                    mcLang[i].addEventListener(MouseEvent.MOUSE_ENTER, OnLangEnter);
                    mcLang[i].addEventListener(MouseEvent.MOUSE_LEAVE, OnLangLeave);
                    mcLang[i].getChildByName<MovieClip>("mcFlagOver").visible = false;
                }
                mcFlagMenuAnim.visible = false;
                break;
            // Same thirteen flags inside a popup that opens by itself only on the first visit.
            // While open it sets disableInputForLang; the close child hides it and clears that
            // flag.
            case LangSelectorType.popup:                // popup selection - idea /// scenes tbd
                mcFlagPopup = mcLanguageSelectorModule.getChildByName<MovieClip>("mcFlagPopup");
                for(int i = 0; i < mcLang.Length; i++) {
                    mcLang[i] = mcFlagPopup.getChildByName<MovieClip>("mcLang"+(i+1).ToString());
                    mcLang[i].gotoAndStop(i+1);
                    mcLang[i].addEventListener(MouseEvent.CLICK, OnLangClick);
                    mcLang[i].addEventListener(MouseEvent.MOUSE_ENTER, OnLangEnter);
                    mcLang[i].addEventListener(MouseEvent.MOUSE_LEAVE, OnLangLeave);
                    mcLang[i].getChildByName<MovieClip>("mcFlagOver").visible = false;
                }
                mcFlagPopup.visible = firstTimeInStartPage;
                disableInputForLang = mcFlagPopup.visible;
                mcFlagPopup.getChildByName<MovieClip>("mcClosePopup").addEventListener(MouseEvent.CLICK, delegate (CEvent n) {
                    mcFlagPopup.visible = false;
                    disableInputForLang = false;
                });
                break;
            // Forces English and hides the flag; removing its listeners also keeps the flag inert
            // if it is shown later.
            case LangSelectorType.eng:              // English by default
                mcLangFlags.gotoAndStop("en");
                mcLangFlags.visible = false;
                Localizations.Instance.currentLanguage = "en";
                mcLangFlags.getChildByName<MovieClip>("mcFlagOver").visible = false;
                mcLangFlags.removeAllEventListeners(MouseEvent.CLICK);
                mcLangFlags.removeAllEventListeners(MouseEvent.MOUSE_ENTER);
                mcLangFlags.removeAllEventListeners(MouseEvent.MOUSE_LEAVE);
            break;                        
        }
        // Cleared only after the branches above have read it; OnStartEnter reads it before calling
        // this method.
        firstTimeInStartPage = false;
    }

    private void MultilanguageExec() {
        // Closes the drop-down on any left click that lands neither on a menu flag nor on the main
        // flag. The langSelType test comes first and && stops there, so IsLangFlagHovered never
        // walks the unfilled mcLang array in other modes.
        if(Input.GetMouseButtonDown(0) && langSelType == LangSelectorType.menu && !IsLangFlagHovered() && !mcLangFlags.getChildByName<MovieClip>("mcFlagOver").visible){
            mcFlagMenuAnim.gotoAndStop("end");
            mcFlagMenuAnim.visible = false;
        }
    }

    /// <summary>
    /// Returns true when any flag in the list is hovered.
    /// </summary>
    private bool IsLangFlagHovered() {
        // Hover is read from each flag's mcFlagOver visibility, which OnLangEnter and OnLangLeave
        // switch on and off.
        bool hovered = false;
        for(int i = 0; i < mcLang.Length; i++) {
            if(mcLang[i].getChildByName<MovieClip>("mcFlagOver").visible) {
                hovered = true;
            }
        }
        return hovered;
    }

	// OnLang - controls all buttons regarding the language selection for every type (menu, popup)
	private void OnLangClick(CEvent evt) {
        if (!inputEnabled) return;
        MovieClip mc = evt.currentTarget as MovieClip;               
        // The clicked clip's position in mcLang is its index. Each flag sits on a labelled frame:
        // lower-cased, the label is the language code to apply; upper-cased, it is the main flag's
        // frame label.
        int index = Array.IndexOf(mcLang, mc);
        Localizations.Instance.currentLanguage = mcLang[index].currentLabel.ToLower();
        mcLangFlags.gotoAndStop(mcLang[index].currentLabel.ToUpper());
        if(langSelType == LangSelectorType.menu) {
            // In menu mode the close part plays from stop, and the end-frame script parks and
            // hides the menu.
            mcFlagMenuAnim.gotoAndPlay("stop");
            mcFlagMenuAnim.addFrameScript("end", delegate (CEvent n) {
                mcFlagMenuAnim.gotoAndStop("end");
                mcFlagMenuAnim.visible = false;
            });
        }
        if(langSelType == LangSelectorType.popup) {
            mcFlagPopup.visible = false;
            disableInputForLang = false;

        }
        Localizations.Instance.changeLanguage(mcLang[index].currentLabel.ToLower());
        mcLangFlags.getChildByName<MovieClip>("mcFlagOver").visible = false;         
    }

    // OnLangEnter - turn on flag "over" of the current flag sets
    private void OnLangEnter(CEvent evt){
        if(!inputEnabled) return;
        MovieClip mc = evt.currentTarget as MovieClip;
        // The main flag ignores hovering while the popup selector is open; the popup's own flags
        // still highlight.
        if(mc.name.Equals("mcLangFlags") && disableInputForLang) return;
        mc.getChildByName<MovieClip>("mcFlagOver").visible = true;
    }

    // OnLangLeave - turn off flag "over" of the current flag sets
    private void OnLangLeave(CEvent evt) {
        if(!inputEnabled) return;
        MovieClip mc = evt.currentTarget as MovieClip;
        mc.getChildByName<MovieClip>("mcFlagOver").visible = false;
    }

    private IEnumerator LaunchLangEvent(string langEvt) {
        // A non-null post body makes WWW send a POST, and the one-byte array exists to force that.
        // The coroutine waits for the reply and ignores it.
        WWW wwwLangEvent = new WWW(langEvt, new byte[1]);        
        yield return wwwLangEvent;
    }
    
    // menu flag
    private void OnFlagsClick(CEvent evt) {
        if(!inputEnabled) return;        
        switch(langSelType) {
            case LangSelectorType.mono:
                mcLangFlags.getChildByName<MovieClip>("mcFlagOver").visible = false;
                // Toggle between the original and English. If the current language differs from
                // the original, switch back and show the EN flag; otherwise, if it is not English,
                // switch to English and show the original's flag. The counter tests mean the
                // English request fires only after the first-visit non_en request, and the return
                // request only after that.
                if(Localizations.Instance.currentLanguage != Localizations.Instance.mcLanguage) {
                    if (languageEventsCounter==2)
                    {
                        StartCoroutine(LaunchLangEvent(zerogravity_return_to_original_language));
                        languageEventsCounter++;
                    }
                    Localizations.Instance.changeLanguage(Localizations.Instance.mcLanguage);
                    mcLangFlags.gotoAndStop("EN");                    
                }
                else if(Localizations.Instance.currentLanguage != "en") {
                    if (languageEventsCounter==1)
                    {
                        StartCoroutine(LaunchLangEvent(zerogravity_click_en_flag));
                        languageEventsCounter++;
                    }
                    Localizations.Instance.changeLanguage("en");
                    mcLangFlags.gotoAndStop(Localizations.Instance.mcLanguage.ToUpper());                    
                }
                Debug.Log("@@@@@@@@@@@@@@@@@ Language changed in " + Localizations.Instance.currentLanguage);                
                break;
            case LangSelectorType.menu:                                            
                // An open menu rests on the stop label, so a click there plays the close part and
                // parks it on end; any other position shows the menu and plays the open part from
                // frame 1, parking it on stop.
                if(mcFlagMenuAnim.currentLabel == "stop") {
                    mcFlagMenuAnim.gotoAndPlay("stop");
                    mcFlagMenuAnim.addFrameScript("end", delegate (CEvent n) {
                        mcFlagMenuAnim.gotoAndStop("end");
                    });
                }
                else {
                    mcFlagMenuAnim.visible = true;
                    mcFlagMenuAnim.gotoAndPlay(1);
                    mcFlagMenuAnim.addFrameScript("stop", delegate (CEvent n) {
                        mcFlagMenuAnim.gotoAndStop("stop");
                    });
                }
                break;
            case LangSelectorType.popup:                            
                mcFlagPopup.visible = true;
                disableInputForLang = true;
                break;                        
        }
    }
	#endregion
    // sets the current level identifier for the logic
    public void SetLevelID()
    {
        // -1 when the loaded scene is not in LevelNames.
        levelID = Array.IndexOf(LevelNames, Application.loadedLevelName);
    }

    private IEnumerator DeferTutorialDone()
    {
        // Waits until the end of the current frame, then pops the top popup only if it is still a
        // tutorial one; if another popup was pushed meanwhile, nothing is removed.
        yield return new WaitForEndOfFrame();

        if (popups.Count > 0 && IsAPopupTutorial(popups.Last.Value))
            RemovePopup();
    }

    // when the tutorial is done this method is called, popup hide and interface unlocked
    private void TutorialDone()
    {
        StartCoroutine(DeferTutorialDone());
    }

    #region startpage custom methods
    // start interface
    private void StartInterface()
    {
        // The constructor loads saved progress from PlayerPrefs, which OnStartEnter needs for the
        // continue button and the score display.
        playerData = new PlayerPersistentData();

        // scene managers
        gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<ZG_GameManager>();
        offgameSoundsManager = GameObject.FindGameObjectWithTag("Interface").GetComponent<ZG_OffgameSoundsManager>();
        localizationUtils = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<LocalizationUtils>();
        Localizations.Instance.initialize();
        // Registers this object and the localization helper's object as language-change listeners.
        Localizations.Instance.listeners.Add(gameObject);
        Localizations.Instance.listeners.Add(localizationUtils.gameObject);

        Debug.Log("START INTERFACE" + playerData.GetCurrentLevel() + "soundsma" + gameManager);
        MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
        stage = MovieClipOverlayCameraBehaviour.instance.stage;

        // fsm
        DALTETEC.Core.FSM.Object<FSMObject, int>.Function nothing = delegate(FSMObject self, float time) { };
        fsmObject.AddState(Void, nothing, nothing, nothing);
        fsmObject.AddState(Loading, OnLoadingEnter, OnLoadingExec, OnLoadingExit);
        fsmObject.AddState(StartPage, OnStartEnter, OnStartExec, OnStartExit);
        fsmObject.AddState(IngamePage, OnIngameEnter, OnIngameExec, OnIngameExit);
        fsmObject.AddState(RewardPage, OnRewardEnter, OnRewardExec, OnRewardExit);

        fsmObject.AddState(NegRewardPage, OnNegRewardEnter, OnNegRewardExec, OnNegRewardExit);
        fsmObject.AddState(FinalRewardPage, OnFinalRewardEnter, OnFinalRewardExec, OnFinalRewardExit);

        // Setting Void first makes the StartPage assignment a change from Void, so OnStartEnter
        // runs and builds the start page.
        State = Void;
        State = StartPage;
    }

    // starts the level index
    private void StartLevel(StartLevelMessage msg)
    {
        // OnLoadingEnter and LoadLevel read this message. OnLoadingExit sets it to null, so it
        // must not be read after the state leaves Loading.
        startLevelMsg = msg;
        State = Loading;
    }

    private void GoToOffgame()
    {
        StartCoroutine(ReturnToOffgame("empty_scene"));
    }
   
   // Coroutine to load empty scene for transitioning 
    private IEnumerator ReturnToOffgame(string name)
    {
        // Switching to Void first runs the current state's exit handler, taking its clips off the
        // stage before the scene changes.
        State = Void;
        Debug.Log("ReturnToOffgame " + name);
        while (!Application.CanStreamedLevelBeLoaded(name))
        {
            yield return new WaitForEndOfFrame();
        }
       
        Debug.Log("LoadLevelAsync " + name);
        // Moves the grandparent of the GameManagers-tagged object to the scene root before the
        // load starts.
        GameObject.FindGameObjectWithTag("GameManagers").transform.parent.parent = null;
        AsyncOperation asyncOp = Application.LoadLevelAsync(name);

        while (!asyncOp.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForEndOfFrame();
        // One more frame after the load completes, then the success or failure page is chosen.
        GoToReward ();
    }

    private void GoToStartPage()
    {
        StartCoroutine(ReturnToStartPage("empty_scene"));
    }

    private IEnumerator ReturnToStartPage(string name)
    {
        // Same sequence as ReturnToOffgame, but it ends on the start page instead of a reward
        // page.
        State = Void;
        Debug.Log("ReturnToOffgame " + name);
        while (!Application.CanStreamedLevelBeLoaded(name))
        {
            yield return new WaitForEndOfFrame();
        }

        Debug.Log("LoadLevelAsync " + name);
        GameObject.FindGameObjectWithTag("GameManagers").transform.parent.parent = null;
        AsyncOperation asyncOp = Application.LoadLevelAsync(name);

        while (!asyncOp.isDone)
        {
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForEndOfFrame();
        State = StartPage;
    }

    

    private void GoToReward()
    {
        // Timeout and NoEnergy count as a failed run and lead to the try-again page; any other
        // type counts as success. When called from ReturnToOffgame the state is already Void, so
        // only the game-over type decides.
        bool failed = (gameManager.GameOverType == ZG_GameManager.GameOverTypes.Timeout || gameManager.GameOverType == ZG_GameManager.GameOverTypes.NoEnergy);
        if (failed && State != StartPage)
        {
            State = NegRewardPage; 
        }
        else {
            State = RewardPage;
        }
    }

    // forces a level end (terminal combination)
    private void GoToRewardCheat(int page)
    {
        // 1 opens the success page, 2 the failure page, 3 the final page; any other value leaves
        // the state as it is. The keypad keys in OnIngameExec send these values.
        switch(page){
            case 1:
                State = RewardPage;
                break;
            case 2:
                State = NegRewardPage;
                break;
            case 3:
                State = FinalRewardPage;
                break;
        }
    }
    #endregion

    #region ingame custom methods
    private void OnPause()
    {
        // Stops the in-play animations: flyers, the bomb glow when the icon is on frame 1, the
        // side-mission point animation and the reach-teleport message.
        if (btPause != null)
        {
            btPause.visible = false;
            btPlay.visible = true;
        }

        // ingame extra
        PauseFlyiers();

        if (IngamePage == State)
        {
            // The paused popup is added only when no popup is open or the top one is a tutorial,
            // so pausing over the quit popup does not stack another popup.
            if (popups.Count == 0 || IsAPopupTutorial(popups.Last.Value))
                ShowPopup("paused");
        }

        if (mcIngame.getChildByName<MovieClip>("mcSpecialWeaponIco").currentFrame == 1)
        {
            mcIngame.getChildByName<MovieClip>("mcSpecialWeaponIco").getChildByName<MovieClip>("mcGlowGravityAnim").stop();
        }

        mcSideMission.getChildByName<MovieClip>("mcCheck").getChildByName<MovieClip>("mcPointAnim").stop();

        // Visibility is saved before hiding so OnResume can restore it.
        reachTeleportWasVisible = mcReachTeleport.visible;
        mcReachTeleport.stop();
        mcReachTeleport.visible = false;

        // side mission?
        if (btStartGame.visible)
        {
            // Hiding the prompt through SetTfClickToStartVisibility also clears interfaceIsPaused
            // and shows the crosshair. The flag lets OnResume bring the prompt back.
            sideMissionVisible = true;
            SetTfClickToStartVisibility(false);
        }
    }

    private void OnResume()
    {
        if (btPause != null)
        {
            btPause.visible = true;
            btPlay.visible = false;
        }

        // ingame extra
        UnpauseFlyiers();
        mcReachTeleport.visible = reachTeleportWasVisible;

        // A message stopped before its last frame resumes and hides itself on reaching the last
        // frame; one already at the end is simply hidden.
        if (mcReachTeleport.currentFrame != mcReachTeleport.totalFrames)
        {
            mcReachTeleport.play();
            mcReachTeleport.addFrameScript(mcReachTeleport.totalFrames, delegate (CEvent n)
            {
                mcReachTeleport.visible = false;
            });
        }
        else
        {
            mcReachTeleport.visible = false;
        }

        if (mcIngame.getChildByName<MovieClip>("mcSpecialWeaponIco").currentFrame == 1)
        {
            mcIngame.getChildByName<MovieClip>("mcSpecialWeaponIco").getChildByName<MovieClip>("mcGlowGravityAnim").play();
        }

        mcSideMission.getChildByName<MovieClip>("mcCheck").getChildByName<MovieClip>("mcPointAnim").play();

        // side mission?
        SetTfClickToStartVisibility(sideMissionVisible);
        // Cleared so a later pause without the prompt does not bring it back.
        sideMissionVisible = false;
    }

    private void SetHelpButton(MovieClip mc, string text)
    {
        var mcRight = mc.getChildByName<MovieClip>("mcRight");
        var mcCenter = mc.getChildByName<MovieClip>("mcCenter");
        var mcLeft = mc.getChildByName<MovieClip>("mcLeft");
        var tfLabel = mc.getChildByName<TextField>("tfLabel");

        // The width comes from the string LocalizedText exposes as BaseText for the key, measured
        // glyph by glyph as charWidth plus the format's letter spacing.
        var localizedText = new LocalizedText(tfLabel, text);

        var str = localizedText.BaseText;

        var leftMult = 0.5f;

        int margin = 6;
        float spacing = tfLabel.textFormat.letterSpacing;

        // Calculate width of text in TMP flash container
        float textWidth = 0;
        for (int i = 0; i < str.Length; i++)
        {
            textWidth += tfLabel.getGlyph(str[i]).charWidth + spacing;
        }

        // Adds a 6 px margin and 10 px more, so a 60 px text gives 76.
        int width = (int)(textWidth + margin + 10);

        float flashWidth = width;

        flashWidth = Mathf.RoundToInt(flashWidth);

        mcCenter.scaleX = 1;
        // scaleX is reset to 1 first so the width read below reflects the new scale. The centre
        // span is the width less half of each end cap (leftMult 0.5 on both sides), halved: with a
        // 10 px left cap, (76 - 10) * 0.5 = 33.
        mcCenter.scaleX = (flashWidth - (mcLeft.width * leftMult * 2)) * 0.5f;
        // The right cap starts at the centre's right edge and the left cap ends at its left edge,
        // moved 1 px inward so the pieces overlap.
        mcRight.x = mcCenter.x + mcCenter.width * 0.5f;
        mcLeft.x = mcCenter.x - (mcCenter.width * 0.5f + mcLeft.width) + 1;   // 1 px overlap for flash artifacts
        // The label starts half a cap width in from the left cap's x and spans the full computed
        // width.
        tfLabel.x = mcLeft.x + mcLeft.width * leftMult;
        tfLabel.width = width;
    }

    private void UpdateScore(int score)
    {
        // Ignored until the HUD score field exists.
        if (tfScore != null)
            tfScore.text = score.ToString();
    }

    private void OnFinished()
    {
        // With levelFinished set, a side-mission result that has been shown also fades out in
        // OnIngameExec.
        levelFinished = true;
        StartHudFade();
    }

    private void OnBombCollected()
    {
        // Shows the bomb reminder at the top centre. Icon frame 1 is the frame the countdown in
        // OnIngameExec requires, and the countdown restarts at 20 s.
        CreateFlyier(new FlyiersOptions(FlyiersOptions.FlyierType.Blast, "{help4}", (int)(Screen.width * 0.5f), 0));
        mcBombIcon.gotoAndStop(1);

        // reset timer
        bombFlyierTimer = bombFlyierTime;
    }

    private void OnBombDropped()
    {
        // Icon back to frame 2. The timer is set to 1 s, but the countdown in OnIngameExec only
        // runs while the icon is on frame 1.
        mcBombIcon.gotoAndStop(2);

        // set expire time to a fast one
        bombFlyierTimer = 1.0f;
    }

    public void SetState(int state)
    {
        State = state;
    }
    #endregion

    #region fade custom methods
    // does a black fade (ingame -> offgame)
    private void BlackFadeIn()
    {
        // Each call builds its own fade clip from the utility SWF and stretches it to the screen
        // by dividing screen size by clip size. It plays from fadein and removes itself when it
        // reaches the fadeout label; BlackFadeOut does the mirror.
        Debug.Log("FADE IN");
        var blackFade = new MovieClip("Flash/Utils.swf:mcBlackFadeClass");
        stage.addChild(blackFade);
        blackFade.scaleX = Screen.width / blackFade.width;
        blackFade.scaleY = Screen.height / blackFade.height;
        blackFade.gotoAndPlay("fadein");
        blackFade.addFrameScript("fadeout", delegate(CEvent n)
        {
            blackFade.stop();
            stage.removeChild(blackFade);
        });
    }

    // does a black fade (offgame -> ingame)
    private void BlackFadeOut()
    {
        Debug.Log("FADE OUT");
        var blackFade = new MovieClip("Flash/Utils.swf:mcBlackFadeClass");
        stage.addChild(blackFade);
        blackFade.scaleX = Screen.width / blackFade.width;
        blackFade.scaleY = Screen.height / blackFade.height;
        blackFade.gotoAndPlay("fadeout");
        blackFade.addFrameScript("fadein", delegate(CEvent n)
        {
            blackFade.stop();
            stage.removeChild(blackFade);
        });
    }
    #endregion
    #region offgame custom methods

    // initializes logo and other options
    public void InitOffgame(string offgameLabel) {
        // Creates a new offgame clip on each call and adds it on top of the stage; exit handlers
        // remove mcOffgame. The popup child is parked on offgameLabel (loading, help, reward,
        // negreward or finalreward), which decides which children callers can then find.
        mcOffgame = new MovieClip(SWFPath + "mcOffgameClass");
        stage.addChild(mcOffgame);

        mcPopupOffgame = mcOffgame.getChildByName<MovieClip>("mcPopupOffgame");
        mcPopupOffgame.gotoAndStop(offgameLabel);
        // Also re-points the shared sound and help button fields and btMenu at this clip.
        InitNavBarButtons(mcOffgame);
        btMenu = mcOffgame.getChildByName<MovieClip>("btMenu");
        SetupOffgameButton(btMenu);
        mcNorronorLogo = mcOffgame.getChildByName<MovieClip>("mcNorronorLogo");
        // Prevents a second click listener on the logo clip.
        if (!mcNorronorLogo.hasEventListener(MouseEvent.CLICK))
            mcNorronorLogo.addEventListener(MouseEvent.CLICK, OnOffgameBtnsClick);
    }

    // sets up the events for a multistate button
    public void SetupOffgameButton(MovieClip mc, string txt = "")
    {
        mc.gotoAndStop("up");

        // in some cases the button may be already added, this check is to prevent doing it more than once
        if (!mc.hasEventListener(MouseEvent.MOUSE_DOWN))
            mc.addEventListener(MouseEvent.MOUSE_DOWN, OnOffgameBtnsClick);
        if (!mc.hasEventListener(MouseEvent.MOUSE_ENTER))
            mc.addEventListener(MouseEvent.MOUSE_ENTER, OnOffgameBtnsEnter);
        if (!mc.hasEventListener(MouseEvent.MOUSE_LEAVE))
            mc.addEventListener(MouseEvent.MOUSE_LEAVE, OnOffgameBtnsLeave);
    }

    /// <summary>
    /// These four localized-button callbacks have empty bodies: enter, leave, press and release do
    /// nothing here.
    /// </summary>
    public void OnTranslationBtnsEnter(LocalizedButton bt)
    {
    }

    public void OnTranslationBtnsLeave(LocalizedButton bt)
    {
    }

    public void OnTranslationBtnsPressed(LocalizedButton bt)
    {
    }

    public void OnTranslationBtnsRelease(LocalizedButton bt)
    {
    }

    // multistate button events
    public void OnOffgameBtnsClick(CEvent evt)
    {
        // sorry but the higscore button presses style was set to press on release
        if (!inputEnabled && (evt.currentTarget as MovieClip).name == "btHighscore")
            (evt.currentTarget as MovieClip).gotoAndStop("up");

        if (!inputEnabled) return;

        // SetupOffgameButton registers this handler for MOUSE_DOWN, and InitOffgame and
        // OnStartEnter register it for CLICK on the logo, so these actions run on press or click
        // rather than release.
        MovieClip mc = evt.currentTarget as MovieClip;
        mc.gotoAndStop("dn");
        offgameSoundsManager.SendMessage("PlayClick");
        switch (mc.name)
        {
           
            // like on facebook
            case "btLikeFb":
                Debug.Log("TODO LIKE ON FACEBOOK");
                break;
            // menu
            case "btMenu":
                GoToStartPage();
                if(btHelp != null)
                	btHelp.visible = true;
                break;
            case "mcNorronorLogo":
            case "mcNorronor":
                // A new browser window opens through the hosting page's JavaScript only outside
                // play, but the logo request coroutine starts in every state.
                if (State != IngamePage)
                    Application.ExternalEval("window.open('http://www.gameportal.example','_blank')");
                StartCoroutine(LaunchLangEvent (zerogravity_norronorlogo_button));
                break;
            case "btHighscore":
                // Asks the managers to show high scores, passing a HighscoreData built from 0 and
                // an empty string.
                GameObject.FindGameObjectWithTag("GameManagers").SendMessage("ShowHighscores", new NorronorAPIManager.HighscoreData(0, string.Empty));
                break;
        }
    }

    public void OnOffgameBtnsEnter(CEvent evt)
    {
        if (!inputEnabled) return;

        MovieClip mc = evt.currentTarget as MovieClip;
        mc.gotoAndStop("ov");
    }

    public void OnOffgameBtnsLeave(CEvent evt)
    {
        if (!inputEnabled) return;

        MovieClip mc = evt.currentTarget as MovieClip;
        mc.gotoAndStop("up");
    }

    public void SetSmallButtonChildrenState(MovieClip mc, string stateLabel)
    {
        // Moves the button and its three small-button parts to the same state label so the pieces
        // stay in step.
        mc.gotoAndStop(stateLabel);
        mc.getChildByName<MovieClip>("mcButtonSmallRightUp").gotoAndStop(stateLabel);
        mc.getChildByName<MovieClip>("mcButtonSmallLeftUp").gotoAndStop(stateLabel);
        mc.getChildByName<MovieClip>("mcButtonSmallFillUp").gotoAndStop(stateLabel);
    }
    #endregion

    #region loading custom methods

    // loads a level using unity's asyncronous method
    private IEnumerator LoadLevel(string name)
    {
        SetLoadingTexts();
        // Streaming phase fills 0-10%: stream progress runs 0 to 1, so 0.42 shows 4% and bar frame
        // 4.
        while (!Application.CanStreamedLevelBeLoaded(name))
        {
            var streamPerc = Application.GetStreamProgressForLevel(name);
            if (tfLoading != null)
                tfLoading.text = Mathf.RoundToInt(streamPerc * 10f).ToString() + "%";
            if (mcLoadingBar != null)
                mcLoadingBar.gotoAndStop(Mathf.RoundToInt(streamPerc * 10f));
            yield return new WaitForEndOfFrame();
        }
        SetLoadingTexts();
        // The parent is told before the load starts.
        transform.parent.SendMessage("OnLoadNewLevel");
        AsyncOperation asyncOp = Application.LoadLevelAsync(name);

        // Load phase fills 10-100% as 10 plus progress times 90, so progress 0.5 shows 55% and bar
        // frame 55.
        while (!asyncOp.isDone)
        {
            if (tfLoading != null)
                tfLoading.text = (10 + Mathf.RoundToInt(asyncOp.progress * 90f)).ToString() + "%";
            if (mcLoadingBar != null)
                 mcLoadingBar.gotoAndStop(10 + Mathf.RoundToInt(asyncOp.progress * 90f));
            yield return new WaitForEndOfFrame();
        }
        SetLoadingTexts();
        yield return new WaitForEndOfFrame();
        SetLoadingTexts();
        tfLoading.text = "100%";
        // broadcast managers no need, the managers are listening to gameObjects messages
        GameObject.FindGameObjectWithTag("GameManagers").SendMessage("OnLevelStarted_Managers", startLevelMsg);
        // goToStartPage is read before the state changes, because leaving Loading sets
        // startLevelMsg to null.
        if (startLevelMsg.goToStartPage)
        {
            GoToStartPage();
        }
        else
        {
            State = IngamePage;
        }
    }

    private void SetLoadingTexts() {
        // mcPopupOffgame must be the loading popup built in OnLoadingEnter for this field to
        // exist.
        localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfLoadingLabel"), "{loading}");
    }
    #endregion

    #region fsm and states methods
    // loading fsm state
    private void OnLoadingEnter(FSMObject self, float time)
    {
        MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
        stage = MovieClipOverlayCameraBehaviour.instance.stage;
        // Builds a loading screen that shows only the loading popup: nav buttons and menu hidden,
        // bar on frame 1 and text at 0 %.
        InitOffgame("loading");

        HideNavBarButtons(mcOffgame);
        btMenu.visible = false;

        SetLoadingTexts();

        mcLoadingBar = mcPopupOffgame.getChildByName<MovieClip>("mcLoading");
        if (mcLoadingBar != null)
            mcLoadingBar.gotoAndStop(1);
        tfLoading = mcPopupOffgame.getChildByName<TextField>("tfLoading");
        if (tfLoading != null)
            tfLoading.text = "0 %";
        // levelIndex must be a valid LevelNames index, 0 to 6.
        StartCoroutine(LoadLevel(LevelNames[startLevelMsg.levelIndex]));
    }

    private void OnLoadingExec(FSMObject self, float time)
    {
    }

    private void OnLoadingExit(FSMObject self, float time)
    {
        stage.removeChild(mcOffgame);
        // Clears the message after the loading clip is removed.
        startLevelMsg = null;
    }

    // start page fsm state
    private void OnStartEnter(FSMObject self, float time)
    {
        Debug.Log("STARTPAGE enter");
        Screen.showCursor = true;
        offgameSoundsManager.SendMessage("PlayMusic");

        MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
        stage = MovieClipOverlayCameraBehaviour.instance.stage;

        // interface
        mcStartpage = new MovieClip(SWFPath + "mcStartpageUIanimClass");
        mcStartpageAnim = new MovieClip("Flash/zero_gravity_sp_animation.swf:mcStartpageAnimationClass");
        // After the first visit both intro animations jump to end. On the first visit they play
        // from start, and the background animation parks at end and drops its frame script so it
        // runs once.
        if (!firstTimeInStartPage)
        {
            mcStartpage.gotoAndStop("end");
            mcStartpageAnim.gotoAndStop("end");   
        }
        else
        {
            mcStartpage.gotoAndPlay("start");
            mcStartpageAnim.gotoAndPlay("start");
            mcStartpageAnim.addFrameScript("end", delegate (CEvent n) {
                mcStartpageAnim.gotoAndStop("end");
                mcStartpageAnim.addFrameScript("end", null);
            });
        }
        // The animation is added before the UI so the UI draws above it.
        stage.addChild(mcStartpageAnim);
        stage.addChild(mcStartpage);
        // Must follow mcStartpage's creation; it also clears firstTimeInStartPage, which this
        // method has already read.
        InitMultilinguageInterface();
        var mcMenuButtons = mcStartpage.getChildByName<MovieClip>("mcMenuButtons");
        mcSPUIelements = mcStartpage.getChildByName<MovieClip>("mcSPUIelements");
        btHighscore = mcSPUIelements.getChildByName<MovieClip>("btHighscore");
        btPlaySP = mcMenuButtons.getChildByName<MovieClip>("btPlaySP");
        btContinueSP = mcMenuButtons.getChildByName<MovieClip>("btContinueSP");
        btMoreGames = mcMenuButtons.getChildByName<MovieClip>("btMoreGames");
        btMoreGames.mouseChildrenEnabled = true;

        localizationUtils.AddTranslationButton(btPlaySP, "{sp_play}", OnBtPlaySPRelease, LocalizedButton.Alignment.center, true);
        localizationUtils.AddTranslationButton(btMoreGames, "{moregames}", OnBtMoreGamesRelease, LocalizedButton.Alignment.center, true);
        localizationUtils.AddTranslationButton(btContinueSP, "{sp_continue}", OnBtContinueSPRelease, LocalizedButton.Alignment.center, true);

        // Continue appears only once at least one level has been passed.
        btContinueSP.visible = playerData.GetCurrentLevel() >= 1;

        // The erase-progress popup is created once and reused; each visit adds it to the stage
        // again after OnStartExit removed it.
        if (mcSPPopup == null)
            mcSPPopup = new MovieClip(SWFPath + "mcSPPopupClass");
        mcSPPopup.x = Screen.width * 0.5f;
        mcSPPopup.y = Screen.height * 0.5f;
        mcSPPopup.gotoAndStop("quit");
        mcSPPopup.visible = false;
        localizationUtils.AddTranslationText(mcSPPopup.getChildByName<TextField>("tfPopup"), "{erase_data}");
        SetupButton(mcSPPopup.getChildByName<MovieClip>("btYes"));
        SetupButton(mcSPPopup.getChildByName<MovieClip>("btNo"));
        stage.addChild(mcSPPopup);
        mcNorronorLogo = mcSPUIelements.getChildByName<MovieClip>("mcNorronor");

        if (!mcNorronorLogo.hasEventListener(MouseEvent.CLICK))
            mcNorronorLogo.addEventListener(MouseEvent.CLICK, OnOffgameBtnsClick);

        SetupOffgameButton(btHighscore);
        // A hidden offgame clip on its help frame serves as the help screen opened by btHelp.
        // InitOffgame also replaces the btMenu and logo references with that clip's own.
        InitOffgame("help");
        localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelp1"), "{help1}");
        localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelp2"), "{help2}");
        localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<TextField>("tfHelp4"), "{help4}");
        localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<MovieClip>("mcSpaceBar").getChildByName<TextField>("tfLabel"), "{spacebar}");
        SetHelpButton(mcPopupOffgame.getChildByName<MovieClip>("mcSpaceBar"), "{spacebar}");
        mcOffgame.visible = false;
        btBack = mcPopupOffgame.getChildByName<MovieClip>("btBack");
        localizationUtils.AddTranslationButton(btBack, "{back}", OnStartPageBtBackRelease, LocalizedButton.Alignment.left, false);
        btMenu.visible = false;
        mcPopupOffgame.getChildByName<MovieClip>("btHelpLeft").visible = false;
        mcPopupOffgame.getChildByName<MovieClip>("btHelpRight").visible = false;
        // The nav button fields are taken last from the start page UI, so they point at the
        // visible bar rather than the hidden help screen's.
        InitNavBarButtons(mcSPUIelements);

        // show correct score
        gameManager.Score = playerData.GetTotalScore();
    }

    private void OnStartExec(FSMObject self, float time)
    {
        MultilanguageExec();
    }

    private void OnStartExit(FSMObject self, float time)
    {
        // Removes this page's button listeners, then takes its four stage clips off. The
        // popup-selector block is cleared so the next visit starts unblocked.
        RemoveAllEventFromButton(btPlaySP);
        RemoveAllEventFromButton(btContinueSP);
        RemoveAllEventFromButton(btBack);
        RemoveAllEventFromButton(btMoreGames);
        stage.removeChild(mcStartpage);
        stage.removeChild(mcStartpageAnim);
        stage.removeChild(mcOffgame);
        stage.removeChild(mcSPPopup);
        disableInputForLang = false;
    }

    private void OnBtPlaySPRelease(CEvent evt)
    {
        if (!inputEnabled) return;

        ButtonCommonOperations();

        // With saved progress, confirmation goes through the erase popup, whose yes and no are
        // handled in OnBtnsClick. Otherwise progress is reset and saved, then play starts directly
        // if the first level's scene is already loaded, or level 0 is loaded through StartLevel
        // with goToStartPage false.
        if (btContinueSP.visible)
        {
            mcSPPopup.visible = true;
        }
        else
        {
            // set player data to fresh start
            playerData.Reset();
            playerData.Save();
            gameManager.Score = 0;

            if (Application.loadedLevelName == LevelNames[0])
            {
                State = IngamePage;
                gameManager.SendMessage("NewSession");
            }
            else
            {
                gameObject.SendMessage("StartLevel", new StartLevelMessage(playerData.GetCurrentLevel(), false));
            }
        }
    }

    private void OnBtContinueSPRelease(CEvent evt)
    {
        if (!inputEnabled) return;

        ButtonCommonOperations();

        // Resumes at the saved level index through the loading state.
        gameObject.SendMessage("StartLevel", new StartLevelMessage(playerData.GetCurrentLevel(), false));
    }

    private void OnBtMoreGamesRelease(CEvent evt)
    {
        if (!inputEnabled) return;

        ButtonCommonOperations();
        Application.ExternalEval("window.open('http://www.gameportal.example','_blank')");
        StartCoroutine(LaunchLangEvent (zerogravity_moregames_button));
    }

	private void OnStartPageBtBackRelease(CEvent evt)
    {
        if (!inputEnabled) return;

        ButtonCommonOperations();

        // Hides the help screen and points the nav button fields back at the start page UI.
        mcOffgame.visible = false;
        InitNavBarButtons(mcSPUIelements);
        if(btHelp != null)
            btHelp.visible = true;
    }
    // reward fsm state, player pressed teleport
    private void OnRewardEnter(FSMObject self, float time)
    {
        // Sends a FadeIn StartFade message to the Interface-tagged object.
        GameObject.FindGameObjectWithTag("Interface").SendMessage("StartFade", new UIFader.FadeMessage(UIFader.FadeType.FadeIn, 0f));

       MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
        stage = MovieClipOverlayCameraBehaviour.instance.stage;
        Screen.showCursor = true;
        Debug.Log("ON REWARD ENTER");
        offgameSoundsManager.SendMessage("PlayMusic");
        // interface
        InitOffgame("reward");
        InitOffgameHelp();

        // rew anim
        mcRewAnimFlare = new MovieClip("Flash/zero_gravity_sp_animation.swf:mcRewAnimFlareClass");
        stage.addChild(mcRewAnimFlare);

        mcRewAnimFlare.x = Screen.width * 0.5f;
        mcRewAnimFlare.y = Screen.height * 0.5f;

        // The flare is display only: it takes no mouse events, so the buttons beneath stay
        // clickable.
        mcRewAnimFlare.mouseChildrenEnabled = false;
        mcRewAnimFlare.mouseEnabled = false;

        var mcRewAnim = mcPopupOffgame.getChildByName<MovieClip>("mcRewAnim");
        var mcRew = mcRewAnim.getChildByName<MovieClip>("mcRewData");
        mcRewAnim.gotoAndPlay(1);
        mcRewAnimFlare.gotoAndPlay(1);
        // Each end-frame script parks its clip on end and unregisters itself so it does not run
        // again.
        mcRewAnim.addFrameScript("end", delegate (CEvent n) {
            mcRewAnim.gotoAndStop("end");
            mcRewAnim.addFrameScript("end", null);
        });
        mcRewAnimFlare.addFrameScript("end", delegate (CEvent n) {
            mcRewAnimFlare.gotoAndStop("end");
            mcRewAnimFlare.addFrameScript("end", null);
        });
        tfLevelLabel = mcRewAnim.getChildByName<MovieClip>("mcLevelName").getChildByName<TextField>("tfLevelLabel");
        tfCurrentScore = mcRew.getChildByName<TextField>("tfCurrentScore");
        tfCurrentScoreLabel = mcRew.getChildByName<TextField>("tfCurrentScoreLabel");
        tfEnergyLabel = mcRew.getChildByName<TextField>("tfEnergyLabel");
        tfEnergyValue = mcRew.getChildByName<TextField>("tfEnergyValue");
        tfEnergyScore = mcRew.getChildByName<TextField>("tfEnergyScore");
        tfAccuracyLabel = mcRew.getChildByName<TextField>("tfAccuracyLabel");
        tfAccuracyValue = mcRew.getChildByName<TextField>("tfAccuracyValue");
        tfAccuracyScore = mcRew.getChildByName<TextField>("tfAccuracyScore");
        tfTotalScoreLabel = mcRewAnim.getChildByName<MovieClip>("mcTotalScore").getChildByName<TextField>("tfTotalScoreLabel");
        tfTotalScore = mcRewAnim.getChildByName<MovieClip>("mcTotalScore").getChildByName<TextField>("tfTotalScore");

        // The side-mission bonus is 5000 on success, else 0; check frame 1 shows success and frame
        // 2 failure.
        int sideMissionScore = sideMissionCompleted ? 5000 : 0;

        mcRew.getChildByName<MovieClip>("mcSideMissionCheck").gotoAndStop(sideMissionCompleted ? 1 : 2);
        localizationUtils.AddTranslationText(mcRew.getChildByName<TextField>("tfSideMissionLabel"), sideMissionCompleted ? "{side_mission_completed}" : "{side_mission_failed}");
        mcRew.getChildByName<TextField>("tfSideMissionScore").text = sideMissionScore.ToString();

        // The label uses the level before NextLevel below increments it: index 2 reads
        // {reward_level3_completed}.
        localizationUtils.AddTranslationText(tfLevelLabel, "{reward_level" + (playerData.GetCurrentLevel() + 1) + "_completed}");
        localizationUtils.AddTranslationText(tfCurrentScoreLabel, "{reward_current_score}");
        localizationUtils.AddTranslationText(tfEnergyLabel, "{reward_energy_left}");
        localizationUtils.AddTranslationText(tfAccuracyLabel, "{reward_accuracy}");
        localizationUtils.AddTranslationText(tfTotalScoreLabel, "{reward_total_score}");

        btContinue = mcPopupOffgame.getChildByName<MovieClip>("btRewardContinue");
        localizationUtils.AddTranslationButton(btContinue, "{sp_continue}", OnBtContinueRelease, LocalizedButton.Alignment.left, true);

        int currentScore = gameManager.Score;
        int energyLeft = (int)interfaceHealthValue;
        int energyScore = energyLeft * 10;
        int accuracyScore = gameManager.Accuracy * 10;

        // Total = run score + energy * 10 + accuracy * 10 + side bonus, e.g. 12000 + 80 * 10 + 65
        // * 10 + 5000 = 18450.
        int total = currentScore + energyScore + accuracyScore + sideMissionScore;

        tfCurrentScore.text = currentScore.ToString();
        tfAccuracyValue.text = gameManager.Accuracy + "%";
        tfAccuracyScore.text = accuracyScore.ToString();
        tfEnergyValue.text = energyLeft + "%";
        tfEnergyScore.text = energyScore.ToString();
        tfTotalScore.text = total.ToString();
        // The stored total is replaced, not added to, and the best score follows it when higher.
        playerData.SetTotalScore(total);

        // NextLevel advances the saved level. Reaching LevelsCount marks this as the last reward,
        // so continuing leads to the final page.
        lastReward = playerData.NextLevel();
        playerData.Save();
        // The manager's score becomes the saved total, so the next level carries it forward.
        gameManager.Score = playerData.GetTotalScore();
    }

    private void OnRewardExec(FSMObject self, float time)
    {
        // Space acts like the continue button: final page after the last level, otherwise the next
        // level through loading.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            if (lastReward)
            {
                State = FinalRewardPage;
            }
            else
            {
                gameObject.SendMessage("StartLevel", new StartLevelMessage(playerData.GetCurrentLevel(), false));
            }
        }
    }

    private void OnRewardExit(FSMObject self, float time)
    {
        // Removes the offgame clip, help overlay and flare; the two nulled fields tell OnBtnsClick
        // that no help overlay exists.
        mcOffgame.visible = false;
        stage.removeChild(mcOffgame);
        stage.removeChild(mcOffgameHelp);
        stage.removeChild(mcRewAnimFlare);
        mcRewAnimFlare = null;
        mcOffgameHelp = null;
        Debug.Log("ON REWARD EXIT");
    }

    private void OnBtContinueRelease(CEvent evt)
    {
        if (!inputEnabled) return;

        ButtonCommonOperations();
        // play next level
        if (lastReward)
        {
            State = FinalRewardPage;
        }
        else
        {
            gameObject.SendMessage("StartLevel", new StartLevelMessage(playerData.GetCurrentLevel(), false));
        }
    }
    // try again fsm state (when level fails)
    private void OnNegRewardEnter(FSMObject self, float time)
    {
        GameObject.FindGameObjectWithTag("Interface").SendMessage("StartFade", new UIFader.FadeMessage(UIFader.FadeType.FadeIn, 0f));

        MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
        stage = MovieClipOverlayCameraBehaviour.instance.stage;
        Screen.showCursor = true;
        Debug.Log("ON NEGATIVE REWARD ENTER");
        offgameSoundsManager.SendMessage("PlayMusic");

        // rew anim
        mcRewAnimFlare = new MovieClip("Flash/zero_gravity_sp_animation.swf:mcRewAnimFlareClass");
        stage.addChild(mcRewAnimFlare);
        mcRewAnimFlare.x = Screen.width * 0.5f;
        mcRewAnimFlare.y = Screen.height * 0.5f;

        mcRewAnimFlare.mouseChildrenEnabled = false;
        mcRewAnimFlare.mouseEnabled = false;

        // interface
        InitOffgame("negreward");
        InitOffgameHelp();
        var mcRewNegAnim = mcPopupOffgame.getChildByName<MovieClip>("mcRewNegAnim");
        mcRewNegAnim.gotoAndPlay("start");
        mcRewNegAnim.addFrameScript("end", delegate (CEvent n)
        {
            mcRewNegAnim.gotoAndStop("end");
            mcRewNegAnim.addFrameScript("end", null);
        });

        tfLevelLabel = mcRewNegAnim.getChildByName<MovieClip>("mcLevelName").getChildByName<TextField>("tfLevelLabel");
        tfTryAgainLabel = mcRewNegAnim.getChildByName<TextField>("tfTryAgainLabel");
        tfTotalScoreLabel = mcRewNegAnim.getChildByName<MovieClip>("mcTotalScore").getChildByName<TextField>("tfTotalScoreLabel");
        tfTotalScore = mcRewNegAnim.getChildByName<MovieClip>("mcTotalScore").getChildByName<TextField>("tfTotalScore");

        btTryAgain = mcPopupOffgame.getChildByName<MovieClip>("btTryAgain");
        localizationUtils.AddTranslationButton(btTryAgain, "{try_again}", OnBtTryAgainRelease, LocalizedButton.Alignment.left, true);
        localizationUtils.AddTranslationText(tfLevelLabel, "{ingame_race_lost}");
        localizationUtils.AddTranslationText(tfTotalScoreLabel, "{reward_total_score}");
        // Shows and stores the run's score, then resets the manager's score to the saved total, so
        // the failed run does not carry into the retry.
        tfTotalScore.text = gameManager.Score.ToString();
        submittedScore = gameManager.Score;
        gameManager.Score = playerData.GetTotalScore();
        isFirstRewardUpdate = true;
    }

    private void OnNegRewardExec(FSMObject self, float time)
    {
        if (isFirstRewardUpdate)
        {
            btTryAgain.visible = false;
            btMenu.visible = false;
            // The high score goes out once, on the first exec frame, together with hiding the
            // buttons.
            GameObject.FindGameObjectWithTag("GameManagers").SendMessage("SaveHighscore", submittedScore);

            // WORKAROUND to check the continue button visibility delay 3secs
            continueButtonsTimer = TimeManager.Instance.MasterSource.TotalTime;
            isFirstRewardUpdate = false;
        }

        // continueButtonsTimer of -1 means inactive. The retry button appears 3 s of master time
        // after the screen opens.
        if (continueButtonsTimer > 0 && TimeManager.Instance.MasterSource.TotalTime - continueButtonsTimer >= 3) // 3 secs
        {
            continueButtonsTimer = -1;
            btTryAgain.visible = true;
        }

        // Space retries only once the button is visible, the help overlay is closed and input is
        // enabled.
        if (Input.GetKeyDown(KeyCode.Space) && btTryAgain.visible && !mcOffgameHelp.visible && inputEnabled)
        {
            gameObject.SendMessage("StartLevel", new StartLevelMessage(playerData.GetCurrentLevel(), false));
        }
    }

    private void OnNegRewardExit(FSMObject self, float time)
    {
        mcOffgame.visible = false;
        stage.removeChild(mcOffgame);
        stage.removeChild(mcOffgameHelp);
        stage.removeChild(mcRewAnimFlare);
        mcRewAnimFlare = null;
        mcOffgameHelp = null;
        Debug.Log("ON REWARD EXIT");
        // Stops a pending delay so it cannot carry into the next visit.
        continueButtonsTimer = -1;
    }

    private void OnBtTryAgainRelease(CEvent evt)
    {
        if (!inputEnabled) return;

        ButtonCommonOperations();
        gameObject.SendMessage("StartLevel", new StartLevelMessage(playerData.GetCurrentLevel(), false));
    }

    // final reward fsm state (when player finishes all levels)
    private void OnFinalRewardEnter(FSMObject self, float time)
    {
        GameObject.FindGameObjectWithTag("Interface").SendMessage("StartFade", new UIFader.FadeMessage(UIFader.FadeType.FadeIn, 0f));

        MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
        stage = MovieClipOverlayCameraBehaviour.instance.stage;
        Screen.showCursor = true;
        Debug.Log("ON FINAL REWARD ENTER");
        // Stops the offgame music before the end-game sound starts.
        offgameSoundsManager.SendMessage("StopMusic");
        offgameSoundsManager.SendMessage("PlayEndGame");
        // rew anim
        mcRewAnimFlare = new MovieClip("Flash/zero_gravity_sp_animation.swf:mcRewAnimFlareClass");
        stage.addChild(mcRewAnimFlare);
        mcRewAnimFlare.x = Screen.width * 0.5f;
        mcRewAnimFlare.y = Screen.height * 0.5f;

        mcRewAnimFlare.mouseChildrenEnabled = false;
        mcRewAnimFlare.mouseEnabled = false;

        // interface
        InitOffgame("finalreward");
        InitOffgameHelp();
        var mcRewFinalAnim = mcPopupOffgame.getChildByName<MovieClip>("mcRewFinalAnim");
        mcRewFinalAnim.gotoAndPlay(1);

        mcRewFinalAnim.addFrameScript("end", delegate (CEvent n)
        {
           mcRewFinalAnim.gotoAndStop("end");
           mcRewFinalAnim.addFrameScript("end", null);
        });

        tfLevelLabel = mcRewFinalAnim.getChildByName<MovieClip>("mcLevelName").getChildByName<TextField>("tfLevelLabel");
        tfTotalScoreLabel = mcRewFinalAnim.getChildByName<MovieClip>("mcTotalScore").getChildByName<TextField>("tfTotalScoreLabel");
        tfTotalScore = mcRewFinalAnim.getChildByName<MovieClip>("mcTotalScore").getChildByName<TextField>("tfTotalScore");

        localizationUtils.AddTranslationText(tfLevelLabel, "{all_levels_completed}");
        localizationUtils.AddTranslationText(tfTotalScoreLabel, "{reward_total_score}");
        tfTotalScore.text = gameManager.Score.ToString();

        btPlayAgain = mcPopupOffgame.getChildByName<MovieClip>("btPlayAgain");
        localizationUtils.AddTranslationButton(btPlayAgain, "{play_again}", OnBtPlayAgainRelease, LocalizedButton.Alignment.left, true);

        // Progress is reset and saved as soon as the page opens, so the next start page offers
        // only play.
        playerData.Reset();
        playerData.Save();

        // Run score kept for the high-score submission on the first exec frame.
        submittedScore = gameManager.Score;
        isFirstRewardUpdate = true;

        // WORKAROUND to check the continue button visibility delay 3secs
        continueButtonsTimer = TimeManager.Instance.MasterSource.TotalTime;
    }

    private void OnFinalRewardExec(FSMObject self, float time)
    {
        if (isFirstRewardUpdate)
        {
            btPlayAgain.visible = false;
            btMenu.visible = false;
            GameObject.FindGameObjectWithTag("GameManagers").SendMessage("SaveHighscore", submittedScore);
            isFirstRewardUpdate = false;
        }

        // Same 3 s delay as the failure page, started in the enter handler here.
        if (continueButtonsTimer > 0 && TimeManager.Instance.MasterSource.TotalTime - continueButtonsTimer >= 3) // 3 secs
        {
            continueButtonsTimer = -1;
            btPlayAgain.visible = true;
        }

        if (Input.GetKeyDown(KeyCode.Space) && btPlayAgain.visible && !mcOffgameHelp.visible && inputEnabled)
        {
            // Space goes back to the start page through the empty scene.
            GoToStartPage();
        }
    }
    // just play again and reset data
    private void OnFinalRewardExit(FSMObject self, float time)
    {
        mcOffgame.visible = false;
        stage.removeChild(mcOffgame);
        stage.removeChild(mcOffgameHelp);
        stage.removeChild(mcRewAnimFlare);
        mcRewAnimFlare = null;
        mcOffgameHelp = null;
        // Stops the end-game jingle started on entry.
        offgameSoundsManager.SendMessage("StopJingleSource");
        continueButtonsTimer = -1;
    }

    private void OnBtPlayAgainRelease(CEvent evt)
    {
        if (!inputEnabled) return;

        ButtonCommonOperations();
        GoToStartPage();
    }

    // game fsm state
    private void OnIngameEnter(FSMObject self, float time)
    {
        MovieClipOverlayCameraBehaviour.overlayCameraName = "UICamera";
        stage = MovieClipOverlayCameraBehaviour.instance.stage;

        levelID = Array.IndexOf(LevelNames, Application.loadedLevelName);
        // The level scene must hold a Player-tagged object with WeaponsManager, VehicleTrackData
        // and HealthManager, and an IngameSounds-tagged sounds manager.
        player = GameObject.FindGameObjectWithTag("Player");
        weaponManager = player.GetComponent<WeaponsManager>();
        playerTrackData = player.GetComponent<VehicleTrackData>();
        playerHealthManager = player.GetComponent<HealthManager>();
        soundsManager = GameObject.FindGameObjectWithTag("IngameSounds").GetComponent<ZG_SoundsManager>();

        // ingame interface
        mcIngame = new MovieClip(SWFPath + "mcIngameClass");
        mcReachTeleport = new MovieClip(SWFPath + "mcSvolazSmallBigFadeClass");
        mcCrosshair = new MovieClip("Flash/zero_gravity_sp_animation.swf:mcCrosshairClass");
        stage.addChild(mcCrosshair);
        // Stage y grows downward while mouse y grows upward, hence Screen.height minus mouse y; on
        // a 600 px screen, mouse y 100 puts the crosshair at 500.
        mcCrosshair.x = Input.mousePosition.x;
        mcCrosshair.y = Screen.height - Input.mousePosition.y;

        InitNavBarButtons(mcIngame.getChildByName<MovieClip>("mcNavBarIngame"));

        offgameSoundsManager.SendMessage("StopMusic");
        soundsManager.SendMessage("PlayIngameMusic");
        soundsManager.SendMessage("PlayAmbientSounds");

        // flyiers
        flyiersList = new List<MovieClip>();

        // mcNorronorLogo
        mcNorronorLogo = mcIngame.getChildByName<MovieClip>("mcNorronorLogo");

        mcPopupTutorial = mcIngame.getChildByName<MovieClip>("mcPopupTutorial");
        mcPopupTutorial.visible = false;
        btPlayTutorial = mcPopupTutorial.getChildByName<MovieClip>("mcPopupTutorialIngame").getChildByName<MovieClip>("btPlayTutorial");
        SetupButton(btPlayTutorial);

        // score interface

        tfScoreLabel = mcIngame.getChildByName<MovieClip>("mcScore").getChildByName<TextField>("tfScoreLabel");
        localizationUtils.AddTranslationText(tfScoreLabel, "{hud_score}");
        tfScore = mcIngame.getChildByName<MovieClip>("mcScore").getChildByName<TextField>("tfScore");
        tfScore.text = gameManager.Score.ToString();

        // The HUD goes on the stage before the reach-teleport message so the message draws above
        // it.
        stage.addChild(mcIngame);
        stage.addChild(mcReachTeleport);
        mcReachTeleport.x = Screen.width * 0.5f;
        mcReachTeleport.y = Screen.height * 0.5f;
        localizationUtils.AddTranslationText(mcReachTeleport.getChildByName<MovieClip>("mcText").getChildByName<TextField>("tfLabel"), "{flyer_reach_teleport}");
        mcReachTeleport.gotoAndStop(1);
        mcReachTeleport.visible = false;

        // progress
        mcProgressBar = mcIngame.getChildByName<MovieClip>("mcProgressBar");
        mcPlayerCheck = mcProgressBar.getChildByName<MovieClip>("mcPlayerCheck");
        mcPlayerCheck.gotoAndStop(1);

        // popup
        InitIngamePopup();

        // buttons
        btPlay = mcIngame.getChildByName<MovieClip>("mcNavBarIngame").getChildByName<MovieClip>("btPlay");
        btPause = mcIngame.getChildByName<MovieClip>("mcNavBarIngame").getChildByName<MovieClip>("btPause");
        btQuit = mcIngame.getChildByName<MovieClip>("mcNavBarIngame").getChildByName<MovieClip>("btQuit");
        SetupButton(btPlay);
        SetupButton(btPause);
        SetupButton(btQuit);
        btQuitEnabled = true;
        btPlay.visible = false;

        gameManager.SendMessage("NewSession");

        // Only the first saved level opens the tutorial popup, which does not pause master time.
        if (playerData.GetCurrentLevel() == 0)
        {
            TutorialVisible = true;
            ShowPopup("tutorial");
        }

        btStartGame = mcIngame.getChildByName<MovieClip>("btStartGame");
        localizationUtils.AddTranslationText(mcIngame.getChildByName<TextField>("tfClicktoStartLabel"), "{side_mission" + (levelID + 1) + "}");
        localizationUtils.AddTranslationText(mcIngame.getChildByName<TextField>("tfSideMissionTitle"), "{side_mission_title}");
        mcIngame.getChildByName<TextField>("tfClicktoStartLabel").visible = false;
        localizationUtils.AddTranslationButton(btStartGame, "{click_to_start}", OnBtStartGameRelease, LocalizedButton.Alignment.center, true);
        // On the first level the side-mission prompt stays hidden until the tutorial's play button
        // reaches BtPlayTutorialPressed.
        SetTfClickToStartVisibility(!(playerData.GetCurrentLevel() == 0));

        Screen.showCursor = mcPopupTutorial.visible;
        mcCrosshair.visible = !Screen.showCursor;

        // mcLightJet
        mcLightJet = mcIngame.getChildByName<MovieClip>("mcLightJet");
        mcLightJet.visible = false;
        localizationUtils.AddTranslationText(mcIngame.getChildByName<MovieClip>("mcScore").getChildByName<TextField>("tfLevelLabel"), "{level" + (playerData.GetCurrentLevel() + 1) + "_name}");

        // load ui references
        mcBarHero = mcIngame.getChildByName<MovieClip>("mcBarHero");
        mcBarWeapon = mcIngame.getChildByName<MovieClip>("mcBarWeapon");

        mcEnergyYellowBar = mcBarHero.getChildByName<MovieClip>("mcEnergyYellowBar");
        mcEnergyRedBar = mcBarHero.getChildByName<MovieClip>("mcEnergyRedBar");
        mcIcoWeapon = mcBarWeapon.getChildByName<MovieClip>("mcIcoWeapon");
        mcAmmoBar = mcBarWeapon.getChildByName<MovieClip>("mcAmmoBar");
        mcBombIcon = mcIngame.getChildByName<MovieClip>("mcSpecialWeaponIco");

        // set initial state for interface
        mcBombIcon.gotoAndStop(2);
        mcBarWeapon.gotoAndStop("Default");
        mcCrosshair.gotoAndStop("Default");
        mcIcoWeapon.gotoAndStop("Default");
        mcEnergyYellowBar.gotoAndStop(100);
        mcEnergyRedBar.gotoAndStop(1);
        mcAmmoBar.gotoAndStop(100);

        // store variables
        crosshairDefaultColor = mcCrosshair.colorTransform;
        progress = playerTrackData.TrackPosition;
        mousePos = Input.mousePosition;


        var navbarIngame = mcIngame.getChildByName<MovieClip>("mcNavBarIngame");
        // Hovering the nav bar or either popup swaps the crosshair for the system cursor through
        // OnElementEnter and OnElementLeave.
        SetCursorEvents(navbarIngame);
        SetCursorEvents(mcPopupTutorial);
        SetCursorEvents(mcPopupIngame);

        mcSideMission = mcIngame.getChildByName<MovieClip>("mcSideMission");
        mcSideMission.getChildByName<MovieClip>("mcCheck").gotoAndStop(1);
        mcSideMission.getChildByName<MovieClip>("mcCheck").getChildByName<MovieClip>("mcDone").gotoAndStop(1);
        localizationUtils.AddTranslationText(mcSideMission.getChildByName<TextField>("tfSideMissionTitle"), "{side_mission_inprogress}");

        // Reward-page energy starts at 1 until OnSyncFakeToHealth copies the real value.
        interfaceHealthValue = 1;

        // level initial event
        LevelRoot.Instance.BroadcastMessage("OnIngameStarted");
        GameObject.FindGameObjectWithTag("Interface").SendMessage("StartFade", new UIFader.FadeMessage(UIFader.FadeType.FadeIn, 0.5f));

        // Seeds the last percentage so the first exec frame only reacts to a real change.
        trackPerc = (int)(gameManager.GetPlayerTrackPerc() * 100.0f);
        almostDoneMessageSent = false;
        reachTeleportMessageSent = false;
        halfProgressSent = false;

        // final mission
        levelFinished = false;
        // Resets the HUD and side-mission fade state left by the previous level.
        hudAlpha = 1;
        sideMissionAlpha = 1;
        sideMissionFadeTimer = -1;
        hudFading = false;
        energyAchievementSent = false;

        sideMissionCompleted = false;
        Screen.showCursor = true;

        // Ends with the system cursor on and the crosshair hidden, whatever the lines above set.
        mcCrosshair.visible = false;
    }

    // ingame fsm exec state
    private void OnIngameExec(FSMObject self, float time)
    {
        // cheats
        if (Input.GetKeyDown(KeyCode.Keypad7))
        {
            // Keypad 7, 8 and 9 send GoToRewardCheat 1, 2 and 3 by message: success, failure and
            // final pages.
            GameObject.FindGameObjectWithTag("Interface").SendMessage("GoToRewardCheat", 1);
        }
        if (Input.GetKeyDown(KeyCode.Keypad8))
        {
            GameObject.FindGameObjectWithTag("Interface").SendMessage("GoToRewardCheat", 2);
        }
        if (Input.GetKeyDown(KeyCode.Keypad9))
        {
            GameObject.FindGameObjectWithTag("Interface").SendMessage("GoToRewardCheat", 3);
        }

        // P toggles pause. When master time is paused it closes every popup except a tutorial one;
        // otherwise it opens the paused popup.
        if (Input.GetKeyDown(KeyCode.P))
            if (TimeManager.Instance.MasterSource.IsPaused)
                RemoveAllPopupsExceptTutorial();
            else
                ShowPopup("paused");
        
        // The crosshair only moves when the mouse has moved since the last frame.
        if (mousePos != Input.mousePosition)
        {
            mousePos = Input.mousePosition;
            mcCrosshair.x = mousePos.x;
            mcCrosshair.y = Screen.height - mousePos.y;
        }
        
        if (trackPerc != (int)(gameManager.GetPlayerTrackPerc() * 100.0f))
        {
            trackPerc = (int)(gameManager.GetPlayerTrackPerc() * 100.0f);
            mcPlayerCheck.gotoAndStop(trackPerc);
            // From the first whole percent the reach-teleport message shows once; its end-frame
            // script hides it and clears the saved visibility.
            if (!reachTeleportMessageSent && trackPerc >= 1 && !mcReachTeleport.visible)
            {
                mcReachTeleport.visible = true;
                mcReachTeleport.gotoAndPlay(1);
                mcReachTeleport.addFrameScript("end", delegate (CEvent n)
                {
                    mcReachTeleport.visible = false;
                    mcReachTeleport.gotoAndStop("end");
                    mcReachTeleport.addFrameScript("end", null);
                    reachTeleportWasVisible = false;
                });
                reachTeleportWasVisible = true;
                reachTeleportMessageSent = true;
            }
            // Half way shows a text flyer once, a little below the screen centre.
            if (!halfProgressSent && trackPerc >= 50)
            {
                halfProgressSent = true;
                CreateFlyier(new FlyiersOptions(FlyiersOptions.FlyierType.Text, "{flyer_half_way}", (int)(Screen.width * 0.5f), (int)(Screen.height * 0.55f)));
            }

            // At 95% the player kinematics get OnReachedTeleport once; the same flag stops further
            // bomb reminders.
            if (!almostDoneMessageSent && trackPerc >= 95)
            {
                almostDoneMessageSent = true;
                player.GetComponent<PlayerKinematics>().SendMessage("OnReachedTeleport");
            }
        }

        // ingame interface
        if (playerHealthManager.IsFakeBarMoving)
        {
            // The red bar trails the real health: its horizontal scale is the fake value over the
            // maximum, so 30 of 100 gives 0.3.
            mcEnergyRedBar.scaleX = playerHealthManager.FakeHealtValue / playerHealthManager.MaxHealthValue;
        }

        // bomb flyier
        if (bombFlyierTimer >= 0 && mcBombIcon.currentFrame == 1)
        {
            // Counts down on master time, so it stops while popups pause time. On expiry it
            // reloads 20 s and shows another reminder, unless the 95% mark has passed.
            bombFlyierTimer -= TimeManager.Instance.MasterSource.DeltaTime;
            if (bombFlyierTimer < 0 && !almostDoneMessageSent)
            {
                bombFlyierTimer = bombFlyierTime;
                CreateFlyier(new FlyiersOptions(FlyiersOptions.FlyierType.Blast, "{help4}", (int)(Screen.width * 0.5f), 0));
            }
        }

        // hud fade
        float totalTime = TimeManager.Instance.MasterSource.TotalTime;
        float delta = TimeManager.Instance.MasterSource.DeltaTime;

        // Each frame removes the frame's delta from the alpha, so the HUD fades out in about one
        // second.
        if (hudFading && hudAlpha > 0)
        {
            hudAlpha -= delta;
            SetHUDAlpha(hudAlpha);
        }
        // The side panel waits 1.5 s after its result was shown, then fades twice as fast as the
        // HUD, reaching zero in about half a second; it only fades after OnFinished.
        if (levelFinished && sideMissionFadeTimer > 0 && totalTime - sideMissionFadeTimer >= 1.5f && sideMissionAlpha > 0)
        {
            sideMissionAlpha -= delta * 2;
            SetSideMissionAlpha(sideMissionAlpha);
        }
    }

    // clean ingame stuff
    private void OnIngameExit(FSMObject self, float time)
    {
        // ingame extra
        if (flyiersList.Count > 0)
        {
            // Flyers still running are hidden and removed from the stage before the HUD itself,
            // then the list is emptied.
            foreach (MovieClip flyier in flyiersList)
            {
                flyier.visible = false;
                stage.removeChild(flyier);
            }
        }
        flyiersList.Clear();
        stage.removeChild(mcIngame);
        stage.removeChild(mcCrosshair);
        stage.removeChild(mcReachTeleport);

        // Level objects get OnExitGame and all in-game sound sources stop.
        LevelRoot.Instance.BroadcastMessage("OnExitGame");
        soundsManager.SendMessage("StopAllSources");
    }
    #endregion
    #region FinalMisssion
    public void ShowSideMissionResult(bool done)
    {
        // The stored result is what the reward page reads for the 5000 bonus. Success shows check
        // frame 1 and plays mcDone; failure shows frame 2 and plays mcFailed.
        sideMissionCompleted = done;
        var check = mcSideMission.getChildByName<MovieClip>("mcCheck");
        check.gotoAndStop(done ? 1 : 2);
        var mcMissionResult = check.getChildByName<MovieClip>(done ? "mcDone" : "mcFailed");
        localizationUtils.AddTranslationText(mcSideMission.getChildByName<TextField>("tfSideMissionTitle"), done ? "{side_mission_completed}" : "{side_mission_failed}");
        mcMissionResult.gotoAndPlay("start");
        mcMissionResult.addFrameScript("end", delegate (CEvent n)
        {
            mcMissionResult.gotoAndStop("end");
            mcMissionResult.addFrameScript("end", null);
        });

    }
    #endregion

    #region ingame Interface Methods

    // this methods take logo and audio references also starts animations, etc.
    public void InitNavBarButtons(MovieClip mc)
    {
                // Re-points the shared sound and help fields at the bar inside mc, so later
                // visibility changes affect only the last bar passed here. btSoundOn shows when
                // sounds are active, btSoundOff otherwise.
                btSoundOff = mc.getChildByName<MovieClip>("btSoundOff");
                btSoundOn = mc.getChildByName<MovieClip>("btSoundOn");
                btHelp = mc.getChildByName<MovieClip>("btHelp");
                SetupButton(btHelp);
                btHelpEnabled = true;
                SetupButton(btSoundOff);
                SetupButton(btSoundOn);
                btSoundOn.visible = SoundsManager.Instance.SoundsActive;
                btSoundOff.visible = !SoundsManager.Instance.SoundsActive;
    }

    public void HideNavBarButtons(MovieClip mc)
    {
        // Hides whichever three buttons the fields currently reference; the mc argument is not
        // read.
        btSoundOff.visible = btSoundOn.visible = btHelp.visible = false;
    }

    protected void SetTfClickToStartVisibility(bool v)
    {
        // Showing the side-mission prompt also marks the interface paused, shows the system cursor
        // and hides the crosshair; hiding it reverses all three.
        mcIngame.getChildByName<TextField>("tfSideMissionTitle").visible = v;
        mcIngame.getChildByName<TextField>("tfClicktoStartLabel").visible = v;
        btStartGame.visible = v;
        interfaceIsPaused = v;
        Screen.showCursor = v;
        mcCrosshair.visible = !Screen.showCursor;
    }

    public void InitIngamePopup()
    {
        // The popup's buttons live on different frames: yes and no are looked up on frame 1 and
        // the play button on frame 2, so the clip is moved to each frame before its children are
        // fetched.
        mcPopupIngame = mcIngame.getChildByName<MovieClip>("mcPopupIngame");
        btYes = mcPopupIngame.getChildByName<MovieClip>("btYes");
        btNo = mcPopupIngame.getChildByName<MovieClip>("btNo");

        mcPopupIngame.gotoAndStop(1);

        SetupButton(btYes);
        SetupButton(btNo);

        mcPopupIngame.gotoAndStop(2);
        btPlayPopup = mcPopupIngame.getChildByName<MovieClip>("btPlayPopup");
        SetupButton(btPlayPopup);
        mcPopupIngame.visible = false;
    }

    protected void ShowPopup(string name, bool firstTime)
    {
        // Pausing happens only when the name is new, so redrawing a popup after the one above it
        // closes does not pause twice. Each non-tutorial entry pairs with one Resume in
        // RemovePopup.
        if(firstTime){
            popups.AddLast(name);
            if(!IsAPopupTutorial(name)) {
                TimeManager.Instance.MasterSource.Pause();
                StopAnimatedMovieclips();
            }
        }
        // Tutorial-type names hide the main popup clip, and only the exact name tutorial shows the
        // tutorial clip; any other name shows the main popup on the frame labelled with that name.
        if (IsAPopupTutorial(name))
        {
            if ("tutorial" == name)
            {
                mcPopupIngame.gotoAndStop("help");
                mcPopupIngame.visible = false;
                mcPopupTutorial.visible = true;
            }
            else
            {
                mcPopupIngame.gotoAndStop("help");
                mcPopupIngame.visible = false;
                mcPopupTutorial.visible = false;
            }
        }
        else
        {
            mcCrosshair.visible = false;
            Screen.showCursor = true;
            mcPopupIngame.gotoAndStop(name);
            mcPopupIngame.visible = true;
            mcPopupTutorial.visible = false;
        }
        // Fills the texts of the frame just shown; names without a case only change visibility.
        switch (name)
        {
            case "paused":
                btPlayPopup.visible = true;
                localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfPopup"), "{ingame_paused}");                
                localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfSideMissionTitle"), "{side_mission_title}");
                localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfSideMissionText"), "{side_mission" + (levelID + 1) + "}");
                break;
            case "quit":
                btPlayPopup.visible = false;
                localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfPopup"), "{ingame_quit}");
                break;
            case "help":
            case "first_tutorial":
                localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfHelp1"), "{help1}");
                localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfHelp2"), "{help2}");
                localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<TextField>("tfHelp4"), "{help4}");
                localizationUtils.AddTranslationText(mcPopupIngame.getChildByName<MovieClip>("mcSpaceBar").getChildByName<TextField>("tfLabel"), "{spacebar}");
                SetHelpButton(mcPopupIngame.getChildByName<MovieClip>("mcSpaceBar"), "{spacebar}");
                break;
            case "tutorial":
                localizationUtils.AddTranslationText(mcPopupTutorial.getChildByName<MovieClip>("mcPopupTutorialIngame").getChildByName<TextField>("tfHelp1"), "{help1}");
                localizationUtils.AddTranslationText(mcPopupTutorial.getChildByName<MovieClip>("mcPopupTutorialIngame").getChildByName<TextField>("tfHelp2"), "{help2}");
                localizationUtils.AddTranslationText(mcPopupTutorial.getChildByName<MovieClip>("mcPopupTutorialIngame").getChildByName<TextField>("tfHelp4"), "{help4}");
                localizationUtils.AddTranslationText(mcPopupTutorial.getChildByName<MovieClip>("mcPopupTutorialIngame").getChildByName<MovieClip>("mcSpaceBar").getChildByName<TextField>("tfLabel"), "{spacebar}");
                SetHelpButton(mcPopupTutorial.getChildByName<MovieClip>("mcPopupTutorialIngame").getChildByName<MovieClip>("mcSpaceBar"), "{spacebar}");
                break;
        }
        // The help button stays disabled while a tutorial popup is drawn.
        if (IsAPopupTutorial(name))
            EnableBtnHelp(false);
    }

    public void ShowPopup(string name)
    {
        // Moving an existing node to the end keeps names unique: [paused, quit] plus paused
        // becomes [quit, paused] with no extra pause.
        LinkedListNode<string> node = popups.Find(name);
        if(node != null) {
            popups.Remove(node);
            popups.AddLast(node);
            ShowPopup(name, false);
        }
        else {
            ShowPopup(name, true);
        }
        mcCrosshair.visible = false;
        interfaceIsPaused = true;
    }

    public string RemovePopup()
    {
        // On an empty stack nothing is popped; it hides the system cursor, shows the crosshair and
        // returns null, the value callers loop on.
        if (popups.Count == 0)
        {
            Screen.showCursor = false;
            mcCrosshair.visible = true;
            return null;
        }

        var popup = popups.Last.Value;
        popups.RemoveLast();
        mcPopupIngame.visible = false;
        switch (popup)
        {
            case "paused":
                btPlayPopup.visible = false;
                break;
            case "tutorial":
                interfaceIsPaused = false;
                mcPopupTutorial.visible = false;
                break;
            case "popup_tutorial":
                interfaceIsPaused = false;
                mcPopupTutorial.visible = false;
                break;
        }
        // This Resume pairs with the Pause done when the popup was first added.
        if (!IsAPopupTutorial(popup))
        {
            TimeManager.Instance.MasterSource.Resume();
            PlayAnimatedMovieClips();
        }

        // Closing a tutorial popup re-enables help and keeps the system cursor.
        if (IsAPopupTutorial(popup))
        {
            EnableBtnHelp(true);
            Screen.showCursor = true;
            mcCrosshair.visible = false;
        }

        // The popup below, if any, is redrawn without pausing again. When none remain, the pause
        // flag follows the start prompt and the player gets ReturnFromPause.
        if (popups.Count > 0)
        {
            ShowPopup(popups.Last.Value, false);
        }
        else
        {
            interfaceIsPaused = btStartGame.visible;
            player.SendMessage("ReturnFromPause");
        }

        return popup;
    }

    // the tutorial popup
    protected bool IsAPopupTutorial(string name)
    {
        // Substring test, so tutorial, first_tutorial and popup_tutorial all count; a null name
        // throws.
        return name.IndexOf("tutorial") > -1;
    }

    protected bool IsAQuitPopup(string name)
    {
        return name.IndexOf("quit") > -1;
    }

    private void RemoveAllPopupsExceptTutorial()
    {
        // Pops until RemovePopup returns null, remembering the last tutorial popped, which is the
        // deepest in the stack. Example: [tutorial, paused] pops paused, then tutorial, then gets
        // null; tutorial is then shown again without pausing.
        string tutorialPopup = null;
        string popup = null;

        popup = RemovePopup();
        while (popup != null)
        {
            if (IsAPopupTutorial(popup))
                tutorialPopup = popup;
            popup = RemovePopup();
        }

        if (tutorialPopup != null)
            ShowPopup(tutorialPopup);
    }

    private void StopAnimatedMovieclips()
    {
        // Hides the crosshair and stops its mcChW child when present.
        if(mcCrosshair != null) {
            mcCrosshair.visible = false;
            if(mcCrosshair.getChildByName<MovieClip>("mcChW") != null)
                mcCrosshair.getChildByName<MovieClip>("mcChW").stop();
        }
    }

    private void PlayAnimatedMovieClips()
    {
        // Shows the crosshair again and restarts its mcChW child when present.
        if(mcCrosshair != null) {
            mcCrosshair.visible = true;
            if(mcCrosshair.getChildByName<MovieClip>("mcChW") != null) {
                mcCrosshair.getChildByName<MovieClip>("mcChW").play();
            }
        }
    }

    public void CreateFlyier(FlyiersOptions flyierOptions){
        // Each FlyierType has a case, so the empty clip made first is replaced every time. The
        // Blast class also carries a space-bar label sized by SetHelpButton.
        MovieClip flyier = new MovieClip();
        switch(flyierOptions.type) {
            // scenes tbd
            case FlyiersOptions.FlyierType.GoodEnd:
                flyier = new MovieClip(SWFPath + "mcSvolazzHugeToSmallClass");
                break;
            case FlyiersOptions.FlyierType.BadEnd:
                flyier = new MovieClip(SWFPath + "mcSvolazSmallBigFadeClass");
                break;
            case FlyiersOptions.FlyierType.Bonus:
                flyier = new MovieClip(SWFPath + "mcSvolazzBottomUpClass");
                break;
            case FlyiersOptions.FlyierType.Blast:
                flyier = new MovieClip(SWFPath + "mcSvolazzBottomUpBlastClass");
                localizationUtils.AddTranslationText(flyier.getChildByName<MovieClip>("mcText").getChildByName<MovieClip>("mcSpaceBar").getChildByName<TextField>("tfLabel"), "{spacebar}");
                SetHelpButton(flyier.getChildByName<MovieClip>("mcText").getChildByName<MovieClip>("mcSpaceBar"), "{spacebar}");
                break;
            case FlyiersOptions.FlyierType.MalusEnergy:
                flyier = new MovieClip(SWFPath + "mcSvolazFastBlinkClass");
                break;
            case FlyiersOptions.FlyierType.Malus:
                flyier = new MovieClip(SWFPath + "mcSvolazSlowBlinkClass");
                break;
            case FlyiersOptions.FlyierType.Text:
                flyier = new MovieClip(SWFPath + "mcSvolazSmallBigFadeClass");
                break;
            case FlyiersOptions.FlyierType.Score:
                flyier = new MovieClip(SWFPath + "mcSvolazScoreLeftToRightClass");
                break;
            case FlyiersOptions.FlyierType.ScoreFast:
                flyier = new MovieClip(SWFPath + "mcSvolazScoreFastClass");
                break;
        }
        flyier.x = flyierOptions.x;
        flyier.y = flyierOptions.y;

        // Each flyer class must have mcText with a tfLabel, which receives the localized text.
        localizationUtils.AddTranslationText(flyier.getChildByName<MovieClip>("mcText").getChildByName<TextField>("tfLabel"), flyierOptions.flyierText);

        // Added at child index 8 of the HUD, placing flyers at a fixed depth among its children.
        mcIngame.addChildAt(flyier, 8);
        flyier.gotoAndPlay(1);
        flyiersList.Add(flyier);
        // StopFlyier runs at the end label and takes the flyer off its parent and out of the list.
        flyier.addFrameScript("end", StopFlyier);
    }

    public void StopFlyier(CEvent evt)
    {
        // Parks the flyer on its end frame and hides it before detaching it.
        MovieClip mc = evt.currentTarget as MovieClip;
        mc.gotoAndStop("end");
        mc.visible = false;
        mc.parent.removeChild(mc);
        flyiersList.Remove(mc);
    }

    private void PauseFlyiers()
    {
        // Flyers freeze on their current frame during a pause; UnpauseFlyiers restarts them from
        // there.
        if (flyiersList.Count > 0)
            foreach (MovieClip flyier in flyiersList)
            {
                flyier.stop();
            }
    }

    private void UnpauseFlyiers()
    {
        if (flyiersList.Count > 0)
            foreach (MovieClip flyier in flyiersList)
            {
                flyier.play();
            }
    }

    private void SetCursorEvents(MovieClip mc)
    {
        // Lets OnElementEnter and OnElementLeave swap cursor and crosshair over this area.
        mc.addEventListener(MouseEvent.MOUSE_ENTER, OnElementEnter);
        mc.addEventListener(MouseEvent.MOUSE_LEAVE, OnElementLeave);
    }

    public void SetIngameInterfaceVisibility(bool visible = true)
    {
        tfScoreLabel.visible = visible;
        tfScore.visible = visible;
    }

    public void SetHUDVisibility(bool v = true)
    {
        // Shows or hides the whole HUD, including the side-mission panel and nav bar.
        mcSideMission.visible = v;
        mcBarHero.visible = v;
        mcBarWeapon.visible = v;
        mcNorronorLogo.visible = v;
        mcIngame.getChildByName<MovieClip>("mcScore").visible = v;
        mcIngame.getChildByName<MovieClip>("mcProgressBar").visible = v;
        mcIngame.getChildByName<MovieClip>("mcSpecialWeaponIco").visible = v;
        mcIngame.getChildByName<MovieClip>("mcNavBarIngame").visible = v;
    }

    public void SetHUDAlpha(float a)
    {
        // Unlike SetHUDVisibility this skips the side-mission panel, which fades on its own
        // through SetSideMissionAlpha.
        mcBarHero.alpha = a;
        mcBarWeapon.alpha = a;
        mcNorronorLogo.alpha = a;
        mcIngame.getChildByName<MovieClip>("mcScore").alpha = a;
        mcIngame.getChildByName<MovieClip>("mcProgressBar").alpha = a;
        mcIngame.getChildByName<MovieClip>("mcSpecialWeaponIco").alpha = a;
        mcIngame.getChildByName<MovieClip>("mcNavBarIngame").alpha = a;
    }

    public void SetSideMissionAlpha(float a)
    {
        mcSideMission.alpha = a;
    }

    private void StartHudFade()
    {
        // OnIngameExec lowers hudAlpha each frame from now on.
        hudFading = true;
    }

    private void EnableBtnHelp(bool _enable)
    {
        // Only acts on a change, because SetupButton adds listeners and DisableButton removes
        // them; the flag keeps the two calls alternating.
        if (btHelpEnabled != _enable)
        {
            if (_enable)
                SetupButton(btHelp);
            else
                DisableButton(btHelp);
            btHelpEnabled = _enable;
        }
    }

    private void EnableBtnQuit(bool _enable)
    {
        // Same change-only rule as EnableBtnHelp, for the quit button.
        if (btQuitEnabled != _enable)
        {
            if (_enable)
            {
                SetupButton(btQuit);
            }
            else
            {
                DisableButton(btQuit);
            }
            btQuitEnabled = _enable;
        }
    }

    private void HideShowIngame(bool _visible)
    {
        // Only the score block is affected.
        mcIngame.getChildByName<MovieClip>("mcScore").visible = _visible;
    }

    public MovieClip Ingame{
        get{
            return mcIngame;
        }
    }
    #endregion
    #region player interface
    private void OnHealthChanged(float health)
    {
        // achievements
        if (health < 0.5f && !energyAchievementSent)
        {
            energyAchievementSent = true;
            gameManager.Achievements.SendMessage("OnPlayerHealthLow");
        }

        if (health < 0.3f)
        {
            if (!energyLowSent)
            {
                CreateFlyier(new FlyiersOptions(FlyiersOptions.FlyierType.MalusEnergy, "{flyer_low}", (int)(Screen.width * 0.5f), (int)(Screen.height * 0.25f)));
                energyLowSent = true;
            }
        }
        else
        {
            energyLowSent = false;
        }

        // The yellow bar frame is the clamped fraction times 100, truncated: 0.427 gives 42.
        mcEnergyYellowBar.gotoAndStop((int)(Mathf.Clamp01(health) * 100.0f));
        // Stored as the bar scale value; the reward breakdown reads interfaceHealthValue instead.
        interfaceHealthBarScale = health;
    }
    private void OnMaxHealth() {
        mcEnergyYellowBar.gotoAndStop(100);
    }
    private void OnEmptyHealth() {
        mcEnergyYellowBar.gotoAndStop(1);
    }
    private void OnSyncFakeToHealth() {
        // Copies the real health into the reward-page energy and snaps the red bar to the fake
        // value over the maximum.
        interfaceHealthValue = playerHealthManager.HealthValue;
        mcEnergyRedBar.scaleX = playerHealthManager.fakeHealthValue / playerHealthManager.MaxHealthValue;
    }
    #endregion
    #region weapon interface
    // called when a weapon changes from the weapons manager
    private void OnWeaponChanged(WeaponsManager.WeaponType type)
    {
        // The enum name is the frame label for the crosshair and weapon icon, and for the bar in
        // the Default case. Bomb uses the bar's Other frame, where mcAmmoBar is looked up again
        // and set to full, and shows a flyer.
        switch (type)
        {
            case WeaponsManager.WeaponType.Default:
                mcBarWeapon.gotoAndStop(type.ToString());
                break;
            case WeaponsManager.WeaponType.Bomb:
                mcBarWeapon.gotoAndStop("Other");
                mcAmmoBar = mcBarWeapon.getChildByName<MovieClip>("mcAmmoBar");
                mcAmmoBar.gotoAndStop(100);
                CreateFlyier(new FlyiersOptions(FlyiersOptions.FlyierType.Score, "{help4}", (int)(Screen.width * 0.5f), (int)(Screen.height * 0.25f)));
                break;
        }
        mcCrosshair.gotoAndStop(type.ToString());
        mcIcoWeapon.gotoAndStop(type.ToString());
    }
    // updates ammo switch movieclip for bomb weapon
    private void UpdateWeaponInterface()
    {
        // Frame is the ammo share of the bar's frames: 100 frames with 3 of 5 rounds gives 60.
        int ammoFrame = (int)(mcAmmoBar.totalFrames * weaponManager.CurrentWeaponAmmo / weaponManager.CurrentWeaponMaxAmmo);
        mcAmmoBar.gotoAndStop(ammoFrame);
    }
    // this method changes the color of the crosshair depending on collider below it
    private void CrosshairOnEnemy(bool isOnEnemy)
    {
        // Red over an enemy, otherwise the colour saved in OnIngameEnter.
        mcCrosshair.colorTransform = isOnEnemy ? Color.red : crosshairDefaultColor;
    }
    #endregion
    #region ingame buttons release methods
    // if its the tutorial, initial pressed event is called on the released button
    private void OnBtStartGameRelease(CEvent evt)
    {
        if (!inputEnabled) return;

        ButtonCommonOperations();
        // Broadcasts the current master time with OnInterfacePlayPressed to the level.
        LevelRoot.Instance.BroadcastMessage("OnInterfacePlayPressed", TimeManager.Instance.MasterSource.TotalTime);
    }

    // play position tutorial popup pressed
    private void BtPlayTutorialPressed()
    {
        if (!inputEnabled) return;

        // Serves both the tutorial's play button and the paused popup's play button. It pops the
        // top popup and shows the side-mission prompt only when that popup was a tutorial one.
        TutorialVisible = false;
        string tutorialType = RemovePopup();
        if (IsAPopupTutorial(tutorialType))
            SetTfClickToStartVisibility(true);
    }

    // multistate button events
    private void OnBtnsClick(CEvent evt)
    {
        if (!inputEnabled) return;

        MovieClip mc = evt.currentTarget as MovieClip;
        mc.gotoAndStop("up");
        // Stamped before the dispatch for every handled release.
        lastClickPressTime = TimeManager.Instance.MasterSource.TotalTime;
        switch (mc.name)
        {
            // sound off
            case "btSoundOff":
                btSoundOff.visible = false;
                btSoundOn.visible = true;
                SoundsManager.Instance.SoundsActive = true;

                SoundsManager.Instance.MusicActive = true;
                if (mcOffgameHelp != null)
                {
                    btHelpSoundOff.visible = false;
                    btHelpSoundOn.visible = true;
                }
                break;

            // sound on
            case "btSoundOn":
                btSoundOff.visible = true;
                btSoundOn.visible = false;
                SoundsManager.Instance.SoundsActive = false;

                SoundsManager.Instance.MusicActive = false;
                if (mcOffgameHelp != null)
                {
                    btHelpSoundOff.visible = true;
                    btHelpSoundOn.visible = false;
                }
                break;
            // help
            case "btHelp":
                offgameSoundsManager.SendMessage("PlayClick");
                // Help depends on the page: the start page shows the hidden help clip and moves
                // the nav fields onto it, play opens the help popup, which pauses time, and the
                // reward pages show their help overlay.
                if (State == StartPage)
                {
                    localizationUtils.AddTranslationText(mcPopupOffgame.getChildByName<MovieClip>("mcSpaceBar").getChildByName<TextField>("tfLabel"), "{spacebar}");
                    SetHelpButton(mcPopupOffgame.getChildByName<MovieClip>("mcSpaceBar"), "{spacebar}");
                    mcOffgame.visible = true;
                    InitNavBarButtons(mcOffgame);
                    EnableBtnHelp(false);
                    if(btHelp != null)
                        btHelp.visible = false;
                }
                else if (State == IngamePage)
                {
                    mcPopupIngame.gotoAndStop("help");
                    ShowPopup("help");
                }
                else
                    ShowOffgameHelp();
                break;

            // yes button pressed on popup ingame or popup start page
            case "btYes":
                // On the start page yes confirms erasing progress and starts from level 0, as the
                // play button does. In play it closes every popup, resuming time for each, and
                // returns to the start page.
                if (State == StartPage)
                {
                    mcSPPopup.visible = false;

                    playerData.Reset();
                    playerData.Save();
                    gameManager.Score = 0;
                    if (Application.loadedLevelName == LevelNames[0])
                    {
                        State = IngamePage;
                        gameManager.SendMessage("NewSession");
                    }
                    else
                    {
                        gameObject.SendMessage("StartLevel", new StartLevelMessage(playerData.GetCurrentLevel(), false));
                    }
                }
                else {
                    while (RemovePopup() != null)
                    {

                    }
                    GoToStartPage();
                }
                break;
            // cancel button pressed on popup ingame or popup start page
            case "btNo":
                // No hides the erase popup on the start page, or closes only the top popup in
                // play.
                if (State == StartPage)
                {
                    mcSPPopup.visible = false;
                }
                else
                {
                   RemovePopup();
                }
                break;
            // play tutorial button
            case "btPlayPopup":
            case "btPlayTutorial":
                BtPlayTutorialPressed();
                break;
			// play button
            case "btPlay":
                // Closes every popup except a tutorial one, which resumes master time.
                RemoveAllPopupsExceptTutorial();
                break;
            // pause
            case "btPause":
                ShowPopup("paused");
                break;
            // exit
            case "btQuit":
                ShowPopup("quit");
                break;
            case "btMenu":
                GoToStartPage();
                break;
        }
        return;
    }

    private void OnBtnsEnter(CEvent evt)
    {
        if (!inputEnabled) return;

        MovieClip mc = evt.currentTarget as MovieClip;
        // Hover frame for any button set up with SetupButton.
        mc.gotoAndStop("ov");
    }

    private void OnBtnsDown(CEvent evt)
    {
        if (!inputEnabled) return;

        MovieClip mc = evt.currentTarget as MovieClip;
        // Pressed frame; the release goes back to up in OnBtnsClick.
        mc.gotoAndStop("dn");
    }

    private void OnBtnsLeave(CEvent evt)
    {
        if (!inputEnabled) return;

        MovieClip mc = evt.currentTarget as MovieClip;
        mc.gotoAndStop("up");
    }
    #endregion
    #region ingame mouse controls
    private void OnElementEnter(CEvent evt)
    {
        cursorOnElement = true;

        // Over a registered HUD area during play the crosshair hides and the system cursor shows.
        if (State == IngamePage && mcCrosshair != null)
        {
            mcCrosshair.visible = false;
            Screen.showCursor = true;
        }
    }

    private void OnElementLeave(CEvent evt)
    {
        cursorOnElement = false;

        // Leaving restores the crosshair, unless the side-mission prompt is up, which keeps the
        // system cursor.
        if (State == IngamePage && mcCrosshair != null)
        {
            mcCrosshair.visible = true;
            Screen.showCursor = false;
            if (btStartGame.visible)
            {
                mcCrosshair.visible = false;
                Screen.showCursor = true;
            }
        }
    }
    #endregion
    #region achievements

    private void OnAchievementFailed()
    {
        // Stamps the fade timer so OnIngameExec can fade the panel 1.5 s later once the level is
        // finished.
        soundsManager.SendMessage("PlaySideMissionFailed");
        sideMissionFadeTimer = TimeManager.Instance.MasterSource.TotalTime;
        ShowSideMissionResult(false);
    }

    private void AchievementCompleted(ZG_Achievements.AchievementType type)
    {
        Debug.Log("### INTERFACE OnAchievementCompleted");
        soundsManager.SendMessage("PlaySideMissionCompleted");
        // Same sequence as the failure path, with the completed sound and a success result.
        sideMissionFadeTimer = TimeManager.Instance.MasterSource.TotalTime;
        ShowSideMissionResult(true);
    }

    private void OnAchievementAllDrones(bool done)
    {
        // Each of these seven per-level handlers ignores done and reports a failure; only the log
        // text names the level.
        Debug.Log("INTERFACES Achievement Level 1 Failed");
        OnAchievementFailed();
    }

    private void OnAchievementAllTurrets(bool done)
    {
        Debug.Log("INTERFACES Achievement Level 2 Failed");
        OnAchievementFailed();
    }

    private void OnAchievementAllBonuses(bool done)
    {
        Debug.Log("INTERFACES Achievement Level 3 Failed");
        OnAchievementFailed();
    }
    private void OnAchievementNoFire(bool done)
    {
        Debug.Log("INTERFACES Achievement Level 4 Failed");
        OnAchievementFailed();
    }
    private void OnAchievementAllKamikaze(bool done)
    {
        Debug.Log("INTERFACES Achievement Level 5 Failed");
        OnAchievementFailed();
    }
    private void OnAchievementNoEnergyPack(bool done)
    {
        Debug.Log("INTERFACES Achievement Level 6 Failed");
        OnAchievementFailed();
    }
    private void OnAchievementNoCollision(bool done)
    {
        Debug.Log("INTERFACES Achievement Level 7 Failed");
        OnAchievementFailed();
    }
    #endregion

    #region offgame help methods
    private void InitOffgameHelp()
    {
        // A second, hidden offgame clip on its help frame for the reward pages. Its sound pair
        // mirrors the current setting, and OnBtnsClick keeps it in step while mcOffgameHelp is not
        // null; reward exit handlers remove it and set the field to null.
        mcOffgameHelp = new MovieClip(SWFPath + "mcOffgameClass");
        mcPopupOffgameHelp = mcOffgameHelp.getChildByName<MovieClip>("mcPopupOffgame");
        mcPopupOffgameHelp.gotoAndStop("help");

        btHelpSoundOff = mcOffgameHelp.getChildByName<MovieClip>("btSoundOff");
        btHelpSoundOn = mcOffgameHelp.getChildByName<MovieClip>("btSoundOn");
        btHelpMenu = mcOffgameHelp.getChildByName<MovieClip>("btMenu");
        btHelpHelp = mcOffgameHelp.getChildByName<MovieClip>("btHelp");

        mcPopupOffgameHelp.getChildByName<MovieClip>("btHelpRight").visible = false;
        mcPopupOffgameHelp.getChildByName<MovieClip>("btHelpLeft").visible = false;
        btHelpMenu.visible = false;
        SetupButton(btHelpMenu);
        SetupButton(btHelpSoundOff);
        SetupButton(btHelpSoundOn);

        btHelpSoundOn.visible = SoundsManager.Instance.SoundsActive;
        btHelpSoundOff.visible = !SoundsManager.Instance.SoundsActive;

        localizationUtils.AddTranslationText(mcPopupOffgameHelp.getChildByName<TextField>("tfHelp1"), "{help1}");
        localizationUtils.AddTranslationText(mcPopupOffgameHelp.getChildByName<TextField>("tfHelp2"), "{help2}");
        localizationUtils.AddTranslationText(mcPopupOffgameHelp.getChildByName<TextField>("tfHelp4"), "{help4}");
        localizationUtils.AddTranslationText(mcPopupOffgameHelp.getChildByName<MovieClip>("mcSpaceBar").getChildByName<TextField>("tfLabel"), "{spacebar}");
        SetHelpButton(mcPopupOffgameHelp.getChildByName<MovieClip>("mcSpaceBar"), "{spacebar}");
        btHelpBack = mcPopupOffgameHelp.getChildByName<MovieClip>("btBack");
        // The back button hides this overlay through OnOffgameHelpBtBackRelease.
        localizationUtils.AddTranslationButton(btHelpBack, "{back}", OnOffgameHelpBtBackRelease, LocalizedButton.Alignment.left, false);
        btHelpHelp.visible = false;

        stage.addChild(mcOffgameHelp);
        mcOffgameHelp.visible = false;
    }

    private void ShowOffgameHelp()
    {    
        mcOffgameHelp.visible = true;
    }

    private void HideOffgameHelp()
    {
        mcOffgameHelp.visible = false;
    }

    private void OnOffgameHelpBtBackRelease(CEvent evt)
    {
        if (!inputEnabled) return;

        ButtonCommonOperations();

        // Hides the overlay and shows the nav help button again.
        HideOffgameHelp();
        if(btHelp != null)
            btHelp.visible = true;
    }

    public void ShowContinueButtons()
    {
        // Shows the menu and the page's action button at once, without the 3 s delay; does nothing
        // on the start page, and on the success page only the menu appears.
        if (State == StartPage) return;
        btMenu.visible = true;
        if (State == FinalRewardPage)
        {
            btPlayAgain.visible = true;
        }
        else if (State == NegRewardPage)
        {
            btTryAgain.visible = true;
        }
    }
    #endregion

    #region general interface methods
    // do not allow input for buttons
    public void LockInput()
    {
        Debug.Log("####### - LOCKING INPUT");
        // From here the handlers that test inputEnabled return at once until UnlockInput.
        inputEnabled = false;
    }

    // allow input for buttons
    public void UnlockInput()
    {
        inputEnabled = true;
    }
    #endregion
    #endregion

    #region custom classes

    public class StartLevelMessage
    {
        public int levelIndex;
        /// <summary>
        /// The constructor overwrites this initial value. True makes LoadLevel return to the start
        /// page after loading instead of entering play.
        /// </summary>
        public bool goToStartPage = true;

        public StartLevelMessage(int _levelIndex, bool _goToStartPage)
        {
            levelIndex = _levelIndex;
            goToStartPage = _goToStartPage;
        }
    }

    // Class that stores values that should persist between zero_gravity leves e.g. current level number
    public class PlayerPersistentData {
        /// <summary>
        /// Zero-based index into LevelNames; it equals LevelsCount right after the last level is
        /// passed.
        /// </summary>
        private int currentLevel;
        private int totalScore;
        private int bestScore;

        public PlayerPersistentData()
        {
            // A new instance starts from the saved values, or zeros when nothing is stored.
            Load();
        }

        public int GetTotalScore() {
            return totalScore;
        }

        public void SetTotalScore(int newTotalScore) {
            // Replaces the total and lifts the best score when the new total is higher; nothing is
            // written until Save.
            totalScore = newTotalScore;
            if(bestScore < totalScore) {
                bestScore = totalScore;
            }
        }

        public int GetCurrentLevel() {
            return currentLevel;
        }

        public bool NextLevel()
        {
            // Pre-increment: from 6 the level becomes 7 and, with LevelsCount 7, this returns
            // true.
            return ++currentLevel == LevelsCount;
        }

        public void Reset()
        {
            // The best score is kept.
            currentLevel = 0;
            totalScore = 0;
        }

        public void Load()
        {
            // The current field values serve as defaults, so a fresh instance reads 0 for keys not
            // yet stored under cl, ts or bs.
            currentLevel = PlayerPrefs.GetInt("cl", currentLevel);
            totalScore = PlayerPrefs.GetInt("ts", totalScore);
            Debug.Log("LOAD TOTAL SCORE" + totalScore );
            bestScore = PlayerPrefs.GetInt("bs", bestScore);
        }

        public void Save()
        {
            PlayerPrefs.SetInt("cl", currentLevel);
            PlayerPrefs.SetInt("ts", totalScore);
            Debug.Log("SAVE TOTAL SCORE" + totalScore);
            PlayerPrefs.SetInt("bs", bestScore);
            // Writes the preferences to storage right away rather than at application exit.
            PlayerPrefs.Save();
        }
    }

    public class FlyiersOptions {
        public enum FlyierType {
            GoodEnd, BadEnd, Bonus, Blast, Malus, MalusEnergy, Text, Score, ScoreFast,
        }
        public FlyierType type;
        /// <summary>
        /// Stage pixels measured from the top-left, the same space as the crosshair position.
        /// </summary>
        public int x;
        public int y;
        public string flyierText;
        public FlyiersOptions(FlyierType _type, string _text, int _x, int _y) {
            type = _type;
            flyierText = _text;
            x = _x;
            y = _y;
        }
    }

    /// <summary>
    /// Order matters: the integer value is the selector module's frame, so eng is 0 and popup is 3.
    /// </summary>
    public enum LangSelectorType {
        eng, mono, menu, popup
    }
    #endregion
}
