/*
 * Draws a Unity IMGUI slider that reads and writes currentValue of the ValueSet it controls,
 * either horizontally or vertically. Each draw takes a fresh control ID and then passes the value
 * set's range to GUI.HorizontalSlider or GUI.VerticalSlider, swapping the ends when
 * FlipMinMaxValues is set. Nothing is drawn until a ValueSet is assigned or made by a
 * CreateValueSet overload, and each overload replaces the current set.
 */
using UnityEngine;

// ////////////////////////////////////////////////////////////////////////
// ////////////////////////////////////////////////////////////////////////
[System.Serializable, ExecuteInEditMode]
public class RyGUIslider : RyGUIelement, IRyGUIcontrol {
	
	public enum EnDirection {
		vertically,	horizontally
	}
	
	// ///////////////////////////////////////////////////////
	[SerializeField] protected bool m_FlipMinMaxValues = false;
	[SerializeField] protected ValueSet m_ControledValueSet;
	/// <summary>
	/// Stays -1 until the first draw; OnAwake resets it to -1.
	/// </summary>
	[SerializeField] protected int m_ControlID = -1;
	[SerializeField] protected RyGUIslider.EnDirection m_Direction = RyGUIslider.EnDirection.horizontally;
	
	// //////////////////////////////////////////////////////
	public override bool IsControl { get { return true; }}
	
	public virtual bool ControlFocused {
		// True only while the manager reports this slider as its focused control.
		get { return(RyGUImanager.Instance.FocusedControl==this); }
	}
	
	public int ControlID {
		get { return m_ControlID; }
	}
	
	public RyGUIslider.EnDirection Direction {
		get { return m_Direction; }
		set {
			if(m_Direction!=value) {
				m_Direction = value;
			}
		}
	}
	
	public bool FlipMinMaxValues {
		get { return m_FlipMinMaxValues; }
		set { m_FlipMinMaxValues = value; }
	}
	
	public ValueSet ControledValueSet {
		get { return m_ControledValueSet; }
		set {
			if(m_ControledValueSet==value) { return; }
			m_ControledValueSet = value;
		}
	}
	
	// ///////////////////////////////////////////////////////
	public override void OnAwake() {
		base.OnAwake();
		m_ControlID = -1;
	}
	
	// ///////////////////////////////////////////////////////
	public override void DrawGUI() {
		DrawSlider();
	}
	
	protected virtual void DrawSlider() {
		if(m_ControledValueSet==null) { return; }
		
		// Taken anew on every pass, since IMGUI hands out control IDs per event in call order.
		m_ControlID = GUIUtility.GetControlID(FocusType.Native, this.DisplayRect);
		
		if(m_Direction==EnDirection.horizontally) {
			// Flipping swaps which end holds minValue: with min 0 and max 10, the unflipped slider
			// has 0 at the left, while the flipped one has 10 at the left.
			if(!FlipMinMaxValues) {
				m_ControledValueSet.currentValue = GUI.HorizontalSlider(m_displayRect,m_ControledValueSet.currentValue,
			                                                  	m_ControledValueSet.minValue,m_ControledValueSet.maxValue);
			} else {
				m_ControledValueSet.currentValue = GUI.HorizontalSlider(m_displayRect,m_ControledValueSet.currentValue,
			                                                  	m_ControledValueSet.maxValue,m_ControledValueSet.minValue);
			}
		} else {
			// GUI.VerticalSlider takes the top value first, so the unflipped minimum sits at the
			// top.
			if(!FlipMinMaxValues) {
				m_ControledValueSet.currentValue = GUI.VerticalSlider(m_displayRect,m_ControledValueSet.currentValue,
			                                                	m_ControledValueSet.minValue,m_ControledValueSet.maxValue);
			} else {
				m_ControledValueSet.currentValue = GUI.VerticalSlider(m_displayRect,m_ControledValueSet.currentValue,
			                                                	m_ControledValueSet.maxValue,m_ControledValueSet.minValue);
			}
		}
	}
	
	/// <summary>
	/// Replaces the controlled set rather than reusing it; whoever held the old set keeps it, but
	/// the slider no longer writes to it.
	/// </summary>
	public virtual ValueSet CreateValueSet() {
		m_ControledValueSet = new ValueSet();
		return m_ControledValueSet;
	}
	
	public virtual ValueSet CreateValueSet(float minValue, float maxValue) {
		m_ControledValueSet = new ValueSet(minValue,maxValue);
		return m_ControledValueSet;
	}

	public virtual ValueSet CreateValueSet(float minValue, float maxValue, float startValue) {
		m_ControledValueSet = new ValueSet(minValue,maxValue,startValue);
		return m_ControledValueSet;
	}	
}
