/*
 * One entry of a patch list, built from a JSON object holding "md5" and "size", plus the asset
 * name and the version passed in by the list. ConverToJsonData writes back only those two fields,
 * because the name and the version are stored elsewhere in the saved list.
 */
using System;
using LitJson;

public class PatchData
{
    private PatchVersion m_Version;

    private string m_Name;

    private string m_MD5;

    private int m_Size;

    private bool m_Valid;

    public PatchData(string strName, JsonData kData, PatchVersion kVersion)
    {
        m_Name = strName;
        m_Version = kVersion;

        m_MD5 = kData["md5"].ToString();

        m_Size = int.Parse(kData["size"].ToString());

        // Every entry constructed here reports Valid; bad input throws before this line is
        // reached.
        m_Valid = true;
    }

    public JsonData ConverToJsonData()
    {
        JsonData kRet = new JsonData();
        kRet["md5"] = m_MD5;
        kRet["size"] = m_Size;

        return kRet;
    }

    public bool Valid
    {
        get { return m_Valid; }
    }

    public string Name
    {
        get { return m_Name; }
    }

    public PatchVersion Version
    {
        get { return m_Version; }
    }

    public string MD5
    {
        get { return m_MD5; }
    }

    public int Size
    {
        get { return m_Size; }
    }
}
