using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

using SimpleJSON;
using UnityEngine.SceneManagement;
using LitJson;

public class GameLog : MonoBehaviour
{
    static GameLog ptr;
    public static GameLog Instance
    {
        get
        {
            if (ptr == null)
            {
                string name = "GameLog";
                GameObject obj = GameObject.Find(name);
                if (obj == null)
                {
                    obj = new GameObject(name);
                }
                ptr = NGUITools.AddMissingComponent<GameLog>(obj);
            }
            return ptr;
        }
    }

    /// <summary>
    /// 錯誤log檔案路徑
    /// </summary>
    public string fileException;
    /// <summary>
    /// 執行log檔案路徑
    /// </summary>
    public string fileLog;

    /// <summary>
    /// 正在上傳log中
    /// </summary>
    public bool isUploading = false;
    /// <summary>
    /// 快取log
    /// </summary>
    Dictionary<string, List<string>> cache = new Dictionary<string, List<string>>();

    /// <summary>
    /// 執行錯誤數量限制，避免每次exception一進來都會送錯誤log
    /// </summary>
    public int errorLimit = 5;

    void Awake()
    {
        fileException = Application.persistentDataPath + "/exception.log";
        fileLog = Application.persistentDataPath + "/execute.log";
    }

    IEnumerator Start()
    {
        DontDestroyOnLoad(gameObject);
        isUploading = true;

        // 上傳錯誤log
        yield return StartCoroutine(UploadException());

        // 上傳執行log
        yield return StartCoroutine(UploadExecute());

        isUploading = false;

        // 上傳log時，將被紀錄的log優先處理
        foreach (var item in cache)
        {
            foreach (var msg in item.Value)
            {
                Write(item.Key, msg);
            }
        }
        Application.logMessageReceived += LogMessage;
    }

    void OnDestroy()
    {
        Application.logMessageReceived -= LogMessage;
    }


    /// <summary>
    /// 上傳log，並清空上一次log
    /// </summary>
    IEnumerator UploadException()
    {
        fileException = Application.persistentDataPath + "/exception.log";
        
        FileInfo file = new FileInfo(fileException);

        bool wait = file.Exists;
        bool uploaded = false;
        long fileUnix = 0;

        string platform = "android";
#if UNITY_EDITOR || UNITY_STANDALONE
        platform = "standalone";
#elif UNITY_ANDROID
        platform = "android";
#elif UNITY_IOS
        platform = "ios";
#endif

        if (file.Exists)
        {
            fileUnix = (long)file.CreationTimeUtc.Subtract(Utility.date1970).TotalSeconds;
            string user_id = string.Empty, prefix = string.Empty;
            string error_msg = string.Empty;

            using (StreamReader reader = file.OpenText( /* utf-8 */))
            {
                // 第一行是讀取帳號資料，提供上傳log使用，避免發生錯誤時沒有MainGameController.RunningGame.playerInfo
                try
                {
                    string first = reader.ReadLine();
                    first = ThreadSave.GetValue(first);

                    var data = JSONNode.Parse(first);
                    user_id = (string)data["user_id"];
                    prefix = (string)data["prefix"];
                    error_msg = reader.ReadToEnd();
                }
                catch
                {
                    // ignore error
                }
            }

            var param = new Hashtable();
            var data2 = JSONNode.Parse("{}");
            data2["user_id"] = user_id ?? string.Empty;
            data2["prefix"] = prefix ?? string.Empty;
            data2["create_time"] = new JSONData(fileUnix);

            data2["error_msg"] = error_msg ?? string.Empty;
            data2["platform"] = platform;

            param["log"] = data2.ToString();
            APIRequest.APICall("log/crash", NetworkHandler.HTTP_METHOD_POST, param, (resphonse) =>
            {
                // 成功
                wait = false;
                uploaded = true;
            },
            () => {
                // 失敗
                wait = false;
                uploaded = false;
            }, 60, showErrorDlg:false);
        }

        // 避免上傳中，造成重複上傳
        while (wait)
        {
            yield return null;
        }

        if (uploaded)
        {
            File.Delete(fileException);
        }
    }

    /// <summary>
    /// 上傳log，並清空上一次log
    /// </summary>
    IEnumerator UploadExecute()
    {
        fileLog = Application.persistentDataPath + "/execute.log";
        File.Delete(fileLog);
        yield return null;
    }

    /// <summary>
    /// 記錄log
    /// </summary>
    public void LogMessage(string condition, string stackTrace, LogType type)
    {
        if (!Application.isPlaying)
        {
            // only log while running;
            return;
        }
        
        StringBuilder msg = new StringBuilder();
        switch (type)
        {
            case LogType.Error:
            case LogType.Exception:
                {
                    if ((--errorLimit) > 0)
                    {
                        msg.AppendFormat("[{2:HH:mm:ss}][{0}] {1}", type, condition, GameTime.ServerTime);
                        msg.AppendLine(stackTrace);
                        Write(fileException, msg.ToString());
                    }
                }
                break;

            case LogType.Log:
            case LogType.Warning:
                break;
        }
    }

    /// <summary>
    /// 寫入檔案
    /// </summary>
    /// <param name="path">儲存路徑</param>
    /// <param name="msg">log內容</param>
    void Write(string path, string msg)
    {
        if (isUploading)
        {
            if (!cache.ContainsKey(path))
            {
                cache[path] = new List<string>();
            }
            cache[path].Add(msg);
        }
        else if (!string.IsNullOrEmpty(msg))
        {
            // 寫入前存入第一行當前帳號資料，供其他log使用
            if (!File.Exists(path))
            {
                string user_id = string.Empty, prefix = string.Empty;
                var data = MainGameController.RunningGame.playerInfo;
                if (data != null)
                {
                    user_id = data.UserID;
                    prefix = data.ServerPrefix;
                }
                if (!string.IsNullOrEmpty(user_id) && !string.IsNullOrEmpty(prefix))
                {
                    var root = JSONNode.Parse("{}");
                    root["user_id"] = user_id;
                    root["prefix"] = prefix;

                    string first = ThreadSave.SetValue(root.ToString()) + Environment.NewLine;

                    File.WriteAllText(path, first);
                }
            }

            if (File.Exists(path))
            {
                File.AppendAllText(path, msg);
            }
        }
    }

    /// <summary>
    /// 寫入執行log
    /// </summary>
    internal static void Log(string msg, params object[] @params)
    {
        if (@params != null && @params.Length > 0)
        {
            msg = string.Format(msg, @params);
        }
        Instance.Write(Instance.fileLog, msg + Environment.NewLine);
    }
    
}
