/*
 * Answers overlap questions for geometry: oriented 3D boxes against each other, rays against
 * oriented or axis-aligned boxes, 2D rectangles, infinite lines, segments and quadrilaterals.
 * Several box-versus-box routines apply separating-axis tests in different ways: projecting
 * corners, projecting half-diagonals, working in one box's local frame, or using precomputed axis
 * dot products. Box_vs_Box routes to the corner-projecting one. The 2D routines build on each
 * other: segment tests call Misc.SameSide and then Line_vs_Line for the hit point, and the quad
 * tests combine segment crossings with Misc.IsPointInQuad2d. Every method is static and no state
 * is kept between calls.
 */
using UnityEngine;
using System;

namespace Algebra
{
    public class Intersection
    {
        /// <summary>
        /// The result comes wholly from IntersectionByMySelf, so changing that method changes every
        /// caller of this one.
        /// </summary>
        public static bool Box_vs_Box(Box bx1, Box bx2)
        {
            return IntersectionByMySelf(bx1, bx2);
        }

        /// <summary>
        /// Builds the overlap region from the larger left/bottom edges and the smaller right/top
        /// edges. Because the comparisons use &lt;=, rectangles that only share an edge or a corner
        /// count as overlapping: for r1 = (0,0,2,2) and r2 = (2,1,3,3), left = right = 2 and bottom
        /// 1 &lt;= top 2, so the result is true.
        /// </summary>
        public static bool Rect_vs_Rect(Rect r1, Rect r2)
        {
            // 두 직사각형의 겹치는 부분 구함
            float left = Mathf.Max(r1.x, r2.x);
            float bottom = Mathf.Max(r1.y, r2.y);
            float right = Mathf.Min(r1.x + r1.width, r2.x + r2.width);
            float top = Mathf.Min(r1.y + r1.height, r2.y + r2.height);

            // 겹치는 부분이 없으면 충돌하지 않음
            return left <= right && bottom <= top;
        }

        /// <summary>
        /// Runs a cheap bounding-sphere rejection before the full test that projects all eight
        /// corners of each box. A box fits inside a sphere whose radius is the length of its
        /// half-extent vector, so boxes whose centers are farther apart than the two radii summed
        /// cannot touch.
        /// </summary>
        public static bool IntersectionByMySelf(Box obb1, Box obb2)
        {
            //첫 번째 bounding sphere 체크
            float r1 = obb1.AxesHalfLength.magnitude;

            //두 번째 bounding sphere 체크
            float r2 = obb2.AxesHalfLength.magnitude;

            // Compares squared values to avoid a square root. Example: half-extents (1,2,2) give a
            // radius of 3 for each box; centers 7 apart give 49 > 36, so the method returns false
            // before any axis work.
            if ((obb1.Center - obb2.Center).sqrMagnitude > (r1 + r2) * (r1 + r2))
            {
                return false;
            }

            //세퍼레이팅 축테스트를 위한 준비
            Vector3[] cTestAxis = new Vector3[]{  obb1.Axis(2), obb1.Axis(0), obb1.Axis(1), obb2.Axis(2), obb2.Axis(0), obb2.Axis(1),
                    Vector3.Cross(obb1.Axis(2), obb2.Axis(2)).normalized,
                    Vector3.Cross(obb1.Axis(2), obb2.Axis(0)).normalized,
                    Vector3.Cross(obb1.Axis(2), obb2.Axis(1)).normalized,
                    Vector3.Cross(obb1.Axis(0), obb2.Axis(2)).normalized,
                    Vector3.Cross(obb1.Axis(0), obb2.Axis(0)).normalized,
                    Vector3.Cross(obb1.Axis(0), obb2.Axis(1)).normalized,
                    Vector3.Cross(obb1.Axis(1), obb2.Axis(2)).normalized,
                    Vector3.Cross(obb1.Axis(1), obb2.Axis(0)).normalized,
                    Vector3.Cross(obb1.Axis(1), obb2.Axis(1)).normalized};

            //세퍼레이팅 축테스트
            for (int i = 0; i < 15; i++)
            {
                // The axis list holds each box's three axes plus the nine normalized cross
                // products pairing one axis from each box. Parallel axes give a zero cross
                // product, which Unity's normalized leaves at zero; skipping it avoids a test
                // where both boxes project to the same zero interval.
                if (cTestAxis[i].sqrMagnitude < float.Epsilon) continue;

                //OBB1의 Vertex들을 분리축에 투영했을때의 최소, 최대 위치
                float vOBB1_Min, vOBB1_Max;
                // Seeding min and max with corner 0 lets the loop below only widen the interval;
                // Box.Vertex is read for indices 0 through 7.
                vOBB1_Min = vOBB1_Max = Vector3.Dot(cTestAxis[i], obb1.Vertex(0));

                //OBB2의 Vertex들을 분리축에 투영했을때의 최소, 최대 위치
                float vOBB2_Min, vOBB2_Max;
                vOBB2_Min = vOBB2_Max = Vector3.Dot(cTestAxis[i], obb2.Vertex(0));

                // Corners 1 through 7 of both boxes are projected in one pass. The [min,max] pairs
                // are each box's shadow on the current axis, and any axis whose two shadows fail
                // Misc.IsOverlapping1D ends the method with false.
                for (int j = 1; j < 8; j++)
                {
                    // OBB1
                    float vProjection = Vector3.Dot(cTestAxis[i], obb1.Vertex(j));
                    vOBB1_Min = Mathf.Min(vProjection, vOBB1_Min);
                    vOBB1_Max = Mathf.Max(vProjection, vOBB1_Max);

                    // OBB2
                    vProjection = Vector3.Dot(cTestAxis[i], obb2.Vertex(j));
                    vOBB2_Min = Mathf.Min(vProjection, vOBB2_Min);
                    vOBB2_Max = Mathf.Max(vProjection, vOBB2_Max);
                }

                //다각형이 겹치진 않는지 체크
                if (!Misc.IsOverlapping1D(vOBB1_Min, vOBB1_Max, vOBB2_Min, vOBB2_Max))
                    return false;
            }

            // Reached only when every axis that was not skipped showed overlapping shadows.
            return true;
        }

