using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Converters;
using UnityEngine;
using UnityEngine.Events;

public class SaveLoadManager : MonoBehaviour
{
    public static SaveLoadManager Instance { get; protected set; }
    public static string SavePathForPlayers;
    public static string SavePathForSettings;
    public static string SaveDataFileExtension;
    

    // this is given to TempPlayer when ever a new player is loaded, is then checked to see how many sessions it has, which then translates into new session name
    public UnityEvent<Session> OnLastSessionLoad;

    private Manager manager;

    public delegate void OnDataLoadHandler();
    public event OnDataLoadHandler OnDataLoad;

    public delegate void OnDataSaveHandler();
    public event OnDataSaveHandler OnDataSave;

    public delegate void OnAppSettingsLoadHandler();
    public event OnAppSettingsLoadHandler OnAppSettingsLoad;

    public delegate void OnPlayerLoadHandler();
    public event OnPlayerLoadHandler OnPlayerLoad;

    public delegate void OnPlayerSaveHandler();
    public event OnPlayerSaveHandler OnPlayerSave;

    public delegate void OnPlayerDeleteHandler();
    public event OnPlayerDeleteHandler OnPlayerDelete;

    public delegate void OnAllSessionsLoadedHandler();
    public event OnAllSessionsLoadedHandler OnAllSessionsLoaded;

    public delegate void OnSessionLoadHandler();
    public event OnSessionLoadHandler OnSessionLoad;

    public delegate void OnSessionSaveHandler();
    public event OnSessionSaveHandler OnSessionSave;

    public delegate void OnSessionDeleteHandler();
    public event OnSessionDeleteHandler OnSessionDelete;

    void OnEnable()  //  SaveData gets lodded before any other gameObject calls OnEnable();
    {
        // A second instance, destroyed in Awake, subscribes to nothing.
        if (Instance != this) return;
        manager = Manager.Instance;
        // Multicast handlers run in subscription order, so on a player load a new session is
        // created, then the session list is refreshed, then the link name is copied.
        this.OnPlayerLoad += CreateNewSession;
        this.OnPlayerSave += GetAllPlayers;
        this.OnPlayerDelete += GetAllPlayers;
        this.OnSessionSave += SavePlayer;
        this.OnSessionDelete += SavePlayer;
        this.OnPlayerLoad += GetAllCurrentPlayerSessions;
        this.OnPlayerLoad += UpdateLinkMessage;
        this.OnPlayerSave += GetAllCurrentPlayerSessions;
        this.OnPlayerSave += UpdateLinkMessage;

        // The threaded log callback can be raised from threads other than the main one, so
        // LogDebug may run off the main thread.
        Application.logMessageReceivedThreaded += LogDebug;

        LoadApplicationSettings();
        LoadNetworkSettings();

        // OnEnable runs after Awake on the same object, so the save paths are already set. The
        // handlers above are subscribed before any load starts, so the events raised by these
        // loads reach them.
        if (manager.CurrentPlayer.ID == "0000")
        {
            LoadPlayer("0000");
        }
    }

    private void UpdateLinkMessage()
    {
        Manager.Instance.clientMessage.Lnk.Nm = Manager.Instance.TempPlayer.name;
    }

    private void Awake()
    {
        // A second instance destroys its own GameObject and returns before the paths are set or
        // directories are created.
        if (Instance != null && Instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        // These paths must exist before OnEnable, which loads settings and can load player "0000"
        // from them.
        SavePathForPlayers = Path.Combine(Application.persistentDataPath, "SaveData", "Players");
        SavePathForSettings = Path.Combine(Application.persistentDataPath, "SaveData", "Settings");
        SaveDataFileExtension = ".asset";

        CreateSavePathDirectories();
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // triggers always on app close
            SavePlayer();
            SaveNetworkSettings();
            SaveApplicationSettings();
            CheckTempStringsAndWriteToFile();
        }
    }

    private void OnApplicationQuit()
    {
        // triggers on windows desktop app close
        SavePlayer();
        SaveNetworkSettings();
        SaveApplicationSettings();
        CheckTempStringsAndWriteToFile();
    }

