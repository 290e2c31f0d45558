using UnityEngine;

namespace Misaria
{
/// <summary>
/// One timed step of a RyTweener. It follows the tweener's playback time: nothing happens before
/// StartTime; on the first update at or past it OnStart runs once, then DoTweening runs every
/// update with m_currentTime (time since StartTime, clamped to Duration). The update that reaches
/// StartTime + Duration tweens at exactly Duration and finishes the step; Reset makes it wait for
/// StartTime again.
/// </summary>
[System.Serializable]
public abstract class RyTween : ScriptableObject
{
	protected RyTweener					m_Tweener;
	[SerializeField] protected string	m_ID			= string.Empty;
	[SerializeField] protected float	m_StartTime		= 0f;
	[SerializeField] protected float	m_Duration		= 1f;
	[SerializeField] protected RyTweening.Ease	m_EaseType	= RyTweening.Ease.EaseInOutQuad;
	protected float						m_currentTime	= 0f;
	protected bool						m_bStarted		= false;
	protected bool						m_bFinished		= false;

	public string	ID
	{
		get { return m_ID; }
	}

	public float	StartTime
	{
		get { return m_StartTime; }
		set { m_StartTime = value; }
	}

	public float	Duration
	{
		get { return m_Duration; }
		set { m_Duration = value; }
	}

	public void		SetTweener( RyTweener tweener )
	{
		m_Tweener = tweener;
	}

	public virtual void		Init()
	{
		Reset();
	}

	public void		UpdateTween()
	{
		if( m_Tweener == null || m_bFinished )
			return;

		float	fSinceStart = m_Tweener.CurrentTime - m_StartTime;
		if( fSinceStart < 0f )
			return;

		m_currentTime = Mathf.Min( fSinceStart, m_Duration );
		if( !m_bStarted )
		{
			m_bStarted = true;
			OnStart();
		}
		DoTweening();
		m_bFinished = fSinceStart >= m_Duration;
	}

	public virtual void		Reset()
	{
		m_currentTime	= 0f;
		m_bStarted		= false;
		m_bFinished		= false;
	}

	protected virtual void	OnStart()
	{
	}

	protected abstract void	DoTweening();
}
}
