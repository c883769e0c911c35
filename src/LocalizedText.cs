using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : Text
{
    /// <summary>
    /// The key is stored, and reading gives its translation in the current language.
    /// </summary>
    public override string text
    {
        get
        {
            return AppFacade.Instance.Localization.GetString(m_Text);
        }
        set
        {
            base.text = value;
        }
    }
}
