/*
 * Gives MonoBehaviour subclasses a facade property returning AppFacade.Instance.
 */
using UnityEngine;

public class Base : MonoBehaviour {
    protected AppFacade facade
    {
        get
        {
            return AppFacade.Instance;
        }
    }
}
