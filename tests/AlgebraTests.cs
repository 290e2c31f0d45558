/*
 * Checks the geometry helpers on cubes, rays, lines and quads whose answers can be worked out by
 * hand. It covers box corners and containment, five box-overlap routines that must agree, and the
 * Ice routine on pairs that the second box's face axes decide. It also covers ray entry distances,
 * 2D line, segment and quad tests, and two small helpers for cropping and per-frame decay.
 */
using System.Linq;
using Algebra;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class AlgebraTests
	{
		/// <summary>
		/// Turns the three world axes by rot to give the box's local axes. The containment cases
		/// below only hold if Vector3.one is the half-length, so each cube spans 2 units per side.
		/// </summary>
		static Box Cube(Vector3 center, Quaternion rot)
		{
			Box b = new Box(center, Vector3.one);
			b.Axis(0, rot * Vector3.right);
			b.Axis(1, rot * Vector3.up);
			b.Axis(2, rot * Vector3.forward);
			return b;
		}

		[Fact]
		public void BoxFromBoundsHasItsCornersAndHoldsPointsInsideItsFaces()
		{
			// As the top-view capture uses it: the eight corners of the scene bounds.
			Bounds bnd = new Bounds(new Vector3(1, 2, 3), new Vector3(2, 4, 6));
			Box box = new Box(bnd);
			// Vertex takes an index 0..7. Assert.Single on each expected corner shows the eight
			// indices give eight distinct corners, one for each min/max combination.
			Vector3[] corners = Enumerable.Range(0, 8).Select(box.Vertex).ToArray();
			foreach (float x in new[] { 0f, 2f })
				foreach (float y in new[] { 0f, 4f })
					foreach (float z in new[] { 0f, 6f })
						Assert.Single(corners, c => c == new Vector3(x, y, z));
			Assert.Equal(bnd.center, box.Center);

			Assert.True(box.IsPointInBox(new Vector3(1.9f, 3.9f, 5.9f)));
			// A point exactly on the x = 2 face counts as outside, so containment is strict at the
			// faces.
			Assert.False(box.IsPointInBox(new Vector3(2f, 2f, 3f)));
			Box turned = Cube(Vector3.zero, Quaternion.Euler(0, 45, 0));
			// Turned 45° about y, the cube's corner reaches √2 ≈ 1.414 along x, so 1.3 is inside.
			// The point (0.8, 0, 0.8) projects to 0.8·√2 ≈ 1.13 on a turned axis, which is past
			// the half-length 1.
			Assert.True(turned.IsPointInBox(new Vector3(1.3f, 0, 0)));
			Assert.False(turned.IsPointInBox(new Vector3(0.8f, 0, 0.8f)));
		}

		// The second cube, turned by the Euler angles, against the unit cube at the origin.
		[Theory]
		[InlineData(4f, 0f, 0f, 0f, 0f, 0f, false)]        // bounding spheres apart
		[InlineData(2.5f, 0f, 0f, 0f, 0f, 0f, false)]      // a face axis separates
		[InlineData(0f, 1.5f, 2.5f, 0f, 45f, 45f, false)]  // only an edge-edge axis separates
		[InlineData(1.9f, 1.9f, 0f, 0f, 0f, 0f, true)]     // corners overlap, centres 2.7 apart
		[InlineData(2.3f, 0f, 0f, 0f, 45f, 0f, true)]      // a turned edge reaches in
		[InlineData(2.3f, 0f, 0f, 0f, 0f, 45f, true)]      // a corner turned about z reaches in
		public void BoxAgainstBoxFindsTheSeparatingAxis(float x, float y, float z, float rx, float ry, float rz, bool overlap)
		{
			Box a = Cube(Vector3.zero, Quaternion.identity);
			Box b = Cube(new Vector3(x, y, z), Quaternion.Euler(rx, ry, rz));
			// All five routines must agree. At x = 4 the bounding spheres of radius √3 ≈ 1.73 sum
			// to 3.46, less than 4. At 2.5 the spheres still meet, so only the x face axis (1 + 1
			// = 2 < 2.5) separates.
			Assert.Equal(overlap, Intersection.Box_vs_Box(a, b));
			Assert.Equal(overlap, Intersection.Box_vs_Box_Dbl(a, b));
			Assert.Equal(overlap, Intersection.Box_vs_Box_Book(a, b));
			Assert.Equal(overlap, Intersection.Box_vs_Box_Old(a, b));
			Assert.Equal(overlap, Intersection.TestIntersection(a, b));
		}

		[Fact]
		public void BoxesTurnedByRightAnglesStillOverlap()
		{
			// The turns leave rounding noise in the axes, so their edges are parallel only nearly.
			Box a = Cube(Vector3.zero, Quaternion.identity);
			// The face extents overlap by 0.5 on y and 1 on z, so no nearly parallel edge pair may
			// count as separating. Only the Book and Dbl routines are held to this.
			Box b = Cube(new Vector3(0, 1.5f, 1), Quaternion.Euler(90, 90, 180));
			Assert.True(Intersection.Box_vs_Box_Book(a, b));
			Assert.True(Intersection.Box_vs_Box_Dbl(a, b));
		}

		// Box_vs_Box_Ice moves the first box into the second box's frame and tests that box's face
		// axes, which decide each of these pairs.
		[Theory]
		[InlineData(2f, 0f, 0f, 0f, 0f, 0f, 0f, true)]       // coincident, the first larger
		[InlineData(1f, 5f, 0f, 5f, 1f, 0f, 0f, true)]       // both away from the origin
		[InlineData(1f, 5f, 0f, 8f, 0f, 0f, 0f, false)]
		[InlineData(1f, 0f, 30f, 0f, 0f, 2.2f, 90f, true)]   // turned about different axes
		[InlineData(1f, 0f, 30f, 0f, 2.5f, 0f, 45f, false)]
		public void IceBoxTestInTheSecondBoxsFrame(float half, float ax, float arx, float bx, float by, float bz, float bry, bool overlap)
		{
			Box a = Cube(new Vector3(ax, 0, 0), Quaternion.Euler(arx, 0, 0));
			// Set after Cube, so the first box gets half-length half on every axis while the
			// second keeps 1.
			a.AxesHalfLength = Vector3.one * half;
			Box b = Cube(new Vector3(bx, by, bz), Quaternion.Euler(0, bry, 0));
			// Worked case: the first cube turned 30° about x reaches cos 30° + sin 30° ≈ 1.37
			// along y and z. Adding the second cube's 1 gives 2.37, enough to meet at z = 2.2 but
			// short of y = 2.5.
			Assert.Equal(overlap, Intersection.Box_vs_Box(a, b));
			Assert.Equal(overlap, Intersection.Box_vs_Box_Ice(a, b));
		}

		[Fact]
		public void CropOfAFullyTransparentPictureKeepsItWhole()
		{
			Texture2D tx = new Texture2D(4, 3, TextureFormat.ARGB32, false);
			// Passed by ref so the routine can swap in a cropped texture. With no pixel to keep,
			// the size must stay 4 by 3.
			Helper.CropTransparent(ref tx);
			Assert.Equal(4, tx.width);
			Assert.Equal(3, tx.height);
		}

		[Fact]
		public void DecayAppliesOncePerSixtiethOfASecond()
		{
			Assert.Equal(0.5f, Helper.Filv(0.5f, 1f / 60f), 4);
			// The results fit value raised to (elapsed × 60): 0.5¹ = 0.5 for one sixtieth of a
			// second and 0.5² = 0.25 for two.
			Assert.Equal(0.25f, Helper.Filv(0.5f, 1f / 30f), 4);
		}

		[Fact]
		public void RayMeetsTheTurnedBoxAndTheAxisAlignedBoxWhereItEnters()
		{
			float d;
			Box diamond = Cube(new Vector3(5, 0, 0), Quaternion.Euler(0, 45, 0));
			Assert.True(Intersection.Ray_vs_Box(new Ray(new Vector3(0, 0, 1.2f), Vector3.right), diamond, out d));
			// At z = 1.2 the diamond's near edge lies at x = 5 − (√2 − 1.2) ≈ 4.79, which is the
			// distance from the ray's start at x = 0.
			Assert.Equal(5f - (Mathf.Sqrt(2f) - 1.2f), d, 3);
			Assert.False(Intersection.Ray_vs_Box(new Ray(new Vector3(0, 0, 1.2f), Vector3.left), diamond, out d));

			Vector3 lo = new Vector3(-3, -1, -1), hi = new Vector3(-1, 1, 1);
			Assert.True(Intersection.Ray_vs_AaBox(new Ray(Vector3.zero, Vector3.left), lo, hi, out d));
			Assert.Equal(1f, d, 4);
			Assert.True(Intersection.Ray_vs_AaBox(new Ray(new Vector3(-2, 0, 0), Vector3.right), lo, hi, out d));
			// The ray starts inside the box, so the distance is to the entry face behind the start
			// at x = −3 and comes back negative.
			Assert.Equal(-1f, d, 4);
			Assert.False(Intersection.Ray_vs_AaBox(new Ray(Vector3.zero, Vector3.right), lo, hi, out d));
			Assert.False(Intersection.Ray_vs_AaBox(new Ray(new Vector3(0, 2, 0), Vector3.left), lo, hi, out d));
		}

		[Theory]
		[InlineData(0f, 0f, 2f, 2f, 0f, 2f, 2f, 0f, true, 1f, 1f)]   // both sloped
		[InlineData(1f, -5f, 1f, 5f, 0f, 0f, 2f, 4f, true, 1f, 2f)]  // first vertical
		[InlineData(0f, 0f, 2f, 4f, 1f, -5f, 1f, 5f, true, 1f, 2f)]  // second vertical
		[InlineData(0f, 0f, 1f, 1f, 0f, 1f, 1f, 2f, false, 9f, 9f)]  // parallel
		[InlineData(1f, 0f, 1f, 1f, 2f, 0f, 2f, 1f, false, 9f, 9f)]  // both vertical
		public void LineAgainstLine(float ax, float ay, float bx, float by, float cx, float cy, float dx, float dy, bool hit, float hx, float hy)
		{
			// Preset to 9 so the no-hit rows show the outputs are left untouched. In the hit rows,
			// y = x meets y = 2 − x at (1, 1), and x = 1 meets y = 2x at (1, 2).
			float x = 9f, y = 9f;
			Assert.Equal(hit, Intersection.Line_vs_Line(ax, ay, bx, by, cx, cy, dx, dy, ref x, ref y));
			Assert.Equal(hx, x, 4);
			Assert.Equal(hy, y, 4);
		}

		[Fact]
		public void SegmentsAndQuadsIn2d()
		{
			Vector2 hit = Vector2.zero;
			Assert.True(Intersection.LineSegment_vs_LineSegment(new Vector2(0, 0), new Vector2(2, 2), new Vector2(0, 2), new Vector2(2, 0), ref hit));
			Assert.Equal(new Vector2(1, 1), hit);
			// The lines cross at (3, 3), beyond the first segment but on its infinite line.
			Vector2 s1 = new Vector2(2, 4), s2 = new Vector2(4, 2);
			Assert.False(Intersection.LineSegment_vs_LineSegment(new Vector2(0, 0), new Vector2(2, 2), s1, s2));
			Assert.True(Intersection.Line_vs_LineSegment(new Vector2(0, 0), new Vector2(2, 2), s1, s2, ref hit));
			Assert.Equal(new Vector2(3, 3), hit);
			// With the last argument true, the line counts only ahead of its first point toward
			// its second. The crossing (3, 3) lies ahead along (1, 1) but behind along (−1, −1).
			Assert.True(Intersection.Line_vs_LineSegment(new Vector2(0, 0), new Vector2(1, 1), s1, s2, ref hit, true));
			Assert.False(Intersection.Line_vs_LineSegment(new Vector2(0, 0), new Vector2(-1, -1), s1, s2, ref hit, true));
			// The lines y = x and y = 1 − x cross at (0.5, 0.5), outside the segment's x range of
			// −1..0.
			Assert.False(Intersection.Line_vs_LineSegment(new Vector2(0, 0), new Vector2(1, 1), new Vector2(0, 1), new Vector2(-1, 2), ref hit));

			Vector2 a = new Vector2(0, 0), b = new Vector2(4, 0), c = new Vector2(4, 4), d = new Vector2(0, 4);
			Vector2[] crossing = { new Vector2(3, 3), new Vector2(6, 3), new Vector2(6, 6), new Vector2(3, 6) };
			Vector2[] inside = { new Vector2(1, 1), new Vector2(2, 1), new Vector2(2, 2), new Vector2(1, 2) };
			Vector2[] apart = { new Vector2(5, 5), new Vector2(6, 5), new Vector2(6, 6), new Vector2(5, 6) };
			Assert.True(Intersection.Quad2d_vs_Quad2d(a, b, c, d, crossing[0], crossing[1], crossing[2], crossing[3]));
			// The small quad lies wholly inside the large one with no crossing edges, so this
			// overlap can only come from containment.
			Assert.True(Intersection.Quad2d_vs_Quad2d(inside[0], inside[1], inside[2], inside[3], a, b, c, d));
			Assert.False(Intersection.Quad2d_vs_Quad2d(a, b, c, d, apart[0], apart[1], apart[2], apart[3]));
			Assert.True(Intersection.Quad2d_vs_LineSegment(a, b, c, d, inside[0], inside[2]));
			Assert.False(Intersection.Quad2d_vs_LineSegment(a, b, c, d, apart[0], apart[2]));
		}
	}
}
