using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Maps commands to the message names they listen for and dispatches messages to them.
/// </summary>
public class Controller : IController
{
    #region Private Members

    /// <summary>
    /// Each command maps to the message names it listens for; one name may be listed under many
    /// commands.
    /// </summary>
    protected IDictionary<ICommand, List<string>> m_kCmdMap;

    static protected readonly object m_kStaticSyncRoot = new object();

    // Singleton instance
    protected static volatile IController m_kInstance;
    protected readonly object m_kSyncRoot = new object();
    #endregion

    #region Constructor

    /// <summary>
    /// Constructor.
    /// </summary>
    public Controller()
    {
        InitializeController();
    }

    #endregion
    #region Public Methods

    /// <summary>
    /// Initialize the Controller instance
    /// </summary>
    /// <remarks>Called automatically by the constructor</remarks>
    protected virtual void InitializeController()
    {
        m_kCmdMap = new Dictionary<ICommand, List<string>>();
    }

    /// <summary>
    /// Passes the message to every command registered for its name.
    /// </summary>
    /// <param name="kMsg">The message to be dispatched.</param>
    public virtual void ExecuteCommand(IMessage kMsg)
    {
        // Matches are gathered under the lock and called after it is released. A handler can then
        // register or remove commands, or dispatch another message, without changing what this call
        // goes through.
        List<ICommand> kExecuteCmds = new List<ICommand>();
        lock (m_kSyncRoot)
        {
            // Collect the commands registered for this message name
            foreach (KeyValuePair<ICommand,List<string>> item in m_kCmdMap)
            {
                // Cost grows with the number of commands times the length of their name lists.
                if (item.Value.Contains(kMsg.Name))
                {
                    kExecuteCmds.Add(item.Key);
                }
            }
        }

        if (kExecuteCmds.Count > 0)
        {
            // Handlers run in dictionary enumeration order, which Dictionary does not promise to
            // match registration order.
            for (int i = 0; i < kExecuteCmds.Count; ++i)
            {
                kExecuteCmds[i].OnMessage(kMsg);
            }
        }
    }


    /// <summary>
    /// Register message names with a command.
    /// </summary>
    /// <param name="strCmdNames">The names of the messages to associate with the command.</param>
    public virtual void RegisterCommands(ICommand kCmd,string[] strCmdNames)
    {
        // An existing command gains only the names it lacks, so repeating a registration changes
        // nothing. A new command gets a copy of the array.
        lock (m_kSyncRoot)
        {
            if (m_kCmdMap.ContainsKey(kCmd))
            {
                List<string> cmdNames = null;
                if (m_kCmdMap.TryGetValue(kCmd, out cmdNames))
                {
                    for (int i = 0; i < strCmdNames.Length;++i )
                    {
                        if (cmdNames.Contains(strCmdNames[i]))
                        {
                            continue;
                        }
                        cmdNames.Add(strCmdNames[i]);
                    }
                }                
            }
            else
            {
                m_kCmdMap.Add(kCmd, new List<string>(strCmdNames));
            }
        }
    }

    /// <summary>
    /// Remove previously registered message names from a command.
    /// </summary>
    /// <param name="strCmdNames">The names of the messages to remove from the command.</param>
    public virtual void RemoveCommands(ICommand kCmd,string[] strCmdNames)
    {
        // Unknown commands and names are ignored. A command whose list becomes empty keeps its
        // entry but matches no message.
        lock (m_kSyncRoot)
        {
            if (m_kCmdMap.ContainsKey(kCmd))
            {
                List<string> cmdNames = null;
                if (m_kCmdMap.TryGetValue(kCmd, out cmdNames))
                {
                    for (int i = 0; i < strCmdNames.Length; ++i)
                    {
                        if (!cmdNames.Contains(strCmdNames[i]))
                        {
                            continue;
                        }
                        cmdNames.Remove(strCmdNames[i]);
                    }
                } 
            }
        }
    }
    #endregion
}
