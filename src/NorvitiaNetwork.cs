/*
 * Handles the game's network tasks from a single persistent MonoBehaviour. It opens the
 * rate-review prompt after enough counted requests and returns the store review address for each
 * platform. It also downloads a per-platform feed file and a per-platform code file. Each download
 * starts two coroutines that share the downloadingFile field: one starts the request, and the
 * other polls it once a second and passes the text to a parser. The feed parser splits the text
 * into bracketed sections for options, interstitial and banner. The code parser reads key=value
 * lines that can unlock the purchase or set the score.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using Norvitia;

public class NorvitiaNetwork : MonoBehaviour
{
    /// <summary>
    /// Starts one hour in the past, so the first CheckFeed call passes the 60-minute throttle at
    /// once.
    /// </summary>
    private DateTime lastCheckTime = DateTime.Now.Subtract(new TimeSpan(1, 0, 0));
	
	public const string ASKRATE_URL_IOS = "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=YOUR_IOS_APP_ID&onlyLatestVersion=true&pageNumber=0&sortOrdering=1&type=Purple+Software";
	public const string ASKRATE_URL_AMAZON = "http://www.amazon.com/gp/mas/dl/android?p=com.example.android.sudokuepic2";
	public const string ASKRATE_URL_ANDROID = "market://details?id=com.example.android.sudokuepic2";
    public const string ASKRATE_URL_WINDOWSSTORE = "http://apps.microsoft.com/windows/app/mahjong-solitaire-epic/YOUR_WINDOWSSTORE_APP_ID";
    public const string ASKRATE_URL_WINDOWSPHONE = "http://www.windowsphone.com/s?appid=YOUR_WINDOWSPHONE_APP_ID";
    public const string ASKRATE_URL_MACAPPSTORE = "macappstore://itunes.apple.com/app/sudoku-epic/idYOUR_MAC_APP_ID?ls=1&mt=12";
    public const string ASKRATE_URL_BLACKBERRY = "appworld://content/YOUR_BLACKBERRY_APP_ID";
    public const string ASKRATE_URL_SAMSUNG = "samsungapps://ProductDetail/com.example.android.sudokuepic2";
    public const string ASKRATE_URL_CHROMEWEBSTORE = "https://chrome.google.com/webstore/detail/YOUR_CHROME_APP_ID";
    /// <summary>
    /// Number of counted rate requests before the rate message box is offered.
    /// </summary>
    public const int ASKRATE_COUNT = 6;

    public const string FEED_URL_SUFFIX = "sudokuepic";
    public const string FEED_URL_PREFIX = "http://cdn.sudokuepic.example/app/feed/sudokuepic/";
    /// <summary>
    /// Number of processed feeds, counted across launches in PlayerPrefs, before interstitial and
    /// banner sections are passed on.
    /// </summary>
    public const int ADSCHECK_COUNT = 6;
    public const string KEY_ADSCHECKUSAGE = "FeedAdsCheckUsage";

    private static NorvitiaNetwork s_Instance = null;

    WWW downloadingFile;

    /// <summary>
    /// Keeps the object alive across scene loads, so Instance keeps finding the same component.
    /// </summary>
    public void Awake() { DontDestroyOnLoad(gameObject); }
    /// <summary>
    /// Looked up lazily with FindObjectOfType and cached. If none exists it returns null, and the
    /// error is logged only in the editor.
    /// </summary>
    public static NorvitiaNetwork Instance
    {
        get {
            if (s_Instance == null) {
                s_Instance = FindObjectOfType(typeof(NorvitiaNetwork)) as NorvitiaNetwork;
                if (s_Instance == null && Application.isEditor)
                    Debug.LogError("Could not locate a NorvitiaNetwork object. You have to have exactly one NorvitiaNetwork in the scene.");
            }

            return s_Instance;
        }
    }

    /// <summary>
    /// Counts a request only while savegame.rateShow is true. Once the count reaches 6 with online
    /// option showrating equal to 1 and showMessage set, it shows the rate box after one second.
    /// StopAllCoroutines also cancels any pending feed or code download coroutines.
    /// </summary>
    public void AskRate(bool showMessage)
    {
        if (!NorvitiaPlatform.IsRateBuild()) return;
        
        if (Globals.savegame.rateShow) {
            Globals.savegame.rateAskCount++;
            if (Globals.savegame.rateAskCount >= ASKRATE_COUNT && OnlineOptions.showrating == 1 && showMessage) {
                StopAllCoroutines();
                StartCoroutine(ThreadShowMessageBox());
            }
        }
    }
    private IEnumerator ThreadShowMessageBox()
    {
        yield return new WaitForSeconds(1.0f);
        Globals.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.RATE);
    }
    /// <summary>
    /// Platform types without a case, such as Desktop, Web or Nook, get an empty string.
    /// </summary>
    public string GetUrlRateReview()
    {
        string url = string.Empty;

        switch (NorvitiaPlatform.platformType)
        {
            case NorvitiaPlatform.PlatformType.iOS:
                url = ASKRATE_URL_IOS;
                break;
            case NorvitiaPlatform.PlatformType.Amazon:
                url = ASKRATE_URL_AMAZON;
                break;
            case NorvitiaPlatform.PlatformType.GooglePlay:
                url = ASKRATE_URL_ANDROID;
                break;
            case NorvitiaPlatform.PlatformType.WindowsStore:
                url = ASKRATE_URL_WINDOWSSTORE;
                break;
            case NorvitiaPlatform.PlatformType.WindowsPhone:
                url = ASKRATE_URL_WINDOWSPHONE;
                break;
            case NorvitiaPlatform.PlatformType.MacAppStore:
                url = ASKRATE_URL_MACAPPSTORE;
                break;
            case NorvitiaPlatform.PlatformType.Blackberry:
                url = ASKRATE_URL_BLACKBERRY;
                break;
            case NorvitiaPlatform.PlatformType.Samsung:
                url = ASKRATE_URL_SAMSUNG;
                break;
            case NorvitiaPlatform.PlatformType.ChromeWebStore:
                url = ASKRATE_URL_CHROMEWEBSTORE;
                break;
        }

        return url;
    }
    /// <summary>
    /// Builds prefix, platform tag, "full_" when rast is set, then "feed.txt". Example: GooglePlay
    /// without rast gives the prefix followed by "android_feed.txt". Platforms with no case get no
    /// tag.
    /// </summary>
    string GetUrlCheckFeed()
    {
        string url = string.Empty;

        string repairedPlatform = string.Empty;
        switch (NorvitiaPlatform.platformType)
        {
            case NorvitiaPlatform.PlatformType.Amazon:
                repairedPlatform = "amazon_";
                break;
            case NorvitiaPlatform.PlatformType.Blackberry:
                repairedPlatform = "blackberry_";
                break;
            case NorvitiaPlatform.PlatformType.GooglePlay:
                repairedPlatform = "android_";
                break;
            case NorvitiaPlatform.PlatformType.iOS:
                repairedPlatform = "ios_";
                break;
            case NorvitiaPlatform.PlatformType.MacAppStore:
                repairedPlatform = "macappstore_";
                break;
            case NorvitiaPlatform.PlatformType.Samsung:
                repairedPlatform = "samsung_";
                break;
            case NorvitiaPlatform.PlatformType.WindowsPhone:
                repairedPlatform = "windowsphone_";
                break;
            case NorvitiaPlatform.PlatformType.WindowsStore:
                repairedPlatform = "windowsstore_";
                break;
            case NorvitiaPlatform.PlatformType.Desktop:
                repairedPlatform = "desktop_";
                break;
            case NorvitiaPlatform.PlatformType.Nook:
                repairedPlatform = "nook_";
                break;
        }

        url = FEED_URL_PREFIX + repairedPlatform + (Globals.savegame.rast ? "full_" : string.Empty) + "feed.txt";
        return url;
    }
    /// <summary>
    /// Same naming as the feed address, but ends in "code.txt".
    /// </summary>
    string GetUrlCheckCode()
    {
        string url = string.Empty;

        string repairedPlatform = string.Empty;
        switch (NorvitiaPlatform.platformType)
        {
            case NorvitiaPlatform.PlatformType.Amazon:
                repairedPlatform = "amazon_";
                break;
            case NorvitiaPlatform.PlatformType.Blackberry:
                repairedPlatform = "blackberry_";
                break;
            case NorvitiaPlatform.PlatformType.GooglePlay:
                repairedPlatform = "android_";
                break;
            case NorvitiaPlatform.PlatformType.iOS:
                repairedPlatform = "ios_";
                break;
            case NorvitiaPlatform.PlatformType.MacAppStore:
                repairedPlatform = "macappstore_";
                break;
            case NorvitiaPlatform.PlatformType.Samsung:
                repairedPlatform = "samsung_";
                break;
            case NorvitiaPlatform.PlatformType.WindowsPhone:
                repairedPlatform = "windowsphone_";
                break;
            case NorvitiaPlatform.PlatformType.WindowsStore:
                repairedPlatform = "windowsstore_";
                break;
            case NorvitiaPlatform.PlatformType.Desktop:
                repairedPlatform = "desktop_";
                break;
            case NorvitiaPlatform.PlatformType.Nook:
                repairedPlatform = "nook_";
                break;
        }

        url = FEED_URL_PREFIX + repairedPlatform + (Globals.savegame.rast ? "full_" : string.Empty) + "code.txt";
        return url;
    }

    /// <summary>
    /// Skipped for portal builds and builds without the feed, and otherwise limited to one check
    /// per 60 minutes.
    /// </summary>
    public void CheckFeed()
    {
        if (NorvitiaPlatform.IsPortalBuild()) return;
        if (!NorvitiaPlatform.HasNorvitiaFeed()) return;

        TimeSpan checkSpan = DateTime.Now.Subtract(lastCheckTime);
        if (checkSpan.TotalMinutes < 60) return;
        lastCheckTime = DateTime.Now;

        string feed = GetUrlCheckFeed();
        if (!string.IsNullOrEmpty(feed))
        {
            StopAllCoroutines();
            // DownloadFile runs synchronously up to its first yield, so downloadingFile is
            // assigned before the waiting coroutine first reads it.
            StartCoroutine(DownloadFile(feed));
            StartCoroutine(WaitForDownloadFeed());
        }
    }
    /// <summary>
    /// Unlike CheckFeed, this has no time throttle. Its StopAllCoroutines cancels a feed download
    /// still in progress, because both use the one downloadingFile field.
    /// </summary>
    public void CheckCode()
    {
        if (NorvitiaPlatform.IsPortalBuild()) return;
        if (!NorvitiaPlatform.HasNorvitiaCode()) return;

        string feed = GetUrlCheckCode();
        if (!string.IsNullOrEmpty(feed))
        {
            StopAllCoroutines();
            StartCoroutine(DownloadFile(feed));
            StartCoroutine(WaitForDownloadCode());
        }
    }

    IEnumerator DownloadFile(string file)
    {
        downloadingFile = new WWW(file);
        yield return downloadingFile;
    }
    /// <summary>
    /// Polls once a second until the request is done, then clears downloadingFile. The text is
    /// parsed only when there was no error and it does not contain "internal server error".
    /// </summary>
    IEnumerator WaitForDownloadFeed()
    {
        bool finished = false;
        while (!finished)
        {
            if (downloadingFile != null)
            {
                yield return new WaitForSeconds(1.0f);
                if (downloadingFile != null)
                {
                    if (downloadingFile.isDone)
                    {
                        string theError = downloadingFile.error;
                        string theText = (string.IsNullOrEmpty(theError) ? downloadingFile.text : string.Empty);
                        finished = true;
                        downloadingFile = null;
                        if (theError == null && theText != null && !theText.ToLower().Contains("internal server error"))
                        {
                            ProcessTextFile(theText);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Same polling as the feed waiter, but the result goes to the code parser.
    /// </summary>
    IEnumerator WaitForDownloadCode()
    {
        bool finished = false;
        while (!finished)
        {
            if (downloadingFile != null)
            {
                yield return new WaitForSeconds(1.0f);
                if (downloadingFile != null)
                {
                    if (downloadingFile.isDone)
                    {
                        string theError = downloadingFile.error;
                        string theText = (string.IsNullOrEmpty(theError) ? downloadingFile.text : string.Empty);
                        finished = true;
                        downloadingFile = null;
                        if (theError == null && theText != null && !theText.ToLower().Contains("internal server error"))
                        {
                            ProcessTextFileCode(theText);
                        }
                    }
                }
            }
        }
    }

    void ProcessTextFile(string fileContents)
    {
        if (fileContents != string.Empty)
        {
            // Double LF is collapsed before CRLF and CR are turned into LF, so blank lines written
            // with CRLF survive as empty tokens.
            fileContents = fileContents.Replace("\n\n", "\n");
            fileContents = fileContents.Replace("\r\n", "\n");
            fileContents = fileContents.Replace("\r", "\n");
            string[] tokens = fileContents.Split(new String[] { "\n" }, StringSplitOptions.None);
            string tok = string.Empty, val = string.Empty, contents = string.Empty;
            string interstitialTxt = string.Empty, banTxt = string.Empty, optTxt = string.Empty;
            for (int i = 0; i <= tokens.GetUpperBound(0); )
            {
                // The first line of the file is never treated as a header or as content.
                if (i == 0) { i++; continue; }
                tok = tokens[i]; i++;
                if (tok.StartsWith("[") && i <= tokens.GetUpperBound(0))
                {
                    val = tokens[i];
                    contents = string.Empty;
                    while (!val.StartsWith("["))
                    {
                        if (contents != string.Empty) contents += "\n";
                        contents += val;
                        i++;
                        if (i > tokens.GetUpperBound(0)) { val = string.Empty; break; }
                        val = tokens[i];
                    }
                }
                while (contents.EndsWith("\r") || contents.EndsWith("\n"))
                {
                    contents = contents.Remove(contents.Length - 1);
                }

                // Headers are matched case-insensitively by substring, so "[Interstitial]" or
                // "[house banner]" both match. A later matching section overwrites an earlier one.
                if (tok.ToLower().Contains("interstitial")) { interstitialTxt = contents; }
                if (tok.ToLower().Contains("banner")) { banTxt = contents; }
                if (tok.ToLower().Contains("options")) { optTxt = contents; }
            }

            // Options are applied on every successful feed, before the usage threshold is checked.
            if (!string.IsNullOrEmpty(optTxt))
            {
                OnlineOptions.ProcessText(optTxt);
            }

            // A missing key reads as 0, so the first processed feed stores 1.
            int checkUsage = PlayerPrefs.GetInt(KEY_ADSCHECKUSAGE);
            checkUsage++;
            SetAdCheckUsage(checkUsage);
            // House ads are loaded only from the sixth processed feed onward, and only after more
            // than 7 completed puzzles.
            if (checkUsage >= ADSCHECK_COUNT && Globals.savegame.numPuzzlesCompleted > 7)
            {
                if (!string.IsNullOrEmpty(interstitialTxt))
                {
                    Globals.adminBehavior.norvitiaInterstitial.ProcessTextFile(interstitialTxt);
                }
                if (!string.IsNullOrEmpty(banTxt))
                {
                    Globals.adminBehavior.norvitiaBanner.ProcessTextFile(banTxt);
                }
            }
        }
    }
    public void SetAdCheckUsage(int checkUsage)
    {
        PlayerPrefs.SetInt(KEY_ADSCHECKUSAGE, checkUsage);
    }
    /// <summary>
    /// Each line is split on "=" and only the first two parts are used. "rast=true" unlocks the
    /// purchase, and "stars=N" sets the score, with the current score passed as TryParseInt's
    /// fallback. Keys and "true" are compared case-insensitively.
    /// </summary>
    void ProcessTextFileCode(string fileContents)
    {
        if (fileContents != string.Empty)
        {
            fileContents = fileContents.Replace("\n\n", "\n");
            fileContents = fileContents.Replace("\r\n", "\n");
            fileContents = fileContents.Replace("\r", "\n");
            string[] tokens = fileContents.Split(new String[] { "\n" }, StringSplitOptions.None);
            string item = string.Empty;
            bool updateComplete = false;
            for (int i = 0; i <= tokens.GetUpperBound(0); i++)
            {
                item = tokens[i];
                string[] tok = item.Split(new String[] { "=" }, StringSplitOptions.None);
                if (tok.GetUpperBound(0) >= 1)
                {
                    if (tok[0].ToLower() == "rast" && tok[1].ToLower() == "true")
                    {
                        Globals.adminBehavior.UnlockPurchase();
                        updateComplete = true;
                    }
                    else if (tok[0].ToLower() == "stars")
                    {
                        Globals.savegame.score = kTools.TryParseInt(tok[1], Globals.savegame.score);
                        updateComplete = true;
                    }
                }
            }

            // Shows one confirmation box however many lines matched, and none if no line matched.
            if (updateComplete)
            {
                Globals.messageBoxBehavior.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, "Updated!", Globals.textManager.GetText("OK"));
            }
        }
    }
}
