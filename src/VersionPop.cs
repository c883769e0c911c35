/*
 * Button handler that logs and quits the application; Application.Quit has no effect in the
 * editor.
 */
using UnityEngine;

public class VersionPop : MonoBehaviour
{

    public void click()
    {
        Debug.Log("退出");
        Application.Quit();
    }
 
}
