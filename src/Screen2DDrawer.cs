/*
 * A camera component that runs after its camera renders. It sets pass 0 of the line material, then
 * calls OnDraw on each registered IDrawer in list order. Instance points to the most recently
 * awakened one.
 */
using UnityEngine;
using System.Collections.Generic;

public class Screen2DDrawer : MonoBehaviour
{
    [SerializeField]
    private Material m_kLineMatrial;

    public static Screen2DDrawer Instance = null;
    private List<IDrawer> m_DrawerList = new List<IDrawer>();

    void Awake()
    {
        Instance = this;
    }

    void OnPostRender()
    {
        // All drawers share this pass, so their GL lines use the material's shader.
        m_kLineMatrial.SetPass(0);

        for (int i = 0; i < m_DrawerList.Count; i++)
        {
            IDrawer drawer = m_DrawerList[i];
            // Null entries are skipped rather than removed.
            if (null == drawer)
            {
                continue;
            }

            drawer.OnDraw();
        }
    }

    public void AddDrawer(IDrawer kDrawer)
    {
        // Duplicates are allowed, and a drawer added twice is drawn twice.
        m_DrawerList.Add(kDrawer);
    }

    public void RemoveDrawer(IDrawer kDrawer)
    {
        if (m_DrawerList.Contains(kDrawer))
        {
            // Removes only the first matching entry.
            m_DrawerList.Remove(kDrawer);
        }
    }
}
