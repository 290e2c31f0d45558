/*
 * Runs a page-turn effect. InitFx captures the current screen into a texture, stretches a cloth
 * showing that image over the camera view, and sends the camera's output to a render texture
 * handed to the GUI frame. Update then swings m_Handle along an arc around a point near the right
 * of the view and afterwards pushes it further along z. ExitFx clears the camera target,
 * deactivates the object and frees the captured texture. Update does nothing until InitFx has set
 * the radius and the move flag.
 */
using UnityEngine;

public class ClothFxTurnover : MonoBehaviour
{
    public GameObject               m_Cloth;
    public GameObject               m_Holder;
    public GameObject               m_Light;
    public GameObject               m_LightBack;
    public GameObject               m_Ground;
    public GameObject               m_Handle;
    public Camera                   m_Cam;

    private Texture2D               m_tex;
    private InteractiveCloth        m_ClothComp;

    private bool                    m_bMvHandle;
    /// <summary>
    /// Arc radius, taken from the world y of the pivot point; the handle starts this far below the
    /// pivot.
    /// </summary>
    private float                   m_fRad;
    /// <summary>
    /// Swing angle in degrees, advanced at 70 per second and capped at 180, so a full swing takes
    /// about 2.6 seconds.
    /// </summary>
    private float                   m_Dg;
    private Vector3                 m_vcMid;

    public void InitFx()
    {
        // setup
        this.gameObject.SetActive(true);
        m_Ground.SetActive(true);
        m_Cam.gameObject.SetActive(true);
        m_Holder.SetActive(true);
        m_Handle.SetActive(true);

        // World corners of the view at depth 1; their difference gives the visible width and
        // height used to size the cloth.
        Vector3 v0 = m_Cam.ViewportToWorldPoint(new Vector3(0, 0, 1));
        Vector3 v1 = m_Cam.ViewportToWorldPoint(new Vector3(1, 1, 1));
        m_vcMid = m_Cam.ViewportToWorldPoint(new Vector3(0.9f, 0.6f, 1));
        m_fRad = m_vcMid.y;

        float fwidth = Mathf.Abs(v0.x - v1.x);
        float fheight = Mathf.Abs(v0.y - v1.y);

        m_Cloth.transform.localScale = new Vector3(fwidth / 2, fheight / 2, 1);
        m_Cloth.transform.localPosition = v0 + (v1 - v0) * 0.5f;

        m_Holder.transform.localPosition = new Vector3(0, fheight - 0.1f, 0);
        // At angle 0 the arc formula in Update gives an offset of (0, -m_fRad, 0), so the handle
        // starts where the swing begins and does not jump.
        m_Handle.transform.localPosition = m_vcMid + new Vector3(0, -m_fRad, 0);

        m_Ground.transform.localPosition = m_Holder.transform.localPosition + new Vector3(0, 0, m_Ground.transform.localScale.z / 2 + 0.1f);

        m_Cloth.SetActive(true);
        m_ClothComp = m_Cloth.GetComponent<InteractiveCloth>();

        m_ClothComp.enabled = false;

        Rect rc = new Rect(0, 0, Screen.width, Screen.height);
        m_tex = new Texture2D((int)rc.width, (int)rc.height);
        // ReadPixels copies from the render target active at this moment, so the cloth shows
        // whatever the screen holds when InitFx runs; Apply uploads it.
        m_tex.ReadPixels(new Rect(0, 0, (int)rc.width, (int)rc.height), 0, 0);
        m_tex.Apply();

        // start
        m_Cam.gameObject.SetActive(true);
        m_Light.SetActive(true);
        m_LightBack.SetActive(true);

        m_Cloth.renderer.material.SetTexture("_MainTex", m_tex);
        // The cloth component stays disabled until the captured texture is on its material.
        m_ClothComp.enabled = true;

        RenderTexture rt = new RenderTexture((int)rc.width, (int)rc.height, 0);
        m_Cam.targetTexture = rt;
        App.Instance.GuiFrame.m_Target2 = rt;

        // Each run swings from 0°; an earlier run left the angle at 180.
        m_Dg = 0;
        m_bMvHandle = true;
    }

    public void ExitFx()
    {
        // Clearing targetTexture makes the camera render to the screen again.
        m_Cam.targetTexture = null;

        this.gameObject.SetActive(false);
        Object.Destroy(m_tex);
        m_tex = null;
    }

    private void Update()
    {
        if (m_bMvHandle)
        {
            m_Dg += Time.deltaTime * 70f;
            m_Dg = Mathf.Clamp(m_Dg, 0, 180);

            if (m_Dg < 180f)
            {
                float z, y;

                // Worked example at 90°: x = -r/2, y = 0 and z = -r, so the handle is level with
                // the pivot. At 180° the offset becomes (0, +r, 0).
                float x = -Mathf.Sin(m_Dg * Mathf.Deg2Rad) * m_fRad * 0.5f;

                z = -Mathf.Sin(m_Dg * Mathf.Deg2Rad) * m_fRad;
                y = -Mathf.Cos(m_Dg * Mathf.Deg2Rad) * m_fRad;

                m_Handle.transform.localPosition = m_vcMid + new Vector3(x, y, z);
            }
            else
            {
                // Once the angle reaches 180, the handle drifts along +z at 1 unit per second
                // until its z passes m_fRad + 1, then stays.
                if (m_Handle.transform.localPosition.z < m_fRad + 1f)
                    m_Handle.transform.localPosition = m_Handle.transform.localPosition + new Vector3(0, 0, Time.deltaTime * 1f);
            } 
        }
    }
}
