/*
 * Holds a map from asset names to patch entries, all sharing one PatchVersion, loaded from JSON
 * text or from a UTF-16 big-endian file. Compare returns the names another list holds that are
 * absent here or that carry a newer version. Update records one entry and rewrites the file at
 * once, so progress survives an interrupted download. InitFromFile must run first for Save to
 * write anything.
 */
using System.IO;
using System.Text;
using System.Collections.Generic;
using LitJson;

public class PatchList
{
    private PatchVersion m_Version;

    private string m_strFileName;

    private Dictionary<string, PatchData> m_PatchDataList = new Dictionary<string, PatchData>();

    public PatchList()
    {

    }

    public void InitFromFile(string strFileName)
    {
        // The name is kept even when the file does not exist, so a later Save creates it.
        m_strFileName = strFileName;
        if (!File.Exists(strFileName))
        {
            return;
        }

        StreamReader reader = new StreamReader(strFileName, Encoding.BigEndianUnicode);
        string strFileContent = reader.ReadToEnd();
        reader.Close();

        Init(strFileContent);
    }

    public void Init(string strContent)
    {
        // Empty content leaves m_Version null, and Update then fills it from the first entry it
        // receives.
        if (string.IsNullOrEmpty(strContent))
        {
            return;
        }

        JsonData kJsonData = JsonMapper.ToObject(strContent);
        int iVer = int.Parse(kJsonData["version"].ToString());
        string strProductVersion = kJsonData["productVersion"].ToString();
        string strEngineVersion = kJsonData["engineVersion"].ToString();
        // Every entry built in the loop below shares this one version object.
        m_Version = new PatchVersion(iVer, strProductVersion, strEngineVersion);

        JsonData kPatchDatas = kJsonData["assets"];
        if (null == kPatchDatas)
        {
            return;
        }

        foreach (string key in kPatchDatas.Keys)
        {
            string strFileName = key.ToString();
            JsonData kData = kPatchDatas[key];
            if (string.IsNullOrEmpty(strFileName) || (null == kData))
            {
                continue;
            }

            PatchData kPatchData = new PatchData(strFileName, kData, m_Version);
            if (kPatchData.Valid)
            {
                m_PatchDataList.Add(kPatchData.Name, kPatchData);
            }
        }
    }

    public List<string> Compare(PatchList kInData)
    {
        List<string> kRet = new List<string>();

        foreach (KeyValuePair<string, PatchData> kPair in kInData.PatchDataList)
        {
            PatchData kPatch = null;
            m_PatchDataList.TryGetValue(kPair.Key, out kPatch);

            // A name missing here must be downloaded. Otherwise it is listed only when the local
            // version is older: for example, local product "1.2.0" against "1.3.0" gives a
            // negative result.
            if (null == kPatch)
            {
                kRet.Add(kPair.Key);
                continue;
            }

            int ver = kPatch.Version.Compare(kPair.Value.Version);
            if (ver < 0)
            {
                kRet.Add(kPair.Key);
            }
        }

        return kRet;
    }

    public void Update(string key, PatchData value)
    {
        // Inserts or overwrites the entry, then saves, so each finished download is on disk before
        // the next one starts.
        m_PatchDataList[key] = value;
        if (null == m_Version)
        {
            m_Version = value.Version;
        }
        Save();
    }

	public void Save()
	{
        if(string.IsNullOrEmpty(m_strFileName))
        {
            return;
        }

        // The fields version, productVersion and engineVersion sit at the top level, and "assets"
        // maps each name to its md5 and size.
        JsonData kJsonData = m_Version.ConverToJsonData();

        kJsonData["assets"] = new JsonData();
        foreach(KeyValuePair<string, PatchData> kPair in m_PatchDataList)
        {
            kJsonData["assets"][kPair.Key] = kPair.Value.ConverToJsonData();
        }

        // FileMode.Create truncates the old file, and the encoding matches the one InitFromFile
        // reads with.
        StreamWriter writer = new StreamWriter(new FileStream(m_strFileName, FileMode.Create), Encoding.BigEndianUnicode);
        writer.AutoFlush = true;
        writer.Write(kJsonData.ToJson());
        writer.Close();
    }

    public Dictionary<string, PatchData> PatchDataList
    {
        get { return m_PatchDataList; }
    }
}
