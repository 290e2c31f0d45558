/*
 * Checks RyGUIelement's parent and root links and how moving, hiding or disabling a parent reaches
 * a live child past a destroyed one. It also checks that a centred root keeps its place on a
 * screen-size layout update, and that ScrollToElement moves RyGUIscrollView's scroll position
 * along y when elements are stacked and along x with a single row.
 */
using Tests.Helpers;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>RyGUIelement's hierarchy and layout, and RyGUIscrollView's scrolling, built as in GuiFrameworkTests.</summary>
	public class GuiElementTests : GuiTest
	{
		/// <summary>
		/// Makes the protected ScrollToElement callable from the test.
		/// </summary>
		class ProbeScrollView : RyGUIscrollView
		{
			public void ScrollTo(RyGUIscrollViewElement element) { ScrollToElement(element); }
		}

		/// <summary>A parent whose first child's object was destroyed and whose second child lives, placed 10, 10 inside it.</summary>
		static RyGUIstyledElement ParentWithDestroyedChild(out RyGUIstyledElement live)
		{
			RyGUIstyledElement parent = Make<RyGUIstyledElement>(0, 300, 200, 100);
			RyGUIstyledElement destroyed = Make<RyGUIstyledElement>(0, 300, 20, 20, parent);
			live = Make<RyGUIstyledElement>(10, 310, 20, 20, parent);
			// The parent's first child is now a dead object, so the walks over children below must
			// skip it and still reach the live one.
			Object.Destroy(destroyed.gameObject);
			return parent;
		}

		[Fact]
		public void HierarchyKeepsItsLinksAndReachesEveryLiveChild()
		{
			RyGUIstyledElement root = Make<RyGUIstyledElement>(0, 300, 200, 100);
			RyGUIstyledElement child = Make<RyGUIstyledElement>(10, 310, 50, 50, root);
			RyGUIstyledElement grandChild = Make<RyGUIstyledElement>(20, 320, 10, 10, child);
			Assert.Same(root, grandChild.GetRootElement());
			Assert.Same(child, grandChild.ParentRyGUIelement);
			// The root was created without a parent, and for it this call is expected to return
			// false.
			Assert.False(root.SetParentFromTransform());

			RyGUIstyledElement live;
			// Moving the parent from x 0 to 40 carries the live child from 10 to 50, keeping its
			// offset of 10.
			ParentWithDestroyedChild(out live).X = 40;
			Assert.Equal(50f, live.X);
			ParentWithDestroyedChild(out live).HideChildrenRecursively();
			Assert.False(live.Visible);
			ParentWithDestroyedChild(out live).DisableChildren();
			Assert.False(live.Enabled);
		}

		[Fact]
		public void CentredRootElementStaysWhereItWasPlacedOnALayoutUpdate()
		{
			RyGUIstyledElement e = Make<RyGUIstyledElement>(0, 0, 50, 40);
			e.Alignment = RyGUIelement.EnAlignment.MiddleCenter;
			e.Position = new Vector2(100, 200);
			// The ranges allow up to half a pixel above the placed position after the layout is
			// redone.
			RyGUImanager.Instance.UpdateScreenSize(true);
			Assert.InRange(e.X, 100f, 100.5f);
			Assert.InRange(e.Y, 200f, 200.5f);
		}

		[Fact]
		public void ScrollToElementBringsAnElementBelowOrRightIntoView()
		{
			ProbeScrollView view = Make<ProbeScrollView>(0, 300, 100, 100);
			for (int i = 0; i < 10; i++)
				view.CreateElement("E" + i);
			view.ScrollTo(view.Elements[8]);
			Assert.Equal(new Vector2(0, 188), view.ScrollPosition);

			view.Arrangement = RyGUIscrollView.EnArrangement.horizontally;
			// With one row the elements run horizontally, so the same element now needs a
			// horizontal scroll of 188 instead of a vertical one.
			view.SetRowCount(1);
			view.ScrollPosition = Vector2.zero;
			view.ScrollTo(view.Elements[8]);
			Assert.Equal(new Vector2(188, 0), view.ScrollPosition);
		}
	}
}
