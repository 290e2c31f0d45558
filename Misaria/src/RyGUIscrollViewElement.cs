/*
 * Serves as one entry of a RyGUIscrollView: it takes its size from the scroll view, refuses direct
 * positioning and draws its descendants itself. SetScrollView registers the entry in the scroll
 * view's Elements list and sets parent, depth and size. SetupChildren then flattens every
 * descendant into m_RenderQueue, sorts the queue by depth and positions the children, and DrawGUI
 * walks that queue. Adding or removing a child rebuilds the queue.
 */
using UnityEngine;
using System.Collections.Generic;

// ////////////////////////////////////////////////////////////////////////
// ////////////////////////////////////////////////////////////////////////
[System.Serializable, ExecuteInEditMode]
public class RyGUIscrollViewElement : RyGUIelement {
	
	// ////////////////////////////////////////////////////////
	[SerializeField] protected RyGUIscrollView m_ScrollView;
	/// <summary>
	/// Flat list of every descendant, in depth order after SetupChildren; it is exactly what
	/// DrawElements draws.
	/// </summary>
	[SerializeField] protected List<RyGUIelement> m_RenderQueue = new List<RyGUIelement>();
	
	// ////////////////////////////////////////////////////////
	public override bool DrawDiscrete {
		get { return true; }
		// The setter ignores its value, so an entry is always drawn discretely.
		set { base.DrawDiscrete = true; }
	}
	
	// ////////////////////////////////////////////////////////
	public override RyGUIelement.EnAlignmentHorizontal AlignmentHorizontal {
		// Alignment is pinned to top-left; both setters store that constant whatever is passed.
		get { return RyGUIelement.EnAlignmentHorizontal.LEFT; }
		set { this.m_alignmentHorizontal = RyGUIelement.EnAlignmentHorizontal.LEFT; }
	}
	
	public override RyGUIelement.EnAlignmentVertical AlignmentVertical {
		get { return RyGUIelement.EnAlignmentVertical.TOP; }
		set { this.m_alignmentVertical = RyGUIelement.EnAlignmentVertical.TOP; }
	}
	
	// ////////////////////////////////////////////////////////
	public override Vector2 Size {
		get { return base.Size; }
		// The getter reads this element, but the setter writes the scroll view's ElementSize,
		// which SetScrollView copies into the entry's rect. Without a scroll view it only warns.
		set {
			if(m_ScrollView==null) {
				Debug.LogWarning("ScrollViewElement has no Scrollview!");
				return;
			}
			m_ScrollView.ElementSize = value;
		}
	}
	
	public override float Width {
		get { return base.Width; }
		set {
			if(m_ScrollView==null) {
				Debug.LogWarning("ScrollViewElement has no Scrollview!");
				return;
			}
			m_ScrollView.ElementWidth = value;
		}
	}
	
	public override float Height {
		get { return base.Height; }
		set {
			if(m_ScrollView==null) {
				Debug.LogWarning("ScrollViewElement has no Scrollview!");
				return;
			}
			m_ScrollView.ElementHeight = value;
		}
	}
	
	// ////////////////////////////////////////////////////////
	public override Vector2 Position {
		// Position setters only log a warning, and X, Y and Center behave the same, because the
		// scroll view places its entries.
		get { return base.Position; }
		set { Debug.LogWarning("ScrollViewElements are placed by their Scrollview!"); }
	}
	
	public override float X {
		get { return base.X; }
		set { Debug.LogWarning("ScrollViewElements are placed by their Scrollview!"); }
	}
	
	public override float Y {
		get { return base.Y; }
		set { Debug.LogWarning("ScrollViewElements are placed by their Scrollview!"); }
	}
	
	// ////////////////////////////////////////////////////////
	public override Vector2 Center {
		get { return base.Center; }
		set { Debug.LogWarning("ScrollViewElements are placed by their Scrollview!"); }
	}
	
	// ////////////////////////////////////////////////////////
	public RyGUIscrollView ScrollView {
		get { return m_ScrollView; }
	}
	
	public List<RyGUIelement> RenderQueue {
		get { return m_RenderQueue; }
	}
	
	// ////////////////////////////////////////////////////////
	public override void DrawGUI() {
		DrawElements();
	}
	
