using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : Text
{
    /// <summary>
    /// A value is stored already looked up, and reading passes m_Text through the lookup again.
    /// </summary>
    public override string text
    {
        get
        {
            return AppFacade.Instance.Localization.GetString(m_Text);
        }
        set
        {
            m_Text = AppFacade.Instance.Localization.GetString(value);
        }
    }
}
