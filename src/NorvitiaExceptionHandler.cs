/*
 * Captures Unity log messages and reports new errors and exceptions as form posts. OnEnable hooks
 * HandleLog into the log callback and OnDisable removes it, while CrashLog feeds an error in as an
 * Exception. HandleLog keeps the latest message in public fields, filters by type, one known
 * message and duplicates, and caps the count. It starts the ThreadLogError coroutine only when a
 * network is reachable. DontDestroyOnLoad keeps the object, and its history, across scene loads,
 * and Instance finds it lazily.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class NorvitiaExceptionHandler : MonoBehaviour
{
	
	//----------------------------------------------------------------------------
	//----------------------------------------------------------------------------
	//----------------------------------------------------------------------------
	//MEMBER VARIABLES
	
	public const int LIMIT_CRASHES = 5;
    /// <summary>
    /// Holds keys of error, "-" and stack trace already handled. Its count is checked against
    /// LIMIT_CRASHES, so after five distinct entries in a session nothing more is recorded or sent.
    /// </summary>
    private List<string> LoggedExceptions = new List<string>();
	/// <summary>
	/// output, stack and result are overwritten on every log call, including ignored ones, because
	/// they are set before any filter.
	/// </summary>
	public string output = string.Empty;
	public string stack = string.Empty;
	public string result = string.Empty;
	
	//----------------------------------------------------------------------------
	//----------------------------------------------------------------------------
	//----------------------------------------------------------------------------
	//INITIALIZATION
	
	//Instance

    private static NorvitiaExceptionHandler s_Instance = null;
    /// <summary>
    /// Cached after the first successful FindObjectOfType. While no handler exists, each access
    /// searches again and, in the editor, logs the message again.
    /// </summary>
    public static NorvitiaExceptionHandler Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(NorvitiaExceptionHandler)) as NorvitiaExceptionHandler;
                if (s_Instance == null && Application.isEditor)
                    Debug.Log("Could not locate a NorvitiaExceptionHandler object. You have to have exactly one NorvitiaExceptionHandler in the scene.");
            }

            return s_Instance;
        }
    }
	
	//----------------------------------------------------------------------------
	//----------------------------------------------------------------------------
	//----------------------------------------------------------------------------
	//MONOBEHAVIOR METHODS

	void Awake()
	{
		//Initialize
		DontDestroyOnLoad(gameObject);
		LoggedExceptions.Clear();
	}
	
	void OnEnable()
	{
		// Logging is captured only between OnEnable and OnDisable, which passes null to
		// unregister.
		Application.RegisterLogCallback(new Application.LogCallback(HandleLog));
	}
	
	void OnDisable()
	{
		Application.RegisterLogCallback(null);
	}
	
	//----------------------------------------------------------------------------
	//----------------------------------------------------------------------------
	//----------------------------------------------------------------------------
	//API METHODS

	public void CrashLog(string error, string stackTrace)
	{
		//Call the private method
		HandleLog(error, stackTrace, LogType.Exception);
	}

	//----------------------------------------------------------------------------
	//----------------------------------------------------------------------------
	//----------------------------------------------------------------------------
	//PRIVATE METHODS

	private void HandleLog(string error, string stackTrace, LogType type)
	{
		// For example, an Exception "Boom" gives output "Exception: Boom".
		output = type.ToString() + ": " + error;
		stack = stackTrace;
		result = string.Empty;
		
		//If we reached the limit for crashes, peace out
		if (LoggedExceptions.Count >= LIMIT_CRASHES)
			return;
					
				
		//Ignore some exceptions
		if (type != LogType.Error && type != LogType.Exception)
			return;
		
		// Messages with this text are skipped before deduplication, so they never count toward the
		// cap.
		if (error.Contains("Call connect() and wait for onConnected()"))
			return;
			
		// The same text with a different stack trace counts as a new entry.
		if (LoggedExceptions.Contains(error + "-" + stackTrace))
			return;

        LoggedExceptions.Add(error + "-" + stackTrace);
		
		// The entry was added before this reachability check, so an error first seen offline uses
		// up a slot and is never sent later.
		if (Application.internetReachability != NetworkReachability.NotReachable)
			StartCoroutine(ThreadLogError(error, stackTrace));
	}
	
	private IEnumerator ThreadLogError(string error, string stackTrace)
	{
		// Runs as a Unity coroutine on the main thread. It posts the error, stack trace and device
		// and app details as form fields, then waits for the response.
		WWWForm form = new WWWForm();
		form.AddField("Error", error);
		form.AddField("StackTrace", stackTrace);
		form.AddField("Key", "YOUR_API_KEY"); //api key
		form.AddField("Product", "Sudoku Epic - " + Norvitia.NorvitiaPlatform.platformType);
		form.AddField("Version", "2.1.7 - " + 17);
		
		form.AddField("DeviceModel", SystemInfo.deviceModel);
		form.AddField("DeviceType", SystemInfo.deviceType.ToString());
		form.AddField("LoadedLevelName", Application.loadedLevelName);
		form.AddField("MaxTextureSize", SystemInfo.maxTextureSize);
		form.AddField("OperatingSystem", SystemInfo.operatingSystem);
		form.AddField("Platform", Application.platform.ToString());
		form.AddField("SystemMemorySize", SystemInfo.systemMemorySize);
		form.AddField("UnityVersion", Application.unityVersion);
		form.AddField("SystemLanguage", Application.systemLanguage.ToString());
		
		WWW www = new WWW("http://errors.example/logerror.php", form);
		yield return www;
		
		// result is set only on success; a failed request leaves it empty, as HandleLog set it.
		if (www != null && string.IsNullOrEmpty(www.error))		
			result = "Logged! " + www.text;		
	}
}
