/*
 * Models an oriented box as a center, three unit axes and non-negative half lengths along each
 * axis. The constructors start the axes on world right, up and forward, and the Bounds constructor
 * gives an axis-aligned box matching the bounds. Vertex builds each corner by adding plus or minus
 * each scaled axis to the center. IsPointInBox turns a point's offset into the box's own frame,
 * using only axes 2 and 1, and compares it with the half lengths.
 */
using UnityEngine;

namespace Algebra
{
    //
    // class Box
    public class Box
    {
        Vector3     m_vcCenter      = Vector3.zero;       
        /// <summary>
        /// Local axes by index: 0 is the box's x, 1 its y, 2 its z; Axis(idx, ax) stores them
        /// normalized.
        /// </summary>
        Vector3[] m_Axes              = new Vector3[3];
        Vector3 m_AxesHalfLength = Vector3.zero;        // ---> x: half lengths along the corresponding local axes

        public Box()
        {
            m_Axes[0] = Vector3.right;
            m_Axes[1] = Vector3.up;
            m_Axes[2] = Vector3.forward;
        }

        public Box(Box bx)
        {
            m_vcCenter                  = bx.m_vcCenter;
            // Cloning gives the copy its own array, so later Axis(idx, ax) calls on either box
            // leave the other unchanged.
            m_Axes                      = (Vector3[])bx.m_Axes.Clone();
            m_AxesHalfLength    = bx.m_AxesHalfLength;
        }

        public Box(Bounds bnd)
        {
            // min plus extents is the bounds center, e.g. min (0,0,0) and extents (1,2,3) give
            // center (1,2,3).
            m_vcCenter          = bnd.min + bnd.extents;
            m_AxesHalfLength = bnd.extents;

            m_Axes[0] = Vector3.right;
            m_Axes[1] = Vector3.up;
            m_Axes[2] = Vector3.forward;
        }

        public Box(Vector3 vcCenter, Vector3 vcAxesHalfLength)
        {
            m_vcCenter              = vcCenter;
            // Assigning through the property rather than the field makes negative input positive.
            AxesHalfLength       = vcAxesHalfLength;

            m_Axes[0] = Vector3.right;
            m_Axes[1] = Vector3.up;
            m_Axes[2] = Vector3.forward;
        }

        //
        // Public Functions
        //
        public Vector3 Center
        {
            get
            {
                return m_vcCenter; 
            }

            set
            {
                m_vcCenter = value; 
            }
        }

        public Vector3 AxesHalfLength
        {
            get 
            {
                return m_AxesHalfLength; 
            }

            set
            {
                // Signs are dropped, so (-2,3,-1) is stored as (2,3,1).
                m_AxesHalfLength.x = Mathf.Abs(value.x);
                m_AxesHalfLength.y = Mathf.Abs(value.y);
                m_AxesHalfLength.z = Mathf.Abs(value.z);
            }
        }

        public Vector3 Axis(int idx)
        {
            // No range check; an index outside 0..2 throws IndexOutOfRangeException.
            return m_Axes[idx];
        }

        public void Axis(int idx, Vector3 ax)
        {
            // Unity's normalized yields the zero vector for a zero or near-zero input, so such an
            // axis is stored as zero.
            m_Axes[idx] = ax.normalized;
        }

        public string Print()
        {
            string str = string.Format(@"c:({0}/{1}/{2}); ax: ({3}/{4}/{5}); ({6}/{7}/{8}); ({9}/{10}/{11}); hd: ({12}/{13}/{14});",
                m_vcCenter.x, m_vcCenter.y, m_vcCenter.z,
                m_Axes[0].x, m_Axes[0].y, m_Axes[0].z, m_Axes[1].x, m_Axes[1].y, m_Axes[1].z, m_Axes[2].x, m_Axes[2].y, m_Axes[2].z,
                m_AxesHalfLength.x, m_AxesHalfLength.y, m_AxesHalfLength.z);

            return str;
        }

        public Vector3 Vertex(int iV)
        {
            // Corners 0..3 lie on the -z face and 4..7 on the +z face; for an unrotated box at the
            // origin with half lengths (1,1,1), vertex 1 is (1,1,-1) and vertex 4, behind it, is
            // (1,1,1).
            switch (iV)
            {
                case 0: // -xy
                    return Center + Axis(0)*AxesHalfLength.x*-1 + Axis(2)*AxesHalfLength.z*-1 + Axis(1)*AxesHalfLength.y*+1;

                case 1: // +xy
                    return Center + Axis(0)*AxesHalfLength.x*+1 + Axis(2)*AxesHalfLength.z*-1 + Axis(1)*AxesHalfLength.y*+1;

                case 2: // +x-y
                    return Center + Axis(0)*AxesHalfLength.x*+1 + Axis(2)*AxesHalfLength.z*-1 + Axis(1)*AxesHalfLength.y*-1;

                case 3: // -x-y
                    return Center + Axis(0)*AxesHalfLength.x*-1 + Axis(2)*AxesHalfLength.z*-1 + Axis(1)*AxesHalfLength.y*-1;

                // backside
                case 4: // -xy
                    return Center + Axis(0)*AxesHalfLength.x*+1 + Axis(2)*AxesHalfLength.z*+1 + Axis(1)*AxesHalfLength.y*+1;

                case 5: // +xy
                    return Center + Axis(0)*AxesHalfLength.x*-1 + Axis(2)*AxesHalfLength.z*+1 + Axis(1)*AxesHalfLength.y*+1;

                case 6: // +x-y
                    return Center + Axis(0)*AxesHalfLength.x*-1 + Axis(2)*AxesHalfLength.z*+1 + Axis(1)*AxesHalfLength.y*-1;

                case 7: // -x-y
                    return Center + Axis(0)*AxesHalfLength.x*+1 + Axis(2)*AxesHalfLength.z*+1 + Axis(1)*AxesHalfLength.y*-1;

                default: 
                    // Indices outside 0..7 return Vector3.zero instead of throwing.
                    return Vector3.zero;
            }
        }

        // - description
        // Collision algebra
        //  -the function tests if a point is within the oriented box.
        public bool IsPointInBox(Vector3 point)
        {
            Vector3 p_rel = (point - Center);

            // LookRotation maps local z to axis 2 and local y to axis 1; its inverse brings the
            // offset into box coordinates, with local x derived from those two rather than read
            // from axis 0.
            Quaternion qR  = Quaternion.Inverse(Quaternion.LookRotation(Axis(2), Axis(1)));
            Vector3 p_rot_obj = qR*p_rel;
            // Strict comparisons mean points on a face count as outside, and an axis with zero
            // half length contains nothing.
            bool bRet =     System.Math.Abs(p_rot_obj.x) < m_AxesHalfLength.x
                         && System.Math.Abs(p_rot_obj.y) < m_AxesHalfLength.y
                         && System.Math.Abs(p_rot_obj.z) < m_AxesHalfLength.z;

            return bRet;
        }
    }
}
