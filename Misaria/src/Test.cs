/*
 * Pressing T in the viewer tool captures a 512×512 top-down orthographic scene image and saves it
 * as thumb.png. It then reloads that file and saves it again as thumb-restore.png, and OnGUI shows
 * the result over a background texture.
 */
using UnityEngine;
using System.IO;

public class Test : MonoBehaviour {
	public Texture2D m_Tx;
	public Texture2D m_TxBg;
	public float TEST = 45f;
	public float TEST_Y = 45f;
	public Color COLOR = new Color(1f,1f,1f,1f);

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.T))
		{
			Debug.Log("xyx");
			if(App.Instance.IsViewerTool){
				m_Tx = App.Instance.Controller.CaptureSceneOrthoTop(512, 512, false, TEST, TEST_Y, COLOR, true);

				byte[] pngBytes = m_Tx.EncodeToPNG();
				using (BinaryWriter bw = new BinaryWriter(File.Open("thumb.png" , FileMode.Create))) {
					bw.Write(pngBytes);
				}


				// LoadImage resizes this 8×8 texture to the PNG's own dimensions.
				m_Tx = new Texture2D(8, 8, TextureFormat.RGB24, false);
				BinaryReader br = new BinaryReader(File.Open("thumb.png" , FileMode.Open));

				m_Tx.LoadImage(br.ReadBytes((int)br.BaseStream.Length));
				br.Close();
				pngBytes = m_Tx.EncodeToPNG();

				using (BinaryWriter bw = new BinaryWriter(File.Open("thumb-restore.png" , FileMode.Create))) {
					bw.Write(pngBytes);
				}
			}
		}
	}

	void OnGUI()
	{
		// Nothing is drawn before the first capture; the background is drawn first so the capture
		// covers it.
		if(m_Tx != null)
		{
			GUI.DrawTexture(new Rect(0, 0, 512, 512), m_TxBg);
			GUI.DrawTexture(new Rect(0, 0, 512, 512), m_Tx);
		}
	}
}
