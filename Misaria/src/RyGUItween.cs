/*
 * Animates one Vector2 property of a RyGUIelement (Position, Offset or Size), chosen by
 * m_TweenTarget. A subclass sets the start and end values, the ease, the term and the start time,
 * then sets m_isTweening. Each Update eases the value and raises OnTweening and Tweening. Once the
 * elapsed time passes the term, it writes the exact end value, stops, and raises OnFinished and
 * Finished.
 */
using UnityEngine;
using Misaria;


public abstract class RyGUItween : MonoBehaviour 
{
    public delegate void TweenHandle(RyGUItween tween);

    public enum TweenTarget
    {
        Position,
        Offset,
        Size
    }

    public event TweenHandle Finished;

    public event TweenHandle Tweening;
    
    public RyGUIelement m_Element;

    public TweenTarget m_TweenTarget = TweenTarget.Position;

    protected Misaria.RyTweening.Ease m_EaseType;

    protected bool m_isTweening = false;
    
    protected float m_startTime;

    protected float m_currentTime;

    protected float m_term = 0.75f;

    protected Vector2 m_valueFrom = new Vector2();

    protected Vector2 m_valueTo = new Vector2();

    protected Vector2 m_valueCurrent = new Vector2();

    public virtual void Awake()
    {
        // Falls back to the RyGUIelement on the same GameObject when none is assigned.
        if (m_Element == null)
        {
            m_Element = this.gameObject.GetComponent<RyGUIelement>();
        }
    }

    public void Update()
    {
        if (m_isTweening == true)
        {
            // Elapsed time uses Time.time, so it follows scaled game time.
            m_currentTime = Time.time - m_startTime;

            // Uses <= so a frame landing exactly on the term still interpolates; the following
            // frame snaps to the end value.
            if (m_currentTime <= m_term)
            {
                m_valueCurrent = Misaria.RyTweening.TweenVector2(m_currentTime, m_valueFrom, m_valueTo, m_term, m_EaseType);
                switch (m_TweenTarget)
                { 
                    case TweenTarget.Position:
                        m_Element.Position = m_valueCurrent;
                        break;
                    case TweenTarget.Offset:
                        m_Element.Offset= m_valueCurrent;
                        break;
                    case TweenTarget.Size:
                        m_Element.Size = m_valueCurrent;
                        break;
                }
                this.OnTweening();
                if (this.Tweening != null)
                {
                    this.Tweening(this);
                }
            }
            else
            {
                m_isTweening = false;

                // Snapping to m_valueTo makes the final value exact whatever the frame timing;
                // with a term of 0.75, a frame at 0.8 writes the target directly.
                switch (m_TweenTarget)
                {
                    case TweenTarget.Position:
                        m_Element.Position = m_valueTo;
                        break;
                    case TweenTarget.Offset:
                        m_Element.Offset = m_valueTo;
                        break;
                    case TweenTarget.Size:
                        m_Element.Size = m_valueTo;
                        break;
                }
                this.OnFinished();
                if (this.Finished != null)
                {
                    this.Finished(this);
                }
            }
        }
    }

    /// <summary>
    /// Virtual hook that runs each tweening frame just before the Tweening event; OnFinished does
    /// the same for Finished.
    /// </summary>
    public virtual void OnTweening()
    {
            
    }

    public virtual void OnFinished()
    {

    }

}
