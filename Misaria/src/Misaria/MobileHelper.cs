/*
 * Static platform helpers: they report whether the player runs on iOS, Android or a Metro target
 * (never while in the editor), and expose a pixels-per-inch value, the current screen resolution
 * and a load-indicator flag. PPI stays 0 until Init is called.
 */
using UnityEngine;

namespace Misaria
{
	public class MobileHelper
	{
		static float		m_PPI = 0;							// pixel per inch
		static bool			m_bShowingLoadIndicator = false;
		
		// -----------------------------------------
		public static float			PPI{ get{ return m_PPI; } }
		public static bool			IsShowingLoadIndicator{ get{ return m_bShowingLoadIndicator; } }
		public static bool			IsIOS{ get{ return Application.platform == RuntimePlatform.IPhonePlayer && Application.isEditor == false; } }
		public static bool			IsAndroid{ get{ return Application.platform == RuntimePlatform.Android && Application.isEditor == false; } }
		public static bool			IsMetro{ get{ return ( Application.platform == RuntimePlatform.MetroPlayerARM || Application.platform == RuntimePlatform.MetroPlayerX64 || Application.platform == RuntimePlatform.MetroPlayerX86 ) && Application.isEditor == false; } }
		public static bool			IsMobileDevice{ get{ return IsAndroid || IsIOS || IsMetro; } }
		public static bool			IsMobileTargetPlatform{ get{ return false; } }
	
		// -----------------------------------------
		public static void		Init()
		{
			InitPixelPerInch();
		}
	
		static void		InitPixelPerInch()
		{
			// On iPhone and Android builds PPI is left at 0; every other platform takes
			// Screen.dpi.
			switch( Application.platform )
			{
			case RuntimePlatform.IPhonePlayer:
				break;
			
			case RuntimePlatform.Android:
				break;
				
			default:
				m_PPI = Screen.dpi;
				break;
			}
		}
		
		
		public static Vector2	QueryNativeResolution()
		{
			return new Vector2( Screen.currentResolution.width, Screen.currentResolution.height );
		}
	
		/// <summary>
		/// This only records the flag and returns early when it is unchanged; it shows no indicator
		/// itself.
		/// </summary>
		public static void		ShowLoadIndicator( bool bShow )
		{
			if( m_bShowingLoadIndicator == bShow )
				return;
			m_bShowingLoadIndicator = bShow;
		}
	}
}