        /// <summary>
        /// Same fifteen axes, but each box is projected as its center offset plus four
        /// half-diagonals instead of eight corners.
        /// </summary>
        public static bool TestIntersection(Box obb1, Box obb2)
        {
            //세퍼레이팅 축테스트를 위한 준비
            Vector3[] cTestAxis = new Vector3[]{  obb1.Axis(2), obb1.Axis(0), obb1.Axis(1), obb2.Axis(2), obb2.Axis(0), obb2.Axis(1),
                    Vector3.Cross(obb1.Axis(2), obb2.Axis(2)).normalized,
                    Vector3.Cross(obb1.Axis(2), obb2.Axis(0)).normalized,
                    Vector3.Cross(obb1.Axis(2), obb2.Axis(1)).normalized,
                    Vector3.Cross(obb1.Axis(0), obb2.Axis(2)).normalized,
                    Vector3.Cross(obb1.Axis(0), obb2.Axis(0)).normalized,
                    Vector3.Cross(obb1.Axis(0), obb2.Axis(1)).normalized,
                    Vector3.Cross(obb1.Axis(1), obb2.Axis(2)).normalized,
                    Vector3.Cross(obb1.Axis(1), obb2.Axis(0)).normalized,
                    Vector3.Cross(obb1.Axis(1), obb2.Axis(1)).normalized};

            // The projection of this center offset is compared with the two projected radii. That
            // takes nine dot products per axis instead of the sixteen corner projections of
            // IntersectionByMySelf.
            Vector3 vCenter = obb1.Center - obb2.Center;

            //obb1 정점 
            Vector3 vA0 = obb1.Axis(0) * obb1.AxesHalfLength.x + obb1.Axis(1) * obb1.AxesHalfLength.y + obb1.Axis(2) * obb1.AxesHalfLength.z;
            // vA0 to vA3 are half-diagonals from obb1's center, with the x term always positive.
            // The other four corners are their negatives, so the largest absolute projection among
            // these four equals the box's projected radius on any axis. vB0 to vB3 do the same for
            // obb2.
            Vector3 vA1 = obb1.Axis(0) * obb1.AxesHalfLength.x + obb1.Axis(1) * obb1.AxesHalfLength.y - obb1.Axis(2) * obb1.AxesHalfLength.z;
            Vector3 vA2 = obb1.Axis(0) * obb1.AxesHalfLength.x - obb1.Axis(1) * obb1.AxesHalfLength.y + obb1.Axis(2) * obb1.AxesHalfLength.z;
            Vector3 vA3 = obb1.Axis(0) * obb1.AxesHalfLength.x - obb1.Axis(1) * obb1.AxesHalfLength.y - obb1.Axis(2) * obb1.AxesHalfLength.z;

            // obb2 정점
            Vector3 vB0 = obb2.Axis(0) * obb2.AxesHalfLength.x + obb2.Axis(1) * obb2.AxesHalfLength.y + obb2.Axis(2) * obb2.AxesHalfLength.z;
            Vector3 vB1 = obb2.Axis(0) * obb2.AxesHalfLength.x + obb2.Axis(1) * obb2.AxesHalfLength.y - obb2.Axis(2) * obb2.AxesHalfLength.z;
            Vector3 vB2 = obb2.Axis(0) * obb2.AxesHalfLength.x - obb2.Axis(1) * obb2.AxesHalfLength.y + obb2.Axis(2) * obb2.AxesHalfLength.z;
            Vector3 vB3 = obb2.Axis(0) * obb2.AxesHalfLength.x - obb2.Axis(1) * obb2.AxesHalfLength.y - obb2.Axis(2) * obb2.AxesHalfLength.z;

            float f0;
            // These arrays are allocated once and reused for every axis; each iteration overwrites
            // all four entries before reading them.
            float[] f1 = new float[4];
            float[] f2 = new float[4];
            for (uint i = 0; i < 15; ++i)
            {
                // A parallel-axis cross product normalizes to zero and is skipped here rather than
                // tested with every projection equal to zero.
                if (cTestAxis[i] == Vector3.zero)
                    continue;
                // Comparing C0 with L
                f0 = Vector3.Dot(vCenter, cTestAxis[i]);
                f1[0] = Vector3.Dot(vA0, cTestAxis[i]);
                f1[1] = Vector3.Dot(vA1, cTestAxis[i]);
                f1[2] = Vector3.Dot(vA2, cTestAxis[i]);
                f1[3] = Vector3.Dot(vA3, cTestAxis[i]);
                f2[0] = Vector3.Dot(vB0, cTestAxis[i]);
                f2[1] = Vector3.Dot(vB1, cTestAxis[i]);
                f2[2] = Vector3.Dot(vB2, cTestAxis[i]);
                f2[3] = Vector3.Dot(vB3, cTestAxis[i]);
                // The center gap on the axis must exceed the sum of the two projected radii.
                // Example: two world-aligned boxes with half-extents 0.5 and centers 1.5 apart
                // along x give f0 = ±1.5 and radii 0.5 each on the x axis, and 1.5 > 1.0 returns
                // false. Taking absolute values makes the sign of f0 irrelevant.
                if (Mathf.Abs(f0) > Mathf.Max(Mathf.Abs(f1[0]), Mathf.Abs(f1[1]), Mathf.Abs(f1[2]), Mathf.Abs(f1[3])) + Mathf.Max(Mathf.Abs(f2[0]), Mathf.Abs(f2[1]), Mathf.Abs(f2[2]), Mathf.Abs(f2[3])))
                {

                    //충돌하지 않을
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Expresses a in b's local frame: a's center goes through the inverse of b's placement
        /// matrix, and a's axes go through its rotation part. It then compares a's center against
        /// a's projected extent plus b's half-extent on each of b's three face axes.
        /// </summary>
        public static bool Box_vs_Box_Ice(Box a, Box b)
        {
            // The columns are b's axes (w = 0, directions) and b's center (w = 1, position), so
            // the matrix maps b-local points to world and its inverse maps world to b-local. All
            // four columns are set, so nothing from the zeroed new Matrix4x4() remains.
            Matrix4x4 bInvTrafo = new Matrix4x4();
            bInvTrafo.SetColumn(0, Misc.ToVec4(b.Axis(0), 0f));
            bInvTrafo.SetColumn(1, Misc.ToVec4(b.Axis(1), 0f));
            bInvTrafo.SetColumn(2, Misc.ToVec4(b.Axis(2), 0f));
            bInvTrafo.SetColumn(3, new Vector4(b.Center.x, b.Center.y, b.Center.z, 1f));
            bInvTrafo = bInvTrafo.inverse;

            // Transform box "a" into space of box "b".
            Box aInB = new Box();
            aInB.AxesHalfLength = a.AxesHalfLength;
            // The center is converted with w = 1 so the translation column applies; the Vector4
            // result is narrowed to Vector3 on assignment.
            aInB.Center = bInvTrafo * Misc.ToVec4(a.Center, 1f);

            Matrix4x4 aTrafo = new Matrix4x4();
            Matrix4x4 bInvRotTrafo = new Matrix4x4();

            aTrafo.SetColumn(0, Misc.ToVec4(a.Axis(0), 0f));
            aTrafo.SetColumn(1, Misc.ToVec4(a.Axis(1), 0f));
            aTrafo.SetColumn(2, Misc.ToVec4(a.Axis(2), 0f));
            // Only the three direction columns are copied and the fourth stays zero, so the
            // product below carries rotation only. Column i of tmp is then a's axis i in b's
            // coordinates, and tmp[r,c] is component r of a's axis c.
            bInvRotTrafo.SetColumn(0, bInvTrafo.GetColumn(0));
            bInvRotTrafo.SetColumn(1, bInvTrafo.GetColumn(1));
            bInvRotTrafo.SetColumn(2, bInvTrafo.GetColumn(2));
            Matrix4x4 tmp = bInvRotTrafo * aTrafo;
            aInB.Axis(0, tmp.GetColumn(0));
            aInB.Axis(1, tmp.GetColumn(1));
            aInB.Axis(2, tmp.GetColumn(2));

            // Now do the separating axis test.
            // A's basis vectors.
            float R0 = Mathf.Abs(tmp[0, 0] * a.AxesHalfLength.x) +
              Mathf.Abs(tmp[0, 1] * a.AxesHalfLength.y) +
              Mathf.Abs(tmp[0, 2] * a.AxesHalfLength.z) +
              b.AxesHalfLength.x;
            // R0 is a's extent along b's x axis (the |x components| of a's axes times a's
            // half-lengths) plus b's half-length x. Example: a and b both axis-aligned with
            // half-extents (1,1,1), and a's center at x = 2.5 in b's space: R0 = 1 + 1 = 2, and 2
            // < 2.5 returns false.
            if (R0 < aInB.Center.x) return false;
            // Together with the line above this rejects when |center.x| exceeds R0; the blocks
            // below repeat it for b's y and z axes using rows 1 and 2 of tmp.
            if (-R0 > aInB.Center.x) return false;

            R0 = Mathf.Abs(tmp[1, 0] * a.AxesHalfLength.x) +
              Mathf.Abs(tmp[1, 1] * a.AxesHalfLength.y) +
              Mathf.Abs(tmp[1, 2] * a.AxesHalfLength.z) +
              b.AxesHalfLength.y;
            if (R0 < aInB.Center.y) return false;
            if (-R0 > aInB.Center.y) return false;

            R0 = Mathf.Abs(tmp[2, 0] * a.AxesHalfLength.x) +
              Mathf.Abs(tmp[2, 1] * a.AxesHalfLength.y) +
              Mathf.Abs(tmp[2, 2] * a.AxesHalfLength.z) +
              b.AxesHalfLength.z;
            if (R0 < aInB.Center.z) return false;
            if (-R0 > aInB.Center.z) return false;

            // True means no gap was found along b's three face axes.
            return true;
        }

        /// <summary>
        /// Runs a fifteen-axis separating test in a's frame built from axis dot products alone,
        /// holding the rotation terms and radii in double. The inputs and the translation t remain
        /// float, because they come from Vector3.
        /// </summary>
        public static bool Box_vs_Box_Dbl(Box a, Box b)
        {
            double ra, rb;
            double[,] R = new double[3, 3];
            double[,] AbsR = new double[3, 3];

            // Compute rotation matrix expressing b in a's coordinate frame
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    // When both axes are unit length, R[i,j] is the cosine between a's axis i and
                    // b's axis j. Row i describes b's axes as seen along a's axis i.
                    R[i, j] = Vector3.Dot(a.Axis(i), b.Axis(j));
                }
            }

            // Compute translation vector t
            Vector3 t = b.Center - a.Center;

            // Bring translation into a’s coordinate frame
            t = new Vector3(Vector3.Dot(t, a.Axis(0)), Vector3.Dot(t, a.Axis(1)), Vector3.Dot(t, a.Axis(2)));

            // Compute common subexpressions. Add in an epsilon term to
            // counteract arithmetic errors when two edges are parallel and
            // their cross product is (near) null (see text for details)
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    // The literal is a float 1e-6f widened to double. Every radius below grows
                    // slightly with it, so the test leans very slightly toward reporting overlap.
                    AbsR[i, j] = Math.Abs(R[i, j]) + 1e-6f;
                }
            }