    private void CheckTempStringsAndWriteToFile()
    {
        // this functonality triggers clean up on application close, if there is still data left in forlogging string
        // it gets written immediately into their respective files
        if (debugLogCount > 0)
        {
            // The buffer is copied and reset before the background write starts, so new lines go
            // into an empty buffer while the old text is appended to the file.
            tempDebugLog = new string(debugLog);
            debugLog = "";
            debugLogCount = 0;
            // WriteStringToFile function is called on a different thread
            WriteStringToFileOnOtherThread(tempDebugLog, debugLogFilePath, debugLogFileName);
        }
        else if (debugLogFileName.Length > 0) debugLogFileName = "";

        if (messagesCount > 0)
        {
            tempMessages = new string(messages);
            messages = "";
            messagesCount = 0;
            // WriteStringToFile function is called on a different thread
            WriteStringToFileOnOtherThread(tempMessages, messagesFilePath, messagesFileName);
        }
        else if (messagesFileName.Length > 0) messagesFileName = "";
    }

    private void CreateSavePathDirectories()
    {
        messagesFilePath = Path.Combine(Application.persistentDataPath, "LogFiles", "Messages");
        if (!Directory.Exists(messagesFilePath)) Directory.CreateDirectory(messagesFilePath);
        debugLogFilePath = Path.Combine(Application.persistentDataPath, "LogFiles", "DebugLog");
        if (!Directory.Exists(debugLogFilePath)) Directory.CreateDirectory(debugLogFilePath);

        if (!Directory.Exists(SavePathForPlayers)) Directory.CreateDirectory(SavePathForPlayers);
        if (!Directory.Exists(SavePathForSettings)) Directory.CreateDirectory(SavePathForSettings);
    }

    //-----DEBUGLOGGING------------------------------------------------------------------------

    string dateTimeFormat = "dd.MM.yyyy HH:mm:ss.fff"; // microseconds are not enough to distinguish between Server/Client Messages, 
                                                       // total overkill but should not be a problem since that data can be reduced later, on big files on client side

    // MESSAGES
    int messagesMaxCount = 128;
    int messagesCount;
    string messages = "";
    string tempMessages = "";
    string messagesFileName = "";
    string messagesFilePath = "";

    public void LogMessages(DateTime incomingServerMessageTime, DateTime outgoingClientMessageTime)
    {
        // turn off log server messages and client messages, it resets filecount and writes remaining data in string to textfile
        if (Manager.Instance.ApplicationSettings.LogServerMessages || Manager.Instance.ApplicationSettings.LogClientMessages)
        {
            // The file name is fixed on the first entry after logging is switched on. Every flush
            // until logging is switched off again appends to that same file.
            if (messagesFileName.Length == 0)
            messagesFileName = DateTime.Now.ToString("yyyyMMdd-HH-mm-ss") + "_ClientServerMessages.txt";

            AddMessagesToString(incomingServerMessageTime, outgoingClientMessageTime);
        }
        else
        {
            // Switching both message flags off flushes whatever is buffered and then closes the
            // file name on a later call, so the next run writes a new file.
            if (messagesCount > 0)
            {
                tempMessages = new string(messages);
                messages = "";
                messagesCount = 0;
                // WriteStringToFile function is called on a different thread
                WriteStringToFileOnOtherThread(tempMessages, messagesFilePath, messagesFileName);
            }
            else if (messagesFileName.Length > 0) messagesFileName = "";
        }
    }

    // Add the messages to string
    private void AddMessagesToString(DateTime incomingServerMessageTime, DateTime outgoingClientMessageTime)
    {
        if (manager.ApplicationSettings.LogServerMessages) 
        {
            messages += incomingServerMessageTime.ToString(dateTimeFormat) + ": Server: " + manager.rgController.JSON + "\n"; 
        }
        if (manager.ApplicationSettings.LogClientMessages)
        {
            messages += outgoingClientMessageTime.ToString(dateTimeFormat) + ": Client: " + manager.ClientMessageString + "\n";
        }

        // One count can cover two lines when both server and client logging are on, so a flush at
        // 128 can hold up to 256 lines.
        messagesCount++;

        // once we reach 128 lines trigger a write to file function, reset the string and count
        if (messagesCount >= messagesMaxCount)
        {
            tempMessages = new string(messages);
            messages = "";
            messagesCount = 0;
            // WriteStringToFile function is called on a different thread
            WriteStringToFileOnOtherThread(tempMessages, messagesFilePath, messagesFileName);
        }
    }

