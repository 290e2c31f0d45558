/*
 * Provides thread-dispatch hooks and a text-box wrapper that accepts the same Open, Show, Destroy,
 * Text and EnterPressed calls as the iOS wrapper but keeps no native field. Text always reads
 * empty, HasFocus is always false, and EnterPressed is false after every Show.
 */
namespace Metro 
{
	using System;
	using UnityEngine;
	using global::System.Collections;
	
	/// <summary>
	/// Both hooks start null, so they must be assigned before anyone invokes them.
	/// </summary>
	public static class Dispatcher
	{
		public static Action<Action>             InvokeOnAppThread         { get; set; }
		public static Action<Action>             InvokeOnUIThread          { get; set; }
	}
	
	public class NativeTextBoxWrapper
    {
        private bool    m_bEnterPressed = false;

        public NativeTextBoxWrapper()
        {
        }

        public String Text
        {
		    get	
		    {
                return GetTextWithWait();
		    }
	    }

        public bool EnterPressed
        {
            get { return m_bEnterPressed; }
        }

		public void Open(Rect rc, String strText, Color backgroundColor, Color borderColor, float fontSize, string fontFamily, Color fontColor, bool bCloseOnEnter, bool bMultiLine, TouchScreenKeyboardType eInp)
        {

        }

        public void Show(bool bShow)
        {
            m_bEnterPressed = false;
        }

        public void Destroy()
        {
        }

        public void SetFocus()
        {
        }

        public void KillFocus()
        {
        }

        public bool HasFocus()
        {
            bool bHasFocus = false;
            return bHasFocus;
        }

        private string GetTextWithWait()
        {
            string str = String.Empty;
            return str;
        }
	}
}
