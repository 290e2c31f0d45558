using UnityEngine;


/// <summary>
/// ExecuteInEditMode makes Update run in the editor too, so the field tracks the object while
/// editing.
/// </summary>
[ExecuteInEditMode]
public class RyPK_Test : MonoBehaviour {
	public Vector3 m_Position = new Vector3();

	void Start() {
	}
	
	// Update is called once per frame
	void Update () {
		this.m_Position = this.gameObject.transform.position;
	}
}
