using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A bitmap font as Renderer2d draws it: one texture holding all glyphs, with the metrics of an
/// AngelCode BMFont description, all in texture pixels at the font's own Size. The fields are set
/// like a serialized asset; glyphs are looked up by character code.
/// </summary>
[Serializable]
public class BitmapFont
{
	[Serializable]
	public class CharInfo
	{
		public int		id;				// character code
		public Rect		rect;			// glyph cell in the texture, y down from the top
		public int		xoffset;		// from the pen position to the cell's left edge
		public int		yoffset;		// from the line top to the cell's top edge
		public int		xadvance;		// pen advance after the glyph
	}

	public float		m_fSize = 32f;	// em size the metrics are measured at
	public Vector2		m_vcSpacing;	// extra space between glyphs (x) and lines (y)
	public float		m_fBase;		// line top to baseline
	public int			m_iOutline;		// outline thickness baked into the glyphs, 0 for none
	public Material		m_Mat;
	public Texture2D	m_TX;
	public CharInfo[]	m_aChars = new CharInfo[0];

	private Dictionary<int, CharInfo>	m_dcChars;
	private CharInfo[]					m_aCharsIndexed;

	public float Size
	{
		get { return m_fSize; }
	}

	public Vector2 Spacing
	{
		get { return m_vcSpacing; }
	}

	public float Base
	{
		get { return m_fBase; }
	}

	public int Outline
	{
		get { return m_iOutline; }
	}

	public Material Mat
	{
		get { return m_Mat; }
	}

	public Texture2D TX
	{
		get { return m_TX; }
	}

	/// <summary>
	/// The glyph of c, or null when the font has none.
	/// </summary>
	public CharInfo GetChar(char c)
	{
		// The index is rebuilt whenever another glyph array has been assigned.
		if (m_dcChars == null || m_aCharsIndexed != m_aChars) {
			m_dcChars = new Dictionary<int, CharInfo>();
			m_aCharsIndexed = m_aChars;
			if (m_aChars != null) {
				foreach (CharInfo ci in m_aChars) {
					if (ci != null) {
						m_dcChars[ci.id] = ci;
					}
				}
			}
		}
		CharInfo info;
		return m_dcChars.TryGetValue((int)c, out info) ? info : null;
	}
}
