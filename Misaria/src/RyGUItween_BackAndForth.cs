/*
 * Tweens a GUI element between two configured values. Each call captures the element's current
 * value as the start, then picks the target and ease for the requested direction and starts the
 * base tween.
 */
using UnityEngine;
using Misaria;

public class RyGUItween_BackAndForth : RyGUItween
{
    public float m_Duration = 0.75f;

    public Vector2 m_ValueBack = new Vector2();

    public Vector2 m_ValueForth = new Vector2();

    public Misaria.RyTweening.Ease m_EaseTypeBack = Misaria.RyTweening.Ease.EaseInOutQuad;

    public Misaria.RyTweening.Ease m_EaseTypeForth = Misaria.RyTweening.Ease.EaseInOutQuad;

    protected bool m_isMovingForth = true;

    void Start()
    {
    }

    public void MoveBackOrForth()
    {
        // With no argument, the call reverses the direction of the last move.
        this.MoveBackOrForth(!m_isMovingForth);
    }

    public void MoveBackOrForth(bool moveForth)
    {
        m_isMovingForth = moveForth;
        switch (m_TweenTarget)
        {
            case TweenTarget.Position:
                m_valueFrom = m_Element.Position;
                break;
            case TweenTarget.Offset:
                m_valueFrom = m_Element.Offset;
                break;
            case TweenTarget.Size:
                m_valueFrom = m_Element.Size;
                break;
        }
        m_valueTo = moveForth ? m_ValueForth : m_ValueBack;
        m_EaseType = moveForth ? m_EaseTypeForth : m_EaseTypeBack;
        // Reversing mid-tween makes the term equal to the time already spent, so turning back 0.3
        // s into a 0.75 s move returns in 0.3 s.
        m_term = m_isTweening ? m_currentTime : m_Duration;
        m_startTime = Time.time;
        m_currentTime = 0;
        // Passes +100 to the element and its descendants when moving forth and -100 when moving
        // back.
        m_Element.SetGUIdepthIncrementallyRecursively(m_isMovingForth ? 100 : -100);
        m_isTweening = true;
    }
}
