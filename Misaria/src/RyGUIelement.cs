/*
 * A base Unity component for a hand-built GUI in which each element keeps an absolute display
 * rectangle in GUI units, plus an offset and a horizontal and vertical alignment relative to its
 * parent or, with no parent, to the screen. Changing offset, alignment, size or the fill flags
 * recomputes the rectangle through UpdateScreenPosition. Moving the rectangle directly works the
 * other way and recomputes the offset through UpdateOffset. Both paths then reposition every
 * child, so a change cascades down the whole subtree. Parent reference and child list are kept
 * consistent by SetParentRyGUIelement and AddChildRyGUIelement. Visibility, enabled state,
 * opacity, depth and discrete drawing can be pushed down the tree, while screen size, scale
 * factor, current event, default skin and depth sorting come from the RyGUImanager singleton.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ExecuteInEditMode makes Unity call Awake, Start and Update in the editor as well, so ID
/// assignment and the OnAwake hook also run while a scene is being edited.
/// </summary>
[System.Serializable]
[ExecuteInEditMode]
public class RyGUIelement : MonoBehaviour {
  [SerializeField]
  protected int m_ID;
  [SerializeField]
  protected bool m_bEnabled = true;
  [SerializeField]
  protected bool m_Visible = true;
  [SerializeField]
  protected bool m_sticky = false;
  [SerializeField]
  protected float m_Opacity = 1f;
  public bool m_drawOutline = false;

  [SerializeField]
  protected bool m_DrawDiscrete = false;


  [SerializeField]
  protected RyGUIelement m_parentRyGUIelement;


  [SerializeField]
  protected List< RyGUIelement >  m_childRyGUIelements = new List< RyGUIelement >();

  [SerializeField]
  protected int m_hierarchyLevel;
  [SerializeField]
  protected int m_GUIdepth;

  [SerializeField]
  protected Rect  m_displayRect;

  [SerializeField]
  protected bool  m_FullWidth;
  [SerializeField]
  protected float m_FullWidthAdjustment;

  [SerializeField]
  protected bool  m_FullHeight;
  [SerializeField]
  protected float m_FullHeightAdjustment;

  [SerializeField] 
  protected Vector2 m_offset           = Vector2.zero;
  [SerializeField]
  protected EnAlignmentHorizontal   m_alignmentHorizontal  = EnAlignmentHorizontal.CENTER;
  [SerializeField]
  protected EnAlignmentVertical     m_alignmentVertical    = EnAlignmentVertical  .CENTER;

  [SerializeField]
  protected bool  m_Focusable = true;
  /// <summary>
  /// Recomputed in _DrawGUIBase on each draw of a visible element, and cleared by Reset.
  /// </summary>
  protected bool  m_MouseOver = false;
  [SerializeField]
  protected bool  m_BlocksFocus = false; //a way to block the focus from the layers beneath an element
  /// <summary>
  /// When true, _DrawGUIBase reports the mouse as not over this element, whatever the pointer
  /// position.
  /// </summary>
  protected bool  m_Blocked = false;

  [SerializeField]
  protected object m_UserData;

  [SerializeField]
  protected GUISkin m_Skin;

  /// <summary>
  /// Raised from the Visible setter on every assignment, even when the value does not change,
  /// unless the element is sticky.
  /// </summary>
  public event ElementShowHandle Shown;
  public event ElementHideHandle Hidden;
  public event ElementVisibilityChangedHandle VisibilityChanged;

  public delegate void ElementShowHandle     ( RyGUIelement element);
  public delegate void ElementHideHandle     ( RyGUIelement element);
  public delegate void ElementVisibilityChangedHandle ( RyGUIelement element);

  //Element Para
  public int ID
  {
    get
    {
      return m_ID;
    }
  }


  public virtual bool Enabled
  {
    set
    {
      m_bEnabled = value;
    }
    get
    {
      return m_bEnabled;
    }
  }

  public virtual bool Visible
  {
    // A sticky element ignores the requested value, stays visible and raises no event at all.
    // Otherwise Shown or Hidden fires first, and VisibilityChanged fires after it.
    set
    {
      if ( m_sticky)
      {
        m_Visible = true;
        return;
      }
      m_Visible = value;
      if ( m_Visible)
      {
        if (Shown != null)
          Shown( this);
      }
      else if (Hidden != null)
        Hidden( this);
      if ( VisibilityChanged != null)
        VisibilityChanged( this);
    }
    get
    {
      return m_Visible;
    }

  }

  public virtual bool Sticky
  {
    // Turning sticky on forces the element visible directly on the field, so no Shown or
    // VisibilityChanged event is raised; turning it off leaves the current visibility as it is.
    set
    {
      m_sticky = value;
      if ( m_sticky)
        m_Visible = true;
    }
    get
    {
      return m_sticky;
    }
  }

  public float Opacity
  {
    // Clamps to 0..1: 1.5 is stored as 1, -0.2 as 0, and 0.4 stays 0.4.
    set
    {
      if ( value>1)
        m_Opacity=1;
      else
        if ( value <0)
        m_Opacity=0;
      else
        m_Opacity = value;
    }
    get
    {
      return m_Opacity;
    }

  }


  public virtual float OpacityInHierarchy
  {
    get
    {
      // Multiplies the own opacity by each ancestor's clamped opacity, walking up to the root. For
      // example, own 0.5, parent 0.8 and grandparent 0.5 give 0.5 × 0.8 × 0.5 = 0.2.
      float opacity=m_Opacity;
      RyGUIelement tElement=this;

      while ( tElement.ParentRyGUIelement!=null)
      {
        tElement=tElement.ParentRyGUIelement;
        opacity *= tElement.Opacity;
      }
      return opacity;
    }
  }

  public virtual bool DrawDiscrete
  {
    get { return m_DrawDiscrete; }
    set { m_DrawDiscrete = value; }
  }

  //Hierarchy Para
  public RyGUIelement ParentRyGUIelement
  {
    get
    {
      return m_parentRyGUIelement;
    }
  }

  public bool HasParent
  {
    get
    {
      return m_parentRyGUIelement!=null;
    }
  }

  public bool HasChildren
  {
    get
    {
      return m_childRyGUIelements.Count>0;
    }
  }

  public List< RyGUIelement > ChildRyGUIelements
  {
    get
    {
      return m_childRyGUIelements;
    }
  }


  public int HierarchyLevel
  {
    get
    {
      return m_hierarchyLevel;
    }
  }

  public int RyGUIdepth
  {
    // Returning early on an equal value avoids a needless re-sort; every real change triggers a
    // full sort in the manager, so the recursive depth methods sort once per element they change.
    set
    {
      if (value == m_GUIdepth)
        return;
      m_GUIdepth=value;
      //update the depth locked list in the manager
      MonoSingleton<RyGUImanager>.Instance.SortRyGUIelementsByDepth();
    }
    get
    {
      return m_GUIdepth;
    }
  }

  //Size and Position Para
  public virtual Rect DisplayRect
  {
    // Here the rectangle is the source of truth: the offset is derived back from its new position,
    // then the children are realigned. FullWidth and FullHeight are not reapplied on this path.
    set
    {
      if ( m_displayRect == value)
        return;
      m_displayRect = value;
      UpdateOffset();
      UpdateChildPositions();
    }
    get
    {
      return m_displayRect;
    }
  }

  /*
   * offset within the current parent or the full screen if there is no parent
   * If this is changed the screen position is updated automatically
   */
  public virtual Vector2 Offset
  {
    // The opposite direction to DisplayRect: the rectangle is rebuilt from the new offset, and the
    // children follow.
    set
    {
      if ( m_offset == value)
        return;
      m_offset = value;
      UpdateScreenPosition();
    }
    get
    {
      return m_offset;
    }
  }

  public EnAlignment Alignment
  {
    // Each case goes through the two alignment setters, and each of those repositions the element
    // on its own when its value actually changes.
    set
    {
      switch ( value)
      {
        case EnAlignment.TopLeft:
          AlignmentVertical = EnAlignmentVertical.TOP;
          AlignmentHorizontal = EnAlignmentHorizontal.LEFT;
          break;
        case EnAlignment.TopCenter:
          AlignmentVertical = EnAlignmentVertical.TOP;
          AlignmentHorizontal = EnAlignmentHorizontal.CENTER;
          break;
        case EnAlignment.TopRight:
          AlignmentVertical = EnAlignmentVertical.TOP;
          AlignmentHorizontal = EnAlignmentHorizontal.RIGHT;
          break;
        case EnAlignment.MiddleLeft:
          AlignmentVertical = EnAlignmentVertical.CENTER;
          AlignmentHorizontal = EnAlignmentHorizontal.LEFT;
          break;
        case EnAlignment.MiddleCenter:
          AlignmentVertical = EnAlignmentVertical.CENTER;
          AlignmentHorizontal = EnAlignmentHorizontal.CENTER;
          break;
        case EnAlignment.MiddleRight:
          AlignmentVertical = EnAlignmentVertical.CENTER;
          AlignmentHorizontal = EnAlignmentHorizontal.RIGHT;
          break;
        case EnAlignment.BottomLeft:
          AlignmentVertical = EnAlignmentVertical.BOTTOM;
          AlignmentHorizontal = EnAlignmentHorizontal.LEFT;
          break;
        case EnAlignment.BottomCenter:
          AlignmentVertical = EnAlignmentVertical.BOTTOM;
          AlignmentHorizontal = EnAlignmentHorizontal.CENTER;
          break;
        case EnAlignment.BottomRight:
          AlignmentVertical = EnAlignmentVertical.BOTTOM;
          AlignmentHorizontal = EnAlignmentHorizontal.RIGHT;
          break;
      }
    }
    // Combines the two axes into one of nine values; the trailing MiddleCenter is returned only
    // for axis values outside the declared enum members.
    get
    {
      if ( AlignmentVertical == EnAlignmentVertical.TOP)
      {
        if ( AlignmentHorizontal == EnAlignmentHorizontal.LEFT)
          return EnAlignment.TopLeft;
        else if ( AlignmentHorizontal == EnAlignmentHorizontal.CENTER)
          return EnAlignment.TopCenter;
        else if ( AlignmentHorizontal == EnAlignmentHorizontal.RIGHT)
          return EnAlignment.TopRight;
      }
      if ( AlignmentVertical == EnAlignmentVertical.CENTER)
      {
        if ( AlignmentHorizontal == EnAlignmentHorizontal.LEFT)
          return EnAlignment.MiddleLeft;
        else if ( AlignmentHorizontal == EnAlignmentHorizontal.CENTER)
          return EnAlignment.MiddleCenter;
        else if ( AlignmentHorizontal == EnAlignmentHorizontal.RIGHT)
          return EnAlignment.MiddleRight;
      }
      if ( AlignmentVertical == EnAlignmentVertical.BOTTOM)
      {
        if ( AlignmentHorizontal == EnAlignmentHorizontal.LEFT)
          return EnAlignment.BottomLeft;
        else if ( AlignmentHorizontal == EnAlignmentHorizontal.CENTER)
          return EnAlignment.BottomCenter;
        else if ( AlignmentHorizontal == EnAlignmentHorizontal.RIGHT)
          return EnAlignment.BottomRight;
      }
      return EnAlignment.MiddleCenter;
    }
  }


  /*
   * If this is changed the screen position is updated automatically
   */
  public virtual EnAlignmentHorizontal AlignmentHorizontal
  {
    set
    {
      if ( m_alignmentHorizontal == value)
        return;
      m_alignmentHorizontal=value;
      UpdateScreenPosition();
    }
    get
    {
      return m_alignmentHorizontal;
    }
  }


  /*
   * If this is changed the screen position is updated automatically
   */
  public virtual EnAlignmentVertical AlignmentVertical
  {
    set
    {
      if ( m_alignmentVertical == value)
        return;
      m_alignmentVertical=value;
      UpdateScreenPosition();
    }
    get
    {
      return m_alignmentVertical;
    }
  }

  public virtual Vector2 Size
  {
    // Keeps the stored x and y, but UpdateScreenPosition then recomputes them from offset and
    // alignment. A CENTER-aligned element that grows from 100 to 200 wide moves its x left by 50,
    // so its center stays in place.
    set
    {
      if ( Mathf.Approximately( m_displayRect.width, value.x) && Mathf.Approximately( m_displayRect.height, value.y))
        return;
      m_displayRect.width = value.x;
      m_displayRect.height = value.y;
      UpdateScreenPosition();
    }
    get
    {
      return new Vector2( m_displayRect.width, m_displayRect.height);
    }
  }


  public virtual float Width
  {
    set
    {
      if (Mathf.Approximately( m_displayRect.width, value))
        return;
      m_displayRect.width = value;
      UpdateScreenPosition();
    }
    get
    {
      return m_displayRect.width;
    }

  }

  public virtual bool FullWidth
  {
    set
    {
      if (m_FullWidth == value)
        return;
      m_FullWidth = value;
      UpdateScreenPosition();
    }
    get
    {
      return m_FullWidth;
    }
  }


  public virtual float FullWidthAdjustment
  {
    set
    {
      // Compared exactly rather than with Mathf.Approximately, so any change at all triggers a
      // reposition.
      if (m_FullWidthAdjustment == value)
        return;
      m_FullWidthAdjustment = value;
      UpdateScreenPosition();
    }
    get
    {
      return m_FullWidthAdjustment;
    }
  }

  public virtual float Height
  {
    set
    {
      if (Mathf.Approximately( m_displayRect.height, value))
        return;
      m_displayRect.height = value;
      UpdateScreenPosition();
    }
    get
    {
      return m_displayRect.height;
    }

  }

  public virtual bool FullHeight
  {
    set
    {
      if (m_FullHeight == value)
        return;
      m_FullHeight = value;
      UpdateScreenPosition();
    }
    get
    {
      return m_FullHeight;
    }
  }

  public virtual float FullHeightAdjustment
  {
    set
    {
      if (m_FullHeightAdjustment == value)
        return;
      m_FullHeightAdjustment = value;
      UpdateScreenPosition();
    }
    get
    {
      return m_FullHeightAdjustment;
    }
  }

  public virtual Vector2 Position
  {
    set
    {
      // Moves the rectangle and derives the matching offset, so later size or alignment changes
      // keep the element at this spot.
      if ( Mathf.Approximately( m_displayRect.x, value.x) && Mathf.Approximately( m_displayRect.y, value.y))
        return;
      m_displayRect.x = value.x;
      m_displayRect.y = value.y;
      UpdateOffset();
      UpdateChildPositions();
    }
    get
    {
      return new Vector2( m_displayRect.x, m_displayRect.y);
    }
  }

  public virtual Vector2 Center
  {
    set
    {
      // Rect.center moves x and y so the rectangle is centered on the value while its size stays
      // the same.
      if ( m_displayRect.center == value)
        return;
      m_displayRect.center = value;
      UpdateOffset();
      UpdateChildPositions();
    }
    get
    {
      return m_displayRect.center;
    }
  }

  public virtual float X
  {
    set
    {
      if (Mathf.Approximately( m_displayRect.x, value))
        return;
      m_displayRect.x = value;
      UpdateOffset();
      UpdateChildPositions();
    }
    get
    {
      return m_displayRect.x;
    }

  }

  public virtual float Y
  {
    set
    {
      if (Mathf.Approximately( m_displayRect.y, value))
        return;
      m_displayRect.y = value;
      UpdateOffset();
      UpdateChildPositions();
    }
    get
    {
      return m_displayRect.y;
    }

  }

  //for easier use
  public Event e
  {
    // The current GUI event as held by the manager, used for mouse hit tests.
    get
    {
      return MonoSingleton<RyGUImanager>.Instance.e;
    }
  }

  public virtual bool IsControl
  {
    // Subclasses that act as interactive controls override this to return true.
    get
    {
      return false;
    }
  }

  public virtual bool MouseOver
  {
    get
    {
      return m_MouseOver;
    }
  }

  public virtual bool Focusable
  {
    // Keeps the rule that an element which blocks focus must itself be focusable: making it
    // unfocusable also clears BlocksFocus.
    set
    {
      m_Focusable = value;
      if ( !value)
        m_BlocksFocus =false;
    }
    get
    {
      return m_Focusable;
    }
  }

  public virtual bool BlocksFocus
  {
    set
    {
      // Setting this to true also forces Focusable on, which is the other half of the rule kept in
      // the Focusable setter.
      m_BlocksFocus = value;
      if ( value) //no need to store this right now, as setting blocks focus to false has no effect 
        m_Focusable = true;
    }
    get
    {
      return m_BlocksFocus;
    }
  }

  public virtual bool Blocked
  {
    set
    {
      m_Blocked = value;
    }
    get
    {
      return m_Blocked;
    }
  }


  //yes this can be written shorter, but for bvetter reading we use these
  public virtual object UserData
  {
    set
    {
      m_UserData = value;
    }
    get
    {
      return m_UserData;
    }
  }

  public void Awake()
  {
    // With useGUILayout off, Unity skips the GUILayout layout pass for this behaviour, because
    // positions are computed by the element itself.
    useGUILayout = false; //stop unity itself from rendering GUI , we do this here!
    m_ID=GetHashCode();

    // Runs after m_ID is set, so subclass initialization can rely on ID.
    OnAwake();
  }


  public virtual void OnAwake()
  {
  }

  public virtual void Start()
  {
  }

  public virtual void Update()
  {
  }

  public virtual GUISkin Skin{
    set {m_Skin = value;}
    // Falls back to the manager's skin when this element has none of its own.
    get {return m_Skin!=null?m_Skin:MonoSingleton<RyGUImanager>.Instance.m_Skin;}
  }

  // main initialization

  public virtual void Initialize()
  {
    // Subclasses override LoadDefaultResources to fetch what they need; the base does nothing
    // here.
    LoadDefaultResources();
  }

  public virtual void LoadDefaultResources()
  {
  }

  public void ExecGUIdraw()
  {
    // Hidden elements skip both steps, so their MouseOver keeps whatever value it last had. For
    // visible elements the base step runs first, so DrawGUI sees the fresh mouse-over state and
    // skin.
    if (!m_Visible)
      return;

    _DrawGUIBase();
    DrawGUI();
  }

  protected virtual void _DrawGUIBase()
  {
    m_MouseOver = !m_Blocked &&MouseOverElement();

    // GUI.skin is assigned only when this element has its own skin; otherwise the global GUI.skin
    // is left untouched.
    if ( m_Skin != null)
      GUI.skin = m_Skin;
  }


  public virtual void DrawGUI()
  {
  }

  protected virtual bool MouseOverElement()
  {
    // Point-in-rectangle test of the event's mouse position against the absolute display
    // rectangle.
    return m_displayRect.Contains( e.mousePosition);
  }

  //should be re-executed each time the offset, size or alignment is changed
  public virtual void UpdateScreenPosition()
  {
    // Size comes before alignment because the align methods use Width and Height. With a parent
    // 400 wide, Offset.x 20 and adjustment -10, a full-width element becomes 400 - 20 - 10 = 370
    // wide.
    if (m_parentRyGUIelement!=null)
    {
      if (FullWidth)
      {
        m_displayRect.width = m_parentRyGUIelement.DisplayRect.width - Offset.x + FullWidthAdjustment;
      }

      if (FullHeight)
      {
        m_displayRect.height = m_parentRyGUIelement.DisplayRect.height - Offset.y + FullHeightAdjustment;
      }

      // Requires a parent, which this branch guarantees; AlignToParent dereferences
      // ParentRyGUIelement without checking it.
      AlignToParent();
    }
    else
    {
      if ( FullWidth)
      {
        // Screen width in GUI units minus the offset plus the adjustment and 0.5. With
        // ScreenSize.x 1920, GUIscaleFactor 2, offset 0 and adjustment 0, the width is 960.5.
        m_displayRect.width = MonoSingleton<RyGUImanager>.Instance.ScreenSize.x / MonoSingleton<RyGUImanager>.Instance.GUIscaleFactor - Offset.x + FullWidthAdjustment + 0.5f;
      }

      if ( FullHeight)
      {
        m_displayRect.height = MonoSingleton<RyGUImanager>.Instance.ScreenSize.y / MonoSingleton<RyGUImanager>.Instance.GUIscaleFactor - Offset.y + FullHeightAdjustment + 0.5f;
      }

      AlignToScreen();
    }
    // Runs last, so children align against this element's final rectangle; each child does the
    // same, so the whole subtree is updated.
    UpdateChildPositions();
  }


  //used to tell the children to update their screen position
  public virtual void UpdateChildPositions()
  {
    // A null list is replaced by an empty one. Null entries are removed, and i-- steps back so the
    // entry that slides into the freed slot is not skipped.
    if ( m_childRyGUIelements!=null)
    {
      for (int i = 0; i<m_childRyGUIelements.Count; i++)
      {
        if ( m_childRyGUIelements[i]!=null)
        {
          m_childRyGUIelements[i].UpdateScreenPosition();
        }
        else
          m_childRyGUIelements.RemoveAt( i--);
      }
    }
    else
    {
      m_childRyGUIelements = new List<RyGUIelement>();
    }

  }
  /// <summary>
  /// Inverse of AlignToParent and AlignToScreen: it derives the offset that would put the element
  /// where its rectangle now is. For a parent at X 100 and 400 wide, a RIGHT child 50 wide at X 420
  /// gets offset 100 + 400 - 50 - 420 = 30, and AlignToParent maps 30 back to 420.
  /// </summary>
  protected void UpdateOffset()
  {
    if ( m_parentRyGUIelement==null)
    {
      switch ( AlignmentHorizontal)
      {
        case EnAlignmentHorizontal.LEFT:
          m_offset.x=X;
          break;
        case EnAlignmentHorizontal.CENTER:
          // For CENTER the offset is the distance from the screen center to the element's center,
          // in GUI units.
          m_offset.x = X - MonoSingleton<RyGUImanager>.Instance.ScreenSize.x / MonoSingleton<RyGUImanager>.Instance.GUIscaleFactor / 2 + Width / 2f;
          break;
        case EnAlignmentHorizontal.RIGHT:
          m_offset.x = MonoSingleton<RyGUImanager>.Instance.ScreenSize.x / MonoSingleton<RyGUImanager>.Instance.GUIscaleFactor - Width - X;
          break;
      }
      switch ( AlignmentVertical)
      {
        case EnAlignmentVertical.TOP:
          m_offset.y=Y;
          break;
        case EnAlignmentVertical.CENTER:
          m_offset.y = Y - MonoSingleton<RyGUImanager>.Instance.ScreenSize.y / MonoSingleton<RyGUImanager>.Instance.GUIscaleFactor / 2 + Height / 2;
          break;
        case EnAlignmentVertical.BOTTOM:
          m_offset.y = MonoSingleton<RyGUImanager>.Instance.ScreenSize.y / MonoSingleton<RyGUImanager>.Instance.GUIscaleFactor - Height - Y;
          break;
      }
    }
    else
    {
      switch ( AlignmentHorizontal)
      {
        case EnAlignmentHorizontal.LEFT:
          m_offset.x = X - ParentRyGUIelement.X;
          break;
        case EnAlignmentHorizontal.CENTER:
          m_offset.x = X + Width / 2 - ParentRyGUIelement.X - ParentRyGUIelement.Width / 2;
          break;
        case EnAlignmentHorizontal.RIGHT:
          m_offset.x = ParentRyGUIelement.X + ParentRyGUIelement.Width - Width - X;
          break;
      }
      switch ( AlignmentVertical)
      {
        case EnAlignmentVertical.TOP:
          m_offset.y=Y - ParentRyGUIelement.Y;
          break;
        case EnAlignmentVertical.CENTER:
          m_offset.y = Y + Height / 2 - ParentRyGUIelement.Y - ParentRyGUIelement.Height / 2;
          break;
        case EnAlignmentVertical.BOTTOM:
          m_offset.y = ParentRyGUIelement.Y + ParentRyGUIelement.Height - Height - Y;
          break;
      }
    }
  }

  /// <summary>
  /// Places the rectangle from the offset against the whole screen in GUI units. For CENTER, with a
  /// screen 960 units wide, width 100 and offset 10, x = 480 - 50 + 10 + 0.5 = 440.5.
  /// </summary>
  public virtual void AlignToScreen()
  {
    switch ( AlignmentHorizontal)
    {
      case EnAlignmentHorizontal.LEFT:
        m_displayRect.x = Offset.x;
        break;
      case EnAlignmentHorizontal.CENTER:
        m_displayRect.x = MonoSingleton<RyGUImanager>.Instance.ScreenSize.x / MonoSingleton<RyGUImanager>.Instance.GUIscaleFactor / 2 - Width / 2 + Offset.x + 0.5f;
        break;
      case EnAlignmentHorizontal.RIGHT:
        m_displayRect.x = MonoSingleton<RyGUImanager>.Instance.ScreenSize.x / MonoSingleton<RyGUImanager>.Instance.GUIscaleFactor - Offset.x - Width + 0.5f;
        break;
    }
    switch ( AlignmentVertical)
    {
      case EnAlignmentVertical.TOP:
        m_displayRect.y = Offset.y;
        break;
      case EnAlignmentVertical.CENTER:
        m_displayRect.y = MonoSingleton<RyGUImanager>.Instance.ScreenSize.y / MonoSingleton<RyGUImanager>.Instance.GUIscaleFactor / 2 - Height / 2 + Offset.y + 0.5f;
        break;
      case EnAlignmentVertical.BOTTOM:
        m_displayRect.y = MonoSingleton<RyGUImanager>.Instance.ScreenSize.y / MonoSingleton<RyGUImanager>.Instance.GUIscaleFactor - Offset.y - Height + 0.5f;
        break;
    }
  }


  /// <summary>
  /// Places the rectangle from the offset against the parent's rectangle. For CENTER with FullWidth
  /// only half the offset is added: parent at X 0 and 400 wide with offset 20 gives width 380 and x
  /// = 200 - 190 + 10 = 20, so the element ends at the parent's right edge.
  /// </summary>
  public virtual void AlignToParent()
  {
    switch ( AlignmentHorizontal)
    {
      case EnAlignmentHorizontal.LEFT:
        m_displayRect.x = ParentRyGUIelement.X + Offset.x;
        break;
      case EnAlignmentHorizontal.CENTER:
        if (FullWidth)
          m_displayRect.x = ParentRyGUIelement.X + ParentRyGUIelement.Width / 2 - Width / 2 + Offset.x / 2;
        else
          m_displayRect.x = ParentRyGUIelement.X + ParentRyGUIelement.Width / 2 - Width / 2 + Offset.x;
        break;
      case EnAlignmentHorizontal.RIGHT:
        m_displayRect.x = ParentRyGUIelement.X + ParentRyGUIelement.Width - Offset.x - Width;
        break;
    }
    switch ( AlignmentVertical)
    {
      case EnAlignmentVertical.TOP:
        m_displayRect.y = ParentRyGUIelement.Y + Offset.y;
        break;
      case EnAlignmentVertical.CENTER:
        if (FullHeight)
          m_displayRect.y = ParentRyGUIelement.Y + ParentRyGUIelement.Height / 2 - Height / 2 + Offset.y / 2;
        else
          m_displayRect.y = ParentRyGUIelement.Y + ParentRyGUIelement.Height / 2 - Height / 2 + Offset.y;
        break;
      case EnAlignmentVertical.BOTTOM:
        m_displayRect.y = ParentRyGUIelement.Y + ParentRyGUIelement.Height - Offset.y - Height;
        break;
    }
  }
  /*
   * aligns this element to the other, usedcases are slider thumb, or left/right button on a scroller
   */
  public virtual void AlignToOther( RyGUIelement otherElement)
  {
    switch ( AlignmentHorizontal)
    {
      case EnAlignmentHorizontal.LEFT:
        m_displayRect.x = otherElement.X + Offset.x;
        break;
      case EnAlignmentHorizontal.CENTER:
        if (FullWidth)
          m_displayRect.x = otherElement.X + otherElement.Width / 2 - Width / 2 + Offset.x / 2;
        else
          m_displayRect.x = otherElement.X + otherElement.Width / 2 - Width / 2 + Offset.x;
        break;
      case EnAlignmentHorizontal.RIGHT:
        m_displayRect.x = otherElement.X + otherElement.Width - Offset.x - Width;
        break;
    }
    switch ( AlignmentVertical)
    {
      case EnAlignmentVertical.TOP:
        m_displayRect.y = otherElement.Y + Offset.y;
        break;
      case EnAlignmentVertical.CENTER:
        if (FullHeight)
          m_displayRect.y = otherElement.Y + otherElement.Height / 2 - Height / 2 + Offset.y / 2;
        else
          m_displayRect.y = otherElement.Y + otherElement.Height / 2 - Height / 2 + Offset.y;
        break;
      case EnAlignmentVertical.BOTTOM:
        m_displayRect.y = otherElement.Y + otherElement.Height - Offset.y - Height;
        break;
    }
  }

  //not sure if this is the most convenient way ...
  public virtual void OverwriteDisplayRect( Rect displayRect)
  {
    // Assigns the rectangle without deriving the offset or moving children, unlike the DisplayRect
    // setter, so a later UpdateScreenPosition places the element from the old offset again.
    m_displayRect = displayRect;
  }

  public virtual void Show()
  {
    Visible =true;
  }

  //overwrites the sticky feature
  public virtual void ForceShow()
  {
    // Clears the field before going through the Visible setter, which then raises Shown and
    // VisibilityChanged unless the element is sticky.
    m_Visible = false;
    Show();
  }

  public virtual void FullShow()
  {
    // Shows this element and every descendant through their Visible setters, so each of them
    // raises its own events.
    Visible = true;
    ShowChildrenRecursively();
  }

  public virtual void ShowChildren()
  {
    // Only direct children are shown; deeper descendants keep their current visibility.
    for ( int i=0; i< m_childRyGUIelements.Count; i++)
    {
      if ( m_childRyGUIelements[i]!=null)
      {
        m_childRyGUIelements[i].Visible = true;
      }
      else
        m_childRyGUIelements.RemoveAt( i--);
    }
  }

  public virtual void ShowChildrenRecursively()
  {
    for ( int i=0; i< m_childRyGUIelements.Count; i++)
    {
      if ( m_childRyGUIelements[i]!=null)
      {
        m_childRyGUIelements[i].Visible = true;
        m_childRyGUIelements[i].ShowChildrenRecursively();
      }
      else
        m_childRyGUIelements.RemoveAt( i--);
    }
  }

  public virtual void Hide()
  {
    Visible = false;
  }
  public virtual void FullHide()
  {
    // Sticky descendants stay visible, because their Visible setters refuse to hide.
    Visible = false;
    HideChildrenRecursively();
  }

  public virtual void HideChildren()
  {
    for ( int i=0; i< m_childRyGUIelements.Count; i++)
    {
      if ( m_childRyGUIelements[i]!=null)
      {
        m_childRyGUIelements[i].Visible = false;
      }
      else
        m_childRyGUIelements.RemoveAt( i--);
    }
  }

  public virtual void HideChildrenRecursively()
  {
    for ( int i=0; i< m_childRyGUIelements.Count; i++)
    {
      if ( m_childRyGUIelements[i]!=null)
      {
        m_childRyGUIelements[i].Visible = false;
        m_childRyGUIelements[i].HideChildrenRecursively();
      }
      else
        m_childRyGUIelements.RemoveAt( i--);
    }
  }

  /// <summary>
  /// true behaves like FullShow and false like FullHide, applying to this element and the whole
  /// subtree.
  /// </summary>
  public virtual void SetFullVisibility( bool visible)
  {
    if ( visible)
      FullShow();
    else
      FullHide();
  }


  /// <summary>
  /// Unlike SetFullVisibility, this element's own visibility is left unchanged.
  /// </summary>
  public virtual void SetChildrenVisibility( bool visible)
  {
    for ( int i=0; i< m_childRyGUIelements.Count; i++)
    {
      if ( m_childRyGUIelements[i]!=null)
      {
        m_childRyGUIelements[i].Visible = visible;
      }
      else
        m_childRyGUIelements.RemoveAt( i--);
    }
  }
  public virtual void SetChildrenVisibilityRecursively( bool visible)
  {
    for ( int i=0; i< m_childRyGUIelements.Count; i++)
    {
      if ( m_childRyGUIelements[i]!=null)
      {
        m_childRyGUIelements[i].Visible = visible;
        m_childRyGUIelements[i].SetChildrenVisibilityRecursively( visible);
      }
      else
        m_childRyGUIelements.RemoveAt( i--);
    }
  }

  public virtual void SetOpacityRecursively( float opacity)
  {
    // Every element in the subtree gets the same own opacity, so the effective value compounds
    // with depth: setting 0.5 on a three-level chain gives the leaf 0.5 × 0.5 × 0.5 = 0.125 in
    // OpacityInHierarchy.
    Opacity = opacity;
    for ( int i=0; i< m_childRyGUIelements.Count; i++)
    {
      m_childRyGUIelements[i].SetOpacityRecursively(opacity);
    }
  }

  public virtual void SetGUIdepthAboveParent()
  {
    // Root elements keep their depth; others are placed one above their parent.
    if ( m_parentRyGUIelement != null)
      RyGUIdepth = m_parentRyGUIelement.RyGUIdepth + 1;
  }

  public virtual void SetGUIdepthAboveParentRecursively()
  {
    // Top-down order matters: each child reads its parent's already updated depth. A root at depth
    // 5 leaves its child at 6 and its grandchild at 7.
    SetGUIdepthAboveParent();
    for ( int i=0; i< m_childRyGUIelements.Count; i++)
    {
      m_childRyGUIelements[i].SetGUIdepthAboveParentRecursively();
    }
  }

  public virtual void SetGUIdepthIncrementally( int depth)
  {
    // A relative shift, so negative values lower the depth; each call goes through the setter and
    // re-sorts the manager.
    RyGUIdepth += depth;
  }

  public virtual void SetGUIdepthIncrementallyRecursively(int depth)
  {
    RyGUIdepth += depth;
    for ( int i=0; i< m_childRyGUIelements.Count; i++)
    {
      m_childRyGUIelements[i].SetGUIdepthIncrementallyRecursively( depth);
    }
  }

  //enable

  public virtual void FullEnable()
  {
    // Enables this element and every descendant in turn.
    Enabled = true;
    EnableChildrenRecursively();
  }

  public virtual void EnableChildren()
  {
    for ( int i=0; i< m_childRyGUIelements.Count; i++)
    {
      if ( m_childRyGUIelements[i]!=null)
      {
        m_childRyGUIelements[i].Enabled = true;
      }
      else
        m_childRyGUIelements.RemoveAt( i--);
    }
  }

  public virtual void EnableChildrenRecursively()
  {
    for ( int i=0; i< m_childRyGUIelements.Count; i++)
    {
      if ( m_childRyGUIelements[i]!=null)
      {
        m_childRyGUIelements[i].Enabled = true;
        m_childRyGUIelements[i].EnableChildrenRecursively();
      }
      else
        m_childRyGUIelements.RemoveAt( i--);
    }
  }

  public virtual void FullDisable()
  {
    Enabled = false;
    DisableChildrenRecursively();
  }

  public virtual void DisableChildren()
  {
    for ( int i=0; i< m_childRyGUIelements.Count; i++)
    {
      if ( m_childRyGUIelements[i]!=null)
      {
        m_childRyGUIelements[i].Enabled = false;
      }
      else
        m_childRyGUIelements.RemoveAt( i--);
    }
  }

  public virtual void DisableChildrenRecursively()
  {
    for ( int i=0; i< m_childRyGUIelements.Count; i++)
    {
      if ( m_childRyGUIelements[i]!=null)
      {
        m_childRyGUIelements[i].Enabled = false;
        m_childRyGUIelements[i].DisableChildrenRecursively();
      }
      else
        m_childRyGUIelements.RemoveAt( i--);
    }
  }

  public virtual void SetEnableState( bool enabled)
  {
    if ( enabled)
      FullEnable();
    else
      FullDisable();
  }



  // Hierarchy handling functions
  public virtual void UpdateHierarchyLevel()
  {
    // Counts how many parent links lead up to the root: a root gets 0 and its child gets 1.
    m_hierarchyLevel=0;
    RyGUIelement tElement=this;

    while ( tElement.ParentRyGUIelement!=null)
    {
      tElement=tElement.ParentRyGUIelement;
      m_hierarchyLevel++;
    }
  }
  public virtual void UpdateHierarchyLevelRecursively()
  {
    // Each element recounts its own ancestors independently, so the order of self and children
    // does not affect the result.
    UpdateHierarchyLevel();
    for ( int i=0; i< m_childRyGUIelements.Count; i++)
    {
      m_childRyGUIelements[i].UpdateHierarchyLevelRecursively();
    }
  }

  public virtual void SetParentRyGUIelement( RyGUIelement parent)
  {
    // Ignores making an element its own parent and reassigning the current parent.
    if ( parent == this || parent == m_parentRyGUIelement)
      return;

    if ( m_parentRyGUIelement!=null)
    {
      m_parentRyGUIelement.RemoveChildRyGUIelement(this);
    }
    // The field is set before AddChildRyGUIelement, so that method sees this parent already in
    // place and does not call back into this method. Passing null detaches the element, which then
    // aligns to the screen.
    m_parentRyGUIelement=parent;
    if ( m_parentRyGUIelement!=null)
    {
      m_parentRyGUIelement.AddChildRyGUIelement( this);
    }
    UpdateHierarchyLevelRecursively();
    UpdateScreenPosition();
  }

  public virtual bool SetParentFromTransform()
  {
    if ( gameObject.transform.parent == null)
      return false;
    // Only the direct transform parent is checked; an element component further up the transform
    // chain is not searched for.
    RyGUIelement newParent = gameObject.transform.parent.GetComponent<RyGUIelement>();
    if ( newParent == null)
      return false;
    
    SetParentRyGUIelement(newParent);
    return true;
  }

  public virtual bool SetTransformFromParent()
  {
    if ( !HasParent)
      return false;
 
    // Mirrors the element tree onto the Unity transform hierarchy; the reverse direction is
    // SetParentFromTransform.
    gameObject.transform.parent = ParentRyGUIelement.transform;
    return true;
  }

  public virtual void AddChildRyGUIelement(RyGUIelement child)
  {
    // The Contains check prevents duplicate entries and also stops the nested add that happens
    // when SetParentRyGUIelement calls back here.
    if ( !m_childRyGUIelements.Contains( child))
    {
      m_childRyGUIelements.Add( child);
      // Moving a child that still belongs to another parent goes through SetParentRyGUIelement,
      // which removes it from the old parent's list first.
      if ( child.ParentRyGUIelement!=this)
        child.SetParentRyGUIelement(this);
      UpdateHierarchyLevel();
      // Repositions this element and then, through UpdateChildPositions, the new child against it.
      UpdateScreenPosition();
    }
  }

  public virtual void RemoveChildRyGUIelement(RyGUIelement child)
  {
    // Only the list entry is removed; the child's own parent reference is left as it is.
    if ( m_childRyGUIelements.Contains(child))
      m_childRyGUIelements.Remove( child);
  }

  public virtual void SignOnParentRyGUIelement()
  {
    if ( m_parentRyGUIelement!=null)
    {
      // Registers this element in its parent's child list when only the parent reference is set,
      // as happens with serialized parent fields.
      m_parentRyGUIelement.AddChildRyGUIelement( this);
    }
  }

  public virtual bool IsChildOf( RyGUIelement parent)
  {
    if ( parent == null)
      return false;
    // Checks only the direct parent; use IsDescendantOf for any ancestor.
    if ( m_parentRyGUIelement == parent)
      return true;
    else
      return false;
  }

  //works like IsChildOf( parent), but recursivly goes up in the hierarchy
  public virtual bool IsDescendantOf( RyGUIelement ancestor)
  {
    if ( ancestor == null)
      return false;
    RyGUIelement tElement=this;
    // Starts from the parent, so an element is never reported as its own descendant.
    while ( tElement.m_parentRyGUIelement!=null)
    {
      tElement = tElement.m_parentRyGUIelement;
      if (tElement ==ancestor)
        return true;
    }
    return false;
  }

  // retunrs the element that has no parrent within the line of this element
  public virtual RyGUIelement GetRootElement()
  {
    RyGUIelement tElement = this;

    tElement = this; 

    // Follows parent links to the top; an element with no parent returns itself.
    while ( tElement.m_parentRyGUIelement!=null)
      tElement = tElement.m_parentRyGUIelement;

    return tElement;
  }


  public void SetDrawDescreteRecursively( bool drawDescrete)
  {
    // Writes the field directly rather than going through the virtual DrawDiscrete setter, so
    // subclass overrides of that setter are not called.
    m_DrawDiscrete = drawDescrete;

    foreach( RyGUIelement element in m_childRyGUIelements)
      element.SetDrawDescreteRecursively( drawDescrete);
  }

  public virtual void Reset()
  {
    // Unity also calls a MonoBehaviour's Reset from the editor when the component is reset.
    m_MouseOver = false;
  }

  /// <summary>
  /// Chooses which parent or screen edge the horizontal offset is measured from; RIGHT measures
  /// leftward from the right edge.
  /// </summary>
  public enum EnAlignmentHorizontal
  {
    //read 1: these are the when nesting new element within their respective parents
    LEFT, 
    CENTER, 
    RIGHT
  }
  /// <summary>
  /// Same idea as the horizontal alignment for the vertical axis; BOTTOM measures upward from the
  /// bottom edge.
  /// </summary>
  public enum EnAlignmentVertical
  {
    //read 1: explaination see above
    TOP, 
    CENTER, 
    BOTTOM
  }
  /// <summary>
  /// Nine combined alignments, split into the two axis alignments by the Alignment property.
  /// </summary>
  public enum EnAlignment
  {
    TopLeft, 
    TopCenter, 
    TopRight, 
    MiddleLeft, 
    MiddleCenter, 
    MiddleRight, 
    BottomLeft, 
    BottomCenter, 
    BottomRight
  }


}