    // DEBUG LOG
    int debugLogMaxCount = 128;
    int debugLogCount;
    string debugLog = "";
    string tempDebugLog = "";
    string debugLogFileName = "";
    string debugLogFilePath = "";

    // Raised from any thread, so one entry at a time.
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    public void LogDebug(string condition, string stackTrace, LogType type)
    {
        // turn off debuglog logging, it resets filecount and writes remaining data in string to textfile
        if(Manager.Instance.ApplicationSettings.LogDebugMessages)
        {
            if (debugLogFileName.Length == 0)
            debugLogFileName = DateTime.Now.ToString("yyyyMMdd-HH-mm-ss") + "_DebugLog.txt";

            AddDebugLogToString(condition, stackTrace, type);
        }
        else
        {
            if (debugLogCount > 0)
            {
                tempDebugLog = new string(debugLog);
                debugLog = "";
                debugLogCount = 0;
                // WriteStringToFile function is called on a different thread
                WriteStringToFileOnOtherThread(tempDebugLog, debugLogFilePath, debugLogFileName);
            }
            else if (debugLogFileName.Length > 0) debugLogFileName = "";
        }
    }

    /// <summary>
    /// Entries of any type other than Log also get their stack trace appended on the same line.
    /// </summary>
    private void AddDebugLogToString(string condition, string stackTrace, LogType type)
    {
        // Only assert, warning and error have stackTrace while Log and Exception doesn't. Warnings and Exceptions will still be Logged, 
        // even if an exception was serialized just now beacause Logging has been turned of and back on since the exception away,
        // thus the exeption are written into the log file when they occur.
        if (type != LogType.Log)
        {
            debugLog += string.Format("{0}: {1}: {2}; StackTrace: {3}\n", DateTime.Now.ToString(dateTimeFormat), type, condition, stackTrace); 
        }
        else
        {
            debugLog += string.Format("{0}: {1}: {2}\n", DateTime.Now.ToString(dateTimeFormat), type, condition);
        }

        debugLogCount++;

        // once we reach 128 lines trigger a write to file function, reset the string and count
        if (debugLogCount >= debugLogMaxCount)
        {
            tempDebugLog = new string(debugLog);
            debugLog = "";
            debugLogCount = 0;
            // WriteStringToFile function is called on a different thread
            WriteStringToFileOnOtherThread(tempDebugLog, debugLogFilePath, debugLogFileName);            
        }
    }

    // DEBUG LOG and MESSAGE LOG
    private object fileWriteLock = new object();

    /// <summary>
    /// The text and file name are taken when the flush is asked for, not when the task runs.
    /// </summary>
    private void WriteStringToFileOnOtherThread(string messages, string filePath, string fileName)
    {
        Task.Run(() => { WriteStringToFile(messages, filePath, fileName); });
    }

    private void WriteStringToFile(string messages, string filePath, string fileName)
    {
        string fullFilePath = Path.Combine(filePath, fileName);

        try
        {
            // AppendAllText creates the file if it is missing and otherwise adds to its end, so
            // repeated flushes build one file; one write at a time, so flushes do not overwrite
            // each other.
            lock (fileWriteLock)
            {
                File.AppendAllText(fullFilePath, messages);
            }
            messages = "";
        }
        catch (Exception e)
        {
            // A failed write is logged with this object as context. The buffered text for that
            // flush is not kept anywhere else.
            Debug.LogException(e, this.gameObject);
        }
    }

    // PLAYER RELATED FUNCTION CALLS -----------------------

