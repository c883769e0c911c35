using System;

/// <summary>
/// The controller routes only on Name. Body and Type are payload for the receiving handlers.
/// </summary>
public class Message : IMessage
{
    #region Private Members

    private string      m_name;
    private string      m_type;
    private object      m_body;
    #endregion

    #region Constructors

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="name">The name of the notification.</param>
    public Message(string name)
        : this(name, null, null)
    {
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="name">The name of the notification</param>
    /// <param name="body">The body of the notification</param>
    public Message(string name, object body)
        : this(name, body, null)
    {
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="name">The name of the notification</param>
    /// <param name="body">The body of the notification</param>
    /// <param name="type">The type of the notification</param>
    public Message(string name, object body, string type)
    {
        // Name is fixed after construction. Body and Type can be replaced, and since one instance
        // goes to every handler, later handlers see the change.
        m_name = name;
        m_body = body;
        m_type = type;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Overriding ToString
    /// </summary>
    /// <returns>The instance as string.</returns>
    public override string ToString()
    {
        // Example: new Message("CreateWindow") gives "Notification Name:
        // CreateWindow\nBody:null\nType:null".
        string msg = "Notification Name: " + Name;
        msg += "\nBody:" + ((Body == null) ? "null" : Body.ToString());
        msg += "\nType:" + ((Type == null) ? "null" : Type);
        return msg;
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Name of the message.
    /// </summary>
    public virtual string Name
    {
        get
        {
            return m_name;
        }
    }

    /// <summary>
    /// Body of the message.
    /// </summary>
    public virtual object Body
    {
        get
        {
            return m_body;
        }
        set
        {
            m_body = value;
        }
    }

    /// <summary>
    /// Type of the message.
    /// </summary>
    public virtual string Type
    {
        get
        {
            return m_type;
        }
        set
        {
            m_type = value;
        }
    }
    #endregion
}