	protected virtual void DrawElements() {
		// Null entries are removed from the queue when they are met instead of being drawn.
		for(int i=0; i<m_RenderQueue.Count; i++) {
			if(m_RenderQueue[i]!=null) {
				m_RenderQueue[i].ExecGUIdraw();
			} else {
				m_RenderQueue.RemoveAt(i);
			}
		}
	}
	
	// ////////////////////////////////////////////////////////
	public virtual void SetScrollView(RyGUIscrollView scrollView) {
		
		// A null scroll view leaves the current binding untouched.
		if(scrollView==null) {
			Debug.LogWarning(this.name+" ScrollView set to null!");
			return;
		}
		
		// The entry leaves the list of the scroll view it was in, so it is listed once, in the new one.
		if(m_ScrollView!=null) m_ScrollView.Elements.Remove(this);
		m_ScrollView = scrollView;
		m_ScrollView.Elements.Add(this);
		// Parent becomes the scroll view, depth is one above it, and the rect takes the scroll
		// view's current element width and height.
		m_parentRyGUIelement = scrollView;
		m_GUIdepth = m_ScrollView.RyGUIdepth + 1;
		m_displayRect.width = this.m_ScrollView.ElementWidth;
		m_displayRect.height = this.m_ScrollView.ElementHeight;
	}
	
	public override void SetParentRyGUIelement(RyGUIelement parent) {
		// The argument is ignored: the parent is reset to the bound scroll view, or to null before
		// SetScrollView has run.
		m_parentRyGUIelement = m_ScrollView;
	}
	
	// ////////////////////////////////////////////////////////
	public override void UpdateScreenPosition() {
		// Only child positions are updated; the entry's own place comes from the scroll view.
		UpdateChildPositions();
	}
	
	// ////////////////////////////////////////////////////////
	public override void Initialize() {
		base.Initialize();
		
		this.m_alignmentHorizontal = RyGUIelement.EnAlignmentHorizontal.LEFT;
		this.m_alignmentVertical = RyGUIelement.EnAlignmentVertical.TOP;
		m_DrawDiscrete = true;
	}
	
	// ////////////////////////////////////////////////////////
	public virtual void SetupChildren() {
		// The queue is filled with every descendant first, then sorted by depth for drawing order,
		// and positions are updated last.
		SetupChildrenRecursively(this);
		RyGUImanager.SortRyGUIelementsByDepth(m_RenderQueue);
		UpdateChildPositions();
	}
	
	// ////////////////////////////////////////////////////////
	protected virtual void SetupChildrenRecursively(RyGUIelement child) {
		// Depth-first over the descendants, last child first. Contains keeps an element from being
		// queued twice when setup runs again, and each descendant is marked DrawDiscrete.
		for(int i=child.ChildRyGUIelements.Count-1; i>=0; i--) {
			if(!m_RenderQueue.Contains(child.ChildRyGUIelements[i])) {
				m_RenderQueue.Add(child.ChildRyGUIelements[i]);
			}
			child.ChildRyGUIelements[i].DrawDiscrete = true;
			
			SetupChildrenRecursively(child.ChildRyGUIelements[i]);
		}
	}
	
	// ////////////////////////////////////////////////////////
	public override void AddChildRyGUIelement(RyGUIelement child) {
		// SetupChildren runs even when the child was already present, which walks the whole tree
		// again.
		if(!m_childRyGUIelements.Contains(child)) {
			m_childRyGUIelements.Add(child);
			if(child.ParentRyGUIelement!=this) {
				child.SetParentRyGUIelement(this);
			}
		}
		
		SetupChildren();
	}
	
	public override void RemoveChildRyGUIelement(RyGUIelement child) {
		// The render queue is built again from the remaining children, so the removed element and
		// its descendants are no longer drawn by this entry.
		if(m_childRyGUIelements.Contains(child)) {
			m_childRyGUIelements.Remove(child);
			m_RenderQueue.Clear();
			SetupChildren();
		}
	}
	
	// ////////////////////////////////////////////////////////
	public override void SetGUIdepthAboveParent() {
		// Without a scroll view the depth is left as it is.
		if(m_ScrollView!=null) {
			m_GUIdepth = m_ScrollView.RyGUIdepth+1;
		}
	}
}
