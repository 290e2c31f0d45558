/*
 * Queues 2D drawing commands (lines, line strips, arcs, rectangles, textured quads and bitmap-font
 * text) given in top-left-origin pixel coordinates, and replays them with immediate-mode GL after
 * the camera renders. Each Draw call rounds its points and gives them a rising depth through
 * AutoZ. It then flips y against the camera's pixel height and appends a Line, LineStrip or Quad
 * to m_DrawCmds. OnPostRender calls DrawNow, which loads a pixel matrix and an optional clip
 * viewport. DrawNow then walks the list, keeping one GL.Begin open while consecutive commands
 * share a mode or a text tag, and finally calls Clear. Clear empties the queue, restarts depth,
 * rewinds the pooled text materials and destroys per-frame material copies, so commands must be
 * queued again every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class Renderer2d : MonoBehaviour
{
	/// <summary>
	/// Base of every queued command; DrawNow switches on type to cast to Line, LineStrip or Quad,
	/// so each subclass constructor sets its own value.
	/// </summary>
	public class DrawCmd
	{
		public enum EnType
		{
			NONE = 0, LINE, LINESTRIP, QUAD,
		}

		public EnType type;
	}
	
	public class Line : DrawCmd
	{
		public Vector3 a;
		public Vector3 b;
		public Color c;
		/// <summary>
		/// 1 or less is drawn as a GL line pair; anything larger becomes a quad of that width
		/// around the segment.
		/// </summary>
		public int iThickness = 1;

		public Line()
		{
			type = EnType.LINE;
		}
	}

	public class LineStrip : DrawCmd
	{
		public Color c;
		/// <summary>
		/// Stored already rounded, depth-assigned and y-flipped, with at least two points, since
		/// DrawLineStrip rejects fewer.
		/// </summary>
		public List<Vector3> pts;
		public int iThickness = 1;

		public LineStrip()
		{
			type = EnType.LINESTRIP;
		}
	}
	
	/// <summary>
	/// tx1/tx2 and ty1/ty2 are the texture coordinates RenderQuad pairs with corners a to d, which
	/// are in bottom-up pixel space. tag 0 marks a stand-alone quad; a nonzero tag groups the glyph
	/// quads of one DrawText call into one batch.
	/// </summary>
	class Quad : DrawCmd
	{
		public float tx1, ty1;
		public float tx2, ty2;
		public Vector3 a, b, c, d;

		public Texture tx;
		public Color col;
		public Material mat;
		public int tag;

		public Quad()
		{
			type = EnType.QUAD;
		}
	}
	
	/// <summary>
	/// Copies made in Awake, so colour and texture changes at replay don't touch the assigned
	/// m_matTx and m_matLine materials.
	/// </summary>
	Material m_matTxInst;
	Material m_matLineInst;

	public Material m_matTx;
	public Material m_matLine;

	/// <summary>
	/// Stored bottom-up as SetClipRect converts it; width 0 means no clipping. Clear leaves it set,
	/// so it persists across frames.
	/// </summary>
	Rect m_rcClip = new Rect(0,0,0,0);
	
	/// <summary>
	/// Passed to DrawNow by OnPostRender; true makes the replay load a pixel matrix and viewport.
	/// </summary>
	bool m_b2dMode = true;
	/// <summary>
	/// Running depth handed out by AutoZ; Clear restarts it at -100.
	/// </summary>
	float m_fZ;
	
	/// <summary>
	/// GL mode of the currently open GL.Begin, or -1 when none is open.
	/// </summary>
	int m_LastCmdType = -1;
	/// <summary>
	/// Tag of the last emitted quad, or -1 after a line command; RenderQuad and CheckGLCmd compare
	/// it to decide whether the open batch can continue.
	/// </summary>
	int m_iLastTagRendered = -1;
	/// <summary>
	/// Primitive counts for the current replay, zeroed at the start of DrawNow.
	/// </summary>
	int m_iCntLines;
	int m_iCntQuads;
	int m_iCntTxQuads;
	
	List<DrawCmd> m_DrawCmds = new List<DrawCmd>();
	
	/// <summary>
	/// Materials handed out by GetRcyMat and kept across frames; m_PoolUsedMat is the index of the
	/// last one handed out this frame, -1 before the first.
	/// </summary>
	List<Material> m_MatPool = new List<Material>();
	int m_PoolUsedMat = -1;
	/// <summary>
	/// Per-frame material copies from TmpMat, destroyed in Clear once the replay that uses them is
	/// done.
	/// </summary>
	List<Material> m_TmpMat = new List<Material>();
	/// <summary>
	/// Bumped once per DrawText call to give its glyph quads a shared tag that differs from the
	/// previous call's.
	/// </summary>
	int m_iTag;
	
	void Awake()
	{
		m_matTxInst = new Material( m_matTx );
		m_matLineInst = new Material( m_matLine );
	}

	/// <summary>
	/// Called at the end of DrawNow, so the queue holds one frame's commands; resetting
	/// m_LastCmdType here also marks the batch closed after DrawNow's final GL.End.
	/// </summary>
	public void Clear()
	{
		m_DrawCmds.Clear();
		m_fZ = -100;
		m_LastCmdType = -1;

		m_PoolUsedMat = -1;
		// Destroyed only here, after replay, because queued quads reference these materials until
		// then.
		for( int i=0; i<m_TmpMat.Count; i++ )
			Destroy( m_TmpMat[i] );
		m_TmpMat.Clear();
	}

	/// <summary>
	/// Only a point with z exactly 0 gets a new depth: after Clear the first gets -99.999, the next
	/// -99.998. Any other z is kept, so points derived from an already processed point share its
	/// depth. x and y are rounded to whole pixels, e.g. (10.6, 3.4) becomes (11, 3).
	/// </summary>
	void AutoZ( ref Vector3 rVec )
	{
		if( rVec.z == 0 )
		{
			m_fZ += 0.001f;
			rVec.z = m_fZ;
		}
		
		rVec.x = Mathf.RoundToInt( rVec.x );
		rVec.y = Mathf.RoundToInt( rVec.y );
	}

	/// <summary>
	/// Hands out the next pool slot of this frame: slot 0 for the first DrawText after Clear, slot
	/// 1 for the second. A reused material only gets the source shader, so other properties from
	/// its last use stay until the caller sets them. The pool grows to the most text calls seen in
	/// one frame.
	/// </summary>
	Material GetRcyMat( Material matSrc )
	{
		m_PoolUsedMat++;

		Material mat;
		if( m_PoolUsedMat < m_MatPool.Count )
		{
			mat = m_MatPool[m_PoolUsedMat];
			mat.shader = matSrc.shader;
		}
		else
		{
			mat = new Material( matSrc );
			m_MatPool.Add( mat );
			// HideAndDontSave keeps the pooled copy out of the hierarchy and out of saved scenes.
			mat.hideFlags = HideFlags.HideAndDontSave;
		}

		return mat;
	}

	/// <summary>
	/// Each call makes a fresh copy, so every quad keeps its own texture and colour until replay;
	/// Clear destroys it.
	/// </summary>
	Material TmpMat( Material matSrc )
	{
		Material mat = new Material( matSrc );
		m_TmpMat.Add( mat );
		return mat;
	}

	/// <summary>
	/// Converts a top-left rectangle to GL's bottom-up pixels: with a 600 px tall camera, (10, 20,
	/// 100, 50) becomes (10, 530, 100, 50). Pass width 0 to turn clipping off.
	/// </summary>
	public void SetClipRect( Rect rc )
	{
		m_rcClip = new Rect( rc.x, camera.pixelRect.height-rc.yMax, rc.width, rc.height );
	}
	
	public void DrawLine( Vector3 a, Vector3 b, Color c, int iThickness = 1, bool bDashed = false )
	{
		// Without a running camera OnPostRender doesn't replay, so nothing is queued.
		if( camera.enabled == false )
			return;

		AutoZ( ref a );
		AutoZ(ref b );

		// Dashes are 4 px long with 3 px gaps: a 20 px segment gives dashes over 0-4, 7-11 and
		// 14-18. Going through Vector2 drops z, so each dash gets its own depth from AutoZ in the
		// recursive call.
		if( bDashed )
		{
			Vector2 A = new Vector2( a.x, a.y );
			Vector2 B = new Vector2( b.x, b.y );
			float fLength = (B-A).magnitude;
			Vector2 n = (B-A).normalized;

			int l = 4;
			for( float x=0; x<fLength; x+= l+3 )
			{
				DrawLine( A+n*x, A+n*Mathf.Min( fLength, x+l ), c, iThickness, false );
			}
		}
		else
		{		
			Line line = new Line();
			line.a = a;
			line.b = b;
			// Flips y from top-down input to the bottom-up pixel space that DrawNow loads.
			line.a.y = camera.pixelRect.height-line.a.y;
			line.b.y = camera.pixelRect.height-line.b.y;
			line.c = c;
			line.iThickness = iThickness;
			
			m_DrawCmds.Add( line );
		}
	}
	
	public void DrawLineStrip( Vector3[] pts, Color c, int iThickness = 1 )
	{
		if( camera.enabled == false )
			return;
		
		// Fewer than two points make no segment; a null array throws here.
		if( pts.Length < 2 )
			return;
		
		LineStrip ls = new LineStrip();
		// The list is a copy, so the caller's array is left unchanged.
		ls.pts = new List<Vector3>( pts );
		for( int i=0; i<pts.Length; i++ )
		{
			Vector3 p = ls.pts[i];
			AutoZ( ref p );
			p.y = camera.pixelRect.height-p.y;
			ls.pts[i] = p;
		}
		ls.iThickness = iThickness;
		ls.c = c;

		m_DrawCmds.Add( ls );
	}

	public void DrawCircle( Vector3 vcCenter, float fRadius, Color c, int iThickness = 1 )
	{
		DrawArc( vcCenter, 0,360, fRadius,fRadius, c, iThickness );
	}
	
	public void DrawEllipse( Vector3 vcCenter, float fRadiusX, float fRadiusY, Color c, int iThickness = 1 )
	{
		DrawArc( vcCenter, 0,360, fRadiusX,fRadiusY, c, iThickness );
	}
	
	public void DrawArc( Vector3 vcCenter, float fStartDeg, float fEndDeg, float fRadiusX, float fRadiusY, Color c, int iThickness = 1 )
	{
		AutoZ( ref vcCenter );

		// Arc length per degree of the mean radius, (rx+ry)/2 * 2π/360: with rx = ry = 100 that is
		// about 1.745 px, so fStep is about 5.7° per 10 px segment.
		float  fRadius = (fRadiusX+fRadiusY) * Mathf.PI / 360.0f; // circumference per degree
		float fStep = 10.0f / fRadius; // 10px granularity
		// Small arcs take at most 22.5° per step (radius 10 would want 57°), and large ones at
		// least 2° (radius 500 would want about 1.15°).
		fStep = Mathf.Clamp( fStep, 2.0f, 22.5f );

		// Shifting by -90 puts angle 0 at (cx, cy-ry), straight above the centre in top-down
		// coordinates, and rising angles run clockwise on screen. An end below the start gets 360
		// added so the sweep always runs forward.
		fStartDeg = Algebra.Misc.NormalizeAngle( fStartDeg ) - 90;
		fEndDeg = Algebra.Misc.NormalizeAngle( fEndDeg ) - 90;
		if( fEndDeg < fStartDeg )
			fEndDeg += 360;
	
		float fCurr = fStartDeg;		
		Vector3 pt = vcCenter + new Vector3( Mathf.Cos(fCurr*Mathf.Deg2Rad)*fRadiusX, Mathf.Sin(fCurr*Mathf.Deg2Rad)*fRadiusY, 0 );
		List<Vector3> pts = new List<Vector3>();
		pts.Add(pt);

		Vector3 n = Vector3.zero;
		bool bQuit = false;
		// The last step is clamped onto fEndDeg so the arc ends exactly there; the counter caps
		// the loop at 361 steps.
		for( int i=0; i<=360 && false == bQuit; i++ )
		{
			fCurr += fStep;
			if( fCurr > fEndDeg )
			{
				fCurr = fEndDeg;
				bQuit = true;
			}
			n = vcCenter + new Vector3( Mathf.Cos(fCurr*Mathf.Deg2Rad)*fRadiusX, Mathf.Sin(fCurr*Mathf.Deg2Rad)*fRadiusY, 0 );
			pts.Add(n);
		}

		// Every point carries the centre's depth from AutoZ, so the whole arc shares one depth.
		DrawLineStrip( pts.ToArray(), c, iThickness );
	}
	
	public void DrawRect( Vector3 vcPos, Vector3 vcSz, Color col, int iThickness = 1 )
	{
		// Thick edges are inset by half the thickness, since DrawLine's quads are centred on the
		// line: thickness 5 gives iHalf 2 (integer division). The vertical edges stop 2*iHalf
		// short of top and bottom so they don't overlap the horizontal ones.
		if( iThickness > 1 )
		{
			float iHalf = iThickness>1 ? iThickness/2 : 0;
			DrawLine( vcPos + new Vector3( 0, iHalf ), vcPos + new Vector3( vcSz.x, iHalf ), col, iThickness);
			DrawLine( vcPos + new Vector3( 0, vcSz.y-iHalf ), vcPos + new Vector3( vcSz.x, vcSz.y-iHalf ), col, iThickness );
			DrawLine( vcPos + new Vector3( iHalf, iHalf*2 ), vcPos + new Vector3( iHalf, vcSz.y-iHalf*2 ), col, iThickness );
			DrawLine( vcPos + new Vector3( vcSz.x-iHalf, iHalf*2 ), vcPos + new Vector3( vcSz.x-iHalf, vcSz.y-iHalf*2 ), col, iThickness );
		}
		else
		{
			DrawLine( vcPos + new Vector3( 0, 0 ), vcPos + new Vector3( vcSz.x, 0 ), col, iThickness );
			DrawLine( vcPos + new Vector3( 0, vcSz.y ), vcPos + new Vector3( vcSz.x, vcSz.y ), col, iThickness );
			DrawLine( vcPos + new Vector3( 0, 0 ), vcPos + new Vector3( 0, vcSz.y+1 ), col, iThickness );
			DrawLine( vcPos + new Vector3( vcSz.x, 0 ), vcPos + new Vector3( vcSz.x, vcSz.y ), col, iThickness );
		}
	}

	public void DrawRect( Vector3 vcPos, Vector3 vcSz, Color col, int iThickness, float fRotDeg, Vector2 vcPivot )
	{
		// Each end is turned by fRotDeg about vcPivot, as _DrawTexture turns its corners.
		if( iThickness > 1 )
		{
			float iHalf = iThickness>1 ? iThickness/2 : 0;
			DrawLine( TransformPoint( vcPos + new Vector3( 0, iHalf ), fRotDeg, vcPivot ), TransformPoint( vcPos + new Vector3( vcSz.x, iHalf ), fRotDeg, vcPivot ), col, iThickness);
			DrawLine( TransformPoint( vcPos + new Vector3( 0, vcSz.y-iHalf ), fRotDeg, vcPivot ), TransformPoint( vcPos + new Vector3( vcSz.x, vcSz.y-iHalf ), fRotDeg, vcPivot ), col, iThickness );
			DrawLine( TransformPoint( vcPos + new Vector3( iHalf, iHalf*2 ), fRotDeg, vcPivot ), TransformPoint( vcPos + new Vector3( iHalf, vcSz.y-iHalf*2 ), fRotDeg, vcPivot ), col, iThickness );
			DrawLine( TransformPoint( vcPos + new Vector3( vcSz.x-iHalf, iHalf*2 ), fRotDeg, vcPivot ), TransformPoint( vcPos + new Vector3( vcSz.x-iHalf, vcSz.y-iHalf*2 ), fRotDeg, vcPivot ), col, iThickness );
		}
		else
		{
			DrawLine( TransformPoint( vcPos + new Vector3( 0, 0 ), fRotDeg, vcPivot ), TransformPoint( vcPos + new Vector3( vcSz.x, 0 ), fRotDeg, vcPivot ), col, iThickness );
			DrawLine( TransformPoint( vcPos + new Vector3( 0, vcSz.y ), fRotDeg, vcPivot ), TransformPoint( vcPos + new Vector3( vcSz.x, vcSz.y ), fRotDeg, vcPivot ), col, iThickness );
			DrawLine( TransformPoint( vcPos + new Vector3( 0, 0 ), fRotDeg, vcPivot ), TransformPoint( vcPos + new Vector3( 0, vcSz.y+1 ), fRotDeg, vcPivot ), col, iThickness );
			DrawLine( TransformPoint( vcPos + new Vector3( vcSz.x, 0 ), fRotDeg, vcPivot ), TransformPoint( vcPos + new Vector3( vcSz.x, vcSz.y ), fRotDeg, vcPivot ), col, iThickness );
		}
	}
	
	/// <summary>
	/// Draws an X whose diagonals reach len pixels from pos along each axis; a thickness above 1
	/// lengthens them by the full thickness, e.g. len 5 and thickness 3 reach 8. Both lines keep
	/// pos's depth because v has z 0.
	/// </summary>
	public void DrawCross( Vector3 pos, Color col, int len, int iThickness = 1 )
	{
		AutoZ( ref pos );
		
		int iHalf = iThickness>1 ? iThickness : 0;
		Vector3 v = new Vector3( -len-iHalf, len+iHalf );
		DrawLine( pos-v, pos+v, col, iThickness );
		v = new Vector3( len+iHalf, len+iHalf );
		DrawLine( pos-v, pos+v, col, iThickness );
	}
	
	public void DrawTexture( Vector3 dst, Vector2 dstSz, Texture tx, float fRotDeg, Vector2 vcPivot )
	{
		AutoZ( ref dst );
		// _DrawTexture copies the material colour into the quad at queue time, so white here
		// clears a tint left by an earlier call.
		m_matTxInst.color = new Color(1,1,1,1);
		_DrawTexture( dst,
		              dstSz,
		              new Rect( 0,0,tx != null ? tx.width : 1,tx != null ? tx.height : 1 ),
		              tx,
		              null, fRotDeg, vcPivot );
	}
	
	public void DrawTexture( Vector3 dst, Texture tx )
	{
		AutoZ( ref dst );
		m_matTxInst.color = new Color(1,1,1,1);
		// The size comes from the texture's pixel size, so tx must not be null here.
		_DrawTexture( dst,
		             new Vector2(tx.width,tx.height),
		             new Rect( 0,0,tx != null ? tx.width : 1,tx != null ? tx.height : 1 ),
		             tx,
		             null, 0, dst );
	}
	
	public void DrawTexture( Vector3 dst, Vector2 dstSz, Texture tx )
	{
		AutoZ( ref dst );
		m_matTxInst.color = new Color(1,1,1,1);
		_DrawTexture( dst,
		              dstSz,
		              new Rect( 0,0,tx != null ? tx.width : 1,tx != null ? tx.height : 1 ),
		              tx,
		              null, 0, dst );
	}

	public void DrawTexture( Vector3 dst, Vector2 dstSz, Texture tx, Color col )
	{
		AutoZ( ref dst );
		// The tint is captured into the quad's colour, and m_matTxInst keeps col until the next
		// call sets it.
		m_matTxInst.color = col;
		_DrawTexture( dst,
		              dstSz,
		              new Rect( 0,0,tx != null ? tx.width : 1,tx != null ? tx.height : 1 ),
		              tx,
		              null, 0, dst );
	}
	
	public void DrawTexture( Vector3 dst, Texture tx, float fRotDeg, Vector2 vcPivot )
	{
		AutoZ( ref dst );
		m_matTxInst.color = new Color(1,1,1,1);
		_DrawTexture( dst,
		              new Vector2(tx.width,tx.height),
		              new Rect( 0,0,tx.width,tx.height ),
		              tx,
		              null, fRotDeg, vcPivot );
	}

	public void DrawTexture( Vector3 dst, Vector2 dstSz, Color col, Texture tx, float fRotDeg, Vector2 vcPivot )
	{
		AutoZ( ref dst );
		m_matTxInst.color = col;
		_DrawTexture( dst,
		              dstSz,
		              new Rect( 0,0,tx != null ? tx.width : 1,tx != null ? tx.height : 1 ),
		              tx,
		              m_matTxInst, fRotDeg, vcPivot );
		// Resets to white after the colour has been captured into the queued quad.
		m_matTxInst.color = new Color(1,1,1,1);
	}
	
	public void DrawTexture( Vector3 dst, Vector2 dstSz, Texture tx, Material mat, float fRotDeg, Vector2 vcPivot )
	{
		// Checked before TmpMat, whose copy only Clear destroys, and Clear runs only after a replay.
		if( camera.enabled == false )
			return;

		AutoZ( ref dst );
		_DrawTexture( dst,
		              dstSz,
		              new Rect( 0,0,tx != null ? tx.width : 1,tx != null ? tx.height : 1 ),
		              tx,
		              TmpMat( mat ), fRotDeg, vcPivot );
	}
	
	public void DrawTexture( Vector3 dst, Texture tx, Color col, float fRotDeg, Vector2 vcPivot )
	{
		AutoZ( ref dst );
		m_matTxInst.color = col;
		_DrawTexture( dst,
		              new Vector2(tx.width,tx.height),
		              new Rect( 0,0,tx.width,tx.height ),
		              tx,
		              m_matTxInst, fRotDeg, vcPivot );
		m_matTxInst.color = new Color(1,1,1,1);
	}
	
	public void DrawTexture( Vector3 dst, Texture tx, Color col )
	{
		AutoZ( ref dst );
		m_matTxInst.color = col;
		_DrawTexture( dst,
		              new Vector2(tx.width,tx.height),
		              new Rect( 0,0,tx.width,tx.height ),
		              tx,
		              m_matTxInst, 0, dst );
		m_matTxInst.color = new Color(1,1,1,1);
	}

	/// <summary>
	/// Corners start as offsets from vcPivot, turn about z by fRotDeg, get the pivot added back and
	/// are then flipped. They carry z 0, since both the rotated offsets and piv have z 0. iTag 0
	/// makes a stand-alone quad; DrawText passes its call tag.
	/// </summary>
	void _DrawTexture( Vector3 dst, Vector2 dstSz, Rect src, Texture tx, Material mat, float fRotDeg, Vector2 vcPivot, int iTag = 0 )
	{
		if( camera.enabled == false )
			return;

		// A null material falls back to m_matTxInst; its current colour becomes the quad's colour,
		// which RenderQuad writes back before SetPass.
		if( mat == null )
			mat = m_matTxInst;
		if( mat == null )
			return;
		
		Quad quad = new Quad();
		quad.mat = mat;
		quad.tx = tx;
		quad.col = mat.color;
		quad.tag = iTag;
		if( tx != null )
		{
			// src is in pixels with y measured from the top, so v is flipped: a 256x128 texture
			// with src (0, 0, 64, 32) gives u 0 to 0.25 and v 1 down to 0.75.
			quad.tx1 = src.x / tx.width;
			quad.tx2 = src.xMax / tx.width;
			quad.ty2 = 1 - src.yMax / tx.height;
			quad.ty1 = 1 - src.y / tx.height;
		}
		else
		{
			// Without a texture the whole 0-1 range is used.
			quad.tx1 = 0;
			quad.ty1 = 0;
			quad.tx2 = 1;
			quad.ty2 = 1;
		}

		// With rotation 0 the corners land at dst whatever the pivot, since the offsets run from
		// the pivot to dst.
		float pvX = vcPivot.x - dst.x;
		float pvY = vcPivot.y - dst.y;
		
		Matrix4x4 m = new Matrix4x4();
		m.SetTRS( new Vector3(0,0,0), Quaternion.AngleAxis(fRotDeg, Vector3.forward), Vector3.one );
		
		float X = 0 - pvX;
		float Y = 0 - pvY;
		float Y2 = dstSz.y - pvY;
		float X2 = dstSz.x - pvX;
		
		// a is top-left, b bottom-left, c bottom-right and d top-right in top-down coordinates;
		// RenderQuad pairs them with (tx1,ty1), (tx1,ty2), (tx2,ty2) and (tx2,ty1).
		quad.a = new Vector3( X, Y, 0 );
		quad.b = new Vector3( X, Y2, 0 );
		quad.c = new Vector3( X2, Y2, 0 );
		quad.d = new Vector3( X2, Y, 0 );
		
		Vector3 piv = new Vector3( vcPivot.x, vcPivot.y ); 
		quad.a = m.MultiplyPoint3x4( quad.a ) + piv;
		quad.b = m.MultiplyPoint3x4( quad.b ) + piv;
		quad.c = m.MultiplyPoint3x4( quad.c ) + piv;
		quad.d = m.MultiplyPoint3x4( quad.d ) + piv;

		// The flip comes after rotation, so fRotDeg turns clockwise on screen, as TransformPoint
		// does for DrawRect.
		quad.a.y = camera.pixelRect.height-quad.a.y;
		quad.b.y = camera.pixelRect.height-quad.b.y;
		quad.c.y = camera.pixelRect.height-quad.c.y;
		quad.d.y = camera.pixelRect.height-quad.d.y;
		
		m_DrawCmds.Add( quad );
	}
	
	public void DrawFilledRect( Vector3 dst, Vector2 sz, Color col )
	{
		// Corners go clockwise on screen from top-left; _DrawQuad reorders them.
		Vector3 a = dst + new Vector3( 0, 0 );
		Vector3 b = dst + new Vector3( sz.x, 0 );
		Vector3 c = dst + new Vector3( sz.x, sz.y );
		Vector3 d = dst + new Vector3( 0, sz.y );

		_DrawQuad( a, b, c, d, col, null, null );
	}
	
	public void DrawFilledRect( Vector3 dst, Vector2 dstSz, Color col, float fRotDeg, Vector2 vcPivot )
	{
		// Passes a null texture, so the quad maps UVs 0 to 1 and col becomes its colour.
		DrawTexture( dst, dstSz, col, null, fRotDeg, vcPivot );		      
	}
	
	public void DrawQuad( Vector3 a, Vector3 b, Vector3 c, Vector3 d, Color col )
	{
		_DrawQuad( a, b, c, d, col, null, null );
	}
	
	public void DrawQuad( Vector3 a, Vector3 b, Vector3 c, Vector3 d, Color col, Texture2D tx, Material mat )
	{
		if( camera.enabled == false )
			return;

		// The copy keeps this material's state for replay; null falls back to m_matTxInst in
		// _DrawQuad.
		_DrawQuad( a, b, c, d, col, tx, mat != null ? TmpMat(mat) : null );
	}
	
	/// <summary>
	/// Unlike _DrawTexture, col is stored directly instead of being read from the material, and the
	/// quad keeps tag 0, so it is never batched.
	/// </summary>
	void _DrawQuad( Vector3 a, Vector3 b, Vector3 c, Vector3 d, Color col, Texture2D tx, Material mat )
	{
		if( camera.enabled == false )
			return;

		if( mat == null )
			mat = m_matTxInst;
		
		// Each corner with z 0 gets its own successive depth.
		AutoZ( ref a );
		AutoZ( ref b );
		AutoZ( ref c );
		AutoZ( ref d );
		
		Quad quad = new Quad();
		quad.mat = mat;
		quad.tx = tx;
		quad.col = col;
		
		// A fixed full-texture mapping with v 1 at the first corner, matching _DrawTexture's
		// orientation.
		quad.tx1 = 0;
		quad.ty1 = 1;
		quad.tx2 = 1;
		quad.ty2 = 0;

		a.y = camera.pixelRect.height-a.y;
		b.y = camera.pixelRect.height-b.y;
		c.y = camera.pixelRect.height-c.y;
		d.y = camera.pixelRect.height-d.y;
		// Storing a, d, c, b turns DrawFilledRect's top-left, top-right, bottom-right, bottom-left
		// into _DrawTexture's order: top-left, bottom-left, bottom-right, top-right.
		quad.a = a;
		quad.b = d;
		quad.c = c;
		quad.d = b;
		
		m_DrawCmds.Add( quad );
	}
	
	public void DrawText( BitmapFont font, string str, float fSize, Vector3 vcPos, Color col, bool bCenterH = false, float fLetterSpace = 0 )
	{
		// Black outline, set only when font.Outline is above 0.
		DrawText( font, str, fSize, vcPos, col, Color.black, bCenterH, fLetterSpace );
	}

	/// <summary>
	/// The width adds each glyph's advance truncated to int per character, as DrawText advances, so
	/// centring matches the drawn text. Font.Size 32 at fSize 16 gives a ratio of 0.5, and xadvance
	/// 20 with Spacing.x 2 adds 11 per glyph. The height is the tallest glyph rect scaled; an empty
	/// string gives (0, 0).
	/// </summary>
	public Vector2 GetTextBounds( BitmapFont font, string str, float fSize, float fLetterSpace = 0 )
	{
		BitmapFont.CharInfo charinfo = null;
		float fSizeRatio = fSize / font.Size;
		
		int iWidth = 0;
		float fMaxH = 0;
		
		for( int i=0; i<str.Length; i++ )
		{
			charinfo = font.GetChar( str[i] );

			if( charinfo != null )
			{
				iWidth += (int)(((charinfo.xadvance+font.Spacing.x)*fSizeRatio) + fLetterSpace);
				float fH = (charinfo.rect.height * fSizeRatio);
				if( fMaxH < fH ) 
					fMaxH = fH;
			}
			else
			{
				// A character without glyph info advances by the font size plus spacing, scaled.
				iWidth += (int)((font.Size+font.Spacing.x) * fSizeRatio);
			}
		}
		
		return new Vector2( iWidth, fMaxH );
	}

	public void DrawText( BitmapFont font, string str, float fSize, Vector3 vcPos, Color col, Color colOutline, bool bCenterH = false, float fLetterSpace = 0 )
	{
		// Checked before GetRcyMat, whose pool index only Clear rewinds.
		if( camera.enabled == false )
			return;

		AutoZ( ref vcPos );
		// AutoZ has already rounded x and y; z keeps one assigned depth for all glyphs.
		vcPos.x = (int)vcPos.x;
		vcPos.y = (int)vcPos.y;
		
		float fSizeRatio = fSize / font.Size;
		
		int iOffsetX = 0;
		
		BitmapFont.CharInfo charinfo = null;
		if( bCenterH == true )
		{
			Vector2 vc = GetTextBounds( font, str, fSize, fLetterSpace );
			// Shifts left by half the measured width: text 110 px wide starts 55 px left of
			// vcPos.x.
			iOffsetX = (int)(vc.x * -0.5f);
		}

		Material mat = font.Mat;
		// One pooled material per call carries this call's colours, so two text calls in one frame
		// don't overwrite each other at replay; the same slot is reused next frame.
		mat = GetRcyMat( mat );

		if( font.Outline > 0 )
			mat.SetColor( "_ColorOutline", colOutline );
		// _Color is what mat.color reads, so _DrawTexture captures col as each glyph quad's
		// colour.
		mat.SetColor( "_Color", col );

		// Glyph quads of this call share the new tag, so RenderQuad draws them in one GL.Begin
		// with one SetPass.
		m_iTag++;
		for( int i=0; i<str.Length; i++ )
		{
			charinfo = font.GetChar( str[i] );

			if( charinfo != null )
			{
				float fOffsetX2=0;

				float fOffsetYBase = -font.Base*fSizeRatio;
				float h = charinfo.rect.height * fSizeRatio;
				float w = charinfo.rect.width * fSizeRatio;

				// Glyph top = vcPos.y + (yoffset - Base) * ratio, so vcPos.y lines up with the
				// font's Base line rather than the glyph top.
				float y = charinfo.yoffset*fSizeRatio;
				float x = charinfo.xoffset*fSizeRatio;

				Vector3 v = new Vector3( (vcPos.x + iOffsetX + x + fOffsetX2), vcPos.y + y + fOffsetYBase, vcPos.z );
				Vector2 s = new Vector2( w, h );

				_DrawTexture( v, s, charinfo.rect, font.TX, mat, 0, v, m_iTag );
				
				// Truncated per glyph, the same way GetTextBounds adds widths.
				iOffsetX += (int)((font.Spacing.x + charinfo.xadvance) * fSizeRatio + fLetterSpace);
			}
			else
			{
				iOffsetX += (int)((font.Size+font.Spacing.x) * fSizeRatio);
			}
		}
	}

	/// <summary>
	/// Rotates dst about vcPivot by fRotDeg around z and returns it with z 0, so DrawLine gives it
	/// a fresh depth. In top-down coordinates, (10,0) about (0,0) by 90 becomes (0,10): clockwise
	/// on screen.
	/// </summary>
	public Vector3 TransformPoint( Vector3 dst, float fRotDeg, Vector2 vcPivot )
	{
		float pvX = vcPivot.x - dst.x;
		float pvY = vcPivot.y - dst.y;
		
		Matrix4x4 m = new Matrix4x4();
		m.SetTRS( new Vector3(0,0,0), Quaternion.AngleAxis(fRotDeg, Vector3.forward), Vector3.one );

		float X = 0 - pvX;
		float Y = 0 - pvY;
		
		Vector3 pt = new Vector3( X, Y, 0 );
		Vector3 piv = new Vector3( vcPivot.x, vcPivot.y ); 
		return m.MultiplyPoint3x4( pt ) + piv;
	}

	/// <summary>
	/// Runs after the camera has rendered, so queued commands draw over the scene; DrawNow empties
	/// the queue afterwards.
	/// </summary>
	void OnPostRender()
	{
		DrawNow( m_b2dMode );
	}
	
	void RenderQuad( Quad q )
	{
		// A quad can't continue an open line batch or the batch of another tag, so that batch is
		// closed first.
		if( m_LastCmdType != -1 && m_iLastTagRendered != q.tag )
		{
			m_LastCmdType = -1;
			GL.End();
			m_iLastTagRendered = -1;
		}

		if( m_LastCmdType == -1 )
		{
			// Texture and colour go on the material before SetPass, which applies the material's
			// current state; later glyphs of the same batch reuse that pass.
			q.mat.mainTexture = q.tx;
			q.mat.color = q.col;
			q.mat.SetPass(0);

			GL.Begin( GL.QUADS );
			m_LastCmdType = GL.QUADS;
		}
		
		GL.MultiTexCoord2(0, q.tx1, q.ty1);
		GL.Vertex3(q.a.x, q.a.y, q.a.z);
		GL.MultiTexCoord2(0, q.tx1, q.ty2);
		GL.Vertex3(q.b.x, q.b.y, q.b.z);
		GL.MultiTexCoord2(0, q.tx2, q.ty2);
		GL.Vertex3(q.c.x, q.c.y, q.c.z);
		GL.MultiTexCoord2(0, q.tx2, q.ty1);
		GL.Vertex3(q.d.x, q.d.y, q.d.z);
		
		// Quads of tag 0 (not text) each keep their own texture and colour, so none is batched.
		if( q.tag == 0 )
		{
			GL.End();
			m_LastCmdType = -1;
		}

		// A following glyph quad with the same tag finds the batch still open and only adds
		// vertices.
		m_iLastTagRendered = q.tag;

		m_iCntTxQuads++;
	}
	
	/// <summary>
	/// Thin lines join an open GL.LINES batch through CheckGLCmd; thick ones join a GL.QUADS batch.
	/// </summary>
	void DrawLine( Line line )
	{
		m_matLineInst.SetPass( 0 );
		if( line.iThickness <= 1 )
		{
			CheckGLCmd( GL.LINES );

			GL.Color(line.c);
			GL.Vertex3( line.a.x, line.a.y, line.a.z );
			GL.Vertex3( line.b.x, line.b.y, line.b.z );
		}
		else
		{
			CheckGLCmd( GL.QUADS );

			GL.Color(line.c);
			
			// Crossing the direction with +z gives the in-plane perpendicular: a (0,0) to b (10,0)
			// at thickness 4 gives perp (0, 2.001), a 4.002 px band. A zero-length line normalises
			// to zero and collapses to a point.
			Vector3 n = (line.a - line.b).normalized;
			Vector3 perp = Vector3.Cross( n, new Vector3(0,0,1) ) * (line.iThickness*0.5f + 0.001f);
			Vector3 a = line.a - perp;
			Vector3 b = line.b - perp;
			Vector3 c = line.b + perp;
			Vector3 d = line.a + perp;

			GL.Vertex3( a.x, a.y, a.z );
			GL.Vertex3( b.x, b.y, b.z );
			GL.Vertex3( c.x, c.y, c.z );
			GL.Vertex3( d.x, d.y, d.z );
			
			m_iCntQuads++;
		}
		
		m_iCntLines++;
	}
	
	void DrawLineStrip( LineStrip ls )
	{
		m_matLineInst.SetPass(0);
		if( ls.iThickness <= 1 )
		{
			Vector3 A = ls.pts[0];
			CheckGLCmd( GL.LINES );
			// Each segment goes out as its own vertex pair in GL.LINES mode, so a strip shares a
			// batch with other thin lines.
			for( int i=1; i<ls.pts.Count; i++ )
			{
				Vector3 B = ls.pts[i];
				
				GL.Color(ls.c);
				GL.Vertex3( A.x, A.y, A.z );
				GL.Vertex3( B.x, B.y, B.z );

				A = B;

				m_iCntLines++;
			}
		}
		else
		{
			CheckGLCmd( GL.QUADS );

			Vector3 A, B, a, b, c, d;
			Vector3 a1=Vector3.zero, d1=Vector3.zero;

			A = ls.pts[0];
			for( int i=1; i<ls.pts.Count; i++ )
			{
				B = ls.pts[i];
				
				GL.Color(ls.c);
				Vector3 n = (A - B).normalized;
				Vector3 perp = Vector3.Cross( n, new Vector3(0,0,1) ) * (ls.iThickness*0.5f + 0.001f);
				a = A - perp;
				b = B - perp;
				c = B + perp;
				d = A + perp;

				GL.Vertex3( a.x, a.y, a.z );
				GL.Vertex3( b.x, b.y, b.z );
				GL.Vertex3( c.x, c.y, c.z );
				GL.Vertex3( d.x, d.y, d.z );
				
				m_iCntQuads++;
				// From the second segment on, an extra quad joins the previous segment's end edge
				// (a1, d1) to this one's start edge (a, d), filling the gap at the bend.
				if( i > 1 )
				{
					GL.Vertex3( a1.x, a1.y, a1.z );
					GL.Vertex3( a.x, a.y, a.z );
					GL.Vertex3( d.x, d.y, d.z );
					GL.Vertex3( d1.x, d1.y, d1.z );
					
					m_iCntQuads++;
				}

				a1 = b;
				d1 = c;

				A = B;
			}
		}
	}
	
	/// <summary>
	/// Keeps one GL.Begin open while the primitive mode stays the same. Any other mode, or an open
	/// quad batch of a text call, first ends the open batch.
	/// </summary>
	void CheckGLCmd( int mode )
	{
		if( mode != m_LastCmdType || m_iLastTagRendered != -1 )
		{
			if( m_LastCmdType != -1 )
				GL.End();
			GL.Begin( mode );
		}
				
		// -1 tells a following quad that the open batch is not its text batch.
		m_LastCmdType = mode;
		m_iLastTagRendered = -1;
	}

	public void DrawNow( bool b2D )
	{
		// LoadPixelMatrix puts the origin at the bottom left, which is why every Draw call flipped
		// y.
		if( b2D )
		{
			GL.PushMatrix();
			if( m_rcClip.width > 0 )
			{
				// The matrix spans the clip rect and the viewport is set to it, so coordinates
				// stay in camera pixels while anything outside is cut away.
				GL.LoadPixelMatrix(m_rcClip.x, m_rcClip.xMax, m_rcClip.y, m_rcClip.yMax);
				GL.Viewport( m_rcClip );
			}
			else
			{
				GL.LoadPixelMatrix();
				GL.Viewport( new Rect( 0, 0, camera.pixelRect.width, camera.pixelRect.height ) );
			}
		}
		
		m_iCntLines = 0;
		m_iCntQuads = 0;
		m_iCntTxQuads = 0;
		// -1 makes the first quad of the replay start its own batch.
		m_iLastTagRendered = -1;
		
		foreach( var cmd in m_DrawCmds )
		{
			switch( cmd.type )
			{
			case DrawCmd.EnType.LINE:
				DrawLine( (Line)cmd );
				break;
			case DrawCmd.EnType.LINESTRIP:
				DrawLineStrip( (LineStrip)cmd );
				break;
			case DrawCmd.EnType.QUAD:
				RenderQuad( (Quad)cmd );
				break;
			}
		}
		
		// Closes the last open batch; Clear below resets m_LastCmdType.
		if( m_LastCmdType != -1 )
			GL.End();
		
		if( b2D )
		{
			GL.PopMatrix();
		}
		
		// Drops this frame's commands and destroys its temporary materials, so callers must queue
		// again before each render.
		Clear();
	}
}
