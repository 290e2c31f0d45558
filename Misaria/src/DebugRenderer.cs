/*
 * Collects debug lines, thick lines and points in static lists from any caller and draws them with
 * immediate-mode GL after the camera renders. The Draw methods only queue primitives; DrawNow, run
 * from OnPostRender or called directly, builds the two materials on first use, draws the
 * depth-tested set, then the always-on-top set and the points, and then empties every list. Shapes
 * therefore show for one draw and must be queued again each frame. All state is static, so every
 * instance of the component shares the same queues.
 */
using System.Collections.Generic;
using UnityEngine;

using ImmerSightInterface;

// A simple class for drawing debug lines and points in realtime
[ExecuteInEditMode]
public class DebugRenderer : MonoBehaviour
{
    //  - API ----------
    public class Line
    {
        /// <summary>
        /// Endpoints and colour of one segment; iThickness above 1 turns it into a quad whose width
        /// is in world units.
        /// </summary>
        public Vector3 a;
        public Vector3 b;
        public Color c;
        public int iThickness = 1;
    }
    public class Point
    {
        public Vector3 a;
        public Color c;
    }

    /// <summary>
    /// Empties every queue, points included, and resets m_bDone.
    /// </summary>
    public static void Clear()
    {
        m_Lines.Clear();
        m_LinesZtest.Clear();
        m_LinesTh.Clear();
        m_LinesThZTest.Clear();
        m_Points.Clear();
        m_bDone = false;
    }
    public static void ClearPoints()
    {
        m_Points.Clear();
    }
    /// <summary>
    /// Queues a one-pixel GL line, into the depth-tested list when bZTest is true and into the
    /// always-on-top list otherwise.
    /// </summary>
    public static void DrawLine(Vector3 a, Vector3 b, Color c, bool bZTest)
    {
        if (m_bDone) Clear();
        
        Line line = new Line();
        line.a = a;
        line.b = b;
        line.c = c;
        if(!bZTest)
            m_Lines.Add(line);
        else
            m_LinesZtest.Add(line);
    }

    /// <summary>
    /// Thickness 1 or less falls back to the plain GL line lists, so only iThickness &gt; 1 pays
    /// for building a quad.
    /// </summary>
    public static void DrawLine(Vector3 a, Vector3 b, Color c, int iThickness, bool bZTest)
    {
        if (m_bDone) Clear();

        Line line = new Line();
        line.a = a;
        line.b = b;
        line.c = c;
        line.iThickness = iThickness;
        if (iThickness > 1)
        {
            if(!bZTest)
                m_LinesTh.Add(line);
            else
                m_LinesThZTest.Add(line);
        }
        else
        {
            if(!bZTest)
                m_Lines.Add(line);
            else
                m_LinesZtest.Add(line);
        }
    }
    /// <summary>
    /// Points have no depth-test variant and are drawn with whichever material pass was set last in
    /// DrawNow.
    /// </summary>
    public static void DrawPoint(Vector3 a, Color c)
    {
        Point point = new Point();
        point.a = a;
        point.c = c;
        m_Points.Add(point);
    }
    /// <summary>
    /// Draws the rotated X, Y and Z axes in red, green and blue; with identity rotation, pos
    /// (0,0,0) and fScale 2 the red line ends at (2,0,0).
    /// </summary>
    public static void DrawTransform(Vector3 pos, Quaternion rot, float fScale, bool bZTest)
    {
        Vector3 a = rot * new Vector3(1, 0, 0);
        DrawLine(pos, pos + a * fScale, Color.red, bZTest);
        a = rot * new Vector3(0, 1, 0);
        DrawLine(pos, pos + a * fScale, Color.green, bZTest);
        a = rot * new Vector3(0, 0, 1);
        DrawLine(pos, pos + a * fScale, Color.blue, bZTest);
    }
    
    //  - PRIVATE ----------

    static bool m_bDone = false;
    private static List<Line> m_Lines = new List<Line>();
    private static List<Line> m_LinesZtest = new List<Line>();  
    
    private static List<Line> m_LinesTh = new List<Line>();
    private static List<Line> m_LinesThZTest = new List<Line>();

    private static List<Point> m_Points = new List<Point>();
    
    private static Material m_lineMaterial;
    private static Material m_lineMaterialZtest;

    /// <summary>
    /// Side length of a point square in world units; half of it is applied in each direction from
    /// the centre.
    /// </summary>
    private static float m_fPtsSz = 0.02f;
     
