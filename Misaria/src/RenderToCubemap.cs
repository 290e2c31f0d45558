/*
 * Renders the camera into a cubemap, either on a timer when the interval is positive or whenever
 * the object has moved more than half a unit since the last render.
 */
using UnityEngine;

public class RenderToCubemap : MonoBehaviour {

    public Cubemap m_cubemap;

    public float m_fInterval = -1;
    private float m_fNextShot = 0; // Next Screenshot in x Seconds

    private Vector3 m_vcLastShot = Vector3.zero;

    // Use this for initialization
    void Start() {
    
    }

    void LateUpdate() {
        if (m_fInterval > 0) {
            m_fNextShot -= Time.deltaTime;
            if (m_fNextShot < 0) {
                this.Shoot();
            }
        } else {
            // The last position starts at the origin, so in this mode the first render happens
            // once the object is more than 0.5 units away from it.
            if ((m_vcLastShot - this.transform.position).magnitude > 0.5f) {
                this.Shoot();
            }
        }
    }

    private void Shoot() {
        if (m_cubemap == null) {
            return;
        }

        this.camera.enabled = false;
        this.camera.RenderToCubemap(m_cubemap);

        m_vcLastShot = this.transform.position;
        m_fNextShot = m_fInterval;
    }
}