    //  get all Player assets from SavePath directory and store them in allPlayers 
    public void GetAllPlayers()
    {
        manager.AllPlayers = new List<string>();
        // Directory.GetFiles returns full paths, so only the file names are kept. Unity ".meta"
        // files are skipped here, as they are in every listing below.
        manager.AllPlayers = Directory.GetFiles(SavePathForPlayers).Where(o => !o.Contains(".meta")).Select(Path.GetFileName).ToList();
    }

    public void CreateNewPlayer()
    {
        // The current player is saved before TempPlayer is replaced, so unsaved edits to the
        // previous player are written first.
        SavePlayer();
        manager.TempPlayer = new Player();
        manager.TempPlayer.AttachUniqueID();
        OnPlayerLoad?.Invoke();
        OnDataLoad?.Invoke();
    }
    
    // saves player-data to file based on !CURRENTPLAYER! ID
    public void SavePlayer()
    {
        StartCoroutine(SavePlayerToFile());
    }
    private IEnumerator SavePlayerToFile()
    {
        if(manager.TempPlayer.ID == "0000")
        manager.TempPlayer.name = "<No Patient>";

        // CurrentPlayer becomes a fresh Player built from TempPlayer, so later edits to TempPlayer
        // are not saved until the next save.
        manager.CurrentPlayer = new Player(manager.TempPlayer);
        GetAllCurrentPlayerSessions();
        string jsonString = JsonConvert.SerializeObject(manager.CurrentPlayer, new JsonConverter[] { new StringEnumConverter() });

        string sessionCount;
        if(manager.CurrentPlayer.Sessions == null) sessionCount = "000";
        else sessionCount = manager.CurrentPlayer.Sessions.Count.ToString("000");

        if(manager.CurrentPlayer.ID == "0000") manager.CurrentPlayer.name = "No Patient";

        // The player file name carries the session count, e.g. ID "0000" with 3 sessions gives
        // "0000_003_NoPatient.asset". Spaces are stripped, which is why the name is swapped to "No
        // Patient" just above.
        string fileName = manager.CurrentPlayer.ID + "_" + sessionCount + "_" + manager.CurrentPlayer.name.Replace(" ", "") + SaveDataFileExtension;

        string fullFilePath = Path.Combine(SavePathForPlayers, fileName);
        // The session count is part of the name, so an old file with a different count would
        // otherwise stay next to the new one. Every file matching the ID is removed before
        // writing.
        DeletePlayer(manager.CurrentPlayer.ID, false);

        File.WriteAllText(fullFilePath, jsonString);

        yield return null;

        // The display name is restored after the file name is built, so the UI sees "<No Patient>"
        // again.
        if (manager.CurrentPlayer.ID == "0000")
        manager.CurrentPlayer.name = "<No Patient>";

        OnDataSave?.Invoke();
        OnPlayerSave?.Invoke();
        Debug.Log("Player " + manager.CurrentPlayer.name + "  sucessfully Saved");
    }

    // loads player-data to file based on chosen ID
    public void LoadPlayer(string ID)
    {
        StartCoroutine(LoadPlayerFromFile(ID));
    }
    private IEnumerator LoadPlayerFromFile(string ID)
    {
        foreach (string file in Directory.GetFiles(SavePathForPlayers).Where(o => !o.Contains(".meta")))
        {
            string onlyName = Path.GetFileName(file);

            // The first file whose name contains ID + "_" is used, and the rest are ignored.
            if (onlyName.Contains(ID + "_"))
            {
                string jsonString = File.ReadAllText(file);
                // Deserialization errors are logged as warnings and marked handled, so a partly
                // broken file still yields a Player with whatever parsed.
                manager.TempPlayer = JsonConvert.DeserializeObject<Player>(jsonString, new JsonSerializerSettings()
                {
                    Error = (sender, args) =>
                    {
                        Debug.LogWarning(args.ErrorContext.Error.Message);
                        args.ErrorContext.Handled = true;
                    }
                });
                yield return manager.TempPlayer;

                if (ID == "0000")
                    manager.TempPlayer.name = "<No Patient>";

                OnPlayerLoad?.Invoke();
                OnDataLoad?.Invoke();

                Debug.Log("Player " + onlyName + " sucessfully loaded");
                yield break;
            }
        }

        // File Not found...
        if (ID == "0000")
        {
            Debug.Log("Player with ID" + ID + " could not be found, creating new Save File for <No Patient>");
            manager.TempPlayer.name = "<No Patient>";
            SavePlayer();
        }
        else
        {
            Debug.Log("Player with ID " + ID + " could not be found");
        }
    }

