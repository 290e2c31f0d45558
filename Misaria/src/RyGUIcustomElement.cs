/*
 * Draws one rectangle through IMGUI. The main texture wins, then the render texture, and otherwise
 * a 1x1 texture filled with m_Color is stretched over the rect. The draw is tinted by m_MulColor
 * times the current GUI.color, which is restored afterwards. The texture setters and OnAwake
 * create the solid texture only when neither of the other two textures is set.
 */
using UnityEngine;
using Misaria;


[ExecuteInEditMode()]
[System.Serializable()]
public class RyGUIcustomElement : RyGUIelement {
	
	[SerializeField]
	protected Texture2D m_MainTexture;
	protected Texture2D m_SolidTexture;
	[SerializeField]
	protected RenderTexture m_RenderTexture;
	public bool m_scaleTexture = false;
	[SerializeField]
	protected Color m_Color = new Color(0f, 0f, 0f, 0f);
	[SerializeField]
	protected Color m_MulColor = new Color(1f, 1f, 1f, 1f);		//to tint the texture (easy possibility to dynamically change the uniform color)
	public ScaleMode m_ScaleMode = ScaleMode.ScaleToFit;

	public virtual Texture2D MainTexture{
		get{ return m_MainTexture; }
		set{
			m_MainTexture = value;
			
			// A cleared main texture falls back to the solid texture only when no render texture
			// exists.
			if(value!=null)
				m_SolidTexture = null;
			else if(m_RenderTexture == null)
				CreateSolidTexture();
		}
	}
	
	public virtual Color Color
	{
		get{ return m_Color; }
		set{ 
			if(m_Color == value)
				return;
			m_Color = value;
			CreateSolidTexture();
		}
	}
	
	//needs some Renderer in the scene with targeted render Texture
	public virtual RenderTexture RenderTex
	{
		get{ return m_RenderTexture; }
		set{ 
			m_RenderTexture = value;

			if(value!=null)
				m_SolidTexture = null;
			else if(m_MainTexture == null)
				CreateSolidTexture();
		}
	}
	
	public virtual Color MulColor
	{
		get{ return m_MulColor; }
		set{ m_MulColor = value; }
	}
	
	public override void OnAwake ()
	{
		if(m_MainTexture == null && m_RenderTexture == null)
			CreateSolidTexture();
	}
	
	public override void DrawGUI ()
	{

		Color oldColor = GUI.color;
		// Multiplied per channel: a MulColor of (1,0,0,1) over a white GUI.color draws red only.
		GUI.color = m_MulColor * oldColor; 
		
		if(m_MainTexture != null)
		{
			// Unscaled drawing uses the texture's own pixel size at the rect's corner, ignoring
			// the rect's width and height.
			if(m_scaleTexture)
				GUI.DrawTexture( m_displayRect, MainTexture, m_ScaleMode  );
			else
				GUI.DrawTexture(new Rect(m_displayRect.x,m_displayRect.y,MainTexture.width,MainTexture.height), MainTexture);	
		}
		else if(m_RenderTexture != null)
		{
			if(m_scaleTexture)
				GUI.DrawTexture( m_displayRect, m_RenderTexture, m_ScaleMode, false );
			else
				GUI.DrawTexture( new Rect(
				                          m_displayRect.x,
				                          m_displayRect.y,
				                          m_RenderTexture.width,
				                          m_RenderTexture.height
				                          ), m_RenderTexture, ScaleMode.StretchToFill, false);
			
		}
		else
		{
			GUI.DrawTexture(m_displayRect, m_SolidTexture, ScaleMode.StretchToFill);	
		}
		
		GUI.color = oldColor;
		
	}
	
	/// <summary>
	/// Only the width and height change; the position is kept, and nothing changes when there is no
	/// texture.
	/// </summary>
	public virtual void setDisplayBoxSizeFromMainTexture()
	{
		if(m_MainTexture != null)
		{
			m_displayRect.width = MainTexture.width;
			m_displayRect.height = MainTexture.height;
		}
		else if(m_RenderTexture != null)
		{
			m_displayRect.width = m_RenderTexture.width;
			m_displayRect.height = m_RenderTexture.height;
		}
		
	}
	
	/// <summary>
	/// The 1x1 texture is made only when there is none, so a Color change refills the same one.
	/// </summary>
	protected virtual void CreateSolidTexture()
	{
		if(m_SolidTexture == null)
			m_SolidTexture = new Texture2D(1,1);
		m_SolidTexture.SetPixel(0, 0, m_Color);
		m_SolidTexture.Apply();
	}
}
