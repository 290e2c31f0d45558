/*
 * Runs a loaded scene in Unity: it sets GUI skin text colours, handles per-frame debug keys and
 * viewport resizes, switches between lightmapped and dynamic lighting, places the user camera, and
 * renders offscreen captures. OnScenePrepare applies lightmaps, picks dynamic lighting when no
 * lightmaps are used, and pushes screen size into shaders. It then fits the ground and places the
 * camera at the start node. OnSceneReady then arms the frame-rate check that Update drives through
 * CheckAutoAdjustQLevel. m_bUseDynamicLight is shared by the lighting, shader and shadow code.
 * Every capture goes through m_CaptureCamera into a temporary RenderTexture that is read back into
 * a Texture2D and then released.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public class SceneController : MonoBehaviour
{
	/// <summary>
	/// Set by EnableDynamicLight; PrepareViewportDepShaderAttr and OnGfxQualityChanged read it, so
	/// it must be set before they run.
	/// </summary>
	private bool m_bUseDynamicLight = false;
	private bool m_bAutoAdjustQLevel = false;
	/// <summary>
	/// Becomes true once CheckAutoAdjustQLevel has lowered the quality level at least once; only
	/// OnSceneReady clears it.
	/// </summary>
	private bool m_bQLevelAdjusted;
	/// <summary>
	/// Frames counted during the current 3-second measuring window.
	/// </summary>
	private int m_iCountedFrames = 0;
	/// <summary>
	/// Seconds left in the measuring window; the window closes when this drops below zero.
	/// </summary>
	private float m_fTimeoutAdjustQLevel = 0;
	/// <summary>
	/// Cooldown in seconds that blocks measuring; it starts at -1 so no cooldown is active until
	/// OnSceneReady or a quality drop sets it.
	/// </summary>
	private float m_fTimeoutAutoAdjustedQLevel = -1;
	/// <summary>
	/// Last seen pixel size of the first main camera; Update compares it each frame to detect
	/// viewport resizes.
	/// </summary>
	private Vector2 m_vcLastDetectedCamPixelDim;
	

	/// <summary>
	/// Turning this on from outside does not reset the frame counter or window timer, so measuring
	/// resumes from their current values.
	/// </summary>
	public bool AutoAdjustQLevel { get{ return m_bAutoAdjustQLevel; } set{ m_bAutoAdjustQLevel = value; } }
	public bool QLevelAdjusted { get{ return m_bQLevelAdjusted; } }
	/// <summary>
	/// Positive while the post-adjustment cooldown is still running down.
	/// </summary>
	public float TimeoutAutoAdjustedQLevel { get{ return m_fTimeoutAutoAdjustedQLevel; } }
	public bool IsDynamicLightUsed { get{ return m_bUseDynamicLight; } }
	
	/// <summary>
	/// Must carry a Camera component; the capture methods rewrite its rendering path, projection
	/// and target texture, and CaptureSceneOrthoTop and CaptureScene(int) also move it.
	/// </summary>
	public GameObject			m_CaptureCamera;
	/// <summary>
	/// Both target sizes stay zero until SetTargetDisplaySize is called, and F5 in IMS mode does
	/// nothing while either is zero.
	/// </summary>
	private int					m_iTargetDisplayWidth;
	private int					m_iTargetDisplayHeight;
	/// <summary>
	/// Toggled by Ctrl+K in debug mode to highlight materials that use the ds lightmap shader.
	/// </summary>
	private bool				m_bShowDSLm = false;
	
	// Use this for initialization
	public void Init()
	{
		// Seeding the size here keeps the first loaded Update from reporting a resize.
		m_vcLastDetectedCamPixelDim = new Vector2(App.Instance.MainCameras[0].pixelWidth, App.Instance.MainCameras[0].pixelHeight);
		
		// workaround to adecuate the wrong color setting :x
		GUISkin skin	= App.Instance.m_SkinUC;
		// Opaque black, applied to every listed style and to the first custom style.
		Color		col	= new Color(0, 0, 0, 1);
		
		GuiHelper.SetTextColor(skin.label, col);
		GuiHelper.SetTextColor(skin.button, col);
		GuiHelper.SetTextColor(skin.toggle, col);
		GuiHelper.SetTextColor(skin.box, col);
		GuiHelper.SetTextColor(skin.window, col);
		
		GuiHelper.SetTextColor(skin.textField, col);
		GuiHelper.SetTextColor(skin.textArea, col);
		
		// Assumes the skin has at least one custom style.
		skin.customStyles[0].normal.textColor = col;
	}
	
	// Update is called once per frame
	private void Update ()
	{
		// Debug drawing, the highlight toggle, the quality check and resize detection run only
		// after the importer reports LOADED; the reflection counter reset and the key handling
		// below run in every state.
		SceneImporter.EnStatus eState = App.Instance.Importer.State;
		if (eState == SceneImporter.EnStatus.LOADED) {
			if (App.Instance.IsDebugMode) {
				DrawBoundingBox();
			}
			if( App.Instance.IsDebugMode ){
				if( Input.GetKey(KeyCode.RightControl) 
					|| Input.GetKey(KeyCode.LeftControl)){
					if( Input.GetKeyDown(KeyCode.K) 
						&& App.Instance.Importer.UsingLightmaps){
						// Green marks the highlight as on and white resets it; the colour goes
						// into the shared material, so every renderer using that material changes.
						m_bShowDSLm = !m_bShowDSLm;
						Color dscol = m_bShowDSLm 
							? new Color(0, 1, 0, 1)
							: new Color(1,1,1, 1);
						// Every press scans all scene objects, and only active ones whose first
						// shared material uses the ds shader are touched.
						GameObject[] gos = (GameObject[])GameObject.FindObjectsOfType(typeof(GameObject));
						foreach( GameObject go in gos){
							if( !go.activeInHierarchy)
								continue;
							if( (go.renderer != null ) 
								&& go.renderer.sharedMaterials.Length > 0 
								&& go.renderer.sharedMaterials[0].shader.name.Contains("play_lm_uni_ds") ){
								go.renderer.sharedMaterials[0]
											.SetColor("_HLColor", dscol);
							}
						}
					}
				}
			}
			
			CheckAutoAdjustQLevel();
			
			// Exact float comparison against the camera's pixel size; any change notifies the GUI
			// frame and rewrites the screen size in shaders.
			if( m_vcLastDetectedCamPixelDim.x != App.Instance.MainCameras[0].pixelWidth 
				|| m_vcLastDetectedCamPixelDim.y != App.Instance.MainCameras[0].pixelHeight ){
				Debug.Log("ApplyVieportsizeChanged");
				m_vcLastDetectedCamPixelDim = new Vector2(App.Instance.MainCameras[0].pixelWidth, App.Instance.MainCameras[0].pixelHeight);
				
				App.Instance.GuiFrame.OnViewportSizeChanged();
				
				PrepareViewportDepShaderAttr();
			}
		}
		
		MirrorReflection.ms_Rendered = 0;	// clear rendered reflection
		
		// F5 has a different effect per mode: in IMS mode it applies the stored target resolution
		// windowed, and in OVR mode it flips fullscreen. Other modes ignore it.
		if( Input.GetKeyDown(KeyCode.F5)){
			if( App.Instance.IsIMSMode){
				if( m_iTargetDisplayWidth != 0 && m_iTargetDisplayHeight != 0){
					Debug.Log("cur: " + Screen.width + " / " + Screen.height);
					Debug.Log("tar: " + m_iTargetDisplayWidth + " / " + m_iTargetDisplayHeight);
					Debug.Log("try to set target display resolution");
					Screen.SetResolution(m_iTargetDisplayWidth, m_iTargetDisplayHeight, false);
				}
			}
			else if(App.Instance.IsOVRMode){
				Debug.Log("set to fullscreen: " + !Screen.fullScreen);
				Screen.fullScreen = !Screen.fullScreen;
			}
		}
		
		if( Input.GetKeyDown(KeyCode.F4) || Input.GetButtonUp("ActionButton")){
			OVRToggleCollision();
		}
		
		if( Input.GetButtonUp("StartButton")){
			SetCameraToStart();
		}
	}

	/// <summary>
	/// Flips the OVR character controller between layers 8 and 12, and any other layer becomes 8.
	/// Moving back to 8 also lifts it 0.2 units. OnSceneReady calls this once, so the layer it ends
	/// up on depends on the layer it had before.
	/// </summary>
	private void OVRToggleCollision ()
	{
		if( App.Instance.IsOVRMode){
			CharacterController charCtrl = App.Instance.OVR_ROOT.GetComponentInChildren<CharacterController>();
			if( charCtrl != null){
				if( charCtrl.gameObject.layer == 8){
					charCtrl.gameObject.layer = 12;	// IgnoreCollisions
				} else {
					charCtrl.gameObject.layer = 8;	// DynamicObstacles
					charCtrl.gameObject.transform.position = charCtrl.gameObject.transform.position 
																+ Vector3.up*0.2f;
				}
			}
		}
	}
	
	// LateUpdate is called once per frame after Update has finished
	private void LateUpdate ()
	{
	}
	
	/// <summary>
	/// UsingLightmaps is read only after ApplyLightmaps has run. The lighting flag is then set
	/// before the quality level is re-applied and before PrepareViewportDepShaderAttr, which reads
	/// it.
	/// </summary>
	public void OnScenePrepare ()
	{
		App.Instance.Importer.ApplyLightmaps();
		
		m_bUseDynamicLight = !App.Instance.Importer.UsingLightmaps;
		EnableDynamicLight(m_bUseDynamicLight, true);
		
		App.Instance.SetGfxQuality(QualitySettings.GetQualityLevel());
		
		PrepareViewportDepShaderAttr();
		
		// The ground is centred on the scene bounds and made twice their horizontal size: for
		// example, bounds of 20 by 30 give a ground of 40 by 60. Its centre sits 0.051 below the
		// bounds' lowest point, and its scale is 0.1 thick.
		GameObject goGround = Helper.FindChild(null, "_ground");
		if( goGround != null ){
			Vector3 groundCenter = Vector3.Lerp(App.Instance.Importer.SceneBounds.min,
												App.Instance.Importer.SceneBounds.max, 0.5f);
			groundCenter.y = App.Instance.Importer.SceneBounds.min.y - 0.051f;
			goGround.transform.position = groundCenter;
			goGround.transform.localScale = new Vector3(App.Instance.Importer.SceneBounds.size.x*2.0f,
														0.1f,
														App.Instance.Importer.SceneBounds.size.z*2.0f);
		}
		
		// The camera is placed last, after ground and lighting, because SetCameraTo raycasts
		// against scene colliders.
		SetCameraToStart();
	}
	
	/// <summary>
	/// Outside VR, this switches the user camera to manual with a 1-second standby. Outside
	/// screenshot and VR modes, it arms the quality check with a 3-second window and a 3-second
	/// cooldown, so counting starts about 3 seconds after this call.
	/// </summary>
	public void OnSceneReady ()
	{
		if (!App.Instance.IsVRModeActive) {
			UserCamera uc = App.Instance.MainCameras[0].GetComponent<UserCamera>();
			uc.Bhv = UserCamera.EnBhv.MANUAL;
			uc.StandbyTimeout = 1.0f;
		}
		
		if (!App.Instance.IsScreenShotMode 
			&& !App.Instance.IsVRModeActive) {
			m_bAutoAdjustQLevel = true;
			m_bQLevelAdjusted = false;
			m_iCountedFrames = 0;
			m_fTimeoutAdjustQLevel = 3.0f;
			m_fTimeoutAutoAdjustedQLevel = 3.0f;
			Debug.Log("AutoAdjustQLevel");
		}
		
		OVRToggleCollision();
		
		if( App.Instance.IsOVRMode){
			// The OVR player controller is activated only after the camera has been placed and
			// collision toggled.
			GameObject PlayerCtrl = Helper.FindChild(App.Instance.OVR_ROOT, "OVRPlayerController");
			PlayerCtrl.SetActive(true);
		}
	}

	/// <summary>
	/// Materials with _ScreenW get the current camera pixel size in _ScreenW and _ScreenH.
	/// Otherwise, when dynamic lighting is on, _CubemapAlbedo is set to 1.25. The writes go to
	/// sharedMaterial, so all renderers sharing that material receive the values.
	/// </summary>
	private void PrepareViewportDepShaderAttr ()
	{
		Debug.Log("PrepareViewportDepShaderAttr (" + m_vcLastDetectedCamPixelDim.x + "/" + m_vcLastDetectedCamPixelDim.y + ")");
		GameObject[] gos = (GameObject[])GameObject.FindObjectsOfType(typeof(GameObject));
		foreach( GameObject go in gos){
			if( !go.activeInHierarchy)
				continue;
			if( (go.renderer != null ) && (go.renderer.sharedMaterial != null ) && go.renderer.material.HasProperty("_ScreenW") ){
				go.renderer.sharedMaterial.SetFloat("_ScreenW", m_vcLastDetectedCamPixelDim.x);
				go.renderer.sharedMaterial.SetFloat("_ScreenH", m_vcLastDetectedCamPixelDim.y);
			}
			else if( m_bUseDynamicLight
					&& go.renderer != null 
					&& go.renderer.sharedMaterial != null
					&& go.renderer.material.HasProperty("_CubemapAlbedo") ){
				// to avoid metallic objects that produce black reflection
				// when using DynamicLighting which has darker results
				go.renderer.sharedMaterial.SetFloat("_CubemapAlbedo", 1.25f);
			}
		}
	}
	
	/// <summary>
	/// Chooses the first camera node flagged bMain, falling back to the first node; the import
	/// camera list must not be empty.
	/// </summary>
	public void SetCameraToStart(){
		Debug.Log("SetCameraToStart");
		List<SceneImporter.CamNode> camList = App.Instance.Importer.CamList;
		SceneImporter.CamNode cnStart = camList[0];
		foreach(SceneImporter.CamNode cn in camList){
		    if(cn.bMain){
				cnStart = cn;
		    	break;
			}
		}
		SetCameraTo(cnStart.pos, cnStart.rot);
	}
	
	/// <summary>
	/// fLastFloorY is the lower of the bounds' min and max y, which is the bottom of the scene
	/// bounds.
	/// </summary>
	public void SetCameraTo(Vector3 vcPos, Quaternion rot){
		// support placing camera on top of the last floor
		float fLastFloorY = Mathf.Min(App.Instance.Importer.SceneBounds.min.y, 
									  App.Instance.Importer.SceneBounds.max.y
									);
		if( !App.Instance.IsVRModeActive ){
			App.Instance.DefaultCamera.EgoGroundHeight = fLastFloorY;
		}
		
		if (!App.Instance.IsVRModeActive) {
			// Only the EGO behaviour adjusts height; other non-VR behaviours keep the given
			// position.
			if (App.Instance.DefaultCamera.Bhv == UserCamera.EnBhv.EGO) {
				RaycastHit hitInfo;
				// If the floor is closer than eye height, the camera drops to 0.1 above the hit.
				// For example, a floor 0.5 below lowers y by 0.4.
				if (Physics.Raycast(vcPos, -Vector3.up, out hitInfo, 65535.0f)) {
					float fDist = (hitInfo.point - vcPos).magnitude;
					Debug.Log("fDist down: " + fDist);
					if (fDist < UserCamera.EYE_HEIGHT) {
						vcPos.y -= fDist - 0.1f;
					}
				} else if (Physics.Raycast(vcPos, Vector3.up, out hitInfo, 65535.0f)) {
					float fDist = (hitInfo.point - vcPos).magnitude;
					Debug.Log("fDist up: " + fDist);
					if (fDist < UserCamera.EYE_HEIGHT) {
						vcPos.y += fDist + 0.1f;
					}
				} else {
					Debug.Log("hit failed");
					// With no hit in either direction, the camera is placed at eye height plus 0.2
					// above the bounds bottom.
					vcPos.y = fLastFloorY + UserCamera.EYE_HEIGHT + 0.2f;
				}
			}
		} else {
			RaycastHit hitInfo;
			// In VR the position snaps to the ground hit, or to the bounds bottom when nothing is
			// hit.
			if (Physics.Raycast(vcPos, -Vector3.up, out hitInfo, 65535.0f)) {
				vcPos.y = hitInfo.point.y;
			} else {
				vcPos.y = fLastFloorY;
			}
		}
		
		Debug.Log("set camera to " + vcPos);
		
		// IMS and OVR rigs take only the yaw of the rotation, and OVR is lifted 0.25. The plain
		// camera gets the full rotation through PlaceCamera.
		if( App.Instance.IsIMSMode){
			GameObject goCapsule = Helper.FindChild(App.Instance.IMS_ROOT, "origin");
			goCapsule.transform.position = vcPos;
			
			GameObject goControl = Helper.FindChild(App.Instance.IMS_ROOT, "origin/head/ctrl");
			Vector3 vcRotEuler = rot.eulerAngles;
			goControl.transform.rotation = Quaternion.Euler(0, vcRotEuler.y, 0);
		}else if(App.Instance.IsOVRMode){
			GameObject goControl = Helper.FindChild(App.Instance.OVR_ROOT, "OVRPlayerController");
			goControl.transform.position = vcPos+Vector3.up*0.25f;
			Vector3 vcRotEuler = rot.eulerAngles;
			goControl.transform.rotation = Quaternion.Euler(0, vcRotEuler.y, 0);
		}
		else{
			App.Instance.MainCameras[0].gameObject.GetComponent<UserCamera>().PlaceCamera(vcPos, rot);
		}
	}
	
	/// <summary>
	/// Draws the twelve edges of the scene bounds in half-transparent green: four on the +z face,
	/// four on the -z face, and four joining them.
	/// </summary>
	private void DrawBoundingBox(){
		Color col = new Color(0, 0.8f, 0, 0.5f);
		Bounds bnd = App.Instance.Importer.SceneBounds;
		Vector3 halfExtends = new Vector3(bnd.extents.x,
											bnd.extents.y,
											bnd.extents.z);
		Vector3 center = new Vector3(	bnd.center.x,
										bnd.center.y,
										bnd.center.z);
		DebugRenderer.DrawLine(center + new Vector3(-halfExtends.x, halfExtends.y, halfExtends.z), center + new Vector3(halfExtends.x, halfExtends.y, halfExtends.z), col, true);
		DebugRenderer.DrawLine(center + new Vector3(-halfExtends.x, -halfExtends.y, halfExtends.z), center + new Vector3(halfExtends.x, -halfExtends.y, halfExtends.z), col, true);
		DebugRenderer.DrawLine(center + new Vector3(-halfExtends.x, halfExtends.y, halfExtends.z), center + new Vector3(-halfExtends.x, -halfExtends.y, halfExtends.z), col, true);
		DebugRenderer.DrawLine(center + new Vector3(halfExtends.x, halfExtends.y, halfExtends.z), center + new Vector3(halfExtends.x, -halfExtends.y, halfExtends.z), col, true);
		
		DebugRenderer.DrawLine(center + new Vector3(-halfExtends.x, halfExtends.y, -halfExtends.z), center + new Vector3(halfExtends.x, halfExtends.y, -halfExtends.z), col, true);
		DebugRenderer.DrawLine(center + new Vector3(-halfExtends.x, -halfExtends.y, -halfExtends.z), center + new Vector3(halfExtends.x, -halfExtends.y, -halfExtends.z), col, true);
		DebugRenderer.DrawLine(center + new Vector3(-halfExtends.x, halfExtends.y, -halfExtends.z), center + new Vector3(-halfExtends.x, -halfExtends.y, -halfExtends.z), col, true);
		DebugRenderer.DrawLine(center + new Vector3(halfExtends.x, halfExtends.y, -halfExtends.z), center + new Vector3(halfExtends.x, -halfExtends.y, -halfExtends.z), col, true);
		
		DebugRenderer.DrawLine(center + new Vector3(-halfExtends.x, halfExtends.y, halfExtends.z), center + new Vector3(-halfExtends.x, halfExtends.y, -halfExtends.z), col, true);
		DebugRenderer.DrawLine(center + new Vector3(halfExtends.x, halfExtends.y, halfExtends.z), center + new Vector3(halfExtends.x, halfExtends.y, -halfExtends.z), col, true);
		DebugRenderer.DrawLine(center + new Vector3(-halfExtends.x, -halfExtends.y, halfExtends.z), center + new Vector3(-halfExtends.x, -halfExtends.y, -halfExtends.z), col, true);
		DebugRenderer.DrawLine(center + new Vector3(halfExtends.x, -halfExtends.y, halfExtends.z), center + new Vector3(halfExtends.x, -halfExtends.y, -halfExtends.z), col, true);
	}
	
	/// <summary>
	/// The three default sun lights follow the flag. The shadow light is on only when the flag is
	/// set and the quality level is 5. These objects must be active, because GameObject.Find only
	/// returns active objects.
	/// </summary>
	public void EnableDynamicLight(bool bOnOff, bool bRecalcCubemaps){
		m_bUseDynamicLight = bOnOff;
		
		if( bOnOff ){
			SceneImporter.SceneInf scnInfo	= App.Instance.Importer.SceneInfo;
			RenderSettings.ambientLight		= scnInfo.colAmbientDef;
		}
		
		GameObject go 	= GameObject.Find("_defaultLights/default_sun_light_a");
		go.light.enabled 	= bOnOff;
		go 	= GameObject.Find("_defaultLights/default_sun_light_b");
		go.light.enabled 	= bOnOff;
		go 	= GameObject.Find("_defaultLights/default_sun_light_c");
		go.light.enabled 	= bOnOff;
		go 	= GameObject.Find("_defaultLights/default_sun_light_shadow");
		go.light.enabled 	= bOnOff && QualitySettings.GetQualityLevel() == 5;
		
		List<GameObject> goLightList = App.Instance.Importer.ListLights;
		// With dynamic light on, imported directional lights are deactivated. The last one with
		// intensity above 0.0001 lends its pose and colour to the shadow light. Other lights stay
		// active only above 0.025 intensity. With it off, every imported light is deactivated and
		// the glow light is then restored.
		foreach(GameObject lgObj in goLightList){
			if (bOnOff && lgObj.light.type == LightType.Directional ) {
				// sun shadow
				if (lgObj.light.intensity > 0.0001f) {
					GameObject goShadow = GameObject.Find("_defaultLights/default_sun_light_shadow");
					goShadow.transform.rotation = lgObj.transform.rotation;
					goShadow.transform.position = lgObj.transform.position;
					goShadow.light.color = lgObj.light.color;
				}
				lgObj.SetActive(false);
			}
			else
				lgObj.SetActive(bOnOff && lgObj.light.intensity > 0.025f);
		}
		if( !bOnOff){
			EnableGlowLight(true);
		}
		
		if( bRecalcCubemaps)
			App.Instance.Importer.SetupCubmaps();
	}
	/// <summary>
	/// Affects only the first directional light in the import list. It always sets intensity to
	/// 0.25, even when disabling, and does nothing if there is no directional light.
	/// </summary>
	private void EnableGlowLight(bool bEnable){
		// set next glow if exists
		List<GameObject> goLightList = App.Instance.Importer.ListLights;
		foreach(GameObject lgObj in goLightList){
			if( lgObj.light.type == LightType.Directional ){
				lgObj.SetActive(bEnable);
				
				// persistant fake glow light in dynamic mode
				lgObj.light.intensity = 0.25f;
				break;
			}
		}
	}
	
	/// <summary>
	/// For each lightmapped object, builds a lightmap-only material, using the alpha variant when
	/// the current shader name contains "alpha". It copies colour, lightmap texture, UV2 offset and
	/// scale, and the value scale with w set to 1, and keeps the old material in MatBackup for the
	/// restore branch.
	/// </summary>
	private void SetShowLightmapsOnly(bool bShow){
		Debug.Log("SetShowLightmapsOnly: " + bShow);
		List<SceneImporter.LightMapObj>	vLmObjs	= App.Instance.Importer.LightmapObjects;
		foreach( SceneImporter.LightMapObj lmObj in vLmObjs){
			if( bShow){
				bool bAlpha 			= 	lmObj.gbj.renderer.material.shader.name.Contains("alpha");
				Material matLmBack 		= 	lmObj.gbj.renderer.material;
				Material matLmOnly		= 	new Material( bAlpha
																? Shader.Find("play/play_lmONLY_uni_alpha")
																: Shader.Find("play/play_lmONLY_uni"));
				matLmOnly.SetColor("_Color", matLmBack.GetColor("_Color"));
				matLmOnly.SetTexture("_LmTex", matLmBack.GetTexture("_LmTex"));
				matLmOnly.SetFloat("_LmTxOffsetX", lmObj.vcUv2Offset.x);
				matLmOnly.SetFloat("_LmTxOffsetY", lmObj.vcUv2Offset.y);
				matLmOnly.SetFloat("_LmTxScaleX", lmObj.vcUv2Scale.x);
				matLmOnly.SetFloat("_LmTxScaleY", lmObj.vcUv2Scale.y);
				matLmOnly.SetVector("_LmValueScale", new Vector4(lmObj.vcMapValueScale.x,
																lmObj.vcMapValueScale.y,
																lmObj.vcMapValueScale.z,
																1));
				lmObj.MatBackup	= matLmBack;
				lmObj.gbj.renderer.material	= matLmOnly;
			}else{
				lmObj.gbj.renderer.material	= lmObj.MatBackup;
			}
		}
		// glow light toggle
		EnableGlowLight(!bShow);
	}
	
	/// <summary>
	/// Shadows need both quality level 5 and dynamic lighting.
	/// </summary>
	public void OnGfxQualityChanged (int iLvl)
	{
		bool bShadows = (iLvl == 5 && IsDynamicLightUsed);
		GameObject goShadows = GameObject.Find("_defaultLights/default_sun_light_shadow");
		goShadows.GetComponent<Light>().enabled = bShadows;
	}
	
	/// <summary>
	/// The cooldown runs down even while auto-adjust is off. Measuring needs auto-adjust on, the
	/// cooldown expired, and the scene loaded.
	/// </summary>
	private void CheckAutoAdjustQLevel(){
		if (m_fTimeoutAutoAdjustedQLevel > 0) {
			m_fTimeoutAutoAdjustedQLevel -= Time.deltaTime;
		}
		if (!m_bAutoAdjustQLevel) {
			return;
		}
		if ( m_fTimeoutAutoAdjustedQLevel > 0) {
			return;
		}
		SceneImporter.EnStatus eState = App.Instance.Importer.State;
		if (eState != SceneImporter.EnStatus.LOADED) {
			return;
		}

		if (m_fTimeoutAdjustQLevel > 0) {
			m_fTimeoutAdjustQLevel -= Time.deltaTime;
			m_iCountedFrames++;
			if (m_fTimeoutAdjustQLevel < 0) {
				Debug.Log("m_iCountedFrames: " + m_iCountedFrames);
				
				m_bAutoAdjustQLevel = false;
				// Frames divided by the 3-second window give the average frame rate. For example,
				// 45 frames gives 15, which is below 20, so level 3 drops to 2 with a 5-second
				// cooldown.
				if (m_iCountedFrames / 3.0f < 20) {
					// time for 3 secs is countdown, so frames a counted thrice
					int qlevel = QualitySettings.GetQualityLevel();
					// Level 0 is never lowered. At level 1 the drop to 0 ends auto-adjusting;
					// higher levels re-arm another 3-second window after the cooldown.
					if (qlevel > 0) {
						Debug.Log("auto adjust qlevel");
						App.Instance.SetGfxQuality(QualitySettings.GetQualityLevel()-1);
						m_fTimeoutAutoAdjustedQLevel = 5;
						m_bQLevelAdjusted = true;
						
						if( qlevel > 1){
							m_bAutoAdjustQLevel = true;
							m_iCountedFrames = 0;
							m_fTimeoutAdjustQLevel = 3.0f;
							Debug.Log("restart AutoAdjustQLevel");
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Renders from the capture camera's current pose in perspective. Clear flags and skybox come
	/// from the main camera, and the result is written as an opaque RGB24 PNG that replaces any
	/// existing file at strPath.
	/// </summary>
	public void CaptureScene(string strPath, int iWidth, int iHeight)
	{
		int startTime = Environment.TickCount;
		
		Debug.Log(string.Format("captureScene with {0}x{1}", iWidth, iHeight));

		RenderTexture rt = new RenderTexture(iWidth, iHeight, 24);

		Camera cam = m_CaptureCamera.GetComponent<Camera>();
		cam.renderingPath = RenderingPath.DeferredLighting;
		cam.nearClipPlane = 0.1f;
		cam.orthographic = false;
		cam.targetTexture = rt;
		
		Skybox skyUC = App.Instance.MainCameras[0].gameObject.GetComponent<Skybox>(); 
		cam.clearFlags = App.Instance.MainCameras[0].clearFlags;
		if (skyUC != null) {
			// Copies the main camera's skybox so captures match the on-screen background; the
			// capture camera's skybox from an earlier call is reused.
			Skybox skyCap = cam.GetComponent<Skybox>();
			if (skyCap == null) {
				skyCap = cam.gameObject.AddComponent<Skybox>();
			}
			skyCap.material = skyUC.material;
		}
		// For example, 1920 by 1080 gives an aspect of about 1.78.
		cam.aspect = (float)iWidth / (float)iHeight;
		cam.Render();

		// ReadPixels copies from the active render target, so the texture must be made active
		// first.
		RenderTexture.active = rt;
		Texture2D screenShot = new Texture2D(rt.width, rt.height, TextureFormat.RGB24, false);
		screenShot.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
		screenShot.Apply();

		cam.targetTexture = null;
		RenderTexture.active = null;
		rt.Release();
		Destroy(rt);

		byte[] bytes = screenShot.EncodeToPNG();
		File.WriteAllBytes(strPath, bytes);

		Destroy(screenShot);
		
		int endTime = Environment.TickCount;
		int elapsed = endTime - startTime;
		Debug.Log("capture screen took: " + elapsed + "ms");
	}
	
	/// <summary>
	/// Returns a new texture that the caller must destroy. When bAutoCrop is set, transparent
	/// borders are cropped, and bMaskoutAlpha derives per-pixel alpha from extra renders.
	/// </summary>
	public Texture2D CaptureSceneOrthoTop(int iCaptureW, int iCaptureH, bool bAutoCrop, float fDegIncl, float fRotY, Color colBg, bool bMaskoutAlpha)
	{
		Debug.Log("CaptureSceneOrthoTop");
		Bounds sceneBounds = App.Instance.Importer.SceneBounds;
		
		RenderTexture rt = new RenderTexture(iCaptureW, iCaptureH, 24);

		float fDimX = sceneBounds.size.x;
		float fDimY = sceneBounds.size.y;
		float maxDim = Mathf.Max(fDimX, fDimY);
		Debug.Log("bnd: " + sceneBounds);
		Debug.Log("fDegIncl: " + fDegIncl);
		Debug.Log("fRotY: " + fRotY);
		
		// The camera sits maxDim+10 from the bounds centre, pitched by fDegIncl and then yawed by
		// fRotY, looking at the centre.
		m_CaptureCamera.transform.position = sceneBounds.center + 
												Quaternion.Euler(0, fRotY, 0) * 
													Quaternion.Euler(fDegIncl, 0, 0) * new Vector3(0, 0, -(maxDim+10));
		m_CaptureCamera.transform.rotation = Quaternion.LookRotation((sceneBounds.center - m_CaptureCamera.transform.position).normalized);
		Camera cam = m_CaptureCamera.GetComponent<Camera>();
		cam.renderingPath = RenderingPath.DeferredLighting;
		cam.nearClipPlane = 0.1f;
		cam.orthographic = true;
		// Half the larger of the x and y sizes, times the square root of two. For example, sizes
		// 40 and 10 give 20, then about 28.28.
		float fMaxD = (fDimX > fDimY ? fDimX : fDimY)*0.5f;
		fMaxD = Mathf.Sqrt(fMaxD*fMaxD + fMaxD*fMaxD);
		cam.orthographicSize = fMaxD;
		cam.targetTexture = rt;
		cam.aspect = 1;
		
		// get orientation bounds
		Algebra.Box	boxBnds	= new Algebra.Box(sceneBounds);
		Vector2		min = Vector2.zero;
		Vector2		max = Vector2.zero;
		// Projects the eight box corners at that first orthographic size to get the scene's extent
		// in viewport units.
		for(int i=0; i<8; ++i){
			Vector3 V	= boxBnds.Vertex(i);
			V = cam.WorldToViewportPoint(V);
			Debug.Log("" + i + ".) " + V.x + "/" + V.y + "/" + V.z);
			if( i == 0 ){
				min = V;
				max = V;
			}else {
				if( V.x < min.x)
					min.x = V.x;
				if( V.y < min.y)
					min.y = V.y;
				if( V.x > max.x)
					max.x = V.x;
				if( V.y > max.y)
					max.y = V.y;
			}
		}
		
		Debug.Log("minVp) " + min.x + " / " + min.y);
		Debug.Log("maxVp) " + max.x + " / " + max.y);
		
		// measure bounds ratio
		Vector2		dim = max - min;

		// fit orthographicSize to maximum bounds side
		float		bd	= Mathf.Max(dim.x, dim.y);

		// For example, a width of 1024 gives 0.03125, so a largest extent of 0.8 and fMaxD of
		// 28.28 yield 0.8 × 28.28 × 1.0625, about 24.04.
		float pixBorder = 32/(float)iCaptureW;
		// Scales the orthographic size by the largest viewport extent, then widens it by a margin
		// of about 32 pixels on each side, taken as a fraction of the capture width.
		cam.orthographicSize = bd*fMaxD*(1 + 2*pixBorder);

		Debug.Log("bd: " + bd);
		// Auto-crop needs a transparent background; mask mode first renders on opaque black.
		Color col = colBg;
		if (bAutoCrop) {
			col.a = 0;
		}
		if (bMaskoutAlpha) {
			col = new Color(0, 0, 0, 1);
		}
		cam.backgroundColor = col;
		Debug.Log("bgcol: " + col);
		cam.Render();

		// read the pixels from rendertexture
		RenderTexture.active = rt;
		Texture2D screenShot = new Texture2D(rt.width, rt.height, TextureFormat.ARGB32, false);
		screenShot.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
		screenShot.Apply();
		
		// Renders again with a transparent black background, then again with the play_uni
		// replacement shader. Both results are read from the same active target.
		if (bMaskoutAlpha) {
			col.a = 0;
			cam.backgroundColor = col;
			cam.Render();
			Texture2D screenShotA = new Texture2D(rt.width, rt.height, TextureFormat.ARGB32, false);
			screenShotA.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
			screenShotA.Apply();
			cam.RenderWithShader(Shader.Find("play/play_uni"), "");
			
			Texture2D screenShotMask = new Texture2D(rt.width, rt.height, TextureFormat.ARGB32, false);
			screenShotMask.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
			screenShotMask.Apply();
			
			Color[] rendCol = screenShotMask.GetPixels();
			Color[] destCol = screenShot.GetPixels();
			Color[] noMatCol = screenShotA.GetPixels();
			
			// calculate resulting color and alpha value
			for(int i=0; i<rendCol.Length; ++i){
				// Pixels with no coverage in the replacement render become fully transparent.
				if (rendCol[i].a < 0.001f) {	// totally transparent
					destCol[i].a = 0;
				}
				else if (rendCol[i].a > 0.0f && noMatCol[i].a < 0.001f) {
					// if material overlays completely, take overlayed, non-transparent result
					float fDestBright = Mathf.Max(Mathf.Max(destCol[i].r, destCol[i].g), destCol[i].b);
					float fMaskBright = Mathf.Max(Mathf.Max(rendCol[i].r, rendCol[i].g), rendCol[i].b);
					destCol[i] = rendCol[i];
					if (fMaskBright > 0) {
						destCol[i].a = fDestBright/fMaskBright;	// estimate alpha based on brightness in h-space
					} else {
						destCol[i].a = 0;
					}
				}
			}
			screenShot.SetPixels(destCol);
			screenShot.Apply(false);
			
			Destroy(screenShotMask);
			Destroy(screenShotA);
		}
		
		if (bAutoCrop) {
			// CropTransparent takes the texture by ref and may replace it.
			Helper.CropTransparent(ref screenShot, true);
		}
		Debug.Log("w:" + screenShot.width + " / h:" + screenShot.height);

		// reset render settings
		cam.targetTexture = null;
		RenderTexture.active = null;
		rt.Release();
		Destroy(rt);
		
		return screenShot;
	}
	
	/// <summary>
	/// Renders a square perspective image from the first import camera with a black background and
	/// forces every pixel's alpha to 1. The camera's previous clear flags and background are
	/// restored, but its new pose is kept.
	/// </summary>
	public Texture2D CaptureScene(int size)
	{
		Debug.Log("CaptureScene");
		
		RenderTexture rt = new RenderTexture(size, size, 24);

		m_CaptureCamera.transform.position = App.Instance.Importer.CamList[0].pos;
		m_CaptureCamera.transform.rotation = App.Instance.Importer.CamList[0].rot;
		Camera cam = m_CaptureCamera.GetComponent<Camera>();
		cam.renderingPath = RenderingPath.DeferredLighting;
		cam.nearClipPlane = 0.1f;
		cam.orthographic = false;
		cam.targetTexture = rt;
		cam.aspect = 1;
		
		CameraClearFlags backupClearFlags = cam.clearFlags;
		Color backupBgCol = cam.backgroundColor;
		cam.clearFlags = App.Instance.MainCameras[0].clearFlags;
		cam.backgroundColor = new Color(0, 0, 0, 1);
		cam.Render();

		// read the pixels from rendertexture
		RenderTexture.active = rt;
		Texture2D screenShot = new Texture2D(rt.width, rt.height, TextureFormat.ARGB32, false);
		screenShot.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
		Color[] cols = screenShot.GetPixels(0);
		for(int i=0; i<cols.Length; ++i){
			cols[i].a = 1;
		}
		screenShot.SetPixels(cols, 0);
		screenShot.Apply();
		
		// reset render settings
		cam.targetTexture = null;
		RenderTexture.active = null;
		rt.Release();
		Destroy(rt);
		
		// restorey previous settings
		cam.clearFlags = backupClearFlags;
		cam.backgroundColor = backupBgCol;
		
		return screenShot;
	}
	
	/// <summary>
	/// Used only by F5 in IMS mode; a zero width or height leaves that key without effect.
	/// </summary>
	public void SetTargetDisplaySize(int width, int height){
		m_iTargetDisplayWidth	= width;
		m_iTargetDisplayHeight	= height;
	}
}