    // deletes player-data file based on chosen ID
    public void DeletePlayer(string ID, bool deleteAllSessionsToo)
    {
        foreach (string file in Directory.GetFiles(SavePathForPlayers).Where(o => !o.Contains(".meta")))
        {
            string onlyName = Path.GetFileName(file);

            if (onlyName.Contains(ID + "_"))
            {
                File.Delete(file);
                if (deleteAllSessionsToo)
                {
                    // Deleting the player that is currently loaded switches to the placeholder
                    // before its session folder is emptied.
                    if (manager.CurrentPlayer.ID == ID)
                        LoadPlayer("0000");
                    DeleteAllPlayerSessions(ID);
                }
                OnPlayerDelete?.Invoke();
            }
        }
    }

    public void DiscardPlayerChanges()
    {
        manager.TempPlayer = new Player(manager.CurrentPlayer);

        OnPlayerLoad?.Invoke();
        OnDataLoad?.Invoke();
    }

    public void SaveNetworkSettings()
    {
        string jsonString = JsonConvert.SerializeObject(manager.NetworkSettings, new JsonConverter[] { new StringEnumConverter() });
        string fullFilePath = Path.Combine(SavePathForSettings, "NetworkSettings" + SaveDataFileExtension);

        // Any existing file is removed before the new JSON is written.
        if (File.Exists(fullFilePath))
        {
            File.Delete(fullFilePath);
        }
        File.WriteAllText(fullFilePath, jsonString);

        OnDataSave?.Invoke();
        Debug.Log("NetworkSettings sucessfully Saved");
    }

    public void LoadNetworkSettings()
    {
        string fullFilePath = Path.Combine(SavePathForSettings, "NetworkSettings" + SaveDataFileExtension);
        StartCoroutine(LoadNetworkSettingsFromFile(fullFilePath));
    }
    private IEnumerator LoadNetworkSettingsFromFile(string filename)
    {

        if (File.Exists(filename))
        {
            string jsonString = File.ReadAllText(filename);
            manager.NetworkSettings.ChangeSettingsTo(JsonConvert.DeserializeObject<NetworkSettings>(jsonString, new JsonSerializerSettings()
            {
                Error = (sender, args) =>
                {
                    Debug.LogWarning(args.ErrorContext.Error.Message);
                    args.ErrorContext.Handled = true;
                }
            }));

            yield return null;
            OnDataLoad?.Invoke();
            Debug.Log("NetworkSettings sucessfully loaded");
        }
        else
        {
            Debug.Log("NetworkSettings could not be found, creating new file");
            // A missing file means defaults are written, so the next start finds a settings file.
            manager.NetworkSettings = new NetworkSettings();
            SaveNetworkSettings();
        }
    }

    public void SaveApplicationSettings()
    {
        string jsonString = JsonConvert.SerializeObject(manager.ApplicationSettings, new JsonConverter[] { new StringEnumConverter() });
        string fullFilePath = Path.Combine(SavePathForSettings, "ApplicationSettings" + SaveDataFileExtension);

        if (File.Exists(fullFilePath))
        {
            File.Delete(fullFilePath);
        }
        File.WriteAllText(fullFilePath, jsonString);

        OnDataSave?.Invoke();
        // Saving also raises the settings-load event, so listeners refresh after every save, not
        // only after a load.
        OnAppSettingsLoad?.Invoke();
        Debug.Log("ApplicationSettings sucessfully Saved");
    }

