using UnityEngine;
using System;

namespace Algebra
{
    /// <summary>
    /// Small stateless helpers for the shape tests and the 2D renderer.
    /// </summary>
    public static class Misc
    {
        /// <summary>
        /// Smallest of the three components.
        /// </summary>
        public static float Min(Vector3 vc)
        {
            return Mathf.Min(vc.x, Mathf.Min(vc.y, vc.z));
        }

        /// <summary>
        /// Wraps an angle in degrees into 0..360. Values already inside stay as they are, and a
        /// whole positive or negative turn gives 360, so an arc from 0 to 360 (Renderer2d's
        /// DrawCircle) keeps its full sweep. Example: -90 gives 270, 370 gives 10, 720 gives 360.
        /// </summary>
        public static float NormalizeAngle(float fDeg)
        {
            if (fDeg < 0f || fDeg > 360f)
            {
                fDeg %= 360f;
                if (fDeg <= 0f)
                {
                    fDeg += 360f;
                }
            }
            return fDeg;
        }

        /// <summary>
        /// Whether the intervals [fMin1, fMax1] and [fMin2, fMax2] overlap; touching ends count.
        /// </summary>
        public static bool IsOverlapping1D(float fMin1, float fMax1, float fMin2, float fMax2)
        {
            return fMax1 >= fMin2 && fMax2 >= fMin1;
        }

        public static Vector4 ToVec4(Vector3 vc, float fW)
        {
            return new Vector4(vc.x, vc.y, vc.z, fW);
        }

        /// <summary>
        /// Whether rP1 and rP2 lie strictly on the same side of the line through rA and rB. A point
        /// on the line is on neither side, so the result is then false.
        /// </summary>
        public static bool SameSide(Vector2 rA, Vector2 rB, Vector2 rP1, Vector2 rP2)
        {
            return Cross(rA, rB, rP1) * Cross(rA, rB, rP2) > 0f;
        }

        /// <summary>
        /// Whether rP lies in the convex quad rA-rB-rC-rD (corners in order around the outline,
        /// either winding); the outline itself counts as inside.
        /// </summary>
        public static bool IsPointInQuad2d(Vector2 rP, Vector2 rA, Vector2 rB, Vector2 rC, Vector2 rD)
        {
            float f1 = Cross(rA, rB, rP);
            float f2 = Cross(rB, rC, rP);
            float f3 = Cross(rC, rD, rP);
            float f4 = Cross(rD, rA, rP);
            return (f1 >= 0f && f2 >= 0f && f3 >= 0f && f4 >= 0f) || (f1 <= 0f && f2 <= 0f && f3 <= 0f && f4 <= 0f);
        }

        /// <summary>
        /// iA / iB rounded up, e.g. 7 / 3 gives 3. A divisor of 0 gives 0.
        /// </summary>
        public static int IntegerDivisionRoundUp(int iA, int iB)
        {
            if (iB == 0)
            {
                return 0;
            }
            int iQ = iA / iB;
            if ((iA % iB != 0) && ((iA < 0) == (iB < 0)))
            {
                iQ++;
            }
            return iQ;
        }

        // z of (rB - rA) x (rP - rA): positive when rP is left of rA->rB.
        private static float Cross(Vector2 rA, Vector2 rB, Vector2 rP)
        {
            return (rB.x - rA.x) * (rP.y - rA.y) - (rB.y - rA.y) * (rP.x - rA.x);
        }
    }
}
