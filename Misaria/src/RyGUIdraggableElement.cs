/*
 * Lets an element be dragged with the left mouse button, driven from DrawGUI on mouse events. A
 * press while hovered arms m_MouseClicked and stores the start position. A later mouse event while
 * still over the element records the grab offset and starts the drag. While dragging, the position
 * follows the mouse, clamped inside DragConstrainer, and DragChild can be moved along. On release,
 * IsDragging either raises Drop or snaps back to the start, then raises DragStop.
 */
using UnityEngine;
using Misaria;

/// <summary>
/// RyGUIdraggableElement is used for creating draggable UI elements like a slider, windows, tooltips, etc.
/// 
/// 
/// 
/// </summary>

[ExecuteInEditMode()]
[System.Serializable()]
public class RyGUIdraggableElement : RyGUIelement
{

	public delegate void DragStartHandle(RyGUIdraggableElement dragElement);
	public delegate void DragStopHandle(RyGUIdraggableElement dragElement);
	public delegate void DraggingHandle(RyGUIdraggableElement dragElement);
	public delegate void DropHandle(RyGUIdraggableElement dragElement);
	public delegate void CanDropChangeHandle(RyGUIdraggableElement dragElement);

	public event DragStartHandle DragStart;
	public event DraggingHandle Dragging;
	public event DragStopHandle DragStop;
	public event DropHandle Drop;
	public event CanDropChangeHandle CanDropChange;


	//state
	protected bool m_IsDragging = false;
	
	//Draggable
	[SerializeField]
	protected bool m_IsDraggable = true;	//draggable on runtime

	//DragChild Stuff
	[SerializeField]
	protected RyGUIelement m_DragChild;
	[SerializeField]
	protected bool m_IsInDragChildsHierachy = false;

	//Constrainer Stuff
	[SerializeField]
	protected RyGUIelement m_DragConstrainer;
	[SerializeField]
	protected RyGUIelement m_DragCollider;

	//Drop Stuff
	protected bool m_candrop = true;

	//mouse control
	protected bool m_MouseClicked = false;
	/// <summary>
	/// The grab point inside the element, so it does not jump to put its corner under the cursor.
	/// </summary>
	protected Vector2 m_MouseOffset = Vector2.zero;
	protected Vector2 m_StartPos;


#region ...implementation of IRyGUIdraggable
	public override bool Visible{
		get{ return base.Visible; }
		// Hiding resets the drag flags before the visibility changes, so no drag survives being
		// hidden.
		set {
			if(!value){
				Reset();	
			}
			base.Visible = value; 
		}
	}
	
	public override bool IsControl{
		get{return true;}
	}
	
	public bool ControlFocused{
		get{ return MonoSingleton<RyGUImanager>.Instance.FocusedControl == this;}
	}
	
#region ...implementation of IRyGUIplaceable

	//IsDraggable
	public bool IsDraggable{
		get{ return m_IsDraggable;}
		set{ m_IsDraggable = value; }
	}

	//IsDragging
	public virtual bool IsDragging{
		get{ return m_IsDragging; }
		// Stopping raises Drop when CanDrop is true; otherwise the element returns to m_StartPos.
		// DragStop follows in both cases.
		set{
			if(m_IsDragging == value)	//test for redundant code
				return;
			
			m_IsDragging = value; 
			
			if(m_IsDragging)
				OnDragStart();
			else
			{
				if(CanDrop)
					OnDrop();
				else
					Position = m_StartPos;
				OnDragStop();
			}
		}
	}

	//Candrop State
	public virtual bool CanDrop{
		
		get{ return m_candrop; }
		// CanDropChange fires only on a real change.
		set{
			if(m_candrop == value)
				return;
			
			m_candrop = value;
			
			OnCanDropChange();
		}
	}

	//Dragchild
	public RyGUIelement DragChild{
		get{return m_DragChild;}
		set{ 
			if(m_DragChild==value)
				return;
			
			m_DragChild = value;
			// The hierarchy flag is computed once, when DragChild is assigned.
			m_IsInDragChildsHierachy = IsDescendantOf(m_DragChild);
		}
	}

	//is in DragChilds Hierachy
	public bool IsInDragChildsHierachy{
		get{return m_IsInDragChildsHierachy; }
	}

	//Constrainer
	public RyGUIelement DragConstrainer{
		get{ return m_DragConstrainer; }
		set{
			if(m_DragConstrainer == value)
				return;
			m_DragConstrainer = value;
		}
	}

