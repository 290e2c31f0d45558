/*
 * Ties a Camera's viewport to this element's screen area. Whenever the camera is assigned, the
 * screen position updates or UpdateCamRect is called, the display rect is turned into a normalized
 * rect by RyGUIhelper.GetNormalizedRectScaled and written to the camera. Visibility also switches
 * the camera on and off.
 */
using UnityEngine;

// #######################################################################
// #######################################################################
[System.Serializable]
public class RyGUIwindow3Dview : RyGUIelement {

	[SerializeField] protected Camera m_camera;
	protected Rect m_camRectNlzd = new Rect();
			
	// #########################################################################
	public Camera Camera3Dview {
		get { return m_camera; }
		set {
			if(value==m_camera) { return; }
			m_camera = value;
			setCamNormRect();
		}
	}
	
	public Rect NormalizedCamRect {
		get { return m_camRectNlzd; }
	}
	
	// #########################################################################
	public override bool Visible {
		get { return base.Visible; }
		set {
			// A sticky element stays visible whatever is set, so its camera stays enabled.
			if(m_sticky) {
				m_Visible = true;
			} else {
				m_Visible = value;
			}
			
			if(m_camera != null) {
				m_camera.enabled = m_Visible;
			}
		}
	}
	
	// #########################################################################
	public override void UpdateScreenPosition() {
		base.UpdateScreenPosition();
		// Skipped while no camera is set.
		if(m_camera) {
			setCamNormRect();
		}
	}
	
	// #########################################################################
	private void setCamNormRect() {
		m_camRectNlzd = Misaria.RyGUIhelper.GetNormalizedRectScaled(m_displayRect);
		m_camera.rect = m_camRectNlzd;
	}
	
	public void UpdateCamRect() {
		setCamNormRect();
	}
}
