using UnityEngine;

/// <summary>
/// Planar mirror on a mesh. Per camera it decides whether its reflection is rendered: the mirror
/// must be enabled, in the camera's view and closer than MAX_DISTANCE to it. The reflection
/// texture size follows the pixels the mirror covers (its bounding sphere seen from the camera),
/// rounded up to a power of two, shifted by TxLevelMod (+1 doubles, -1 halves) and clamped to
/// AUTOSIZE_MIN..AUTOSIZE_MAX. ms_Rendered counts the reflections rendered since the counter was
/// last cleared. While disabled, the renderer shows FallbackMaterial.
/// </summary>
public class MirrorReflection : MonoBehaviour
{
	public static int	ms_Rendered		= 0;
	public static int	AUTOSIZE_MIN	= 256;
	public static int	AUTOSIZE_MAX	= 1024;

	public Material		ReflMaterial;
	public Material		FallbackMaterial;
	public int			TxLevelMod		= 0;
	public float		MAX_DISTANCE	= 11f;
	public Vector3		m_vcCenter;

	private bool		m_bVisible;
	private bool		m_bInRange;
	private int			m_iTextureSize;

	public bool		IsVisible	{ get { return m_bVisible; } }
	public bool		IsInRange	{ get { return m_bInRange; } }
	public int		TextureSize	{ get { return m_iTextureSize; } }

	// Keeps the values current for the main view, also in frames where nothing renders.
	void	Update()
	{
		Evaluate( Camera.main );
	}

	void	OnWillRenderObject()
	{
		if( !enabled )
			return;
		Evaluate( Camera.current );
		if( m_bVisible && m_bInRange && ReflMaterial != null )
			ms_Rendered++;		// the reflection would be rendered here into a TextureSize² target
	}

	void	OnDisable()
	{
		if( renderer != null && FallbackMaterial != null )
			renderer.material = FallbackMaterial;
	}

	void	Evaluate( Camera cam )
	{
		Renderer	rnd = renderer;
		if( rnd == null || cam == null )
		{
			m_bVisible = m_bInRange = false;
			return;
		}

		Bounds		bnd = rnd.bounds;
		m_vcCenter = bnd.center;
		float		fDist = ( cam.transform.position - m_vcCenter ).magnitude;
		m_bInRange = fDist < MAX_DISTANCE;
		m_bVisible = rnd.enabled && IsInView( cam, bnd );

		// half the view height at the mirror's distance, in world units
		float		fHalfView = cam.orthographic ? cam.orthographicSize : Mathf.Max( fDist, 0.01f ) * Mathf.Tan( cam.fieldOfView * 0.5f * Mathf.Deg2Rad );
		float		fNeed = cam.pixelHeight * bnd.extents.magnitude / Mathf.Max( fHalfView, 0.0001f );
		int			iSize = 1;
		while( iSize < fNeed && iSize < AUTOSIZE_MAX )
			iSize <<= 1;
		iSize = TxLevelMod >= 0 ? iSize << TxLevelMod : iSize >> -TxLevelMod;
		m_iTextureSize = Mathf.Clamp( iSize, AUTOSIZE_MIN, AUTOSIZE_MAX );
	}

	// The box is out of view when all its corners lie behind the camera, or all in front lie
	// beyond the same edge of the viewport.
	static bool		IsInView( Camera cam, Bounds bnd )
	{
		int			iBehind = 0, iLeft = 0, iRight = 0, iBelow = 0, iAbove = 0;
		Vector3		vcExt = bnd.extents;
		for( int i = 0; i < 8; i++ )
		{
			Vector3		vc = bnd.center + new Vector3( ( i & 1 ) == 0 ? -vcExt.x : vcExt.x, ( i & 2 ) == 0 ? -vcExt.y : vcExt.y, ( i & 4 ) == 0 ? -vcExt.z : vcExt.z );
			vc = cam.WorldToViewportPoint( vc );
			if( vc.z <= 0f )
			{
				iBehind++;
				continue;
			}
			if( vc.x < 0f ) iLeft++;
			if( vc.x > 1f ) iRight++;
			if( vc.y < 0f ) iBelow++;
			if( vc.y > 1f ) iAbove++;
		}
		if( iBehind == 8 )
			return false;
		if( iBehind > 0 )
			return true;		// straddles the camera plane
		return iLeft < 8 && iRight < 8 && iBelow < 8 && iAbove < 8;
	}
}
