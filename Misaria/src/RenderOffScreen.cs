/*
 * Renders the attached camera into a square off-screen texture and, during each GUI repaint,
 * stretches that texture over the whole screen through a per-instance copy of the template
 * material. Pressing R toggles this mode: enabling creates the texture and retargets the camera;
 * disabling restores on-screen rendering and frees the texture.
 */
using UnityEngine;

public class RenderOffScreen : MonoBehaviour 
{
	public RenderTexture m_RenderTexture;
	public Material m_BltMatTmpl;
	private Material m_BltMat;

	// Use this for initialization
	void Start () 
	{
		m_BltMat = new Material(m_BltMatTmpl);
	}
	
	public void EnableRenderTarget(bool bEnable)
	{
		if(m_RenderTexture==null && bEnable)
		{
			// The size is the larger screen side rounded up to a power of two, then clamped to
			// 32–2048. For example, 1920x1080 gives 1920, which rounds up to 2048; a 4000-pixel
			// side would give 4096, which is clamped to 2048.
			int nSize = Mathf.Max(Screen.width,Screen.height);
			if(!Mathf.IsPowerOfTwo(nSize))
			{
				nSize = Mathf.NextPowerOfTwo(nSize);	
			}
			
			nSize = Mathf.Clamp(nSize,32,2048);
			m_RenderTexture = new RenderTexture(nSize,nSize,24);
			m_RenderTexture.Create();
			m_RenderTexture.isPowerOfTwo = true;
			
			m_RenderTexture.hideFlags = HideFlags.HideAndDontSave;	
			m_RenderTexture.anisoLevel = 3;

			camera.targetTexture = m_RenderTexture;
			// The camera uses the screen's aspect even though the texture is square, so stretching
			// the texture to the screen rectangle restores the original proportions.
			camera.aspect = (float)Screen.width / Screen.height;
		}

		if(!bEnable)
		{
			camera.targetTexture = null;
			if(m_RenderTexture!=null)
			{
				DestroyImmediate(m_RenderTexture);
				m_RenderTexture = null;
				
				Resources.UnloadUnusedAssets ();
			}
		}
	}
	
	void OnGUI()
	{
		GUI.depth = 1000;
		if(m_RenderTexture!=null && Event.current.type.Equals(EventType.Repaint)) 
		{
			Graphics.DrawTexture(new Rect (0, 0, Screen.width, Screen.height), m_RenderTexture,m_BltMat);
			
		}
	}
		
	void OnDestroy()
	{
		// HideAndDontSave keeps the texture past scene unloads, so it is freed here with the copied
		// material.
		if(m_RenderTexture!=null)
		{
			DestroyImmediate(m_RenderTexture);
			m_RenderTexture = null;
		}
		Destroy(m_BltMat);
	}

	// Update is called once per frame
	void Update () 
	{
		if (Input.GetKeyDown(KeyCode.R) )
		{
			bool bState = (m_RenderTexture!=null);
			EnableRenderTarget(!bState);
		}
	}
}
