/*
 * Adds an HTTP handler and a WebSocket handler to its GameObject on Awake. It forwards connect,
 * close and send calls to the WebSocket handler, and POST requests to the HTTP one.
 */
using UnityEngine;


public class NetworkManager : MonoBehaviour {
	
	private WebSocketHandler mWebSocketHandler = null;
	private HttpNetworkHandler mHttpNetworkHandler = null;

	void Awake() {
		if (null == mHttpNetworkHandler) {
			mHttpNetworkHandler = this.gameObject.AddComponent<HttpNetworkHandler> ();
		}

		if (null == mWebSocketHandler) {
			mWebSocketHandler = this.gameObject.AddComponent<WebSocketHandler> ();
		}
	}

	public void Connect(string strAddr) {
		if (null != mWebSocketHandler)
		{ 
			mWebSocketHandler.Connect (strAddr);
		}
	}

	public void Close(WebSocketSharp.CloseStatusCode kCloseCode) {
		if (null != mWebSocketHandler)
		{
			mWebSocketHandler.Close (kCloseCode);
		}
	}

	public void SendMessage(string strMsg) {
		if (null != mWebSocketHandler)
		{
			mWebSocketHandler.SendMessage (strMsg);
		}
	}

	/// <summary>
	/// Needs Awake to have run first, since the HTTP handler is only created there.
	/// </summary>
	public void DoPost(string strUrl, string strBody, object kCallbackFunc) {
		mHttpNetworkHandler.Request (strUrl, strBody, kCallbackFunc);
	}
}