    public void LoadApplicationSettings()
    {
        string fullFilePath = Path.Combine(SavePathForSettings, "ApplicationSettings" + SaveDataFileExtension);
        StartCoroutine(LoadApplicationSettingsFromFile(fullFilePath));
    }
    private IEnumerator LoadApplicationSettingsFromFile(string filename)
    {

        if (File.Exists(filename))
        {
            string jsonString = File.ReadAllText(filename);
            manager.ApplicationSettings = JsonConvert.DeserializeObject<ApplicationSettings>(jsonString);
            // All three logging switches are forced off on every load, so logging never resumes on
            // its own after a restart, whatever was saved.
            manager.ApplicationSettings.LogServerMessages = manager.ApplicationSettings.LogDebugMessages = manager.ApplicationSettings.LogClientMessages = false;
            yield return null;
            OnDataLoad?.Invoke();
            OnAppSettingsLoad?.Invoke();            
            Debug.Log("ApplicationSettings sucessfully loaded");
        }
        else
        {
            Debug.Log("ApplicationSettings could not be found, creating new Save file");
            SaveApplicationSettings();
        }
    }

    [Serializable]
    // for KeybindMenu... just 3 strings
    public struct ExportableKeyCode
    {
        public string Menu;
        public string MenuItem;
        public string KeyCodeID;
    }
    public static void ExportKeyCodesToFile(List<GetAllKeyCodesFromCanvas.OneKeyCodeMenu> KeyCodeMap)
    {
        // This writes under Application.dataPath, not persistentDataPath, so the key map ends up
        // inside the project folder.
        string filePath = Path.Combine(new string[] { (Application.dataPath + "/_Project/KeyCodeMap") });
        if (!Directory.Exists(filePath)) Directory.CreateDirectory(filePath);
        List<ExportableKeyCode> ExportableKeyCodeList = new List<ExportableKeyCode>();

        foreach (var KeyCodeMenu in KeyCodeMap)
        {
            foreach (var KeyCodeID in KeyCodeMenu.KeyCodes)
            {
                ExportableKeyCode EKC = new ExportableKeyCode();
                EKC.Menu = KeyCodeMenu.GameMenuObj.name;
                EKC.MenuItem = KeyCodeID.Input_Object.name;
                EKC.KeyCodeID = KeyCodeID.Input_KeyCode;
                ExportableKeyCodeList.Add(EKC);
            }
        }

        string jsonString = JsonConvert.SerializeObject(ExportableKeyCodeList.ToArray(), new JsonConverter[] { new StringEnumConverter() });
        string fullFilePath = Path.Combine(filePath, "KeyCodes.txt");
        if (File.Exists(fullFilePath))
            File.Delete(fullFilePath);
        File.WriteAllText(fullFilePath, jsonString);
        Debug.Log("KeyBinds sucessfully Saved to " + fullFilePath);
    }

    // SESSION RELATED FUNCTION CALLS -----------------------
    public static string GetCurrentPlayerSessionDirectory()
    {
        return Path.Combine(SavePathForPlayers, Manager.Instance.CurrentPlayer.ID + "_Sessions");
    }

    public static string GetPlayerIDSessionDirectory(string ID)
    {
        return Path.Combine(SavePathForPlayers, ID + "_Sessions");
    }

    public string GetSessionSaveFileName(Session session)
    {
        // The name is built from the current player's ID and the session time to the minute, e.g.
        // "0000_20240105-1307.asset". DeleteSession relies on this layout.
        return manager.CurrentPlayer.ID + "_" + session.sessionTime.ToString("yyyyMMdd-HHmm") + SaveDataFileExtension;
    }

