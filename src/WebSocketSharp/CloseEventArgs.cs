using System;
using System.Text;

namespace WebSocketSharp
{
  /// <summary>
  /// Represents the event data for the <see cref="WebSocket.OnClose"/> event.
  /// </summary>
  /// <remarks>
  /// <para>
  /// A <see cref="WebSocket.OnClose"/> event occurs when the WebSocket connection
  /// has been closed. If you would like to get the reason for the close,
  /// you should access the <see cref="Code"/> or <see cref="Reason"/> property.
  /// </para>
  /// </remarks>
  public class CloseEventArgs : EventArgs
  {
    #region Private Fields

    private bool       _clean;
    private ushort     _code;
    private PayloadData _payloadData;
    private byte[]     _rawData;
    private string     _reason;

    #endregion

    #region Internal Constructors

    internal CloseEventArgs ()
    {
      _payloadData = new PayloadData ();
      _rawData = _payloadData.ApplicationData;

      _code = 1005;
      _reason = String.Empty;
    }

    internal CloseEventArgs (ushort code)
    {
      _code = code;
      _reason = String.Empty;

      _rawData = code.InternalToByteArray (ByteOrder.Big);
    }

    internal CloseEventArgs (CloseStatusCode code)
      : this ((ushort) code)
    {
    }

    internal CloseEventArgs (PayloadData payloadData)
    {
      _payloadData = payloadData;
      _rawData = payloadData.ApplicationData;

      var length = _rawData.Length;

      _code = length > 1
              ? _rawData.SubArray (0, 2).ToUInt16 (ByteOrder.Big)
              : (ushort) 1005;

      _reason = length > 2
                ? Encoding.UTF8.GetString (_rawData.SubArray (2, length - 2))
                : String.Empty;
    }

    internal CloseEventArgs (ushort code, string reason)
    {
      _code = code;
      _reason = reason ?? String.Empty;

      _rawData = code.Append (reason);
    }

    internal CloseEventArgs (CloseStatusCode code, string reason)
      : this ((ushort) code, reason)
    {
    }

    #endregion

    #region Internal Properties

    internal PayloadData PayloadData {
      get {
        return _payloadData ??
               (_payloadData = new PayloadData (_rawData));
      }
    }

    internal byte[] RawData {
      get {
        return _rawData;
      }
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Gets the status code for the close.
    /// </summary>
    /// <value>
    /// A <see cref="ushort"/> that represents the status code for the close if any.
    /// </value>
    public ushort Code {
      get {
        return _code;
      }
    }

    /// <summary>
    /// Gets the reason for the close.
    /// </summary>
    /// <value>
    /// A <see cref="string"/> that represents the reason for the close if any.
    /// </value>
    public string Reason {
      get {
        return _reason;
      }
    }

    /// <summary>
    /// Gets a value indicating whether the connection has been closed cleanly.
    /// </summary>
    /// <value>
    /// <c>true</c> if the connection has been closed cleanly; otherwise, <c>false</c>.
    /// </value>
    public bool WasClean {
      get {
        return _clean;
      }

      internal set {
        _clean = value;
      }
    }

    #endregion
  }
}
