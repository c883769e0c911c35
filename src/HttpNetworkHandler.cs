using System.Collections;
using System.Text;
using UnityEngine;
using LuaInterface;

/// <summary>
/// POSTs a body and hands the answer to a Lua callback.
/// </summary>
public class HttpNetworkHandler : MonoBehaviour
{
    public void Request(string strUrl, string strBody, object kCallbackFunc)
    {
        StartCoroutine(DoRequest(strUrl, strBody, kCallbackFunc));
    }

    /// <summary>
    /// The callback gets the response text and the error, which is null on success. A callback that
    /// is not a Lua function is ignored.
    /// </summary>
    IEnumerator DoRequest(string strUrl, string strBody, object kCallbackFunc)
    {
        WWW kRequest = new WWW(strUrl, Encoding.UTF8.GetBytes(strBody));
        yield return kRequest;

        LuaFunction kFunc = kCallbackFunc as LuaFunction;
        if (null != kFunc)
        {
            kFunc.Call(kRequest.text, kRequest.error);
        }
        kRequest.Dispose();
    }
}
