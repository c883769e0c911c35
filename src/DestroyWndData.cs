/*
 * Carries the object to destroy, plus a window name, as the body of a DestroyWindow message;
 * AppView reads only the object.
 */
using UnityEngine;

public class DestroyWndData {
    private GameObject mGameObject;
    private string mWndName;

    public DestroyWndData()
    {
        
    }

    public string WndName
    {
        set
        {
            mWndName = value;
        }
        get
        {
            return mWndName;
        }
    }

    public GameObject Object
    {
        set
        {
            mGameObject = value;
        }
        get
        {
            return mGameObject;
        }
    }
}