            // Test axes L = A0, L = A1, L = A2
            for (int i = 0; i < 3; i++)
            {
                // For a's face axes, t[i] is already the center gap along a's axis i, and b's
                // radius is its half-extents weighted by the |cosines| in row i. Example:
                // identical axis-aligned boxes with half 1 and t = (2.5,0,0) give ra = 1, rb ≈
                // 1.000001, and 2.5 > 2.000001 returns false.
                ra = a.AxesHalfLength[i];
                rb = b.AxesHalfLength.x * AbsR[i, 0] + b.AxesHalfLength.y * AbsR[i, 1] + b.AxesHalfLength.z * AbsR[i, 2];
                if (Math.Abs(t[i]) > ra + rb) return false;
            }

            // Test axes L = B0, L = B1, L = B2
            for (int i = 0; i < 3; i++)
            {
                // Column i of R gives b's axis i in a's coordinates. The dot of t with that column
                // is the gap along b's axis i, and a's radius uses the same column.
                ra = a.AxesHalfLength.x * AbsR[0, i] + a.AxesHalfLength.y * AbsR[1, i] + a.AxesHalfLength.z * AbsR[2, i];
                rb = b.AxesHalfLength[i];
                if (Math.Abs(t[0] * R[0, i] + t[1] * R[1, i] + t[2] * R[2, i]) > ra + rb) return false;
            }

            // Test axis L = A0 x B0
            ra = a.AxesHalfLength.y * AbsR[2, 0] + a.AxesHalfLength.z * AbsR[1, 0];
            rb = b.AxesHalfLength.y * AbsR[0, 2] + b.AxesHalfLength.z * AbsR[0, 1];
            // The nine edge-pair tests share one pattern. In a's frame the components of Ai x Bj
            // are entries of R, so the gap and radii come from R without building the cross
            // product. Each radius uses only the two axes of its box that are not in the product.
            if (Math.Abs(t[2] * R[1, 0] - t[1] * R[2, 0]) > ra + rb) return false;

            // Test axis L = A0 x B1
            ra = a.AxesHalfLength.y * AbsR[2, 1] + a.AxesHalfLength.z * AbsR[1, 1];
            rb = b.AxesHalfLength.x * AbsR[0, 2] + b.AxesHalfLength.z * AbsR[0, 0];
            if (Math.Abs(t[2] * R[1, 1] - t[1] * R[2, 1]) > ra + rb) return false;

            // Test axis L = A0 x B2
            ra = a.AxesHalfLength.y * AbsR[2, 2] + a.AxesHalfLength.z * AbsR[1, 2];
            rb = b.AxesHalfLength.x * AbsR[0, 1] + b.AxesHalfLength.y * AbsR[0, 0];
            if (Math.Abs(t[2] * R[1, 2] - t[1] * R[2, 2]) > ra + rb) return false;

            // Test axis L = A1 x B0
            ra = a.AxesHalfLength.x * AbsR[2, 0] + a.AxesHalfLength.z * AbsR[0, 0];
            rb = b.AxesHalfLength.y * AbsR[1, 2] + b.AxesHalfLength.z * AbsR[1, 1];
            if (Math.Abs(t[0] * R[2, 0] - t[2] * R[0, 0]) > ra + rb) return false;

            // Test axis L = A1 x B1
            ra = a.AxesHalfLength.x * AbsR[2, 1] + a.AxesHalfLength.z * AbsR[0, 1];
            rb = b.AxesHalfLength.x * AbsR[1, 2] + b.AxesHalfLength.z * AbsR[1, 0];
            if (Math.Abs(t[0] * R[2, 1] - t[2] * R[0, 1]) > ra + rb) return false;

            // Test axis L = A1 x B2
            ra = a.AxesHalfLength.x * AbsR[2, 2] + a.AxesHalfLength.z * AbsR[0, 2];
            rb = b.AxesHalfLength.x * AbsR[1, 1] + b.AxesHalfLength.y * AbsR[1, 0];
            if (Math.Abs(t[0] * R[2, 2] - t[2] * R[0, 2]) > ra + rb) return false;

            // Test axis L = A2 x B0
            ra = a.AxesHalfLength.x * AbsR[1, 0] + a.AxesHalfLength.y * AbsR[0, 0];
            rb = b.AxesHalfLength.y * AbsR[2, 2] + b.AxesHalfLength.z * AbsR[2, 1];
            if (Math.Abs(t[1] * R[0, 0] - t[0] * R[1, 0]) > ra + rb) return false;

