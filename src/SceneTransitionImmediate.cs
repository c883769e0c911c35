/*
 * A transition with no timed phases. Process always returns false, so DoTransition goes straight
 * through the out and hold steps to loading.
 */
using UnityEngine;

public class SceneTransitionImmediate : SceneTransition 
{
    void Start()
    {
        StartCoroutine(DoTransition());
    }

    protected override bool Process ( float elapsedTime )
    {
        return false;
    }
}