    public void GetAllCurrentPlayerSessions()
    {
        Session referenceSession = new Session();
        // The sessions are those of TempPlayer, whose list is filled: on a load it is the player
        // just loaded, while CurrentPlayer is still the previous one.
        string playerIDSessionDirectory = GetPlayerIDSessionDirectory(manager.TempPlayer.ID);
        // The list is created if null and then cleared, so after the call it holds exactly the
        // sessions read from disk, or none if the folder is missing.
        if (manager.TempPlayer.Sessions == null) manager.TempPlayer.Sessions = new List<Session>();

        manager.TempPlayer.Sessions.Clear(); // we clear it here, so it reflects the amout of sessions to be read again from list.

        // add it to TempPlayerSessions, but only once all Sessions are loaded and checked, otherwise this function would be called multiple times on Sessions itself ... recursive loop
        if (Directory.Exists(playerIDSessionDirectory))
        {
            // Names sort by session time, so the list is oldest first.
            foreach (string file in Directory.GetFiles(playerIDSessionDirectory).Where(o => !o.Contains(".meta")).OrderBy(o => o, StringComparer.Ordinal))
            {
                string onlyName = Path.GetFileName(file);

                if (onlyName.Contains(onlyName))
                {
                    string jsonString = File.ReadAllText(file);
                    Manager.Instance.TempPlayer.Sessions.Add
                        (new Session(JsonConvert.DeserializeObject<Session>(jsonString, new JsonSerializerSettings()
                        {
                            Error = (sender, args) =>
                            {
                                Debug.LogWarning(args.ErrorContext.Error.Message);
                                args.ErrorContext.Handled = true;
                            },
                            ContractResolver = new DynamicContractResolver(UtilityScripts.GetPropertyName<List<Session.SessionTickData>>(() => referenceSession.SessionTickDataList)),
                        }
                    )));
                }
            }
        }

        // This fires even when the session folder does not exist.
        OnAllSessionsLoaded?.Invoke();
    }

    public void CreateNewSession()
    {
        manager.TempSession = new Session();
        manager.CurrentSession = new Session();
        OnDataLoad?.Invoke();
        Debug.Log("New Session created");
    }

    // saves player-data to file based on current LOADEDsession
    public void SaveSession()
    {
        StartCoroutine(SaveSessionToFile());
    }
    public IEnumerator SaveSessionToFile()
    {
        // prevent saving without data
        if (manager.TempSession.SessionTickDataList.Count <= 0)
        {
            Debug.LogWarning("Session has no Data included, aborting saving");
            yield break;
        }

        #region part1
        manager.CurrentSession = new Session(manager.TempSession);
        manager.CurrentSession.CalculateAllData();

        // save this to external string and Serialize that string to JSON on other thread (prevent saving while serializor still convertung JSON)
        Session sessionToSave = new Session(manager.CurrentSession);
        string jsonString = "";
        Task serializeOnOtherThread = Task.Factory.StartNew(() => jsonString = JsonConvert.SerializeObject(sessionToSave, new JsonConverter[] { new StringEnumConverter() }));
        // The coroutine waits here because the file write below needs the finished jsonString.
        yield return new WaitUntil(() => serializeOnOtherThread.IsCompleted);
        #endregion

        #region part2
        // writing on seperate thread
        string fileName = GetSessionSaveFileName(sessionToSave);
        string fullFilePath = Path.Combine(GetCurrentPlayerSessionDirectory(), fileName);
        if (!Directory.Exists(GetCurrentPlayerSessionDirectory()))
            Directory.CreateDirectory(GetCurrentPlayerSessionDirectory());

        // Session file names go down to the minute, so two saves in the same minute map to the
        // same stem. The older file is removed first and the new one takes its place.
        DeleteSession(fileName);
        Task writeOnOtherThread = Task.Factory.StartNew(() => File.WriteAllText(fullFilePath, jsonString));
        yield return new WaitUntil(() => writeOnOtherThread.IsCompleted);
        #endregion

        OnSessionSave?.Invoke();
        OnDataSave?.Invoke();
        Debug.Log("Session " + fileName + "  sucessfully Saved");
    }

