using UnityEngine;

public class InfoWndGui : MonoBehaviour
{
    private int m_FpsCnt = 0;
    private int m_Fps = 0;
    private float m_fFpsCheck = 0;
    public GUISkin m_Skin;

    void Start()
    {
        m_fFpsCheck = 0;
    }

    void Update()
    {
        m_fFpsCheck -= Time.deltaTime;
        // Every 0.5 s the frame count is doubled into frames per second, e.g. 30 frames gives 60.
        // If the timer overshoots by more than 0.5 s, it restarts at a full 0.5 s instead of
        // carrying the overshoot.
        if (m_fFpsCheck < 0)
        {
            if (m_fFpsCheck < -0.5f)
                m_fFpsCheck = 0.5f;
            else
                m_fFpsCheck += 0.5f;
            m_Fps = m_FpsCnt * 2;
            m_FpsCnt = 0;
        }
        m_FpsCnt++;

    }

    void OnGUI()
    {
        InfoWnd();
    }

    void InfoWnd()
    {
        int iBoxWidth = 140;
        int iBoxHeight = 65;
        int iBorderSize = 15;

        GUI.depth = 150;

        // Anchored 10 px from the right and bottom screen edges.
        GUILayout.BeginArea(new Rect(Screen.width - iBoxWidth - 10, Screen.height - iBoxHeight -10, iBoxWidth, iBoxHeight));

        GUILayout.Box(string.Empty, GUILayout.Width(iBoxWidth), GUILayout.Height(iBoxHeight));

        // gui-box left and top edges = 15 -- right and bottom edges = 15
        GUILayout.BeginArea(new Rect(iBorderSize/2, iBorderSize/2, iBoxWidth - iBorderSize, iBoxHeight - iBorderSize));

        GUILayout.BeginVertical();
        GUILayout.Label(string.Format("ZalbeNia: V{0}", Version.VersionStr), m_Skin.customStyles[0]);
        GUILayout.Label("(c) Misaria 2013", m_Skin.customStyles[0]);
        if (Camera.main != null)
        {
            GUILayout.Label(string.Format("Fps: {0}", m_Fps), m_Skin.customStyles[0]);
        }

        GUILayout.EndVertical();

        GUI.enabled = true;

        GUILayout.EndArea();
        GUILayout.EndArea();
    }
}
