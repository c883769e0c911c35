using System.IO;

public class PathUtils
{
    public static bool IsFileExists(string strPath)
    {
        return File.Exists(strPath);
    }

    /// <summary>
    /// Splits at the last '/' after turning '\' into '/'. E.g. "Prefabs/UI/Login" gives "Prefabs/UI"
    /// and "Login", or "Prefabs/UI/" when bKeepSeparator is true. Without a '/' the path is empty.
    /// </summary>
    public static void GetPathAndFile(string strFullPath, ref string strPath, ref string strFile, bool bKeepSeparator)
    {
        strFullPath = strFullPath.Replace('\\', '/');
        int iPos = strFullPath.LastIndexOf('/');
        if (iPos == -1)
        {
            strPath = string.Empty;
            strFile = strFullPath;
            return;
        }
        strPath = strFullPath.Substring(0, bKeepSeparator ? iPos + 1 : iPos);
        strFile = strFullPath.Substring(iPos + 1);
    }
}
