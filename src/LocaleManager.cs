/*
 * Loads localized strings and serves them by key, falling back to the embedded English table.
 * Awake fills two tables from embedded JSON assets: English always, plus the saved or device
 * language. Initialize or Initialize_v2 then picks the locale and records per-language versions
 * from the server. setupLocale then downloads a newer pack with retries, reads the cached file
 * under persistentDataPath, or uses the embedded asset. Each of these paths ends in
 * ParsingLocaleJson, which rebuilds the current table and calls OnFinished to clear inProgress,
 * set loaded and notify subscribers. The chosen code and each cached pack's version are kept in
 * PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;

using UnityEngine;
using UnityEngine.UI;

public class LocaleManager : Singleton<LocaleManager>
{
    public enum LOCALE_CODE
    {
        /// <summary>
        /// UNKNOWN (-1) only marks "no saved or detected code". The names en and ko are also used
        /// in file paths, PlayerPrefs keys, download URLs and server version keys.
        /// </summary>
        UNKNOWN = -1,
        en,
        ko
    };

    [Serializable]
    public class LocaleVersions
    {
        public int lang_en_ver;
        public int lang_de_ver;
        public int lang_it_ver;
        public int lang_fr_ver;
        public int lang_pt_ver;
        public int lang_ru_ver;
        public int lang_es_ver;
        public int lang_ja_ver;
        public int lang_nl_ver;
        public int lang_ko_ver;
        public int lang_zh_ver;
    }

    // Internals
    protected LocaleManager() { }

    /// <summary>
    /// Indexed by fontIndex: slot 0 for every locale except ko, and slot 1 for ko. The array
    /// therefore needs two entries once Korean is selected.
    /// </summary>
    public Font[] fonts;
    private int fontIndex;

    [Header("Default Locale")]
    [SerializeField]
    private TextAsset embededLocale_EN;
    [SerializeField]
    private TextAsset embededLocale_KR;

    // Properties
    public LOCALE_CODE LocaleCode
    {
        get { return _localeCode; }
        set
        {
            // Setting the code also switches the font slot and writes the code to PlayerPrefs.
            // Even a passing assignment, such as UNKNOWN in Initialize before the device language
            // is read, is therefore persisted.
            _localeCode = value;
            SetFontIndex();
            SaveLocaleCode();
        }
    }

    /// <summary>
    /// Initialize, Initialize_v2 and GetAllLangVersionFromServer all return early while this is
    /// set. It stays set from the start of a load until OnFinished.
    /// </summary>
    public bool InProgress { get { return inProgress; } }
    /// <summary>
    /// Becomes true only when ParsingLocaleJson finishes. It is reset to false when Initialize or
    /// Initialize_v2 starts.
    /// </summary>
    public bool Loaded { get { return loaded; } }

    private void SetFontIndex()
    {
        if (_localeCode == LOCALE_CODE.ko)
        {
            fontIndex = 1;
        }
        else
        {
            fontIndex = 0;
        }
    }

    private LOCALE_CODE _localeCode;

    /// <summary>
    /// dicLocale holds the current language's strings. dicEmbededLocale always holds the embedded
    /// English table and is filled only from Awake.
    /// </summary>
    private Dictionary<string, string> dicLocale = new Dictionary<string, string>();
    private Dictionary<string, string> dicEmbededLocale = new Dictionary<string, string>();
    /// <summary>
    /// Counts retries of the current download. setupLocale resets it to 0 before the first attempt.
    /// </summary>
    private int downRetryCount;
    private bool inProgress = false;
    private bool loaded = false;
    /// <summary>
    /// Server pack version per locale. Either ParsingServerVersion overload replaces the whole
    /// dictionary.
    /// </summary>
    private Dictionary<LOCALE_CODE, int> dicServerVersion = new Dictionary<LOCALE_CODE, int>();

    /// <summary>
    /// Server version for LocaleCode as last read by setupLocale. WriteLocaleFileToDevice stores it
    /// as the cached version, so a download must follow setupLocale to record the right number.
    /// </summary>
    private int serverVersion = GameConstant.LOCALE_NOT_EXIST;


    /// <summary>
    /// Starts as an empty lambda, so OnFinished can invoke it without a null check even after every
    /// subscriber has been removed.
    /// </summary>
    private Action OnChangeSubscribes = () => { };

    void Awake()
    {
        // Runs before any server data arrives, so GetStr can answer from the embedded tables right
        // away.
        LoadDefaultLocale();
    }

    // ----- Default Locale ------------------
    private void LoadDefaultLocale()
    {
        // a. 이전에 설정한 로케일 코드가 존재 한다면
        LOCALE_CODE code = LoadLocaleCode();
        // b. 디바이스로 부터 로케일 코드 가져옴
        if (code == LOCALE_CODE.UNKNOWN)
        {
            code = GetSystemLanguageCode();
        }
        // c. 가져왔다면
        if (code == LOCALE_CODE.UNKNOWN)
        {
            code = LOCALE_CODE.en;
        }


        // default는 항상 로드함.
        LoadEmbededLocale(ref dicEmbededLocale, LOCALE_CODE.en);
        // The selected language goes into dicLocale. LocaleCode itself is not set here, so the
        // font slot stays at 0 until the property is assigned.
        LoadEmbededLocale(ref dicLocale, code);
    }

    private TextAsset GetEmbededTextAsset(LOCALE_CODE code)
    {
        switch (code)
        {
            case LOCALE_CODE.en:
                return embededLocale_EN;
            case LOCALE_CODE.ko:
                return embededLocale_KR;
            default:
                // UNKNOWN, or any code without its own asset, falls back to the English asset.
                return embededLocale_EN;
        }
    }
    // ----- Default Locale ------------------

    public void SubscribeLocaleChange(Action OnChange)
    {
        // Subscribers run after each completed load, whichever path setupLocale took.
        OnChangeSubscribes += OnChange;
    }

    public void UnsubscribeLocaleChange(Action OnChange)
    {
        OnChangeSubscribes -= OnChange;
    }

    public void UpdateFont(Text uiText)
    {
        // Only null arguments are guarded; fonts[fontIndex] still needs that slot to exist.
        if (uiText == null || fonts == null)
            return;

        if (uiText.font != fonts[fontIndex])
        {
            uiText.font = fonts[fontIndex];
        }
    }

    public void SetString(Text uiText, string key)
    {
        // uiText must be non-null. UpdateFont ignores null, but the text assignment below does
        // not.
        UpdateFont(uiText);

        uiText.text = GetStr(key);
    }

    public string GetStr(string key)
    {
        // Lookup order is the current table, then embedded English, then the key itself. A missing
        // or empty value in the current table logs an error even when English has the key. For
        // example, a key absent from both tables comes back unchanged, with no newline
        // replacement.
        string value = string.Empty;

        // 본 언어에서 찾는다.
        dicLocale.TryGetValue(key, out value);

        // 없으면 디폴트에서 찾는다.
        if (string.IsNullOrEmpty(value))
        {
            Debug.LogError(string.Format("[LocaleManager] Key:{0} value is null or empty", key));
            dicEmbededLocale.TryGetValue(key, out value);
        }

        // 디폴트에서도 없으면 키 그대로.
        if (string.IsNullOrEmpty(value))
        {
            value = key;
        }
        else
        {
            // The pattern is two backslash characters followed by n, and each such sequence
            // becomes a real newline. A single backslash followed by n is left as it is.
            value = value.Replace("\\\\n", "\n");
        }

        return value;
    }

    public string GetStringLocalPush(string key)
    {
        // Same lookup as GetStr, but silent and without the key fallback or newline replacement.
        // When neither table has the key, TryGetValue leaves value null, so callers can receive
        // null.
        string value = string.Empty;

        // 본 언어에서 찾는다.
        dicLocale.TryGetValue(key, out value);

        // 없으면 디폴트에서 찾는다.
        if (string.IsNullOrEmpty(value))
        {
            dicEmbededLocale.TryGetValue(key, out value);
        }

        return value;
    }

    public void ChangeLocale(LOCALE_CODE newCode, bool checkServer = false)
    {
        // The code is saved and the font slot switched before the reload. This method does not
        // consult inProgress itself.
        LocaleCode = newCode;
        if (checkServer)
        {
            // Both outcomes reload; a failed request only leaves the previous server versions in
            // place. If a version request is already in flight, GetAllLangVersionFromServer
            // returns without calling either callback, so this call does not reload.
            GetAllLangVersionFromServer(OnSuccess: () =>
            {
                setupLocale();
            },
            OnFail: () =>
            {
                setupLocale();
            });
        }
        else
        {
            setupLocale();
        }
    }

    public void GetAllLangVersionFromServer(Action OnSuccess = null, Action OnFail = null)
    {
        if (inProgress)
            return;
        inProgress = true;

        NetworkManager.Instance.GetServerLangVerserion(
            (string result) =>
            {
                Debug.LogError("result" + result);
                // The flag is cleared before the callbacks run, so the reload that ChangeLocale
                // starts from here begins with inProgress false.
                inProgress = false;
                ParsingServerVersion(new JSONObject(result));
                if (OnSuccess != null)
                {
                    OnSuccess();
                }
            },
            () =>
            {
                inProgress = false;
                if (OnFail != null)
                {
                    OnFail();
                }
            }
        );
    }

    private void ParsingServerVersion(JSONObject json)
    {
        if (json == null || json.list == null)
            return;

        // Old entries are dropped first, so a language missing from this reply reads as version 0
        // afterwards.
        dicServerVersion.Clear();
        for (int i = 0; i < json.list.Count; ++i)
        {
            // Example: key lang_ko_ver splits into lang, ko, ver, and arr[1] "ko" parses to
            // LOCALE_CODE.ko. lang_de_ver fails to parse and is logged and skipped, as is a key
            // with no underscore, since arr[1] is read inside the try.
            string[] arr = json.keys[i].Split('_');
            LOCALE_CODE key = LOCALE_CODE.UNKNOWN;
            try
            {
                key = (LOCALE_CODE)Enum.Parse(typeof(LOCALE_CODE), arr[1]);
            }
            catch (Exception e)
            {
                Debug.LogWarning(string.Format("[TP_LOCALE] Error occured when {0} to enum : {1}", json.keys[i], e.Message));
            }

            // A key naming UNKNOWN parses successfully but is skipped here as well.
            if (key == LOCALE_CODE.UNKNOWN)
                continue;

            // The value is read as a JSON string and converted with int.Parse, which throws on
            // text that is not an integer.
            int value = int.Parse(json.list[i].str);
            Debug.Log(string.Format("{0} : {1}", key.ToString(), value));
            // A repeated language keeps the last value seen.
            if (dicServerVersion.ContainsKey(key))
            {
                dicServerVersion[key] = value;
            }
            else
            {
                dicServerVersion.Add(key, value);
            }
        }
    }

    private void ParsingServerVersion(LocaleVersions vers)
    {
        if (vers == null)
            return;

        dicServerVersion.Clear();
        // Only en and ko are taken from the typed versions; the other fields are ignored.
        dicServerVersion.Add(LOCALE_CODE.en, vers.lang_en_ver);
        dicServerVersion.Add(LOCALE_CODE.ko, vers.lang_ko_ver);
    }

    public void Initialize_v2(LocaleVersions versions)
    {
        if (inProgress)
            return;

        // Marks the tables as not loaded until the pipeline reaches OnFinished.
        loaded = false;
        inProgress = true;

        // a. 이전에 설정한 로케일 코드가 존재 한다면
        LocaleCode = LoadLocaleCode();
        // b. 디바이스로 부터 로케일 코드 가져옴
        if (LocaleCode == LOCALE_CODE.UNKNOWN)
        {
            LocaleCode = GetSystemLanguageCode();
        }

        ParsingServerVersion(versions);
        setupLocale();
    }

    public void Initialize(JSONObject json)
    {
        if (inProgress)
            return;

        loaded = false;
        inProgress = true;

        // a. 이전에 설정한 로케일 코드가 존재 한다면
        LocaleCode = LoadLocaleCode();
        // b. 디바이스로 부터 로케일 코드 가져옴
        if (LocaleCode == LOCALE_CODE.UNKNOWN)
        {
            LocaleCode = GetSystemLanguageCode();
        }

        // Versions come from a JSON object, parsed the same way as replies to
        // GetAllLangVersionFromServer. Initialize_v2 uses the typed LocaleVersions instead.
        ParsingServerVersion(json);
        setupLocale();
    }

    private void LoadEmbededLocale(ref Dictionary<string, string> dic, LOCALE_CODE locale)
    {
        TextAsset asset = GetEmbededTextAsset(locale);

        // A missing asset leaves the target dictionary as it was.
        if (asset == null)
            return;

        JSONObject json = new JSONObject(asset.text);
        dic.Clear();

        for (int i = 0; i < json.list.Count; ++i)
        {
            JSONObject obj = json.list[i];

            // Entries lacking any of elements 0 to 2 are skipped. For a repeated key, the first
            // entry wins.
            if (obj == null || obj[0] == null || obj[1] == null || obj[2] == null)
                continue;

            string key = obj[1].str;
            string value = obj[2].str;

            if (!dic.ContainsKey(key))
            {
                dic.Add(key, value);
            }
        }
    }

    private void setupLocale()
    {
        // Four cases are checked in order. First, the server knows a version and the cached one is
        // older: download. Second, neither side has a version: use the embedded asset. Third, the
        // cache file is missing: download. Otherwise, read the cached file, falling back to the
        // embedded asset if reading fails. For example, equal versions with the file present take
        // the last case.
        int deviceVersion = GetDeviceLocaleVersion(LocaleCode);
        serverVersion = GetServerLanguageVersion(LocaleCode);

        if (serverVersion != GameConstant.LOCALE_NOT_EXIST && deviceVersion < serverVersion)
        {
            downRetryCount = 0;
            DownloadLocaleFromServer(LocaleCode);
        }
        else if (serverVersion == GameConstant.LOCALE_NOT_EXIST && deviceVersion == GameConstant.LOCALE_NOT_EXIST)
        {
            ParsingLocaleJson(GetEmbededTextAsset(LocaleCode).text);
        }
        else if (!IsExistLangFileInDevice(LocaleCode))
        {
            downRetryCount = 0;
            DownloadLocaleFromServer(LocaleCode);
        }
        else
        {
            string json = string.Empty;
            if (ReadLangFileFromDevice(GetDeviceLangFilePath(LocaleCode), out json))
            {
                ParsingLocaleJson(json);
            }
            else
            {
                OnTotalFailure();
            }
        }
    }

    private void OnFinished()
    {
        inProgress = false;
        loaded = true;
        // Subscribers run synchronously, after dicLocale has been rebuilt, so they can read the
        // new strings through GetStr.
        OnChangeSubscribes();
    }

    private void DownloadLocaleFromServer(LOCALE_CODE code)
    {
        string serverURL = string.Empty;

        // The dev flag picks the URL format, and the locale name fills its placeholder. Each retry
        // rebuilds the same URL.
        if (Version_TP.Instance.isDevVersion)
        {
            serverURL = string.Format(GameConstant.LOCALE_LANGUAGE_PACK_PATH_DEV_FORAMT, code.ToString());
        }
        else
        {
            serverURL = string.Format(GameConstant.LOCALE_LANGUAGE_PACK_PATH_REAL_FORAMT, code.ToString());
        }

        Debug.Log(string.Format("[TP_LOCALE] Download from {0} server : {1}", Version_TP.Instance.isDevVersion ? "DEV" : "REAL", serverURL));

        // The download runs as a coroutine on this MonoBehaviour, so it stops if its GameObject is
        // deactivated or destroyed.
        StartCoroutine(download(url: serverURL,
                        code: code,
                        timeout: GameConstant.LOCALE_DOWNLOAD_TIMEOUT,
                        OnSuccess: OnDownloadSuccess,
                        OnFailed: OnDownloadFailed,
                        OnTimeout: OnDownloadTimeOut));
    }

    private void OnDownloadSuccess(string text)
    {
        // The file is written before parsing, and the write also records serverVersion as the
        // cached version. If the write fails, the embedded asset is parsed instead of the
        // downloaded text.
        if (WriteLocaleFileToDevice(LocaleCode, text, createBackup: true))
        {
            ParsingLocaleJson(text);
        }
        else
        {
            OnTotalFailure();
        }
    }

    private void ParsingLocaleJson(string json)
    {
        // Text that does not yield a JSON list is replaced by the embedded asset for the current
        // code.
        JSONObject obj = new JSONObject(json);

        // 서버에서 내려온 JSON 파싱에 실패 했다고 보고됨. 임베디드 값을 가져옴.
        if (obj == null || obj.list == null)
        {
            obj = new JSONObject(GetEmbededTextAsset(LocaleCode).text);

            if (obj == null || obj.list == null)
            {
                Debug.LogError("[TP_LOCALE] !! SERIOUS FAIL!! Embeded localed currupted!!! ");
            }
        }

        // The table is cleared only after the source is settled, so it is rebuilt from whichever
        // text parsed.
        dicLocale.Clear();
        if (obj != null || obj.list != null)
        {
            for (int i = 0; i < obj.list.Count; ++i)
            {
                JSONObject loc = obj.list[i];
                if (loc == null || loc[0] == null || loc[1] == null || loc[2] == null)
                    continue;

                string key = loc[1].str;
                string value = loc[2].str;
                if (!dicLocale.ContainsKey(key))
                {
                    // A key containing one of four marker strings also updates
                    // GameGlobalData.joyceFeelingDescCount. The digits after a fixed offset in the
                    // key are parsed, and the matching slot keeps the largest index seen. The
                    // offset differs per marker, int.Parse throws if that tail is not a number,
                    // and the counts are only ever raised, never lowered, across reloads.
                    if (key.Contains(GameConstant.JOYCE_MENTS[0]))
                    {
                        int index = int.Parse(key.Substring(43));
                        if (GameGlobalData.joyceFeelingDescCount[0] < index)
                        {
                            GameGlobalData.joyceFeelingDescCount[0] = index;
                        }
                    }
                    else if (key.Contains(GameConstant.JOYCE_MENTS[1]))
                    {
                        int index = int.Parse(key.Substring(37));
                        if (GameGlobalData.joyceFeelingDescCount[1] < index)
                        {
                            GameGlobalData.joyceFeelingDescCount[1] = index;
                        }
                    }
                    else if (key.Contains(GameConstant.JOYCE_MENTS[2]))
                    {
                        int index = int.Parse(key.Substring(40));
                        if (GameGlobalData.joyceFeelingDescCount[2] < index)
                        {
                            GameGlobalData.joyceFeelingDescCount[2] = index;
                        }
                    }
                    else if (key.Contains(GameConstant.JOYCE_MENTS[3]))
                    {
                        int index = int.Parse(key.Substring(41));
                        if (GameGlobalData.joyceFeelingDescCount[3] < index)
                        {
                            GameGlobalData.joyceFeelingDescCount[3] = index;
                        }
                    }

                    // Marker keys are stored as ordinary strings too.
                    dicLocale.Add(key, value);
                }
                else
                {
                    // The first occurrence of a key is kept; later ones are only logged.
                    Debug.LogError(string.Format("[TP_LOCALE] Duplicated key found - id:{0} key:{1} value:{2}", loc[0].ToString(), loc[1].ToString(), loc[2].ToString()));
                }
            }
        }


        OnFinished();
    }

    private void OnDownloadFailed(string error)
    {
        Debug.LogError(string.Format("[TP_LOCALE] Locale download failed - {0}", error));
        retryDownload();
    }

    private void OnDownloadTimeOut()
    {
        Debug.LogError("[TP_LOCALE] Locale download timeout");
        retryDownload();
    }

    private void retryDownload()
    {
        // downRetryCount starts at 0. With LOCALE_DOWNLOAD_RETRY_COUNT at 2, for example, there
        // are up to three downloads in all before the embedded asset is used.
        if (downRetryCount < GameConstant.LOCALE_DOWNLOAD_RETRY_COUNT)
        {
            downRetryCount++;
            DownloadLocaleFromServer(LocaleCode);
        }
        else
        {
            OnDownloadRetryFailed();
        }
    }

    private void OnDownloadRetryFailed()
    {
        OnTotalFailure();
    }

    private void OnTotalFailure()
    {
        // Last resort for every failure path: the embedded asset for the current code, or English
        // when the code has none.
        ParsingLocaleJson(GetEmbededTextAsset(LocaleCode).text);
    }

    private IEnumerator download(string url
                                    , LOCALE_CODE code
                                    , float timeout
                                    , Action<string> OnSuccess
                                    , Action<string> OnFailed
                                    , Action OnTimeout)
    {
        // Elapsed time is the sum of Time.deltaTime over the frames waited. It therefore follows
        // scaled game time, the first frame is not counted, and with Time.timeScale at 0 the limit
        // is never reached.
        float elapsedTime = 0.0f;

        // The using block disposes the request on every exit, including a timeout that leaves it
        // unfinished.
        using (WWW www = new WWW(url))
        {
            yield return null;
            while (www.isDone == false)
            {
                if (elapsedTime >= timeout)
                {
                    break;
                }

                yield return null;
                elapsedTime += Time.deltaTime;
            }

            if (elapsedTime >= timeout)
            {
                yield return null;
                OnTimeout();
            }
            else if (www.error != null)
            {
                yield return null;
                OnFailed(www.error);
            }
            else
            {
                OnSuccess(www.text);
            }
        }
    }

    public bool WriteLocaleFileToDevice(LOCALE_CODE code, string json, bool createBackup = false)
    {
        try
        {
            // Overwrites the cached file. On any exception it logs, returns false and leaves the
            // stored version untouched.
            File.WriteAllText(GetDeviceLangFilePath(code), json);
        }
        catch (Exception e)
        {
            Debug.LogError(string.Format("[TP_LOCALE] Write locale failed - {0}", e.Message));
            return false;
        }

        SaveDeviceLocaleVersion(LocaleCode, serverVersion);

        return true;
    }

    private bool ReadLangFileFromDevice(string path, out string json)
    {
        try
        {
            json = File.ReadAllText(path);
        }
        catch (Exception e)
        {
            // Any read exception, such as a missing file or a denied access, yields an empty
            // string and false.
            json = string.Empty;
            Debug.LogError(string.Format("[TP_LOCALE] Read locale failed - {0}", e.Message));
            return false;
        }

        return true;
    }

    public int GetServerLanguageVersion(LOCALE_CODE code)
    {
        int value = 0;
        // A locale with no server entry returns 0.
        dicServerVersion.TryGetValue(code, out value);

        return value;
    }

    public LOCALE_CODE GetSystemLanguageCode()
    {
        LOCALE_CODE code = LOCALE_CODE.UNKNOWN;
        // Only English and Korean map to their own codes. Every other system language maps to en,
        // so this never returns UNKNOWN.
        switch (Application.systemLanguage)
        {
            // 영어이면;
            case SystemLanguage.English:
                code = LOCALE_CODE.en;
                break;
            // 한글이면;
            case SystemLanguage.Korean:
                code = LOCALE_CODE.ko;
                break;
            default:
                code = LOCALE_CODE.en;
                break;
        }

        return code;
    }


    private bool IsExistLangFileInDevice(LOCALE_CODE code)
    {
        return File.Exists(GetDeviceLangFilePath(code));
    }

    private string GetDeviceLangFilePath(LOCALE_CODE code)
    {
        // Example: the English pack is cached at persistentDataPath/en.txt.
        return string.Format("{0}/{1}.txt", Application.persistentDataPath, code.ToString());
    }

    public LOCALE_CODE LoadLocaleCode()
    {
        // The default is the text UNKNOWN, a defined name that parses back to UNKNOWN. Any stored
        // text that is not an exact, case-sensitive member name also gives UNKNOWN.
        string code = PlayerPrefs.GetString(GameConstant.LOCALE_CODE, LOCALE_CODE.UNKNOWN.ToString());
        if (!Enum.IsDefined(typeof(LOCALE_CODE), code))
        {
            return LOCALE_CODE.UNKNOWN;
        }

        return (LOCALE_CODE)Enum.Parse(typeof(LOCALE_CODE), code);
    }

    private void SaveLocaleCode()
    {
        PlayerPrefs.SetString(GameConstant.LOCALE_CODE, _localeCode.ToString());
    }

    public int GetDeviceLocaleVersion(LOCALE_CODE code)
    {
        // One PlayerPrefs key per locale, built from LOCALE_VERSION_FORMAT and the code name.
        // LOCALE_NOT_EXIST is returned when nothing has been saved.
        return PlayerPrefs.GetInt(string.Format(GameConstant.LOCALE_VERSION_FORMAT, code.ToString()), GameConstant.LOCALE_NOT_EXIST);
    }

    public void SaveDeviceLocaleVersion(LOCALE_CODE code, int version)
    {
        // Written after each successful file write, using the server version that setupLocale last
        // read.
        PlayerPrefs.SetInt(string.Format(GameConstant.LOCALE_VERSION_FORMAT, code.ToString()), version);
    }
}
