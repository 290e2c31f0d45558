/*
 * Classifies the current touches into one gesture on each Tick, with a scalar value and a 2D
 * value. Two moving fingers become ZOOMING or SLIDING depending on how fast their spacing changes.
 * One finger becomes DRAWING when the pointer moved and PEN when it did not, and anything else
 * becomes NONE. A bitmask switches single gestures off; a disabled gesture yields NONE, except
 * that a disabled SLIDING sends slow pinches to ZOOMING. Each Tick overwrites the results, which
 * callers read back through the properties.
 */
using UnityEngine;
using Renmenix;
using Misaria;

public class TouchGesturesTracker
{
    public enum EnGesture           { NONE, ZOOM, ZOOMING, PEN, DRAWING, SLIDING }

    private EnGesture m_eGesture;
    private float m_fValue;
    private Vector2 m_vcValue = Vector2.zero;
    /// <summary>
    /// Threshold on the normalised pinch speed: above it two-finger motion counts as zooming, at or
    /// below it as sliding.
    /// </summary>
    private float ZOOM_SLIDE_SWITCH = 0.75f;

    /// <summary>
    /// One bit per gesture, indexed by enum value; 0xFFFF sets bits 0 to 15, so all six gestures
    /// start enabled.
    /// </summary>
    private int  m_iFlags = 0xFFFF;

    public TouchGesturesTracker()
    {
    }

    public EnGesture Gesture        { get { return m_eGesture; } }
    public float     Value          { get { return m_fValue; } }
    public Vector2   Value2d        { get { return m_vcValue; } }

    // ---

    public void Init()
    {
    }

    public void EnableGesture(EnGesture eGesture, bool bEnable)
    {
        if (bEnable)
            m_iFlags |= 1 << ((int)eGesture % 32);
        else
            m_iFlags &= ~(1 << ((int)eGesture % 32));
    }

    public void Tick()
    {
        // On non-mobile devices, or before the app is initialised, the scan is skipped and the
        // previous gesture stays in place.
        if (!MobileHelper.IsMobileDevice || !App.Instance.IsAppInit)
            return;

        Scan();
    }

    // ---

    private void SetGesture(EnGesture eGesture, float fValue, Vector2 vcValue)
    {
        m_eGesture = eGesture;
        m_fValue = fValue;
        m_vcValue = vcValue;
    }

    void Scan()
    {
        EnGesture eGesture = EnGesture.NONE;
        float fValue = 0;
        Vector2 vcValue = Vector2.zero;

        if (Input.touchCount == 2)
        {
            // zoom in / out
            if (0 != (m_iFlags&(1 << (int)EnGesture.ZOOM)))
            {
                if (Input.touches[0].phase == TouchPhase.Moved || Input.touches[1].phase == TouchPhase.Moved)
                {
                    Vector2[] vcPrev = new Vector2[2];
                    Vector2[] vcCur = new Vector2[2];

                    vcCur[0] = Input.touches[0].position;
                    vcPrev[0] = Input.touches[0].position - Input.touches[0].deltaPosition;

                    vcCur[1] = Input.touches[1].position;
                    vcPrev[1] = Input.touches[1].position - Input.touches[1].deltaPosition;

                    Vector2 d0 = vcPrev[1] - vcPrev[0];
                    Vector2 d1 = vcCur[1] - vcCur[0];
                    // Positive when the fingers spread apart, negative when they pinch together.
                    float dmag = d1.magnitude - d0.magnitude;

                    // Delta time is taken from a finger that actually moved; a near-zero value
                    // falls back to frame time so the division below stays finite.
                    int iInd = Input.touches[0].phase == TouchPhase.Moved ? 0 : 1;
                    float fDeltaT = Input.touches[iInd].deltaTime;
                    if (Mathf.Abs(fDeltaT) < 0.000001f)
                        fDeltaT = Time.deltaTime;

                    dmag *= (1f / fDeltaT);
                    float fPixel = Conv.DisplayCmToPix(5);
                    // Yields spacing change per second divided by Conv.DisplayCmToPix(5). For
                    // example, fingers spreading 100 px in 0.02 s with a result of 300 give 5000 /
                    // 300 ≈ 16.7, well above 0.75, so the gesture is ZOOMING.
                    dmag *= (1f / fPixel);

                    fValue = dmag;

                    if (Mathf.Abs(dmag) > ZOOM_SLIDE_SWITCH || 0 == (m_iFlags & (1 << (int)EnGesture.SLIDING)))
                    {
                        if (0 != (m_iFlags & (1 << (int)EnGesture.ZOOMING)))
                            eGesture = EnGesture.ZOOMING;
                    }
                    else if (Mathf.Abs(dmag) <= ZOOM_SLIDE_SWITCH || 0 == (m_iFlags & (1 << (int)EnGesture.ZOOMING)))
                    {
                        if (0 != (m_iFlags & (1 << (int)EnGesture.SLIDING)))
                        {
                            eGesture = EnGesture.SLIDING;

                            fDeltaT = Input.touches[0].deltaTime;
                            if (Mathf.Abs(fDeltaT) < 0.000001f)
                                fDeltaT = Time.deltaTime;

                            // Slide velocity uses the first finger only, divided by the screen
                            // diagonal: on 1920x1080 (diagonal ≈ 2203 px), 20 px in 0.02 s gives
                            // about 0.45 per second. fValue still carries the pinch speed.
                            Vector2 v = Input.touches[0].deltaPosition * (1f / fDeltaT);

                            float fViewport = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height);
                            v *= (1f / fViewport);

                            vcValue = v;
                        }
                    }
                }
            }
        }
        else if (Input.touchCount == 1)
        {
            // A squared length above 0.0001 means the pointer moved more than 0.01 units.
            Vector2 vcDelta = MonoSingleton<RyInput>.Instance.GetPointerDelta(true);
            if (vcDelta.sqrMagnitude > 0.0001f)
            {
                if (0 != (m_iFlags & (1 << (int)EnGesture.DRAWING)))
                {
                    eGesture = EnGesture.DRAWING;
                    vcValue = vcDelta;
                }
            }
            else
            {
                if (0 != (m_iFlags & (1 << (int)EnGesture.PEN)))
                    eGesture = EnGesture.PEN;
            }
        }
        else
        {
            eGesture = EnGesture.NONE;
        }

        // Every path ends here, and ZOOM itself is never reported; its bit only gates the
        // two-finger handling.
        SetGesture(eGesture, fValue, vcValue);
    }

}
