/*
 * Drives a native iOS text field through functions exported by the app binary. Open initialises
 * the plugin once per process, removes any field this wrapper already owns, and creates a new one
 * under a fresh tag. Show, Text and Destroy then address that tag. Positions and sizes are passed
 * as fractions of the screen size.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace iOS
{
	public class NativeTextBoxWrapper
	{
		/// <summary>
		/// Static, so the plugin is initialised once for all wrapper instances.
		/// </summary>
		static bool ms_bInitialized = false;
		
		[DllImport ("__Internal")]	static extern void _InitTextBoxPlugin ();
		[DllImport ("__Internal")]	static extern void _CreateTextField (string text, float x, float y, float width, float height, string returnKey, string autoCorr, string font, float fontSize, float textRed, float textGreen, float textBlue, float textAlpha,  float bgRed, float bgGreen, float bgBlue, float bgAlpha, int tag, bool multiline, bool autoScale, int keyboardType);
		[DllImport ("__Internal")]	static extern void _RemoveTextField (int tag);
		[DllImport ("__Internal")]	static extern void _ShowTextField (int tag, bool show);
		[DllImport ("__Internal")]	static extern String _GetText (int tag);
		[DllImport ("__Internal")]	static extern float _GetContentHeight (int tag);
		[DllImport ("__Internal")]	static extern bool _IsFocussed (int tag);
		[DllImport ("__Internal")]	static extern void _SetFrame (int tag, float x, float y, float width, float height);

        /// <summary>
        /// Shared counter: tags start at 1 and only grow, so a tag that is not positive means this
        /// wrapper owns no field.
        /// </summary>
        static int ms_IdCounter = 0;

        int m_TextBoxId = -1;

		public string Text
		{
			get
			{
                string strText = _GetText(m_TextBoxId);
                
				return strText;
			}
			set
			{
			}
		}

		public bool EnterPressed
		{
			get
			{
				return false;
			}
		}

		public void Open (Rect area, string strText, Color backgroundColor, Color borderColor, float fontSize, string fontFamily, Color textColor, bool bCloseOnEnter, bool bMultiLine, TouchScreenKeyboardType eInp)
		{
			if (!ms_bInitialized)
			{			
				_InitTextBoxPlugin();
				ms_bInitialized = true;
			}
			
			if (m_TextBoxId > 0)
			{
				_RemoveTextField (m_TextBoxId);
                m_TextBoxId = -1;
			}

            // Example: area.x = 480 on a 1920-wide screen becomes 0.25.
            Rect rc = new Rect(area.x / Screen.width, area.y / Screen.height, area.width / Screen.width, area.height / Screen.height);

			Debug.Log("-- create ios textbox");
			int keyboardType = 0;
	
            ++ms_IdCounter;
            m_TextBoxId = ms_IdCounter;
			
			// Multiline fields keep the default return key and single-line ones use "done";
			// autocorrection and auto-scaling are switched off.
			_CreateTextField (strText, rc.x, rc.y, rc.width, rc.height,
							  bMultiLine ? "default" : "done", "no",
							  fontFamily, fontSize,
							  textColor.r, textColor.g, textColor.b, textColor.a,
							  backgroundColor.r, backgroundColor.g, backgroundColor.b, backgroundColor.a,
							  m_TextBoxId, 
							  bMultiLine,
							  false,
							  keyboardType);						  
		}

		public void Show (bool bShow)
		{
            if (m_TextBoxId > 0)
			    _ShowTextField (m_TextBoxId, bShow);
		}

		public void Destroy ()
		{
            if (m_TextBoxId > 0)
			_RemoveTextField (m_TextBoxId);

            // Resetting the tag makes later Show calls do nothing and stops Open from removing an
            // already removed field.
            m_TextBoxId = -1;
		}
	}
}
