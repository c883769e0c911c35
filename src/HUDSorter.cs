/*
 * Each frame, reorders this transform's direct children by ascending world z. Lower-z children end
 * up earlier in sibling order, so in UI they draw underneath higher-z ones.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUDSorter : MonoBehaviour
{
    /// <summary>
    /// Reused every frame and cleared before it is refilled.
    /// </summary>
    private List<Transform> m_TransList = new List<Transform>();
    
	// Update is called once per frame
	void Update () 
    {
        m_TransList.Clear();
        for ( int i = 0; i < transform.childCount; i++ )
        {
            m_TransList.Add(transform.GetChild(i));
        }
        
        m_TransList.Sort( delegate(Transform a,Transform b)
        {
            return a.position.z.CompareTo(b.position.z);
        });
        
        for ( int i = 0; i < m_TransList.Count; i++ )
        {
            // Assigning indices in sorted order puts child i at position i.
            m_TransList[i].SetSiblingIndex(i);
        }
	}
}
