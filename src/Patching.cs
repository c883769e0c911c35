/*
 * Unity component that brings local assets up to the server's version. StartPatching runs a
 * coroutine that fetches the server version manifest and compares it with the one read in Awake.
 * If the local version is older, it renames the local version folder, downloads the patch list and
 * the assets that list marks as new or newer, then saves the server version. The finish callback
 * runs whether patching succeeded, stopped early or was not needed. The version file is written
 * only when no file is left to fetch.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Patching : MonoBehaviour
{
    public delegate void OnPatchFinished();

    protected PatchVersion m_LocalVersion;

    protected PatchVersion m_ServerVersion;

    PatchList m_kLocal = new PatchList();

    PatchList m_kLatest = new PatchList();

    /// <summary>
    /// Set only when the patch list arrived and no file remains queued; it decides whether the
    /// version file is written.
    /// </summary>
    bool m_bPatchFilesDone = false;

    void Awake()
    {
        // Without a version file, the local side starts from the zero version.
        if (File.Exists(FileRootPath + VerFileName))
        {
            StreamReader reader = new StreamReader(FileRootPath + VerFileName, Encoding.BigEndianUnicode);
            string strOldData = reader.ReadToEnd();
            reader.Close();
            
            m_LocalVersion = new PatchVersion(strOldData);
        }
        else
        {
            m_LocalVersion = new PatchVersion(string.Empty);
        }
    }
    public void StartPatching(OnPatchFinished kPatchCb)
    {
        StartCoroutine(Process(kPatchCb));
    }

    IEnumerator Process(OnPatchFinished kCallback)
    {
        while (true)
        {
            // The server manifest is requested once; on an error the callback runs and patching is
            // skipped entirely.
            WWW kDownload = new WWW(ResURL + VerFileName);

            yield return kDownload;
            
            if (string.IsNullOrEmpty(kDownload.error))
            {
                m_ServerVersion = new PatchVersion(kDownload.text);
                kDownload.Dispose();

                break;
            }
            else
            {
                kDownload.Dispose();
                kDownload = null;

                if (null != kCallback)
                {
                    kCallback();
                }
                yield break;
            }
        }
        
        // Only a strictly older local version starts patching; an equal or newer one goes straight
        // to the callback.
        if (m_LocalVersion.Compare(m_ServerVersion) < 0)
        {
            // Renaming carries the files in the old version folder into the new one, so assets the
            // patch leaves unchanged need no download.
            if (Directory.Exists(FileRootPath + m_LocalVersion.ToString()))
            {
                Directory.Move(FileRootPath + m_LocalVersion.ToString(),
                                FileRootPath + m_ServerVersion.ToString());
            }

            // Driving the nested iterator by hand forwards each of its yields, such as WWW
            // downloads, to Unity's coroutine scheduler.
            IEnumerator iter = DownloadPatchFiles();
            while (iter.MoveNext())
            {
                yield return iter.Current;
            }
            
            // The version is saved only once the patch list and all its files are in.
            if (m_bPatchFilesDone)
            {
                UpdateVersionFile();
            }
            
            yield return null;
        }
        
        if (null != kCallback)
        {
            kCallback();
        }
        
        yield return null;
    }

    IEnumerator DownloadPatchFiles()
    {
        // step 1
        m_bPatchFilesDone = false;
        // Reading the local list also records its file name, so each later Update persists to
        // PatchName.txt.
        m_kLocal.InitFromFile(FileRootPath + PatchName);
        
        while (true)
        {
            WWW kDownload = new WWW(ResURL + PatchName);
            yield return kDownload;
            
            if (string.IsNullOrEmpty(kDownload.error))
            {
                if (null != kDownload.assetBundle)
                {
                    kDownload.assetBundle.Unload(true);
                }
                
                m_kLatest.Init(kDownload.text);

                break;
            }
            else
            {
                // A failed list download leaves the done flag false, so the version file is not
                // updated and the next launch tries again.
                yield break;
            }
        }
        
        // step 2
        List<string> kUpdateList = m_kLocal.Compare(m_kLatest);
        // The list holds the names the server list has that are missing locally or older locally.
        if(kUpdateList.Count > 0)
        {
            IEnumerator iter = DownloadAssets(kUpdateList);
            while (iter.MoveNext())
            {
                yield return iter.Current;
            }
        }
        // DownloadAssets removes each name from this same list once it is fetched, so the count
        // reaches zero only if every file succeeded.
        m_bPatchFilesDone = 0 == kUpdateList.Count;
        
        yield return null;
    }

    IEnumerator DownloadAssets(List<string> kFileList)
    {
        string savePath = FileRootPath + m_ServerVersion.ToString() + "/";
        while (kFileList.Count > 0)
        {
            string strFileName = kFileList[0];
            WWW kDownload = new WWW(ResURL + strFileName);
            
            yield return kDownload;
            
            if (string.IsNullOrEmpty(kDownload.error))
            {
                // Only responses that load as an asset bundle are written and recorded; other
                // successful responses are just dropped from the queue.
                if (null != kDownload.assetBundle)
                {
                    PatchData kPatch = null;
                    m_kLatest.PatchDataList.TryGetValue(strFileName, out kPatch);
                    // The entry must exist in the server list and must resolve inside savePath, so
                    // a name whose ".." segments climb out of that folder is not written.
                    if(null != kPatch && IsInsideFolder(savePath, savePath + kPatch.Name))
                    {

                        string name = kPatch.Name;
                        name = name.Replace("\\", "/");
                        // Separators are normalized first so the last one is found either way: for
                        // example, "ui\main.ab" gives lastSep 2 and dir savePath + "ui".
                        int lastSep = name.LastIndexOf("/");
                        // create dir
                        string dir = string.Empty;
                        if (lastSep != -1)
                        {
                            dir = savePath + kPatch.Name.Substring(0, lastSep);
                        }
                        else
                        {
                            dir = savePath;
                        }

                        if (!Directory.Exists(dir))
                        {
                            Directory.CreateDirectory(dir);
                        }

                        string strFilePath = savePath + kPatch.Name;
                        File.WriteAllBytes(strFilePath, kDownload.bytes);
                    }
                    
                    kDownload.assetBundle.Unload(true);

                    // Recording the entry right after the write lets an interrupted run skip this
                    // file next time.
                    m_kLocal.Update(strFileName, kPatch);
                }

                kFileList.RemoveAt(0);
                kDownload.Dispose();
                kDownload = null;
            }
            else 
            {
                // The rest waits for the next launch, which asks for the files again.
                kDownload.Dispose();
                kDownload = null;
                yield break;
            }
        }
    }
    
    private static bool IsInsideFolder(string strBase, string strPath)
    {
        // Both paths are made absolute, and the base gets a trailing separator, so a base of
        // "/data/1.2" does not accept "/data/1.20/x" as inside it.
        string strFullBase = Path.GetFullPath(strBase);
        if (!strFullBase.EndsWith(Path.DirectorySeparatorChar.ToString()) &&
            !strFullBase.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
        {
            strFullBase += Path.DirectorySeparatorChar;
        }

        string strFullPath = Path.GetFullPath(strPath);
        return strFullPath.StartsWith(strFullBase, StringComparison.Ordinal);
    }

    #region
    protected void UpdateVersionFile()
    {
        // This is called only after all files are in, so the stored version never claims assets
        // that are still missing.
        StreamWriter writer = new StreamWriter(new FileStream(FileRootPath + VerFileName, FileMode.Create), Encoding.BigEndianUnicode);
        writer.AutoFlush = true;
        writer.Write(m_ServerVersion.SaveStream());
        writer.Close();
    }

    protected string FileRootPath
    {
        get { return Application.persistentDataPath + "/"; }
    }

    protected string VerFileName
    {
        get { return "version.manifest"; }
    }

    /// <summary>
    /// The address configured on GameMain, which sits on the same object.
    /// </summary>
    protected string ResURL
    {
        get { return GetComponent<GameMain>().ResURL; }
    }

    protected string PatchName
    {
        get { return "PatchName.txt"; }
    }
    #endregion
}