	//Collider
	public RyGUIelement DragCollider{
		get{ return m_DragCollider; }
		set{ m_DragCollider = value; }
	}

#endregion
#endregion	


	public override void OnAwake ()
	{
	}



	public override void DrawGUI ()
	{
		if(e.isMouse)
		{			
			//Saving the Mouse Offeset on first mouseover
			//if mouse over DragElement and mouse is up
			if(m_MouseOver){
				// The press itself only arms the drag; dragging starts on a later mouse event,
				// such as a drag, while still over the element.
				if(!m_MouseClicked){

					//memo mouse clicked
					if(e.type == EventType.MouseDown && e.button == 0)
					{
						m_MouseClicked = true;

						//save position
						m_StartPos = Position;
					}
				}
				else	//mouse down and not dragging, then START DRAG!!!
				{
					if(!m_IsDragging)
					{
						// For example, with Position (100,50) and the mouse at (130,60), the
						// offset is (30,10).
						m_MouseOffset = e.mousePosition - Position;
						IsDragging = true;
					}
				}
			}

			//on MouseUp only
			if(m_MouseClicked && e.type == EventType.MouseUp && e.button == 0)
			{
				m_MouseClicked = false;
				
				//stop dragging
				IsDragging = false;
			}

			//Move element around
			if(IsDragging)
			{
				// When the element is not draggable or the mouse is off screen, it stays in place
				// but Dragging still fires.
				if(m_IsDraggable && MonoSingleton<RyGUImanager>.Instance.MouseOverScreen)
				{
					//Move around with local offset
					Vector2 newPosition = e.mousePosition - m_MouseOffset;
					
					//Constrainer Stuff
					if(DragConstrainer != null)
					{
						//if collider is available take collider dimensions instead of own value
						if(DragCollider != null)
						{
							// For example, a constrainer with x 0 and xMax 500 and a collider 80
							// wide keep x within [0,420].
							newPosition.x = Mathf.Clamp(newPosition.x, 
							                            DragConstrainer.DisplayRect.x, 
							                            (DragConstrainer.DisplayRect.xMax - DragCollider.Width)
							                            );
							newPosition.y = Mathf.Clamp(newPosition.y, 
							                            DragConstrainer.DisplayRect.y, 
							                            (DragConstrainer.DisplayRect.yMax - DragCollider.Height)
							                            );
						}
						else
						{
							newPosition.x = Mathf.Clamp(newPosition.x, 
							                            DragConstrainer.DisplayRect.x, 
							                            (DragConstrainer.DisplayRect.xMax - Width)
							                            );
							newPosition.y = Mathf.Clamp(newPosition.y, 
							                            DragConstrainer.DisplayRect.y, 
							                            (DragConstrainer.DisplayRect.yMax - Height)
							                            );
						}
					}
					
					//move DragChild along
					if(DragChild != null)
					{
						// The child moves by the same delta. When this element lies inside the
						// child's hierarchy, its own Position is left for the child to carry.
						DragChild.Position += newPosition - Position;
						
						if( ! m_IsInDragChildsHierachy )
							Position = newPosition;
					}
					else
					{
						Position = newPosition; 
					}
				}
				
				DoWhileDragging();
			}
		}
	}

	protected virtual void DoWhileDragging(){
		if(Dragging != null)
			Dragging(this);
	}


	/// <summary>
	/// Setting CanDrop first makes ending the drag raise Drop instead of reverting. If no drag is
	/// running, only the CanDrop change happens.
	/// </summary>
	public virtual void ForceDrop()
	{
		CanDrop = true;
		IsDragging = false;
	}
	
	protected virtual void OnCanDropChange(){
		if(CanDropChange != null)
			CanDropChange(this);
	}
	
	protected virtual void OnDragStart(){
		if(DragStart != null)
			DragStart(this);
	}
	
	protected virtual void OnDragStop(){
		if(DragStop != null)
			DragStop(this);
	}
	
	protected virtual void OnDrop(){
		if(Drop != null)
			Drop(this);
	}
	

	/// <summary>
	/// Clears the drag flags without raising DragStop or Drop and without restoring the start
	/// position.
	/// </summary>
	public override void Reset ()
	{
		base.Reset ();
		
		m_MouseClicked = false; 
		m_IsDragging = false;
		m_MouseOver = false;
	}
}
