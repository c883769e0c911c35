/*
 * A version made of a numeric build, a product version string and an engine version string, read
 * from and written to JSON with the fields "version", "productVersion" and "engineVersion".
 * Compare orders first by product version and then by build number.
 */
using LitJson;

public class PatchVersion
{
    private int m_Version;

    private string m_ProductVersion;

    private string m_EngineVersion;

    public PatchVersion(string strContent)
    {
        // Missing content yields build 0 and product "0.0.0", which sorts below any server version
        // with a higher product or build.
        if(string.IsNullOrEmpty(strContent))
        {
            m_Version = 0;
            m_ProductVersion = "0.0.0";
            m_EngineVersion = "0.0";
            return;
        }

        JsonData kData = JsonMapper.ToObject(strContent);

        m_Version = int.Parse(kData["version"].ToString());

        m_ProductVersion = kData["productVersion"].ToString();

        m_EngineVersion = kData["engineVersion"].ToString();
    }

    public PatchVersion(int iVer, string strProductVer, string strEngineVer)
    {
        m_Version = iVer;

        m_ProductVersion = strProductVer;

        m_EngineVersion = strEngineVer;
    }

    public override string ToString()
    {
        return m_ProductVersion + "." + m_Version.ToString();
    }

    public JsonData ConverToJsonData()
    {
        JsonData kRes = new JsonData();
        kRes["version"] = m_Version;
        kRes["productVersion"] = m_ProductVersion;
        kRes["engineVersion"] = m_EngineVersion;

        return kRes;
    }

    public string SaveStream()
    {
        JsonData kData = ConverToJsonData();
        return kData.ToJson();
    }

    public int Compare(PatchVersion other)
    {
        // System.Version compares each component as a number, so "1.10.0" ranks above "1.9.0"; it
        // throws on a string it cannot parse.
        int iRet = new System.Version(m_ProductVersion).CompareTo(new System.Version(other.ProductVersion));
        if (iRet != 0)
        {
            return iRet;
        }

        return m_Version.CompareTo(other.VersionID);
    }

    public int VersionID
    {
        get { return m_Version; }
    }

    public string ProductVersion
    {
        get { return m_ProductVersion; }
    }

    public string EngineVersion
    {
        get { return m_EngineVersion; }
    }
}
