/*
 * Groups RyGUIelements so one call shows, hides, enables or disables them all. Each method walks
 * the serialized list in order and forwards the same call, with the same argument, to every
 * element.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
[ExecuteInEditMode]
public class RyGUIelementList : MonoBehaviour {

	/// <summary>
	/// Filled in the inspector, and its order is the order in which each forwarded call reaches the
	/// elements. Elements returns this same list, so edits made through it change the group
	/// directly.
	/// </summary>
	[SerializeField]
	protected List< RyGUIelement > m_Elements = new List<RyGUIelement>();


	public List< RyGUIelement > Elements { get { return m_Elements; } }

	public void Awake () {
	}



	public virtual void Show()
	{
		// A null entry throws inside the loop and leaves the elements after it unchanged; with an
		// empty list, every method does nothing.
		for (int i=0; i<m_Elements.Count; i++)
		{
			m_Elements[i].Show();
		}
	}
	
	public virtual void FullShow()
	{
		for (int i=0; i<m_Elements.Count; i++)
		{
			m_Elements[i].FullShow();
		}
	}

	public virtual void ShowChildren()
	{
		for (int i=0; i<m_Elements.Count; i++)
		{
			m_Elements[i].ShowChildren();
		}
	}
	
	public virtual void ShowChildrenRecursively()
	{
		for (int i=0; i<m_Elements.Count; i++)
		{
			m_Elements[i].ShowChildrenRecursively();
		}
	}
	
	public virtual void Hide()
	{
		for (int i=0; i<m_Elements.Count; i++)
		{
			m_Elements[i].Hide();
		}
	}	
	
	public virtual void FullHide()
	{
		for (int i=0; i<m_Elements.Count; i++)
		{
			m_Elements[i].FullHide();
		}		
	}
	
	public virtual void HideChildren()
	{
		for (int i=0; i<m_Elements.Count; i++)
		{
			m_Elements[i].HideChildren();
		}
	}
	
	public virtual void HideChildrenRecursively()
	{
		for (int i=0; i<m_Elements.Count; i++)
		{
			m_Elements[i].HideChildrenRecursively();
		}
	}	
	
	
	/// <summary>
	/// The bool is passed unchanged to each element, so one call makes the whole group visible or
	/// invisible together.
	/// </summary>
	public virtual void SetFullVisibility(bool visible)
	{
		for (int i=0; i<m_Elements.Count; i++)
		{
			m_Elements[i].SetFullVisibility(visible);
		}
	}
	
	
	public virtual void SetChildrenVisibility(bool visible)
	{
		for (int i=0; i<m_Elements.Count; i++)
		{
			m_Elements[i].SetChildrenVisibility(visible);
		}
	}
	
	public virtual void SetChildrenVisibilityRecursively(bool visible)
	{
		for (int i=0; i<m_Elements.Count; i++)
		{
			m_Elements[i].SetChildrenVisibilityRecursively(visible);
		}
	}
	
	public virtual void FullEnable ()
	{
		for (int i=0; i<m_Elements.Count; i++)
		{
			m_Elements[i].FullEnable();
		}
	}
	
	public virtual void EnableChildren()
	{
		for (int i=0; i<m_Elements.Count; i++)
		{
			m_Elements[i].EnableChildren();
		}
	}
	
	public virtual void EnableChildrenRecursively()
	{
		for (int i=0; i<m_Elements.Count; i++)
		{
			m_Elements[i].EnableChildrenRecursively();
		}
	}
	
	public virtual void FullDisable()
	{
		for (int i=0; i<m_Elements.Count; i++)
		{
			m_Elements[i].FullDisable();
		}
	}

	public virtual void DisableChildren()
	{
		for (int i=0; i<m_Elements.Count; i++)
		{
			m_Elements[i].DisableChildren();
		}
	}
	
	public virtual void DisableChildrenRecursively()
	{
		for (int i=0; i<m_Elements.Count; i++)
		{
			m_Elements[i].DisableChildrenRecursively();
		}
	}
	
	/// <summary>
	/// False disables the whole group and true enables it, one element at a time in list order.
	/// </summary>
	public virtual void SetEnableState (bool enabled)
	{
		for (int i=0; i<m_Elements.Count; i++)
		{
			m_Elements[i].SetEnableState(enabled);
		}
	}
}