    /// <summary>
    /// Builds both materials from inline shader source: the first has ZTest and ZWrite off so lines
    /// draw over all geometry, the second writes depth and keeps the default depth test.
    /// </summary>
    private static void CreateLineMaterial()
    {
        m_lineMaterial = new Material("Shader \"Lines/Colored Blended\" {" +
            "Category {" +
            "	Tags { \"Queue\"=\"Overlay\" }" +
            "	SubShader { Pass {" +
            "     Blend SrcAlpha OneMinusSrcAlpha " +
            "     ZWrite Off ZTest Off Cull Off Fog { Mode Off } " +
            "     BindChannels {" +
            "      Bind \"vertex\", vertex Bind \"color\", color }" +
            "} } } }");

        m_lineMaterialZtest = new Material("Shader \"Lines/Colored Blended\" {" +
            "Category {" +
            "	Tags { \"Queue\"=\"Overlay\" }" +
            "	SubShader { Pass {" +
            "     Blend SrcAlpha OneMinusSrcAlpha " +
            "     ZWrite On Cull Off Fog { Mode Off } " +
            "     BindChannels {" +
            "      Bind \"vertex\", vertex Bind \"color\", color }" +
            "} } } }");

        // HideAndDontSave keeps the generated materials and shaders out of the hierarchy and out
        // of saved scenes.
        m_lineMaterial.hideFlags = HideFlags.HideAndDontSave;
        m_lineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;

        m_lineMaterialZtest.hideFlags = HideFlags.HideAndDontSave;
        m_lineMaterialZtest.shader.hideFlags = HideFlags.HideAndDontSave;
    }
    

	/// <summary>
	/// Unity calls this only when the component sits on a camera, after that camera has rendered.
	/// </summary>
	void OnPostRender()
    {
        DrawNow();
    }
    public static void DrawNow()
    {
        // Without a main camera nothing is drawn and the queues are kept for the next call.
        if (Camera.main == null) 
            return;
        
        if (!m_lineMaterial)
        {
            CreateLineMaterial();
        }
               
        // SetPass is skipped for an empty list, so the GL.Begin/End pair that follows then emits
        // no vertices.
        if (m_LinesZtest.Count > 0)        
            m_lineMaterialZtest.SetPass(0);
        
        GL.Begin(GL.LINES);
        foreach (Line line in m_LinesZtest)
        {
            GL.Color(line.c);
            GL.Vertex3(line.a.x, line.a.y, line.a.z);
            GL.Vertex3(line.b.x, line.b.y, line.b.z);
        }
        GL.End();

        GL.Begin(GL.QUADS);
        foreach (Line line in m_LinesThZTest)
        {
            GL.Color(line.c);

            // The offset is the line direction crossed with world Z, so the quad lies in the XY
            // plane. For a=(0,0,0), b=(2,0,0), thickness 2: dir=(-1,0,0), offset=(0,1.001,0),
            // giving a quad 2.002 units wide.
            Vector3 dir = (line.a - line.b).normalized;
            Vector3 offset = Vector3.Cross(dir, new Vector3(0, 0, 1)) * (line.iThickness * 0.5f + 0.001f);
            Vector3 _a = (line.a - offset);
            Vector3 _b = (line.b - offset);
            Vector3 _c = (line.b + offset);
            Vector3 _d = (line.a + offset);
            GL.Vertex3(_a.x, _a.y, _a.z);
            GL.Vertex3(_b.x, _b.y, _b.z);
            GL.Vertex3(_c.x, _c.y, _c.z);
            GL.Vertex3(_d.x, _d.y, _d.z);
        }
        GL.End();


        if (m_LinesTh.Count > 0 || m_Lines.Count > 0)            
            m_lineMaterial.SetPass(0);
        
        GL.Begin(GL.LINES);
        foreach (Line line in m_Lines)
        {
            GL.Color(line.c);
            GL.Vertex3(line.a.x, line.a.y, line.a.z);
            GL.Vertex3(line.b.x, line.b.y, line.b.z);
        }
        GL.End();

        GL.Begin(GL.QUADS);
        foreach(Line line in m_LinesTh)
        {
            GL.Color(line.c);
            
            Vector3 dir = (line.a - line.b).normalized;
            Vector3 offset = Vector3.Cross(dir, new Vector3(0, 0, 1)) * (line.iThickness * 0.5f + 0.001f);
            Vector3 _a = (line.a - offset);
            Vector3 _b = (line.b - offset);
            Vector3 _c = (line.b + offset);
            Vector3 _d = (line.a + offset);
            GL.Vertex3(_a.x, _a.y, _a.z);
            GL.Vertex3(_b.x, _b.y, _b.z);
            GL.Vertex3(_c.x, _c.y, _c.z);
            GL.Vertex3(_d.x, _d.y, _d.z);
        }
        GL.End();
        
        GL.Begin(GL.QUADS);

        // Point squares use the camera's up and right axes so they always face the viewer.
        Transform trans = Camera.main.gameObject.transform;
        Vector3 up = trans.up * 0.5f * m_fPtsSz;
        Vector3 right = trans.right * 0.5f * m_fPtsSz;

        Vector3 V;
        foreach (Point pt in m_Points)
        {
            GL.Color(pt.c);

            // Corners go top-left, top-right, bottom-right, bottom-left, the winding GL.QUADS
            // expects.
            V = (pt.a - right + up);
            GL.Vertex3(V.x, V.y, V.z);
            V = (pt.a + right + up);
            GL.Vertex3(V.x, V.y, V.z);
            V = (pt.a + right - up);
            GL.Vertex3(V.x, V.y, V.z);
            V = (pt.a - right - up);
            GL.Vertex3(V.x, V.y, V.z);
        }

        GL.End();
        
        // Clearing here makes the queues per-frame, and with several instances the first one to
        // render consumes them.
        Clear();
    }
}