    // loads player-data to file based on chosen ID
    public void LoadSession(string sessionName)
    {
        StartCoroutine(LoadSessionFromFile(sessionName));
    }
    private IEnumerator LoadSessionFromFile(string sessionName)
    {
        foreach (string file in Directory.GetFiles(GetCurrentPlayerSessionDirectory()).Where(o => !o.Contains(".meta")))
        {
            string onlyName = Path.GetFileName(file);
            if (onlyName.Contains(sessionName))
            {
                // moved it into seperate thread again since we dont call Serialization instantly from here,
                // youll have to wait on saving too, but it will prevent empty sernsogram or reference it will be called by if() while not loaded completely
                Task deSerializeOnOtherThread = Task.Factory.StartNew(() => Manager.Instance.CurrentSession = JsonConvert.DeserializeObject<Session>
                    (File.ReadAllText(file), new JsonSerializerSettings()
                    {
                        Error = (sender, args) =>
                        {
                            Debug.LogWarning(args.ErrorContext.Error.Message);
                            args.ErrorContext.Handled = true;
                        },
                    })
                );
                yield return new WaitUntil(() => deSerializeOnOtherThread.IsCompleted);

                OnSessionLoad?.Invoke();
                OnDataLoad?.Invoke();
                Debug.Log("Session " + onlyName + " sucessfully loaded");
                yield break;
            }
        }

        Debug.Log("Session with ID " + sessionName + " could not be found");
    }

    // basically the same as loading a regular session, but triggers a different event to handle this session differently on "finish init"
    public void LoadLastSession()
    {
        // With no sessions, listeners are still called, with null, through the main-thread
        // dispatcher, so they always get exactly one callback.
        if(Manager.Instance.CurrentPlayer.Sessions.Count > 0)
        {
            string sessionName = GetSessionSaveFileName(Manager.Instance.CurrentPlayer.Sessions.Last());
            StartCoroutine(LoadLastSessionFromFile(sessionName));
        }
        else UnityMainThreadDispatcher.Instance().Enqueue(() => OnLastSessionLoad?.Invoke(null));
    }
    private IEnumerator LoadLastSessionFromFile(string sessionName)
    {
        foreach (string file in Directory.GetFiles(GetCurrentPlayerSessionDirectory()).Where(o => !o.Contains(".meta")))
        {
            string onlyName = Path.GetFileName(file);
            if (onlyName.Contains(sessionName))
            {
                Task deSerializeOnOtherThread = Task.Factory.StartNew(() => Manager.Instance.LastRecordedSession = JsonConvert.DeserializeObject<Session>
                    (File.ReadAllText(file), new JsonSerializerSettings()
                    {
                        Error = (sender, args) =>
                        {
                            Debug.LogWarning(args.ErrorContext.Error.Message);
                            args.ErrorContext.Handled = true;
                        },
                    })
                );
                yield return new WaitUntil(() => deSerializeOnOtherThread.IsCompleted);

                // Raised through the dispatcher so the UnityEvent listeners run on the main
                // thread.
                UnityMainThreadDispatcher.Instance().Enqueue(() => OnLastSessionLoad?.Invoke(Manager.Instance.LastRecordedSession));
                Debug.Log("Session " + onlyName + " sucessfully loaded");
                yield break;
            }
        }

        Debug.Log("Session with ID " + sessionName + " could not be found");
    }

    // deletes player-data file based on chosen NAME
    public void DeleteSession(string sessionName)
    {
        // only keep the filename without the extension, so if a session is overridden we know we delete the old save and replace it with current save
        sessionName = sessionName.Substring(0, 18);

        foreach (string file in Directory.GetFiles(GetCurrentPlayerSessionDirectory()).Where(o => !o.Contains(".meta")))
        {
            string onlyName = Path.GetFileName(file);

            // This is a substring match, so every file whose name contains the cut-down stem is
            // deleted, and OnSessionDelete fires once for each one. OnSessionDelete is wired to
            // SavePlayer, so each deletion also rewrites the player file.
            if (onlyName.Contains(sessionName))
            {
                File.Delete(file);
                OnSessionDelete?.Invoke();
            }
        }
    }

    public void DeleteAllPlayerSessions(string ID) 
    {
        if (Directory.Exists(GetPlayerIDSessionDirectory(ID)))
        {
            Debug.Log(GetPlayerIDSessionDirectory(ID));
            foreach (string file in Directory.GetFiles(GetPlayerIDSessionDirectory(ID)).Where(o => !o.Contains(".meta")))
            {
                File.Delete(file);
            }
        }
    }

}
