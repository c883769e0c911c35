/*
 * Empty MonoBehaviour base that also implements IManager.
 */
using UnityEngine;

public class Manager : MonoBehaviour, IManager
{
    public Manager()
    {
        
    }
}