            // Test axis L = A2 x B1
            ra = a.AxesHalfLength.x * AbsR[1, 1] + a.AxesHalfLength.y * AbsR[0, 1];
            rb = b.AxesHalfLength.x * AbsR[2, 2] + b.AxesHalfLength.z * AbsR[2, 0];
            if (Math.Abs(t[1] * R[0, 1] - t[0] * R[1, 1]) > ra + rb) return false;

            // Test axis L = A2 x B2
            ra = a.AxesHalfLength.x * AbsR[1, 2] + a.AxesHalfLength.y * AbsR[0, 2];
            rb = b.AxesHalfLength.x * AbsR[2, 1] + b.AxesHalfLength.y * AbsR[2, 0];
            if (Math.Abs(t[1] * R[0, 2] - t[0] * R[1, 2]) > ra + rb) return false;

            // Since no separating axis is found, the OBBs must be intersecting
            return true;
        }

        /// <summary>
        /// A float copy of Box_vs_Box_Dbl with the same tests in the same order; the two can
        /// disagree only where rounding moves a value across the comparison.
        /// </summary>
        public static bool Box_vs_Box_Book(Box a, Box b)
        {
            float ra, rb;
            float[,] R = new float[3, 3];
            float[,] AbsR = new float[3, 3];

            // Compute rotation matrix expressing b in a's coordinate frame
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    R[i, j] = Vector3.Dot(a.Axis(i), b.Axis(j));
                }
            }

            // Compute translation vector t
            Vector3 t = b.Center - a.Center;

            // Bring translation into a’s coordinate frame
            t = new Vector3(Vector3.Dot(t, a.Axis(0)), Vector3.Dot(t, a.Axis(1)), Vector3.Dot(t, a.Axis(2)));

            // Compute common subexpressions. Add in an epsilon term to
            // counteract arithmetic errors when two edges are parallel and
            // their cross product is (near) null (see text for details)
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    // AbsR is filled completely before any test, because every radius below reads
                    // it.
                    AbsR[i, j] = Mathf.Abs(R[i, j]) + 1e-6f;
                }
            }

            // Test axes L = A0, L = A1, L = A2
            for (int i = 0; i < 3; i++)
            {
                ra = a.AxesHalfLength[i];
                rb = b.AxesHalfLength.x * AbsR[i, 0] + b.AxesHalfLength.y * AbsR[i, 1] + b.AxesHalfLength.z * AbsR[i, 2];
                if (Mathf.Abs(t[i]) > ra + rb) return false;
            }

            // Test axes L = B0, L = B1, L = B2
            for (int i = 0; i < 3; i++)
            {
                ra = a.AxesHalfLength.x * AbsR[0, i] + a.AxesHalfLength.y * AbsR[1, i] + a.AxesHalfLength.z * AbsR[2, i];
                rb = b.AxesHalfLength[i];
                if (Mathf.Abs(t[0] * R[0, i] + t[1] * R[1, i] + t[2] * R[2, i]) > ra + rb) return false;
            }

            // Test axis L = A0 x B0
            ra = a.AxesHalfLength.y * AbsR[2, 0] + a.AxesHalfLength.z * AbsR[1, 0];
            rb = b.AxesHalfLength.y * AbsR[0, 2] + b.AxesHalfLength.z * AbsR[0, 1];
            if (Mathf.Abs(t[2] * R[1, 0] - t[1] * R[2, 0]) > ra + rb) return false;

            // Test axis L = A0 x B1
            ra = a.AxesHalfLength.y * AbsR[2, 1] + a.AxesHalfLength.z * AbsR[1, 1];
            rb = b.AxesHalfLength.x * AbsR[0, 2] + b.AxesHalfLength.z * AbsR[0, 0];
            if (Mathf.Abs(t[2] * R[1, 1] - t[1] * R[2, 1]) > ra + rb) return false;

            // Test axis L = A0 x B2
            ra = a.AxesHalfLength.y * AbsR[2, 2] + a.AxesHalfLength.z * AbsR[1, 2];
            rb = b.AxesHalfLength.x * AbsR[0, 1] + b.AxesHalfLength.y * AbsR[0, 0];
            if (Mathf.Abs(t[2] * R[1, 2] - t[1] * R[2, 2]) > ra + rb) return false;

            // Test axis L = A1 x B0
            ra = a.AxesHalfLength.x * AbsR[2, 0] + a.AxesHalfLength.z * AbsR[0, 0];
            rb = b.AxesHalfLength.y * AbsR[1, 2] + b.AxesHalfLength.z * AbsR[1, 1];
            if (Mathf.Abs(t[0] * R[2, 0] - t[2] * R[0, 0]) > ra + rb) return false;

            // Test axis L = A1 x B1
            ra = a.AxesHalfLength.x * AbsR[2, 1] + a.AxesHalfLength.z * AbsR[0, 1];
            rb = b.AxesHalfLength.x * AbsR[1, 2] + b.AxesHalfLength.z * AbsR[1, 0];
            if (Mathf.Abs(t[0] * R[2, 1] - t[2] * R[0, 1]) > ra + rb) return false;

            // Test axis L = A1 x B2
            ra = a.AxesHalfLength.x * AbsR[2, 2] + a.AxesHalfLength.z * AbsR[0, 2];
            rb = b.AxesHalfLength.x * AbsR[1, 1] + b.AxesHalfLength.y * AbsR[1, 0];
            if (Mathf.Abs(t[0] * R[2, 2] - t[2] * R[0, 2]) > ra + rb) return false;

            // Test axis L = A2 x B0
            ra = a.AxesHalfLength.x * AbsR[1, 0] + a.AxesHalfLength.y * AbsR[0, 0];
            rb = b.AxesHalfLength.y * AbsR[2, 2] + b.AxesHalfLength.z * AbsR[2, 1];
            if (Mathf.Abs(t[1] * R[0, 0] - t[0] * R[1, 0]) > ra + rb) return false;

            // Test axis L = A2 x B1
            ra = a.AxesHalfLength.x * AbsR[1, 1] + a.AxesHalfLength.y * AbsR[0, 1];
            rb = b.AxesHalfLength.x * AbsR[2, 2] + b.AxesHalfLength.z * AbsR[2, 0];
            if (Mathf.Abs(t[1] * R[0, 1] - t[0] * R[1, 1]) > ra + rb) return false;

            // Test axis L = A2 x B2
            ra = a.AxesHalfLength.x * AbsR[1, 2] + a.AxesHalfLength.y * AbsR[0, 2];
            rb = b.AxesHalfLength.x * AbsR[2, 1] + b.AxesHalfLength.y * AbsR[2, 0];
            if (Mathf.Abs(t[1] * R[0, 2] - t[0] * R[1, 2]) > ra + rb) return false;

            // Since no separating axis is found, the OBBs must be intersecting
            return true;
        }

        /// <summary>
        /// Tests the same fifteen axes from bx1's frame. Each row of the separation matrix is
        /// filled just before the face test that first needs it, so a gap on bx1's x axis returns
        /// after computing only row 0. No bias is added to the absolute cosines.
        /// </summary>
        public static bool Box_vs_Box_Old(Box bx1, Box bx2)
        {
            // Holds the center offset in bx1's frame. One component is filled per face test, and
            // later tests rebuild other projections from all three, so this order of filling must
            // be kept.
            float[] aFpDistance = new float[3];//거리 저장 공간
            Vector3 bx1toBx2 = bx2.Center - bx1.Center;//bx1->bx2의 벡터

            // 행렬 C : bx1의 축과 bx2의 축들의 내적. cos세타를 값으로 갖는 행렬C
            float[,] aFpSeparation = new float[3, 3];

            aFpSeparation[0, 0] = Vector3.Dot(bx1.Axis(0), bx2.Axis(0));
            aFpSeparation[0, 1] = Vector3.Dot(bx1.Axis(0), bx2.Axis(1));
            aFpSeparation[0, 2] = Vector3.Dot(bx1.Axis(0), bx2.Axis(2));

            /*  현재축 : Bx1의 x
                bx1내반지름 : Bx1의 x축 내반지름
                이유 - bx1의 x축 방향으로 각 경우의 거리차이를 
                검사하는것이므로 x축 방향의 내반지름
            */
            float b2Radius;
            float b1Radius = bx1.AxesHalfLength.x;

            /* 
                bx2내반지름 : Bx2의 x축 + Bx2의 y축 + Bx2의 z축
                이유 : 우항 = (내반지름 * cos세타1) + (예정길이=초val=원점에서 y축까지 내 반지름) * cos세타2) + (동일) 우항= bx2 내반지름+(초val)
                bx2 내반지름 = bx2 의 x내반지름과 cos세타1 = x축간의 관계와 y축간의 관계는 힘을 합쳐준다.
                bx2가 x축에 대해서 회전이 되었다는 가정이있음.
            */
            b2Radius = bx2.AxesHalfLength.x * Mathf.Abs(aFpSeparation[0, 0]) +  //(a의(출력) 0축에 대해서의 bx2의 x축의 세타1) = bx1의 bx2의x축간의 관계(회전여부)
             bx2.AxesHalfLength.y * Mathf.Abs(aFpSeparation[0, 1]) +

             bx2.AxesHalfLength.z * Mathf.Abs(aFpSeparation[0, 2]); //z축의 삼각형 만들기위한 . . .

            // The gap along bx1's x axis is stored because the bx2-axis and edge tests below reuse
            // it.
            aFpDistance[0] = Vector3.Dot(bx1toBx2, bx1.Axis(0));//bx1의 x축과 bx2->bx1을 한 벡터의간의 내적

            float fAbsFpDistance = Mathf.Abs(aFpDistance[0]);//절대값한 내적값.
            if (fAbsFpDistance > b1Radius + b2Radius)//내적한값>bx1 + bx2
            {
                return false;
            }

            // Row 1 is filled only after the x-axis test passes. By the time bx2's axes are
            // tested, all three rows are complete, as those tests read whole columns.
            aFpSeparation[1, 0] = Vector3.Dot(bx1.Axis(1), bx2.Axis(0));
            aFpSeparation[1, 1] = Vector3.Dot(bx1.Axis(1), bx2.Axis(1));
            aFpSeparation[1, 2] = Vector3.Dot(bx1.Axis(1), bx2.Axis(2));
            b1Radius = bx1.AxesHalfLength.y;
            b2Radius = bx2.AxesHalfLength.x * Mathf.Abs(aFpSeparation[1, 0]) +
            bx2.AxesHalfLength.y * Mathf.Abs(aFpSeparation[1, 1]) +
            bx2.AxesHalfLength.z * Mathf.Abs(aFpSeparation[1, 2]);
            aFpDistance[1] = Vector3.Dot(bx1toBx2, bx1.Axis(1));
            fAbsFpDistance = Mathf.Abs(aFpDistance[1]);
            if (fAbsFpDistance > b1Radius + b2Radius)
            {
                return false;
            }
            aFpSeparation[2, 0] = Vector3.Dot(bx1.Axis(2), bx2.Axis(0));
            aFpSeparation[2, 1] = Vector3.Dot(bx1.Axis(2), bx2.Axis(1));
            aFpSeparation[2, 2] = Vector3.Dot(bx1.Axis(2), bx2.Axis(2));
            b1Radius = bx1.AxesHalfLength.z;
            b2Radius = bx2.AxesHalfLength.x * Mathf.Abs(aFpSeparation[2, 0]) +
            bx2.AxesHalfLength.y * Mathf.Abs(aFpSeparation[2, 1]) +
            bx2.AxesHalfLength.z * Mathf.Abs(aFpSeparation[2, 2]);
            aFpDistance[2] = Vector3.Dot(bx1toBx2, bx1.Axis(2));
            fAbsFpDistance = Mathf.Abs(aFpDistance[2]);
            if (fAbsFpDistance > b1Radius + b2Radius)
            {
                return false;
            }
            // Testing bx2's axes starts here. Column 0 holds bx2's x axis in bx1's frame, so the
            // gap is aFpDistance dotted with that column, and bx1's radius uses the same column.
            b1Radius = bx1.AxesHalfLength.x * Mathf.Abs(aFpSeparation[0, 0]) +
           bx1.AxesHalfLength.y * Mathf.Abs(aFpSeparation[1, 0]) +
           bx1.AxesHalfLength.z * Mathf.Abs(aFpSeparation[2, 0]);
            b2Radius = bx2.AxesHalfLength.x;
            fAbsFpDistance = Mathf.Abs(aFpDistance[0] * aFpSeparation[0, 0] + aFpDistance[1] * aFpSeparation[1, 0] +
            aFpDistance[2] * aFpSeparation[2, 0]);
            if (fAbsFpDistance > b1Radius + b2Radius)
            {
                return false;
            }
            b1Radius = bx1.AxesHalfLength.x * Mathf.Abs(aFpSeparation[0, 1]) +
           bx1.AxesHalfLength.y * Mathf.Abs(aFpSeparation[1, 1]) +
           bx1.AxesHalfLength.z * Mathf.Abs(aFpSeparation[2, 1]);
            b2Radius = bx2.AxesHalfLength.y;
            fAbsFpDistance = Mathf.Abs(aFpDistance[0] * aFpSeparation[0, 1] + aFpDistance[1] * aFpSeparation[1, 1] +
            aFpDistance[2] * aFpSeparation[2, 1]);
            if (fAbsFpDistance > b1Radius + b2Radius)
            {
                return false;
            }
            b1Radius = bx1.AxesHalfLength.x * Mathf.Abs(aFpSeparation[0, 2]) +
           bx1.AxesHalfLength.y * Mathf.Abs(aFpSeparation[1, 2]) +
           bx1.AxesHalfLength.z * Mathf.Abs(aFpSeparation[2, 2]);
            b2Radius = bx2.AxesHalfLength.z;
            fAbsFpDistance = Mathf.Abs(aFpDistance[0] * aFpSeparation[0, 2] + aFpDistance[1] * aFpSeparation[1, 2] +
            aFpDistance[2] * aFpSeparation[2, 2]);
            if (fAbsFpDistance > b1Radius + b2Radius)
            {
                return false;
            }
            // Edge-pair axes begin with A0xB0, A0xB1 and A0xB2. Each compares a cross-combination
            // of the stored gaps with radii built from the two remaining axes of each box.
            b1Radius = bx1.AxesHalfLength.y * Mathf.Abs(aFpSeparation[2, 0]) +
                        bx1.AxesHalfLength.z * Mathf.Abs(aFpSeparation[1, 0]);
            b2Radius = bx2.AxesHalfLength.y * Mathf.Abs(aFpSeparation[0, 2]) +
                        bx2.AxesHalfLength.z * Mathf.Abs(aFpSeparation[0, 1]);
            fAbsFpDistance = Mathf.Abs(aFpDistance[2] * aFpSeparation[1, 0] - aFpDistance[1] * aFpSeparation[2, 0]);
            if (fAbsFpDistance > b1Radius + b2Radius) { return false; }
            b1Radius = bx1.AxesHalfLength.y * Mathf.Abs(aFpSeparation[2, 1]) + bx1.AxesHalfLength.z * Mathf.Abs(aFpSeparation[1, 1]);
            b2Radius = bx2.AxesHalfLength.x * Mathf.Abs(aFpSeparation[0, 2]) + bx2.AxesHalfLength.z * Mathf.Abs(aFpSeparation[0, 0]);
            fAbsFpDistance = Mathf.Abs(aFpDistance[2] * aFpSeparation[1, 1] - aFpDistance[1] * aFpSeparation[2, 1]);
            if (fAbsFpDistance > b1Radius + b2Radius) { return false; }
            b1Radius = bx1.AxesHalfLength.y * Mathf.Abs(aFpSeparation[2, 2]) + bx1.AxesHalfLength.z * Mathf.Abs(aFpSeparation[1, 2]);
            b2Radius = bx2.AxesHalfLength.x * Mathf.Abs(aFpSeparation[0, 1]) + bx2.AxesHalfLength.y * Mathf.Abs(aFpSeparation[0, 0]);
            fAbsFpDistance = Mathf.Abs(aFpDistance[2] * aFpSeparation[1, 2] - aFpDistance[1] * aFpSeparation[2, 2]);
            if (fAbsFpDistance > b1Radius + b2Radius) { return false; }

            // test axis L = A1 x B0
            b1Radius = bx1.AxesHalfLength.x * Mathf.Abs(aFpSeparation[2, 0]) + bx1.AxesHalfLength.z * Mathf.Abs(aFpSeparation[0, 0]);
            b2Radius = bx2.AxesHalfLength.y * Mathf.Abs(aFpSeparation[1, 2]) + bx2.AxesHalfLength.z * Mathf.Abs(aFpSeparation[1, 1]);
            fAbsFpDistance = Mathf.Abs(aFpDistance[0] * aFpSeparation[2, 0] - aFpDistance[2] * aFpSeparation[0, 0]);
            if (fAbsFpDistance > b1Radius + b2Radius) { return false; }

            // test axis L = A1 x B1
            b1Radius = bx1.AxesHalfLength.x * Mathf.Abs(aFpSeparation[2, 1]) + bx1.AxesHalfLength.z * Mathf.Abs(aFpSeparation[0, 1]);
            b2Radius = bx2.AxesHalfLength.x * Mathf.Abs(aFpSeparation[1, 2]) + bx2.AxesHalfLength.z * Mathf.Abs(aFpSeparation[1, 0]);
            fAbsFpDistance = Mathf.Abs(aFpDistance[0] * aFpSeparation[2, 1] - aFpDistance[2] * aFpSeparation[0, 1]);
            if (fAbsFpDistance > b1Radius + b2Radius) { return false; }

            // test axis L = A1 x B2
            b1Radius = bx1.AxesHalfLength.x * Mathf.Abs(aFpSeparation[2, 2]) + bx1.AxesHalfLength.z * Mathf.Abs(aFpSeparation[0, 2]);
            b2Radius = bx2.AxesHalfLength.x * Mathf.Abs(aFpSeparation[1, 1]) + bx2.AxesHalfLength.y * Mathf.Abs(aFpSeparation[1, 0]);
            fAbsFpDistance = Mathf.Abs(aFpDistance[0] * aFpSeparation[2, 2] - aFpDistance[2] * aFpSeparation[0, 2]);
            if (fAbsFpDistance > b1Radius + b2Radius) { return false; }

            // test axis L = A2 x B0
            b1Radius = bx1.AxesHalfLength.x * Mathf.Abs(aFpSeparation[1, 0]) + bx1.AxesHalfLength.y * Mathf.Abs(aFpSeparation[0, 0]);
            b2Radius = bx2.AxesHalfLength.y * Mathf.Abs(aFpSeparation[2, 2]) + bx2.AxesHalfLength.z * Mathf.Abs(aFpSeparation[2, 1]);
            fAbsFpDistance = Mathf.Abs(aFpDistance[1] * aFpSeparation[0, 0] - aFpDistance[0] * aFpSeparation[1, 0]);
            if (fAbsFpDistance > b1Radius + b2Radius) { return false; }

            // test axis L = A2 x B1
            b1Radius = bx1.AxesHalfLength.x * Mathf.Abs(aFpSeparation[1, 1]) + bx1.AxesHalfLength.y * Mathf.Abs(aFpSeparation[0, 1]);
            b2Radius = bx2.AxesHalfLength.x * Mathf.Abs(aFpSeparation[2, 2]) + bx2.AxesHalfLength.z * Mathf.Abs(aFpSeparation[2, 0]);
            fAbsFpDistance = Mathf.Abs(aFpDistance[1] * aFpSeparation[0, 1] - aFpDistance[0] * aFpSeparation[1, 1]);
            if (fAbsFpDistance > b1Radius + b2Radius) { return false; }

            // test axis L = A2 x B2
            b1Radius = bx1.AxesHalfLength.x * Mathf.Abs(aFpSeparation[1, 2]) + bx1.AxesHalfLength.y * Mathf.Abs(aFpSeparation[0, 2]);
            b2Radius = bx2.AxesHalfLength.x * Mathf.Abs(aFpSeparation[2, 1]) + bx2.AxesHalfLength.y * Mathf.Abs(aFpSeparation[2, 0]);
            fAbsFpDistance = Mathf.Abs(aFpDistance[1] * aFpSeparation[0, 2] - aFpDistance[0] * aFpSeparation[1, 2]);
            if (fAbsFpDistance > b1Radius + b2Radius) { return false; }

            return true;
        }

        /// <summary>
        /// Moves the ray into the box's local frame and lets Unity's Bounds.IntersectRay run
        /// against an origin-centered box. The transform has unit scale, so rDist keeps world units
        /// along the ray.
        /// </summary>
        public static bool Ray_vs_Box(Ray ray, Box bx, out float rDist)
        {
            // LookRotation puts local z on Axis(2) and uses Axis(1) as up, so the local axes line
            // up with the box when its axes are orthonormal; Axis(0) is never read.
            Matrix4x4 toLocal = Matrix4x4.TRS(bx.Center, Quaternion.LookRotation(bx.Axis(2), bx.Axis(1)), Vector3.one);
            toLocal = toLocal.inverse;

            // Ray is a struct passed by value, so these writes do not reach the caller's ray.
            ray.origin = toLocal.MultiplyPoint3x4(ray.origin);
            ray.direction = toLocal.MultiplyVector(ray.direction);

            // Centered at zero because toLocal has already moved the box's center to the origin.
            Bounds bound = new Bounds(Vector3.zero, bx.AxesHalfLength * 2.0f); // 유니티 API 바운드이므로 [길이] 준다.
            bool isIntersect = bound.IntersectRay(ray, out rDist);

            return isIntersect;
        }

        /// <summary>
        /// For each axis, finds the ray parameters where the ray enters and leaves that pair of
        /// planes. It keeps the latest entry t0 and the earliest exit t1 and reports a hit when t0
        /// &lt; t1.
        /// </summary>
        public static bool Ray_vs_AaBox(Ray ray, Vector3 vcMin, Vector3 vcMax, out float rDist)
        {
            // Assigned first so the out parameter has a value on the miss path.
            rDist = 0.0f;

            float fOriginX = ray.origin.x;
            float fOriginY = ray.origin.y;
            float fOriginZ = ray.origin.z;

            float fDirX = ray.direction.x;
            float fDirY = ray.direction.y;
            float fDirZ = ray.direction.z;

            float tx_min, ty_min, tz_min;
            float tx_max, ty_max, tz_max;

            // A zero direction component gives an infinite inverse (+0 takes this branch, -0 the
            // other). With the origin strictly between the planes this yields -inf/+inf, which
            // does not constrain t0 or t1; with the origin outside the planes, both values share a
            // sign and the ray misses.
            float fInvDirX = 1.0f / fDirX;
            if (fInvDirX >= 0)
            {
                // For a negative inverse the ray moves toward smaller coordinates, so the max and
                // min planes swap roles, keeping tx_min <= tx_max. Example: vcMin.x = 1, vcMax.x =
                // 3, origin x = 0 and direction x = 2 give an inverse of 0.5, tx_min = 0.5 and
                // tx_max = 1.5.
                tx_min = (vcMin.x - fOriginX) * fInvDirX;
                tx_max = (vcMax.x - fOriginX) * fInvDirX;
            }
            else
            {
                tx_min = (vcMax.x - fOriginX) * fInvDirX;
                tx_max = (vcMin.x - fOriginX) * fInvDirX;
            }

            float fInvDirY = 1.0f / fDirY;
            if (fInvDirY >= 0)
            {
                ty_min = (vcMin.y - fOriginY) * fInvDirY;
                ty_max = (vcMax.y - fOriginY) * fInvDirY;
            }
            else
            {
                ty_min = (vcMax.y - fOriginY) * fInvDirY;
                ty_max = (vcMin.y - fOriginY) * fInvDirY;
            }

            float fInvDirZ = 1.0f / fDirZ;
            if (fInvDirZ >= 0)
            {
                tz_min = (vcMin.z - fOriginZ) * fInvDirZ;
                tz_max = (vcMax.z - fOriginZ) * fInvDirZ;
            }
            else
            {
                tz_min = (vcMax.z - fOriginZ) * fInvDirZ;
                tz_max = (vcMin.z - fOriginZ) * fInvDirZ;
            }

            float t0, t1;

            // find largest entering t value

            t0 = Mathf.Max(tx_min, ty_min);
            t0 = Mathf.Max(tz_min, t0);

            // find smallest exiting t value

            t1 = Mathf.Min(tx_max, ty_max);
            t1 = Mathf.Min(tz_max, t1);

            // t1 > float.Epsilon rejects boxes lying wholly behind the origin. A grazing touch
            // where t0 equals t1 counts as a miss.
            if ((t0 < t1) && (t1 > float.Epsilon))
            {     // condition for intersection 
                // When the origin is inside the box t0 is negative, and it is returned as is.
                rDist = t0;

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Intersects the infinite lines through each pair of points in slope-intercept form, so
        /// the hit may lie outside both segments. Lines with an x change below EPSILON are treated
        /// as vertical and get their own branches. Parallel lines return false and leave rfHitX and
        /// rfHitY untouched.
        /// </summary>
        public static bool Line_vs_Line(float f1_ax, float f1_ay, float f1_bx, float f1_by,
                                        float f2_ax, float f2_ay, float f2_bx, float f2_by,
                                        ref float rfHitX, ref float rfHitY)
        {
            float f1_dx = f1_bx - f1_ax;
            float f2_dx = f2_bx - f2_ax;

            // One threshold serves both vertical detection and the slope comparison for parallel
            // lines, so steep but non-vertical lines still take the slope path.
            float EPSILON = 0.00001f;

            // 첫 번째 직선이 수직선
            if (Mathf.Abs(f1_dx) < EPSILON)
            {
                // 두 직선 평행
                if (Mathf.Abs(f2_dx) < EPSILON)
                {
                    return false; // 충돌 X
                }

                float f2_rate = (f2_by - f2_ay) / f2_dx; // 두 번째 직선의 기울기

                // y_2 = a*x_2 + b ............... (Equation 2) b는 y절편
                // x_1 = x_2 = x 이고, y_2 = y 로 하고, b = f2_ay - a * f2_ax 이다. 
                // 이 식을 Equation 2에 대입하여 다음 식을 유도하였음. (y - f2_ay) / (x - f2_ax) = (f2_by - f2_ay) / f2_dx
                float f2_intercept = f2_ay - f2_ax / f2_dx * (f2_by - f2_ay);

                rfHitX = f1_ax;
                rfHitY = f1_ax * f2_rate + f2_intercept;

                return true;
            }

            // 두 번째 직선이 수직선
            if (Mathf.Abs(f2_dx) < EPSILON)
            {
                // 두 직선 평행
                if (Mathf.Abs(f1_dx) < EPSILON)
                {
                    return false;
                }

                float f1_rate = (f1_by - f1_ay) / f1_dx;
                float f1_intercept = f1_ay - f1_ax / f1_dx * (f1_by - f1_ay);

                rfHitX = f2_ax;
                rfHitY = f2_ax * f1_rate + f1_intercept;

                return true;
            }

            // 수직선이 아닐 때는 y = ax + b 형태

            // 직선1의 방정식
            // y_1 = a_1*x_1 + b_1 .................. (Equation 0)
            // 점 (f1_ax, f1_ay) ~ (f1_bx, f1_by) 통과
            float f1_yIntercept = f1_ay - f1_ax / f1_dx * (f1_by - f1_ay);

            // 직선2의 방정식
            // y_2 = a_2*x_2 + b_2 .................. (Equation 1)
            float f2_yIntercept = f2_ay - f2_ax / f2_dx * (f2_by - f2_ay);

            // 기울기 a
            float f1_gradientRate = (f1_by - f1_ay) / f1_dx;
            // Each intercept above equals ay minus slope times ax, written without the slope
            // variable.
            float f2_gradientRate = (f2_by - f2_ay) / f2_dx;

            // 두 직선 평행
            if (Mathf.Abs(f1_gradientRate - f2_gradientRate) < EPSILON)
            {
                // Coincident lines also have equal slopes, so overlapping collinear lines return
                // false here.
                return false;
            }

            // 식으로는 다음과 같다.
            //f1_gradientRate*f1_ax + gradient_offset_y1 = f2_gradientRate*f2_ax + gradient_offset_y2
            //(f1_gradientRate - f2_gradientRate) * x = gradient_offset_y2 - gradient_offset_y1
            float fHitX = (f2_yIntercept - f1_yIntercept) / (f1_gradientRate - f2_gradientRate);

            // Example: (0,0)-(2,2) has slope 1 and intercept 0, and (0,2)-(2,0) has slope -1 and
            // intercept 2. That gives x = (2 - 0) / (1 - (-1)) = 1 and y = 1.
            rfHitX = fHitX;
            rfHitY = fHitX * f1_gradientRate + f1_yIntercept;

            return true;
        }

        /// <summary>
        /// Segments cross when each one's endpoints fall on different sides of the line through the
        /// other. Misc.SameSide is asked both ways and either "same side" answer rejects, so
        /// touching or collinear endpoints count as Misc.SameSide decides.
        /// </summary>
        public static bool LineSegment_vs_LineSegment(Vector2 rA, Vector2 rB, Vector2 rS1, Vector2 rS2)
        {
            if (Misc.SameSide(rA, rB, rS1, rS2))
            {
                return false;
            }

            if (Misc.SameSide(rS1, rS2, rA, rB))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The side tests run first, so Line_vs_Line is only asked for a point already known to lie
        /// on both segments. rHit is unchanged on every false path.
        /// </summary>
        public static bool LineSegment_vs_LineSegment(Vector2 rA, Vector2 rB, Vector2 rS1, Vector2 rS2, ref Vector2 rHit)
        {
            if (!LineSegment_vs_LineSegment(rA, rB, rS1, rS2))
            {
                return false;
            }

            float lx = 0.0f;
            float ly = 0.0f;

            bool bResult = Line_vs_Line(rA.x, rA.y, rB.x, rB.y, rS1.x, rS1.y, rS2.x, rS2.y, ref lx, ref ly);
            if (!bResult)
            {
                return false;
            }

            rHit.x = lx;
            rHit.y = ly;

            return true;
        }

        //무한직선과선분
        public static bool Line_vs_LineSegment(Vector2 rA, Vector2 rB, Vector2 rS1, Vector2 rS2, ref Vector2 rHit, bool bLineForward)
        {
            // Only the segment is checked against the infinite line AB. With bLineForward the line
            // acts as a ray from rA toward rB, and at least one segment endpoint must have a
            // positive dot with B - A. Example: A = (0,0), B = (1,0), S1 = (-2,1), S2 = (-1,-1)
            // lie on different sides, but both dots are negative, so the result is false.
            bool bResult = !(Misc.SameSide(rA, rB, rS1, rS2));
            if (bResult && bLineForward)
            {
                Vector2 vFwd = rB - rA;
                Vector2 vLineToS1 = rS1 - rA;
                Vector2 vLineToS2 = rS2 - rA;

                bResult = (Vector2.Dot(vFwd, vLineToS1) > 0.0f) || (Vector2.Dot(vFwd, vLineToS2) > 0.0f);
            }
            if (!bResult)
            {
                return false;
            }

            float lx = 0.0f;
            float ly = 0.0f;
            // rHit is assigned whether or not Line_vs_Line found a point; the return value tells
            // which.
            bResult = Line_vs_Line(rA.x, rA.y, rB.x, rB.y, rS1.x, rS1.y, rS2.x, rS2.y, ref lx, ref ly);
            rHit.x = lx;
            rHit.y = ly;

            return (bResult);
        }

        /// <summary>
        /// Behaves like the overload above with bLineForward false, except rHit is left unchanged
        /// when the lines are parallel.
        /// </summary>
        public static bool Line_vs_LineSegment(Vector2 rA, Vector2 rB, Vector2 rS1, Vector2 rS2, ref Vector2 rHit)
        {
            if (Misc.SameSide(rA, rB, rS1, rS2))
            {
                return false;
            }

            float lx = 0.0f;
            float ly = 0.0f;
            bool bResult = Line_vs_Line(rA.x, rA.y, rB.x, rB.y, rS1.x, rS1.y, rS2.x, rS2.y, ref lx, ref ly);
            if (!bResult)
            {
                return false;
            }

            rHit.x = lx;
            rHit.y = ly;

            return true;
        }

        /// <summary>
        /// Corners are given in order around each quad, with edges a-b, b-c, c-d and d-a. All
        /// sixteen edge pairs are tested, because |= evaluates every call instead of stopping at
        /// the first hit.
        /// </summary>
        public static bool Quad2d_vs_Quad2d(Vector2 a1, Vector2 b1, Vector2 c1, Vector2 d1, Vector2 a2, Vector2 b2, Vector2 c2, Vector2 d2)
        {
            bool bIsOverlap = false;

            bIsOverlap |= LineSegment_vs_LineSegment(a1, b1, a2, b2);
            bIsOverlap |= LineSegment_vs_LineSegment(a1, b1, b2, c2);
            bIsOverlap |= LineSegment_vs_LineSegment(a1, b1, c2, d2);
            bIsOverlap |= LineSegment_vs_LineSegment(a1, b1, d2, a2);

            bIsOverlap |= LineSegment_vs_LineSegment(b1, c1, a2, b2);
            bIsOverlap |= LineSegment_vs_LineSegment(b1, c1, b2, c2);
            bIsOverlap |= LineSegment_vs_LineSegment(b1, c1, c2, d2);
            bIsOverlap |= LineSegment_vs_LineSegment(b1, c1, d2, a2);

            bIsOverlap |= LineSegment_vs_LineSegment(d1, c1, a2, b2);
            bIsOverlap |= LineSegment_vs_LineSegment(d1, c1, b2, c2);
            bIsOverlap |= LineSegment_vs_LineSegment(d1, c1, c2, d2);
            bIsOverlap |= LineSegment_vs_LineSegment(d1, c1, d2, a2);


            bIsOverlap |= LineSegment_vs_LineSegment(d1, a1, a2, b2);
            bIsOverlap |= LineSegment_vs_LineSegment(d1, a1, b2, c2);
            bIsOverlap |= LineSegment_vs_LineSegment(d1, a1, c2, d2);
            bIsOverlap |= LineSegment_vs_LineSegment(d1, a1, d2, a2);

            // With no crossing edges the quads are either apart or one lies wholly inside the
            // other, so testing one corner of each against the other quad settles the answer.
            if (!bIsOverlap)
            {
                bIsOverlap |= Misc.IsPointInQuad2d(a1, a2, b2, c2, d2);
                bIsOverlap |= Misc.IsPointInQuad2d(a2, a1, b1, c1, d1);
            }

            return bIsOverlap;
        }

        /// <summary>
        /// Tests the segment against the quad's four edges, then, if none cross, reports overlap
        /// when either segment endpoint lies inside the quad.
        /// </summary>
        public static bool Quad2d_vs_LineSegment(Vector2 a1, Vector2 b1, Vector2 c1, Vector2 d1, Vector2 a2, Vector2 b2)
        {
            bool bIsOverlap = false;

            bIsOverlap |= LineSegment_vs_LineSegment(a1, b1, a2, b2);
            bIsOverlap |= LineSegment_vs_LineSegment(b1, c1, a2, b2);
            bIsOverlap |= LineSegment_vs_LineSegment(d1, c1, a2, b2);
            bIsOverlap |= LineSegment_vs_LineSegment(d1, a1, a2, b2);

            if (!bIsOverlap)
            {
                bIsOverlap |= Misc.IsPointInQuad2d(a2, a1, b1, c1, d1);
                bIsOverlap |= Misc.IsPointInQuad2d(b2, a1, b1, c1, d1);
            }

            return bIsOverlap;
        }
    }
}
