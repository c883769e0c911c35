using UnityEngine;
using UnityEngine.UI;

public class UIHelper
{
    /// <summary>
    /// Sets the value of the bar's Slider; a bar without one is left as is.
    /// </summary>
    public static void SetProgressValue(GameObject kBar, float fValue)
    {
        Slider kSlider = kBar.GetComponent<Slider>();
        if (null != kSlider)
        {
            kSlider.value = fValue;
        }
    }
}
