/*
 * Wraps one static NativeTextBoxWrapper, shared by every instance, behind keyboard-style
 * properties. Open configures and shows the native box and returns a handle, done reports when the
 * box has lost focus, and text reads its contents. For 0.25 seconds after Open the handle is
 * locked. During that window done stays false and Update keeps forcing focus back, so the box is
 * not judged finished before it takes focus.
 */
using UnityEngine;
using Metro;

public class TouchScreenKeyboard
{
    static NativeTextBoxWrapper ms_NativeTB = null;

    public bool locked
    {
        get
        {
            if (ms_NativeTB == null)
                return false;

            return Time.time < m_fTimeLocked;
        }
    }

    public bool done
    {
        get
        {
            if (ms_NativeTB == null)
                return true;

            if (locked)
                return false;

            bool bHasFocus = ms_NativeTB.HasFocus();
            return !bHasFocus;
        }
    }

    /// <summary>
    /// Cancellation is not tracked, so a closing keyboard always counts as accepted.
    /// </summary>
    public bool wasCanceled
    {
        get
        {
            return false;
        }
    }

    public bool active
    {
        set
        {
            if (ms_NativeTB != null)
                ms_NativeTB.Show(value);
        }
    }

    public string text
    {
        get
        {
            if (ms_NativeTB != null)
                return ms_NativeTB.Text;

            return string.Empty;
        }
    }

    /// <summary>
    /// When finish-on-Enter was requested, an Enter press hides the native box.
    /// </summary>
    public void Update()
    {
        if (locked)
        {
            ms_NativeTB.SetFocus();
        }

        if (m_bFinishOnEnter)
        {
            if (ms_NativeTB.EnterPressed)
                ms_NativeTB.Show(false);
        }
    }

    float m_fTimeLocked;
    bool m_bFinishOnEnter;

    public static TouchScreenKeyboard Open(string strTxt, TouchScreenKeyboardType t, Rect rcTextBox, bool bFinishOnEnter, bool bMultiLine)
    {
        TouchScreenKeyboard tb = new TouchScreenKeyboard();

        if (ms_NativeTB == null)
        {
            ms_NativeTB = new NativeTextBoxWrapper();
        }

        ms_NativeTB.Open(rcTextBox, strTxt, new Color(1, 1, 1, 1f), new Color(0, 0, 0.5f, 1), 20,
            "Arial", new Color(0, 0, 0, 1f), bFinishOnEnter, bMultiLine, t);

        ms_NativeTB.Show(true);
        ms_NativeTB.SetFocus();

        tb.m_bFinishOnEnter = bFinishOnEnter;
        tb.m_fTimeLocked = Time.time + 0.25f;

        return tb;
    }
}
