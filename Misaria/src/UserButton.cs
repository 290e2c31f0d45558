/*
 * Image button drawn with immediate-mode GUI, whose clickable shape follows the opaque pixels of
 * its normal texture. Init loads one texture per state and builds an alpha mask. The owner then
 * calls DoUpdate to hit-test the mouse and pick a state, and Draw to show that state's texture;
 * both do nothing before Init.
 */
using UnityEngine;

public class UserButton : MonoBehaviour {
	public delegate void DlgOnBtn();
	public DlgOnBtn dgOnOnBtnPressing;

	public enum EnState
	{
		NONE = -1,
		NORMAL,
		HOVER,
		PRESSED,
		__MAX,
	};

	public class Mask
	{
		public byte[] bytes;
	};

	/// <summary>
	/// Indexed by EnState, so NONE (-1) has no slot and __MAX sets the array size.
	/// </summary>
	Texture2D[] m_StateTextures = new Texture2D[(int)EnState.__MAX];
	EnState m_eState = EnState.NONE;
	Mask[] m_StateTextureMasks = new Mask[1];
	public Vector2 m_vcPos = Vector2.zero;
	float m_fScale = 1.0f;

	// Use this for initialization
	public void Init (Vector2 vcPos, string strRes, float fScale) {
		m_eState = EnState.NORMAL;
		m_StateTextures[(int)EnState.NORMAL] = (Texture2D)Resources.Load(strRes + "_normal");
		m_StateTextures[(int)EnState.HOVER] = (Texture2D)Resources.Load(strRes + "_hover");
		m_StateTextures[(int)EnState.PRESSED] = (Texture2D)Resources.Load(strRes + "_active");

		for(int i=0; i< 1;i++)
		{
			Mask kMask = new Mask();
			int w = m_StateTextures[i].width;
			int h = m_StateTextures[i].height;
			kMask.bytes = new byte[w * h];
			Color[] pixColors = m_StateTextures[i].GetPixels();
			for(int x=0; x< w; ++x)
			{
				for(int y=0; y< h; ++y)
				{
					// GetPixels starts at the bottom row, so rows are flipped to store the mask
					// top-down like GUI coordinates; e.g. with h = 4, mask row 0 reads pixel row
					// 3.
					float fAlpha = pixColors[(w * (h - y - 1)) + x].a;
					kMask.bytes[(w * y) + x] = (byte)((fAlpha > 0.5f) ? 1 : 0);
				}
			}
			m_StateTextureMasks[i] = kMask;
		}
		m_vcPos = vcPos;
		m_fScale = fScale;
	}

	public Vector2 Pos
	{
		get
		{
			return m_vcPos;
		}
		set
		{
			m_vcPos = value;
		}
	}

	void SetState(EnState eState)
	{
		if(m_eState == eState)
			return;
		m_eState = eState;
	}

	public void DoUpdate()
	{
		if(m_eState == EnState.NONE)
		{
			return;
		}
		ClickCheck();
	}

	public void Draw () {
		if(m_eState == EnState.NONE)
		{
			return;
		}
		Texture2D texture = m_StateTextures[(int)m_eState];
		GUI.DrawTexture(new Rect(m_vcPos.x, m_vcPos.y, texture.width * m_fScale, texture.height * m_fScale), texture);
	}

	private void ClickCheck()
	{
		// GUI空间坐标
		Vector2 vcMousePos = Input.mousePosition;
		vcMousePos.y = Screen.height - vcMousePos.y;
		// 图像坐标
		Vector2 vcInImagePos = (vcMousePos - m_vcPos) / m_fScale;
		int w = m_StateTextures[(int)EnState.NORMAL].width;
		int h = m_StateTextures[(int)EnState.NORMAL].height;
		if(vcInImagePos.x >= 0 && vcInImagePos.x < w &&
		   vcInImagePos.y >= 0 && vcInImagePos.y < h)
		{
			bool bPress = Input.GetMouseButton(0);
			byte cMask = m_StateTextureMasks[(int)EnState.NORMAL].bytes[(int)(vcInImagePos.y) * w + (int)vcInImagePos.x];
			if(cMask != 0)
			{
				if(bPress)
				{
					SetState(EnState.PRESSED);
					// Called on every update while the left button is held over the shape, not
					// once per click.
					dgOnOnBtnPressing();
				}
				else
				{
					SetState(EnState.HOVER);
				}
			}
			else
			{
				SetState(EnState.NORMAL);
			}
		}
		else
		{
			SetState(EnState.NORMAL);
		}
	}

}
