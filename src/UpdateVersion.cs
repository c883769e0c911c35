/*
 * Checks whether a newer release is listed on a store page and stores the result in the "update"
 * PlayerPrefs key: 1 when the store is newer, 0 otherwise. Awake starts a background thread that
 * downloads the page and parses the version, and Start reads the installed version. Update gives
 * the thread five seconds before aborting it and, once the thread has set connected, compares the
 * installed and store versions until a result is set. The thread and the main loop share the store
 * version fields and the connected flag.
 */
using System;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public class UpdateVersion : MonoBehaviour
{
    // 01 holds the major version alone, 02 the whole version.
    private Version currentVersion01;
    private Version currentVersion02;
    private Version oldVersion01;
    private Version oldVersion02;


    private Thread athread;
    private bool connected;
    private bool hasCompare;
    /// <summary>
    /// Seconds left before Update aborts the download thread.
    /// </summary>
    private float timer = 5;
    private string storeVersion = string.Empty;
    /// <summary>
    /// The store page that holds the released version.
    /// </summary>
    [SerializeField]
    private string m_strStoreURL = "https://www.taptap.com/app/78333";
    /// <summary>
    /// 启动线程
    /// </summary>
    private void StartThread()
    {
        athread = new Thread(goThread);
        //后台运行线程
        athread.IsBackground = true;
        athread.Start();
    }
    private void Awake()
    {
        StartThread();
    }
    private void Start()
    {
        // Defaults to no update until a comparison says otherwise.
        PlayerPrefs.SetInt("update", 0);
        string appVersion = Application.version;
        oldVersion02 = new Version(appVersion);
        // Major-only copy: 1.2.3 gives 1.0, so the majors can be compared apart from the rest.
        oldVersion01 = new Version(oldVersion02.Major, 0);
        Debug.Log("oldVersion01 " + oldVersion01);
        Debug.Log("oldVersion02 " + oldVersion02);
    }

    private void Update()
    {
        //超时5秒
        timer -= Time.deltaTime;
        // After the timeout, a thread still running is aborted and the key stays 0; a thread that
        // has already finished is not touched.
        if (timer <= 0 && athread.IsAlive)
        {
            //不需要更新
            PlayerPrefs.SetInt("update", 0);
            athread.Abort();
            
            Debug.Log("athread.Abort();");
        }


        // When the installed version is newer than the store's, hasCompare stays false and this
        // check sets no key.
        if (connected && !hasCompare)
        {
            // Installed 1.2.3 against store 1.3.0 gives equal majors 1.0, and then 1.2.3 < 1.3.0
            // sets update to 1; installed 1.9 against store 2.0 sets it through the major check.
            if (oldVersion01.Equals(currentVersion01))
            {
                if (oldVersion02.Equals(currentVersion02))
                {
                    Debug.Log("不需要更新");
                    PlayerPrefs.SetInt("update", 0);
                    hasCompare = true;
                }
                else if (oldVersion02 < currentVersion02)
                {
                    Debug.Log(" oldVersion < currentVersion");
                    Debug.Log("需要更新");
                    hasCompare = true;
                    PlayerPrefs.SetInt("update", 1);

                }
            }
            else if (oldVersion01 < currentVersion01)
            {
                Debug.Log(" oldVersion < currentVersion");
                PlayerPrefs.SetInt("update", 1);
                Debug.Log("需要更新");
                hasCompare = true;
            }
        }
    }

    private void goThread()
    {
        try
        {
            //1.创建对象
            ServicePointManager.ServerCertificateValidationCallback = MyRemoteCertificateValidationCallback;
            var web = new WebClient();
            web.Credentials = CredentialCache.DefaultCredentials;

            var receiveBytes = web.DownloadData(m_strStoreURL);
            string resstr = System.Text.Encoding.UTF8.GetString(receiveBytes);
            //匹配softwareVersion\W*class="info-item-content\W*([\d\.]+)"
            string pattern = "softwareVersion\\W*class=\"info-item-content\\W*([\\d\\.]+)"; //定于抽取content部分/内容
                                              //regex表达式
            foreach (Match match in Regex.Matches(resstr, pattern))
            {
                // Each match overwrites storeVersion, so the last match on the page wins; with no
                // match it stays empty and the Version constructor below throws into the catch.
                storeVersion = match.Groups[1].Value;
            }
            Debug.Log(storeVersion);
            currentVersion02 = new Version(storeVersion);
            currentVersion01 = new Version(currentVersion02.Major, 0);
            Debug.Log("currentVersion01 " + currentVersion01);
            Debug.Log("currentVersion02 " + currentVersion02);
            // Set after both version fields, since Update reads them as soon as connected is true.
            connected = true;
        }
        catch (Exception e)
        {
            // Any download, parse or abort error ends here with connected false, so Update never
            // compares.
            Debug.Log(e.ToString());
            connected = false;
        }
    }
    /// <summary>
    /// Rejects a missing certificate or a host name mismatch outright; other errors lead to
    /// rebuilding the chain with online revocation checks, and the result is false if any rebuild
    /// fails.
    /// </summary>
    public bool MyRemoteCertificateValidationCallback(
System.Object sender,
X509Certificate certificate,
X509Chain chain,
SslPolicyErrors sslPolicyErrors)
    {
        bool isOk = true;
        if ((sslPolicyErrors & (SslPolicyErrors.RemoteCertificateNameMismatch | SslPolicyErrors.RemoteCertificateNotAvailable)) != SslPolicyErrors.None)
        {
            return false;
        }
        // If there are errors in the certificate chain,
        // look at each error to determine the cause.
        if (sslPolicyErrors != SslPolicyErrors.None)
        {
            for (int i = 0; i < chain.ChainStatus.Length; i++)
            {
                // An unknown revocation status on its own is not treated as a failure.
                if (chain.ChainStatus[i].Status == X509ChainStatusFlags.RevocationStatusUnknown)
                {
                    continue;
                }
                // The rebuild checks revocation for the whole chain online, waiting up to one
                // minute for revocation data.
                chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
                chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);
                chain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;
                bool chainIsValid = chain.Build((X509Certificate2)certificate);
                if (!chainIsValid)
                {
                    isOk = false;
                    break;
                }
            }
        }
        // True when there were no errors, or when every rebuild succeeded.
        return isOk;
    }
}
