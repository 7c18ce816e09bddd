/*
 * Drives the welcome scene. Start checks the client version. On success it stores the token and
 * signs in through the saved account type (guest, Game Center or Google Play), or shows the
 * sign-in panel. Once an identity is set, the owned countries are downloaded: with none the
 * country chooser opens, otherwise the profile of the last-used or first owned country is fetched.
 * A successful profile fetch imports the user data, dismisses the panel that curPanel names, and
 * loads the main scene asynchronously while the progress bar advances. The flags isVersionChecked
 * and isPlayerAuenticated make the sign-in callbacks act only after the version check and only
 * once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameCenter;

public class WelcomeManager : MonoBehaviour
{

    [SerializeField]
    private WelcomeSignin sigin;

    [SerializeField]
    private WelcomeChooseCountry chooseCountry;

    // WelcomeSignin or WelcomeChooseCountry
    private object curPanel;

    public SpriteText text;
    public SpriteText textInfo;
    public UIProgressBar progress;

    /// <summary>
    /// Set when an identity flow moves on to the country download. It is reset on a country
    /// download error or timeout so another attempt can proceed.
    /// </summary>
    private bool isPlayerAuenticated = false;
    public bool isVersionChecked = false;

    private AsyncOperation loadingAsyn;

    public SpriteText versionText;

    private void Start()
    {
        SetAutoScreenRotate();
        versionText.Text = GameController.Instance.Config.current_game_build_version.ToUpper();

        // Picks a key index from 1 to 34, because the int overload of Random.Range excludes its
        // upper bound.
        textInfo.Text = LanguageManager.Inst.GetText("LoadingText" + UnityEngine.Random.Range(1, 35));
        text.Text = LanguageManager.Inst.GetText("Connecting...");

        progress.Value = 0;

        isVersionChecked = false;
        isPlayerAuenticated = false;

        // The whole flow starts from this call's callbacks.
        GameController.WWW.CheckVersion(OnCheckVersionSuccess, OnCheckVersionError, OnCheckVersionTimeout);
    }

    private void SignAccount()
    {
        // The account type saved by an earlier run chooses the path. A missing or unknown value
        // shows the sign-in panel.
        string acountType = PersistentDataHelper.GetValue("AccountType");

        if (acountType == "Anonymous")
        {
            OnTapGuest();
        }
        else if (acountType == "GameCenter")
        {
            OnTapGameCenter();
        }
        else if (acountType == "GooglePlayGame")
        {
            OnTapGooglePlay();
        }
        else
        {
            BringInSignin();
        }
    }

    /// <summary>
    /// Handlers are attached only while the manager is enabled, and OnDisable detaches them.
    /// </summary>
    private void OnEnable()
    {
        GPGManager.SignInFailed += onSignInFailed;
        GPGManager.PlayerInfoReceived += onPlayerInfoReceived;

        EtceteraAndroidManager.alertButtonClickedEvent += OnAlertButtonClicked;

    }

    private void OnDisable()
    {
        GPGManager.SignInFailed -= onSignInFailed;
        GPGManager.PlayerInfoReceived -= onPlayerInfoReceived;

        EtceteraAndroidManager.alertButtonClickedEvent -= OnAlertButtonClicked;

    }

    private void OnCheckVersionSuccess(object result)
    {
        isVersionChecked = true;

        progress.Value = 0.1f;
        // The result is cast directly to a string token.
        GameController.Instance.SetToken((string)result);

        // Guest and Google Play sign-in write "False" before the country download, and only a
        // successful download writes "True". So after a run whose download never succeeded, the
        // saved account type is dropped here and the sign-in panel appears.
        string platformAvailable = PersistentDataHelper.GetValue("PlatformAvailable");
        if (platformAvailable == null || platformAvailable == "False")
            PersistentDataHelper.Remove("AccountType");

        SignAccount();
    }

    private void OnCheckVersionTimeout()
    {
        Debug.LogError("Check Version Timeout");
    }

    private void OnCheckVersionError(object result)
    {
        // The error arrives either as a plain string or as a Hashtable with "code" and "message"
        // entries.
        if (result.GetType() == typeof(string))
        {
            Debug.LogError(result.ToString());
        }
        else
        {
            Hashtable _resultHashtable = (Hashtable)result;
            int erroCode = int.Parse(_resultHashtable["code"].ToString());
            // This code, logged as a client version mismatch, shows an update alert whose button
            // is handled by OnAlertButtonClicked.
            if (erroCode == -32002)
            {
                Debug.LogError("client version Not Match, need download new version");
                EtceteraPlatformBinding.ShowAlertWithTitleMessageAndButton(
                "Update Required",
                "An updated version is required to continue playing.",
                LanguageManager.Inst.GetText("Get It Now!")
                );
            }
            else
            {
                Debug.LogError(_resultHashtable["code"] + " - " + _resultHashtable["message"]);
            }
        }
    }

    void OnAlertButtonClicked(string str)
    {
        // The button is matched by its localized label, so this must use the same text key as the
        // alert.
        if (str == LanguageManager.Inst.GetText("Get It Now!"))
        {
            Application.OpenURL(GameController.Instance.Config.host_url + "Redirect_Android.php");
        }
    }

    private IEnumerator _Load(string _level)
    {
        // The bar shows 0.5 and then 0.75 after short waits. It then follows the load progress
        // clamped to [0.75, 1], so a progress of 0.4 shows 0.75 and 0.9 shows 0.9.
        yield return new WaitForSeconds(0.1f);
        progress.Value = 0.5f;

        yield return new WaitForSeconds(0.1f);
        progress.Value = 0.75f;

        // Records the target scene in LoadingUtil before loading starts.
        LoadingUtil.toLoadScene = _level;

        loadingAsyn = Application.LoadLevelAsync(_level);

        while (!loadingAsyn.isDone)
        {
            progress.Value = Mathf.Clamp(loadingAsyn.progress, 0.75f, 1.0f);
            yield return null;
        }
    }

    private void LoadMainScene()
    {
        // The city state is entered before the scene load begins.
        GlobalStateKeeper.Instance.EnterState(GameState.CITY);
        StartCoroutine(_Load("Main_New"));
    }

    #region ChooseCountry

    private void BringInSignin()
    {
        // The panel is placed 100 units forward of the manager, with this manager's three sign-in
        // handlers as its callbacks.
        sigin.OnBringIn(transform.position + Vector3.forward * 100, OnTapGameCenter, OnTapGooglePlay, OnTapGuest);
        curPanel = sigin;
    }

    private void BringOutSigin()
    {
        sigin.OnDismiss();
        curPanel = null;
    }

    private void OnTapGameCenter()
    {
        // When Game Center is unavailable, a warning is shown and the method returns.
        if (!GKSessionBinding.isGameCenterAvailable())
        {
            EtceteraPlatformBinding.ShowAlertWithTitleMessageAndButton(
                "Warn",
                "GameCenter not Available !",
                "OK"
                );
            Debug.LogWarning("GameCenter not Available !");
            return;
        }
    }

    private void OnTapGooglePlay()
    {
        // The account type is stored first, because onPlayerInfoReceived and onSignInFailed ignore
        // results unless it is "GooglePlayGame".
        PersistentDataHelper.SetValue("AccountType", "GooglePlayGame");
        Debug.Log(GPGManager._inst.IsSignedIn());
        // When already signed in, the details are handled at once. Otherwise a spinner shows and
        // the result comes back through the GPGManager events.
        if (GPGManager._inst.IsSignedIn())
            this.onPlayerInfoReceived(GPGManager._inst.getPlayerDetails());
        else
        {
            Util.ShowActivityIndicator();
            GPGManager._inst.SignIn();
        }

    }

    private void OnTapGuest()
    {
        // A guest's user id is the device's unique identifier.
        Player.Instance.UserId = UnityEngine.SystemInfo.deviceUniqueIdentifier;
        Player.Instance.SetUserAlias("Guest");
        PersistentDataHelper.SetValue("PlatformAvailable", "False");

        // Saved at once so the next launch signs in as a guest again.
        PersistentDataHelper.SetValueAndSave("AccountType", "Anonymous");

        // Only the first authentication continues to the country download, so repeated taps return
        // here.
        if (isPlayerAuenticated) return;
        isPlayerAuenticated = true;

        GetPlayerIDSuccessed();
    }

    private void GetPlayerIDSuccessed()
    {
        DownLoadOwnCountry();
    }

    private void DownLoadOwnCountry()
    {
        // Cleared so the owned list holds only what the server returns.
        GlobalStateKeeper.Instance.ClearAllOwnedCountry();
        GameController.Instance.userService.SyncData("profile:getPlayerCountrys", null,
            OnPlayerCountrysSuccess, OnPlayerCountrysError, OnPlayerCountrysTimeout, true);
    }

    private void DownloadProfile(Country _country)
    {
        text.Text = LanguageManager.Inst.GetText("Updating Profile...");
        progress.Value = 0.2f;

        Dictionary<string, string> _dic = new Dictionary<string, string>();
        // The country is sent as its integer enum value.
        _dic.Add("country", ((int)_country).ToString());
        GameController.WWW.SyncData("profile:getUserData",
                                    _dic,
                                    OnUserInfoUpdateSuccess,
                                    OnUserInfoUpdateError,
                                    OnUserInfoUpdateTimeout, false
                                    );
    }

    private void BringInChooseCountry()
    {
        curPanel = chooseCountry;
        chooseCountry.OnBringIn(transform.position + Vector3.forward * 100, OnSwitchCountry);
    }

    private void BringOutChooseCountry()
    {
        chooseCountry.OnDismiss();
        curPanel = null;
    }

    private void OnSwitchCountry(Country _country)
    {
        Messenger<Country>.Broadcast("SwitchingCountry", _country);

        Dictionary<string, string> _dic = new Dictionary<string, string>();
        _dic.Add("country", ((int)_country).ToString());
        // Unlike DownloadProfile, this uses the get-or-create request, so a newly chosen country
        // gets user data.
        GameController.WWW.SyncData("profile:getOrCreateUserData", _dic, OnUserInfoUpdateSuccess, OnUserInfoUpdateError, OnUserInfoUpdateTimeout, false);
    }

    /// <summary>
    /// when the userData is sync from server,
    /// need close the sigin/chooseCountry and jump into main scene
    /// </summary>
    private void OnUserInfoUpdateSuccess(object result)
    {
        text.Text = LanguageManager.Inst.GetText("Loading...");
        progress.Value = 0.3f;
        Hashtable _resultHashtable = (Hashtable)result;

        Player.Instance.ImportUserInfoFromHashtable(_resultHashtable);

        // Dismisses whichever panel is showing before the scene load.
        if (curPanel == sigin)
        {
            sigin.OnDismiss();
        }
        else if (curPanel == chooseCountry)
        {
            chooseCountry.OnDismiss();
        }

        LoadMainScene();
    }

    private void OnUserInfoUpdateError(object result)
    {
        // On failure, unless the chooser is already showing, the sign-in panel is dismissed and
        // the chooser is brought in.
        if (curPanel != chooseCountry)
        {
            BringOutSigin();
            BringInChooseCountry();
        }
    }

    private void OnUserInfoUpdateTimeout()
    {
        if (curPanel != chooseCountry)
        {
            BringOutSigin();
            BringInChooseCountry();
        }
    }

    #endregion ChooseCountry

    #region GameCenter

    private void OnGameCenterAuthenticated()
    {

    }

    #endregion GameCenter


    #region GooglePlayServices

    void onPlayerInfoReceived(GPGPlayerInfo _playerInfo)
    {
        Debug.Log("onPlayerInfoReceived");
        Handheld.StopActivityIndicator();

        if (!isVersionChecked)
            return;
        if (isPlayerAuenticated)
            return;
        // The flag is set before the account-type check, so a mismatched type still blocks later
        // calls.
        isPlayerAuenticated = true;
        if (PersistentDataHelper.GetValue("AccountType") != "GooglePlayGame")
            return;

        // AdaptUserAlias cuts the alias to 16 characters and substitutes "Guest" for null.
        string playerAlias = AdaptUserAlias(_playerInfo.playerName);
        Player.Instance.SetUserAlias(playerAlias);
        Player.Instance.UserId = _playerInfo.playerID;
        // Stays "False" until the country download succeeds and writes "True".
        PersistentDataHelper.SetValue("PlatformAvailable", "False");
        PersistentDataHelper.SetValueAndSave("AccountType", "GooglePlayGame");

        GetPlayerIDSuccessed();
    }

    void onSignInFailed(string error)
    {
        Handheld.StopActivityIndicator();

        if (!isVersionChecked)
            return;
        if (PersistentDataHelper.GetValue("AccountType") != "GooglePlayGame")
            return;
        // Clearing the type makes the next launch show the sign-in panel.
        PersistentDataHelper.Remove("AccountType");
        EtceteraPlatformBinding.ShowAlertWithTitleMessageAndButton(
            "Warn",
            "Authenticate error!",
            "OK"
        );
        BringInSignin();
    }

    private void OnGameCenterFailedToAuthenticate(string _error)
    {

    }

    private string AdaptUserAlias(string _alias)
    {
        if (_alias == null)
            return "Guest";
        // For example, a 20-character name keeps its first 16 characters, the same limit
        // ChangeNamePanel applies.
        return _alias.Length > 16 ? _alias.Substring(0, 16) : _alias;
    }

    #endregion GooglePlayServices

    #region player

    private void OnPlayerCountrysSuccess(object result)
    {
        // Add all owned country
        if (result is ArrayList)
        {
            ArrayList countryList = (ArrayList)result;
            foreach (object item in countryList)
            {
                if (item is Hashtable)
                {
                    Hashtable countryHashtable = (Hashtable)item;
                    if (countryHashtable.Contains("country"))
                    {
                        // Parsing through ToString accepts both numeric and string values.
                        int countryInt = int.Parse(countryHashtable["country"].ToString());
                        Country country = (Country)countryInt;
                        GlobalStateKeeper.Instance.AddOwnedCountry(country);
                    }
                }
            }
        }

        // Saved before the profile request. OnCheckVersionSuccess checks this value on the next
        // launch.
        PersistentDataHelper.SetValueAndSave("PlatformAvailable", "True");
        if (GlobalStateKeeper.Instance.OwnedCounty.Count == 0)
        {
            BringOutSigin();
            BringInChooseCountry();
        }
        else
        {
            //update user data 
            string username = Player.Instance.GetIDAndPlatform();
            // The last country is read from storage under the player's id-and-platform key.
            Country lastCountry = PersistentDataHelper.ReadCountry(username);
            bool lastCountryIsOpen = DataUtil.IsCountryOpen(lastCountry);
            // Falls back to the first owned country when the last one is closed or not owned.
            if (lastCountryIsOpen)
            {
                if (GlobalStateKeeper.Instance.IsOwnedCountry(lastCountry))
                {
                    DownloadProfile(lastCountry);
                }
                else
                {
                    DownloadProfile(GlobalStateKeeper.Instance.OwnedCounty[0]);
                }
            }
            else
            {
                DownloadProfile(GlobalStateKeeper.Instance.OwnedCounty[0]);
            }
        }
    }

    private void OnPlayerCountrysError(object result)
    {
        // The reset lets the next sign-in attempt reach the country download again.
        isPlayerAuenticated = false;
        if (curPanel != sigin)
            BringInSignin();
    }

    private void OnPlayerCountrysTimeout()
    {
        isPlayerAuenticated = false;
        if (curPanel != sigin)
            BringInSignin();
    }

    #endregion player

    private void SetAutoScreenRotate()
    {
        // Allows auto-rotation only between the two landscape orientations.
        Screen.orientation = ScreenOrientation.AutoRotation;
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
    }
}
