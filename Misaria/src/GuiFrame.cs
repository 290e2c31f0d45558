/*
 * Draws the immediate-mode overlay of a scene viewer each frame. Depending on the importer's
 * status, it shows a background, a loading screen with launch transitions and a tutorial panel, a
 * progress bar or an error box, and a logo supplied by the scene. Init must run first, because
 * Draw uses the textures it loads; Draw relies on GUI and GUILayout calls, so it has to run inside
 * Unity's OnGUI pass. Clicking the open button only sets a flag, and DoUpdate later shows the file
 * dialog and starts loading. CaptureCamera and CaptureScreen fill the textures that
 * DrawLoadingScreen blends during a launch, and ClearDynTextures frees them again.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class GuiFrame
{
	// Indexes into the custom styles of App.m_SkinCustUC.
	public enum EnCustStyle
	{
		generic_overlay_msg = 0,
	}

	/// <summary>
	/// Flipped by the details toggle in DrawStatus's error box; while true, the box grows by 75 px
	/// and shows ErrorDetail.
	/// </summary>
	private bool m_bShowStateDetails = false;
	private bool m_bShowInfo = false;
	private bool m_bShowOpMenu = false;
	private bool m_bShowDbMenu = false;
	private bool m_bShowPreviewImg = false;
	
	/// <summary>
	/// Full-screen background. In IMS mode it comes from bg.png in streaming assets; otherwise, or
	/// when that file fails, it comes from Resources.
	/// </summary>
	private Texture2D m_Bg;
	private Texture2D m_PalLogo;
	private Texture2D m_SliderBg;
	private Texture2D m_Slider;
	private Texture2D m_White;
	/// <summary>
	/// Fills the strip to the right of the main camera viewport in IMS mode.
	/// </summary>
	private Texture2D m_OffScreenBg;
	/// <summary>
	/// Set inside the GUI pass by DrawOpBtn and consumed once by DoUpdate.
	/// </summary>
	private bool m_bOpenFile = false;
	
	/// <summary>
	/// Four tutorial images. Index c lines up with aRot, aoShift and m_aTutGfxShowTs in
	/// DrawCtrlTutorial.
	/// </summary>
	private Texture2D[] m_aTxCtrlTut;

	/// <summary>
	/// When false, Draw still paints the background, logo and operation bar, then stops before any
	/// status or loading UI.
	/// </summary>
	public bool Show
	{
		get { return m_bShow; }
		set { m_bShow = value; }
	} //Show
	private bool m_bShow = true;

	public bool ShowLogo
	{
		get { return m_bShowLogo; }
		set { m_bShowLogo = value; }
	} //ShowLogo
	private bool m_bShowLogo = true;

	public bool ShowPreviewImg
	{
		get { return m_bShowPreviewImg; }
		set { m_bShowPreviewImg = value; }
	}
	
	public bool ShowOpMenu
	{
		get { return m_bShowOpMenu; }
		set { m_bShowOpMenu = value; }
	}
	
	public bool ShowDbMenu
	{
		get { return m_bShowDbMenu; }
		set { m_bShowDbMenu = value; }
	}
	
	/// <summary>
	/// Pixel rect of the area the GUI centres its elements in. In IMS mode the normalized rect of
	/// ImsMgr's main camera is scaled to screen pixels, e.g. width 0.75 on a 1920 px screen gives
	/// 1440 px; the MainCameras check only gates this branch. Otherwise it is the whole screen.
	/// </summary>
	public Rect MainScreen
	{
		get {
			if (App.Instance.IsIMSMode && App.Instance.MainCameras != null && App.Instance.MainCameras.Length > 0) {
				Camera cam = App.Instance.ImsMgr.GBJ_CAM_MAIN.camera;
				float w = Screen.width, h = Screen.height;
				Rect r = new Rect(cam.rect.x * w, cam.rect.y * h, cam.rect.width * w, cam.rect.height * h);
				return r;
			} else {
				return new Rect(0, 0, Screen.width, Screen.height);	
			}
		}
	}

	/// <summary>
	/// Must be called before the first Draw, since Draw, DrawStatus and DrawLoadingScreen
	/// dereference the textures loaded here.
	/// </summary>
	public void Init(GUISkin skinUC, GUISkin skinCustUC)
	{
		#region Prepare resolutions
		
		// Builds "WxH" strings such as "1920x1080" from every resolution the display reports.
		foreach (Resolution res in Screen.resolutions)
		{
			string resStr = res.width + "x" + res.height;
			m_ScreenRes.Add(resStr);
		}
		#endregion
		#region IMS: Load offscreen BG texture
		// Reads the PNG bytes directly. The 4x4 texture is only a placeholder, because LoadImage
		// replaces its size with the image's.
		if (App.Instance.IsIMSMode) {
			
			try {
				using (BinaryReader br = new BinaryReader(File.Open(App.FormURI("bg.png", App.EnLocation.STREAMINGASSETS), FileMode.Open))) {
					m_Bg = new Texture2D(4, 4, TextureFormat.RGB24, false);
					m_Bg.LoadImage(br.ReadBytes((int) br.BaseStream.Length));
				}
				using (BinaryReader br = new BinaryReader(File.Open(App.FormURI("projector_bg.png", App.EnLocation.STREAMINGASSETS), FileMode.Open))) {
					m_OffScreenBg = new Texture2D(4, 4, TextureFormat.RGB24, false);
					m_OffScreenBg.LoadImage(br.ReadBytes((int) br.BaseStream.Length));
				}
			} catch (Exception ex) {
				Debug.LogError(ex.Message);	
				m_OffScreenBg = (Texture2D) Resources.Load("textures/offscreen_bg");
			}
			
			
		}
		#endregion
		#region Load Textures
		// Covers non-IMS mode and a failed bg.png read; the viewer tool gets a different
		// background asset.
		if (m_Bg == null) {
			if (!App.Instance.IsViewerTool) {
				m_Bg = (Texture2D)Resources.Load("textures/bg");
			} else {
				m_Bg = (Texture2D)Resources.Load("textures/bg_vtool");
			}
		}
		
		m_PalLogo = (Texture2D) Resources.Load("textures/palette_logo");
		// Progress bar
		if (App.Instance.IsIMSMode) {
			// DrawStatus sizes and places the progress bar by these textures' own pixel
			// dimensions, so swapping an asset changes the bar's size.
			m_SliderBg = (Texture2D)Resources.Load("textures/gui_ims_ladebalken_bg");
			m_Slider = (Texture2D)Resources.Load("textures/gui_ims_ladebalken_status");
		} else {
			m_SliderBg = (Texture2D)Resources.Load("textures/gui_ladebalken_bg");
			m_Slider = (Texture2D)Resources.Load("textures/gui_ladebalken_status");
		}
		m_White = (Texture2D)Resources.Load("textures/white");
		
		// Controls tutorial
		m_aTxCtrlTut = new Texture2D[4];
		// Load order matters: DrawCtrlTutorial stacks these top to bottom and applies per-index
		// tilt, shift and show time.
		m_aTxCtrlTut[0] = (Texture2D)Resources.Load("textures/ctrl_tutorial/a");
		m_aTxCtrlTut[1] = (Texture2D)Resources.Load("textures/ctrl_tutorial/b");
		m_aTxCtrlTut[2] = (Texture2D)Resources.Load("textures/ctrl_tutorial/c");
		m_aTxCtrlTut[3] = (Texture2D)Resources.Load("textures/ctrl_tutorial/d");
		
		#endregion
		
		// Hands this object's mouse-over check to GuiHelper as its callback.
		GuiHelper.Instance.fncCheckMouseOver = CheckGuiMouseOver;
		
	} //Init


    private void CheckGuiMouseOver() {
    }

    /// <summary>
    /// Runs outside the GUI pass, so the file dialog is opened here rather than in the button
    /// handler.
    /// </summary>
    public void DoUpdate() {
        if (m_bOpenFile) {
            // Cleared before the dialog opens, so each click leads to at most one dialog.
            m_bOpenFile = false;

            ViewerToolGuiAdds.Wrapper wrapper = new ViewerToolGuiAdds.Wrapper();

            string path = wrapper.OpenWindowsFileDialog(MonoSingleton<RyLocaManager>.Instance.GetLocaText("TXID_DLG_CHOOSE_PLAYFILE", true), "Palette Play File", "play");
            Debug.Log(path);

            // Only an empty path counts as no choice; any other result is handed to LoadPlayScene.
            if (path != String.Empty) {
                App.Instance.LoadPlayScene(path);
            }
        }
    }

    /// <summary>
    /// Paints layers in a fixed order: background, logo and operation controls, then
    /// status-dependent content. Each early return cuts off every layer after it.
    /// </summary>
    public void Draw()
    {
        CheckDrawMsgBox();
        
        SceneImporter.EnStatus state = App.Instance.Importer.State;
        // The viewer tool paints its own background while not loaded. In IMS mode the strip right
        // of the viewport, e.g. x 1440 and width 480 on a 1920 px screen, gets the offscreen
        // texture.
        if (App.Instance.IsViewerTool && state != SceneImporter.EnStatus.LOADED) {
            Rect r = MainScreen;
            if (App.Instance.IsIMSMode && Screen.width - r.width > 0) {
                GUI.DrawTexture(new Rect(r.width, 0, Screen.width - r.width, Screen.height), m_OffScreenBg, ScaleMode.StretchToFill, false);
            }
            GUI.DrawTexture(r, m_Bg, ScaleMode.StretchToFill, false);
        }
        
		// In screenshot mode only the background above may appear.
		if (App.Instance.IsScreenShotMode) {
			return;
		} // if
        
        
        if (!App.Instance.IsScreenShotMode && state == SceneImporter.EnStatus.LOADED && m_bShowLogo && !App.Instance.IsVRModeActive) {
            DrawLogo();
        } // if
        
        // The operation bar or open button is drawn even when Show is false.
        if (App.Instance.IsViewerTool) {
            if (App.Instance.IsIMSMode) {
                DrawImsOpBar();
            } else if (!App.Instance.IsVRModeActive) {
                DrawOpBtn();
            }
        }
        
        if (!m_bShow) {
            return;
        }
        
        
        
        // A loaded scene in VR mode shows no further overlay.
        if (App.Instance.IsVRModeActive && state == SceneImporter.EnStatus.LOADED) {
            return;
        }
        

        
        DrawInfoBtn();

        
        // A loaded scene gets the user controls, the low-performance notice, camera controls
        // unless info is open, and optionally the preview.
        if (state == SceneImporter.EnStatus.LOADED) {
            DrawUserControl();
            DrawAddStatusInfoLine();
            if (!m_bShowInfo && !App.Instance.IsVRModeActive) {
                DrawCamCtrl();
            }
            if (m_bShowPreviewImg) {
                DrawPreviewImg();
            }
        }
        else if (state >= SceneImporter.EnStatus.DOWNLOAD) {
            
            // Reached for states at or after DOWNLOAD in enum order, other than LOADED. The player
            // gets the full loading screen; the viewer tool, having drawn its background already,
            // only gets the status bar or error box.
            if (!App.Instance.IsViewerTool) {
                DrawLoadingScreen();
            } else {
                DrawStatus();
            }
                        
        } else if (!App.Instance.IsViewerTool) {
            // Player states ordered before DOWNLOAD just cover the screen with the background.
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_Bg, ScaleMode.StretchToFill, false);
        }
    } //Draw
    
    private void DrawCamCtrl()
    {
       
    } //DrawCamCtrl
    



    /// <summary>
    /// Toggles a scene status-bar object instead of drawing with GUI. It shows the low-performance
    /// notice while the quality level was auto-adjusted and its timeout is still positive, and
    /// hides the bar otherwise.
    /// </summary>
    private void DrawAddStatusInfoLine() {
        if (!App.Instance.IsAppInit) {
            return;
        }

        // A timeout of 0 or less hides the notice even if QLevelAdjusted is still set.
        float fTimeout = App.Instance.Controller.TimeoutAutoAdjustedQLevel;
       
        if (fTimeout > 0 && App.Instance.Controller.QLevelAdjusted) {
            string sMsg = Loca.GetStr(Loca.Id.MSG_LOW_PERFORMANCE_AUTOCHANGE);
            
            App.Instance.m_RyGUI_Logic.STATUSBAR.SetActive(true);
            RyGUIstyledElement ge = App.Instance.m_RyGUI_Logic.STATUSBAR.GetComponent<RyGUIstyledElement>();
            ge.LocaText = sMsg;
            ge.Visible = true;
        } else {
            App.Instance.m_RyGUI_Logic.STATUSBAR.SetActive(false);
            
            
        }
    }

    
    #region CamCtrl Panels
    
    private void DrawSidemenu()
    {
        
    } //DrawSidemenu
    
    private void DrawCamPanel()
    {
       
    } //DrawCamPanel
    
    private void DrawSettingsPanel()
    {
        
    } //DrawSettingsPanel
    
    private void DrawEditPanel()
    {
         
    } //DrawEditPanel

    private void SetActivePanel(int iPanel)
    {
        
    } //SetActivePanel    
    #endregion
    
    private void CheckMouseHit()
    {
       
    } //CheckMouseHit

	private void OpenSideMenu(int iNewToggle)
	{
        
    } //OpenSideMenu

    private void DrawInfoBtn()
    {
       
    } //DrawInfoBtn
    
    private void DrawImsOpBar() {
    }
    
    
    /// <summary>
    /// Shows a 256 px centred button only when nothing is loaded or loading failed, e.g. x 832, y
    /// 412 on 1920x1080. Style 9 of the current skin supplies its look.
    /// </summary>
    private void DrawOpBtn() {
        SceneImporter.EnStatus state = App.Instance.Importer.State;
        if (state == SceneImporter.EnStatus.NONE || state == SceneImporter.EnStatus.ERR) {
            float x = (MainScreen.width - 256) * 0.5f;
            float y = (MainScreen.height - 256) * 0.5f;
            if (GUI.Button(new Rect(x, y, 256, 256), string.Empty, GUI.skin.customStyles[9])) {
                // Only records the click; DoUpdate opens the dialog on its next call.
                m_bOpenFile = true;
            }
        }
    }


    private void DrawDbBtn() {
        
    }



    private void DrawUserControl()
    {
       
    } //DrawUserControl
    
    /// <summary>
    /// During the LAUNCH step, the chosen transition may take over the whole screen and return
    /// early. Otherwise the screen is built from the background, a corner logo, a fitted preview
    /// image that crossfades or zooms, the tutorial panel and the status.
    /// </summary>
    private void DrawLoadingScreen()
    {
        
        if (App.Instance.Importer.Step == SceneImporter.EnStep.LAUNCH) {

            // m_Target (captured camera frame) sits under m_Target2, whose alpha is min(timeout,
            // 1). The overlay stays opaque until the last second of the step, then fades, e.g.
            // timeout 0.4 gives alpha 0.4.
            if (SceneImporter.TRANSITION == SceneImporter.EnFxTransition.CLOTH_TURNOVER) {
                GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_Target, ScaleMode.StretchToFill, false);
                
                float f = Mathf.Min(App.Instance.Importer.NextStepTimeout, 1);
                GUI.color = new Color(1f, 1f, 1f, f);
                
                GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_Target2, ScaleMode.StretchToFill, true);
                // GUI.color is global state, so it is reset after each tinted draw so later GUI
                // calls are not tinted.
                GUI.color = new Color(1f, 1f, 1f, 1f);
                
                
                return;
            } else if (SceneImporter.TRANSITION == SceneImporter.EnFxTransition.ZOOM) {
                // Takes over only after half the step duration has passed and background image 0
                // exists; before that, control falls through to the zoom drawn near the end of
                // this method.
                if (App.Instance.Importer.NextStepTimeout < App.Instance.Importer.NextStepDuration / 2f && App.Instance.Importer.BgImages != null && App.Instance.Importer.BgImages[0] != null) {
                    GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_Target, ScaleMode.StretchToFill, false);
                    
                    // fProg2 is the elapsed step time in seconds. Image 0 stays opaque for the
                    // first elapsed second, then fades over the next, e.g. duration 3 and timeout
                    // 1.4 give elapsed 1.6 and alpha 0.4.
                    float fProg2 = (App.Instance.Importer.NextStepDuration - App.Instance.Importer.NextStepTimeout) / 1f;
                    float f = 1f - Mathf.Clamp(fProg2 - 1f, 0, 1f);
                    GUI.color = new Color(1f, 1f, 1f, f);
                    Rect r = new Rect(0, 0, Screen.width, Screen.height);
                    GUI.DrawTexture(r, App.Instance.Importer.BgImages[0], ScaleMode.StretchToFill, true);
                    GUI.color = new Color(1f, 1f, 1f, 1f);
                    return;	
                }
                
            } else if (SceneImporter.TRANSITION == SceneImporter.EnFxTransition.FADE) {
                // The captured screen image lies over m_Target with alpha timeout/duration, e.g.
                // 0.5/2 gives 0.25, so it fades out as the step runs down.
                GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_Target, ScaleMode.StretchToFill, false);
                
                float f = Mathf.Min(App.Instance.Importer.NextStepTimeout / App.Instance.Importer.NextStepDuration, 1);
                
                GUI.color = new Color(1f, 1f, 1f, f);
                GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_txScreen, ScaleMode.StretchToFill, true);
                GUI.color = new Color(1f, 1f, 1f, 1f);
                

                return;
            }
        }
        
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_Bg, ScaleMode.StretchToFill, false);

        // The corner logo is drawn at 70% of its native size and 60% opacity, 10 px from the
        // bottom-right edges.
        float lgscale = 0.7f;
        
        GUI.color = new Color(1f, 1f, 1f, 0.6f);
        GUI.DrawTexture(new Rect(Screen.width - m_PalLogo.width * lgscale - 10, Screen.height - m_PalLogo.height * lgscale - 10, m_PalLogo.width * lgscale, m_PalLogo.height * lgscale), m_PalLogo, ScaleMode.StretchToFill, true);
        GUI.color = new Color(1f, 1f, 1f, 1f);
        
        bool bCtrlsRendered = false;
        // Background image 1 is the preview. It is fitted into the left 70% of the screen minus 40
        // px and the screen height minus 100, keeping its aspect, e.g. 2000x1000 on 1920x1080
        // becomes 1304x652 at x 20 and y 194.
        if (App.Instance.Importer.BgImages != null && App.Instance.Importer.BgImages[1] != null) {
            float w = App.Instance.Importer.BgImages[1].width;
            float h = App.Instance.Importer.BgImages[1].height;

            float fMaxWidth = Screen.width * 0.7f - 40;
            float fMaxHeight = Screen.height - 100;
            float fScale = w / h;
            if (w > fMaxWidth) {
                w = fMaxWidth;
                h = w / fScale;
            }
            if (h > fMaxHeight) {
                h = fMaxHeight;
                w = Mathf.Min(h * fScale, fMaxWidth);
            }

            
            float x = (Screen.width * 0.7f - w) * 0.5f;
            float y = (Screen.height - h) * 0.5f - 20;


            // Alpha for the white frame and preview below; while decompressing it follows the
            // unpack progress.
            float fFadeThisImg = 1f;
            if (App.Instance.Importer.State == SceneImporter.EnStatus.DECOMPRESSING) {
                fFadeThisImg = App.Instance.Importer.UnpackProgress;
            }


            
            if (App.Instance.Importer.State >= SceneImporter.EnStatus.OPEN) {
                GUI.color = new Color(1f, 1f, 1f, fFadeThisImg);
                // A 7 px white border is drawn behind the preview.
                GUI.DrawTexture(new Rect(x - 7, y - 7, w + 14, h + 14), m_White, ScaleMode.StretchToFill, true);
                if (App.Instance.Importer.BgImages != null && App.Instance.Importer.BgImages[1] != null) {
                    GUI.DrawTexture(new Rect(x, y, w, h), App.Instance.Importer.BgImages[1], ScaleMode.StretchToFill, true);
                }
                GUI.color = new Color(1f, 1f, 1f, 1f);
                
                // The same variable is reused as the alpha of image 0. It stays 0 until overall
                // progress passes 0.5, then rises as (p-0.5)*2, e.g. p 0.75 gives 0.5.
                fFadeThisImg = 0f;
                float p = App.Instance.Importer.GetProgress();
                if (p > 0.5f) {
                    fFadeThisImg = (p - 0.5f) * 2f;
                }

                if (fFadeThisImg > 0) {
                    
                    // Before launch, image 0 crossfades over the preview in the same rect.
                    if (App.Instance.Importer.Step != SceneImporter.EnStep.LAUNCH) {
                        GUI.color = new Color(1f, 1f, 1f, fFadeThisImg);
                        if (App.Instance.Importer.BgImages != null && App.Instance.Importer.BgImages[0] != null) {
                            GUI.DrawTexture(new Rect(x, y, w, h), App.Instance.Importer.BgImages[0], ScaleMode.StretchToFill, true);
                        }
                        GUI.color = new Color(1f, 1f, 1f, 1f);
                    } else {
                        
                        // At launch the tutorial is drawn first so image 0 can grow over it.
                        DrawCtrlTutorial();
                        bCtrlsRendered = true;
                        
                        float fProg2 = (App.Instance.Importer.NextStepDuration - App.Instance.Importer.NextStepTimeout) / 1f;
                        
                        // The rect lerps from the preview rect to the full screen over the first
                        // elapsed second, e.g. at fProg2 0.5 an x of 20 becomes 10.
                        float fOverfill = Mathf.Min(fProg2, 1);
                        Rect r = new Rect(Mathf.Lerp(x, 0, fOverfill), Mathf.Lerp(y, 0, fOverfill), Mathf.Lerp(w, Screen.width, fOverfill), Mathf.Lerp(h,	Screen.height, fOverfill));
                        if (App.Instance.Importer.BgImages != null && App.Instance.Importer.BgImages[0] != null) {
                            GUI.DrawTexture(r, App.Instance.Importer.BgImages[0], ScaleMode.StretchToFill, true);
                        }
                        
                    }
                }
            }
            
        }
        
        // The tutorial is drawn exactly once per frame; the launch branch above has already drawn
        // it.
        if (!bCtrlsRendered) {
            DrawCtrlTutorial();
        } 
        
        // The status bar or error box is drawn last, so it stays on top.
        DrawStatus();
    } //DrawLoadingScreen
    
    
    
    
    /// <summary>
    /// Draws a translucent panel on the right quarter of the screen with four tilted tutorial
    /// images stacked down it. Each image fades in over one second once its show time in
    /// m_aTutGfxShowTs is reached.
    /// </summary>
    private void DrawCtrlTutorial() {
        float fDyBorder = 7;
        float fYMargin = 30;
        float fPanelWidth = Screen.width * 0.25f;
        float yy = fYMargin;
        float fPanelMarginToRight = 15;

        
        GUI.color = new Color(1f, 1f, 1f, 0.25f);
        // The backing rect is inset by the margins and widened by the border, e.g. on 1920x1080 it
        // is x 1418, y 23, 494x1034.
        GUI.DrawTexture(new Rect(Screen.width - fPanelWidth - fPanelMarginToRight - fDyBorder, fYMargin - fDyBorder, fPanelWidth + fDyBorder * 2, Screen.height - fYMargin * 2 + fDyBorder * 2), m_White, ScaleMode.StretchToFill, true);
        
        // Elapsed seconds since loading started, converted from TickCount milliseconds.
        float fLoadingSecs = (Environment.TickCount - App.Instance.Importer.StartTimeLoading) / 1000f;
        // Fixed tilt in degrees and horizontal shift, as a fraction of image width, for each
        // image.
        float[] aRot = new float[] {-10, 10, -15, 5}; 
        Vector2[] aoShift = new Vector2[] {
            new Vector2(0.05f, 0), 
            new Vector2(-0.3f, 0),
            new Vector2(0.25f, 0),
            new Vector2(-0.1f, 0)
        };
        
        for (int c = 0; c < 4; c++) {
            float fItemClusterHeight = Screen.height - fYMargin * 2;
            // Each slot is a quarter of the cluster height plus 18 px, so neighbouring images
            // overlap a little. An image wider than the panel is scaled down to panel width by its
            // aspect.
            float fImgHeight = fItemClusterHeight / 4f + 18;
            float fScale = (float)m_aTxCtrlTut[c].width / (float)m_aTxCtrlTut[c].height;
            float fWidth = fImgHeight * fScale;
            if (fWidth > fPanelWidth) {
                fImgHeight = fPanelWidth / ((float)m_aTxCtrlTut[c].width / (float)m_aTxCtrlTut[c].height);
                fWidth = fPanelWidth;
            }
            // The image is centred in the panel, pulled in by the right margin, then shifted, e.g.
            // a 364 px image on a 1920 px screen gets xx 1440+58-15+18.2 = 1501.2.
            float xx = Screen.width - fPanelWidth + (fPanelWidth - fWidth) * 0.5f - fPanelMarginToRight + aoShift[c].x * fWidth;
            float yyItem = yy + aoShift[c].y * fImgHeight;
                        
            yy += fItemClusterHeight / 4;
            
            
            // Progress thresholds are 0.1, 0.3, 0.5 and 0.7. Crossing one before the scheduled
            // time moves that image's show time to now; it is never moved later.
            if (App.Instance.Importer.GetProgress() > 0.1f + c * 0.2f && (fLoadingSecs - m_aTutGfxShowTs[c]) < 0) {
                m_aTutGfxShowTs[c] = fLoadingSecs;
            }
            float fFade = 1f;
            // Alpha is 0 before the show time and ramps linearly to 1 over the following second.
            float fDu = fLoadingSecs - m_aTutGfxShowTs[c];
            if (fDu < 0) {
                fFade = 0;
            } else {
                fFade = Mathf.Min(fDu, 1);
            }
            GUI.color = new Color(1f, 1f, 1f, fFade);
            
            // Only the first image gets a caption, placed 25 px above it.
            if (c == 0) {
                GUI.Label(new Rect(xx, yyItem - 25, fWidth, 30), MonoSingleton<RyLocaManager>.Instance.GetLocaText("TXID_TUT_TXT_CAMCTRL", true), GUI.skin.customStyles[6]); // Bildwinkel einstellen
            }
            
            // RotateAroundPivot changes GUI.matrix. It is saved here and restored after drawing so
            // the tilt does not carry over to the next image or other GUI.
            Matrix4x4 mat = GUI.matrix ;
            GUIUtility.RotateAroundPivot(aRot[c], new Vector2(xx + fWidth / 2, yyItem + fImgHeight / 2));
            
            GUI.DrawTexture(new Rect(xx, yyItem + 5, fWidth, fImgHeight), m_aTxCtrlTut[c], ScaleMode.StretchToFill, true);
            GUI.matrix = mat;
            GUI.color = new Color(1f, 1f, 1f, 1f);
            
        }
        
    }
    
    
    
    /// <summary>
    /// Shows an error box only when the state is ERR and ErrorDetail is non-null. In every other
    /// case, ERR without detail included, it shows the progress bar with the state message under
    /// it.
    /// </summary>
    private void DrawStatus()
    {
        bool bHadErr = App.Instance.Importer.State == SceneImporter.EnStatus.ERR && App.Instance.Importer.ErrorDetail != null;
        if (bHadErr) {
            bool bDetailsActiv = m_bShowStateDetails && bHadErr;
            float wWidth = 500;
            float hHeight = 100;
            // The box is 500x100, or 500x175 with details shown, centred on MainScreen, e.g. x 710
            // and y 490 on 1920x1080 without details.
            float hHeightFull = hHeight +  (bDetailsActiv ? 75 : 0);
            float borderSize = 5;
            float wWidth2 = wWidth - borderSize * 2;
            float hHeight2 = hHeightFull - borderSize * 2;
            float xx2 = (MainScreen.width - wWidth) / 2f;
            float yy2 = (MainScreen.height - hHeightFull) / 2f;
            GUILayout.BeginArea(new Rect(xx2, yy2, wWidth, hHeightFull));
            // The box draws only the frame. The inner area is inset 5 px in coordinates relative
            // to the outer area, and both BeginArea calls must be closed by the two EndArea calls.
            GUILayout.Box(String.Empty, GUILayout.Width(wWidth), GUILayout.Height(hHeightFull));
            GUILayout.BeginArea(new Rect(borderSize, borderSize, wWidth2, hHeight2));
            GUILayout.BeginVertical();
            GUILayout.Space(10);
            GUILayout.Label(GetStateMsg(), GUI.skin.customStyles[5], GUILayout.Width(wWidth2), GUILayout.Height(hHeight - 20));
            
            if (bHadErr) {
                // Negative space pulls the toggle 30 px up into the bottom of the message label.
                GUILayout.Space(-30);
                m_bShowStateDetails = GUILayout.Toggle(m_bShowStateDetails, MonoSingleton<RyLocaManager>.Instance.GetLocaText("TXID_MSG_DETAILS", false));

                if (m_bShowStateDetails) {
                    GUILayout.Space(15);
                    GUILayout.Label(App.Instance.Importer.ErrorDetail, GUI.skin.customStyles[2], GUILayout.Width(wWidth2), GUILayout.Height(hHeight2)); 
                }
            }
            
            GUILayout.EndVertical();
            GUILayout.EndArea();
            GUILayout.EndArea();
        }
        else {
            // The fill width is the slider texture width times progress, e.g. 400 px at 0.25 gives
            // 100 px. The texture coordinates crop the texture to that fraction instead of
            // squashing it.
            float progress = m_Slider.width * App.Instance.Importer.GetProgress();
            Rect full = MainScreen;
            float x = (full.width - m_SliderBg.width) / 2;
            // Distance of the bar from the bottom: 30% of the height minus 30 in IMS mode (294 px
            // at 1080), otherwise 30 px.
            float add = App.Instance.IsIMSMode ? full.height * 0.3f - 30 : 30;
            GUI.DrawTexture(new Rect(x, full.height - m_SliderBg.height - add, m_SliderBg.width, m_SliderBg.height), m_SliderBg, ScaleMode.StretchToFill, true);
            GUI.DrawTextureWithTexCoords(new Rect(x, full.height - m_Slider.height - add, progress, m_Slider.height), m_Slider, new Rect(0, 0, progress / m_Slider.width, 1), true);
            
            Color col;
            
            if (App.Instance.IsIMSMode) {
                col = App.Instance.ImsMgr.COL_TXT_MM;
            } else {
                col = new Color(0.5f, 0.5f, 0.5f, 1);
            }
            
            // Style 1 is shared by the skin, so its text colour is swapped only for this label and
            // then restored.
            Color origC = GUI.skin.customStyles[1].normal.textColor;
            GUI.skin.customStyles[1].normal.textColor = col;
            GUI.Label(new Rect(0, full.height - (add - 10), full.width, 30), GetStateMsg(), GUI.skin.customStyles[1]);
            GUI.skin.customStyles[1].normal.textColor = origC;

        }
    }
    
    /// <summary>
    /// Turns importer state and error into localized text. Download and unpack progress are scaled
    /// to percent before formatting, e.g. 0.42 becomes 42.
    /// </summary>
    private string GetStateMsg()
    {
        SceneImporter.EnError err = App.Instance.Importer.Error;
        SceneImporter.EnStatus state = App.Instance.Importer.State;
        
        if (state == SceneImporter.EnStatus.ERR) {
            switch (err) {
            case SceneImporter.EnError.FILE_NOT_FOUND:
                return Loca.GetStr(Loca.Id.MSG_ERR_FILE_NOT_FOUND);
                    
            case SceneImporter.EnError.DOWNLOAD_FAILED:
                return Loca.GetStr(Loca.Id.MSG_ERR_DOWNLOAD_FAILED);

            case SceneImporter.EnError.INVALID_FILE:
                return Loca.GetStr(Loca.Id.MSG_ERR_INVALID_FILE);
            
            case SceneImporter.EnError.CORRUPT_FILE:
                return Loca.GetStr(Loca.Id.MSG_ERR_CORRUPT_FILE);
            
            case SceneImporter.EnError.NONCOMPATIBLE_VERSION:
                return Loca.GetStr(Loca.Id.MSG_ERR_NONCOMPATIBLE_VERSION);
            
            case SceneImporter.EnError.DECOMPRESSION_FAILED:
                return Loca.GetStr(Loca.Id.MSG_ERR_DECOMPRESSION_FAILED);
            default:
                return Loca.GetStr(Loca.Id.MSG_ERR_DEFAULT);
            }
        }
        if (state == SceneImporter.EnStatus.NONE) {
            return Loca.GetStr(Loca.Id.MSG_NO_PLAY_FILE_SET);
        }
        if(state == SceneImporter.EnStatus.DOWNLOAD) {
            return string.Format(Loca.GetStr(Loca.Id.MSG_DOWNLOADING_PROGR), App.Instance.Importer.DownloadProgress * 100);
        }
        if(state == SceneImporter.EnStatus.DECOMPRESSING) {
            return string.Format(Loca.GetStr(Loca.Id.MSG_UNPACKING_PROGR), App.Instance.Importer.UnpackProgress * 100);
        }
        if (state == SceneImporter.EnStatus.OPEN) {
            string msg = string.Empty;
            
            SceneImporter.EnStep step = App.Instance.Importer.Step;
            // Past the TEXTURES step, OPEN yields an empty message.
            if (step <= SceneImporter.EnStep.TEXTURES) {
                msg = Loca.GetStr(Loca.Id.MSG_SCENE_CREATION);
                // The step is passed as its integer enum value.
                msg += "  " + Loca.GetStr(Loca.Id.INFO_CREATION_STEP_NONE, (int) step);
            }
            
            return msg;
            
        }
        if(state == SceneImporter.EnStatus.LOADED) {
            return Loca.GetStr(Loca.Id.MSG_SCENE_LOADED);
        }
        
        return Loca.GetStr(Loca.Id.MSG_UNKNOWN_STATE);
    
    } //GetStateMsg
    
    /// <summary>
    /// Positions and scales the scene's logo, or draws nothing when there is no logo or texture.
    /// Packages of version 1018 or later scale the texture to screen width, then by fScale, and are
    /// capped at the full screen. Older ones use native size times fScale, capped at a quarter of
    /// the screen, e.g. 800x200 on 1920x1080 becomes 480x120.
    /// </summary>
    private void DrawLogo()
    {
        SceneImporter.LogoData ld = App.Instance.Importer.Logo;
        if (ld == null || ld.tx == null) {
            return;
        }
        
        float fTxAddScale = 1f;
        if (App.Instance.Importer.SceneInfo.iFileVersion >= SceneImporter.WEBPACKAGE_VERSION_1018) {
            fTxAddScale = (float)Screen.width / ld.tx.width;
        }
        
        float w = ld.tx.width * ld.fScale * fTxAddScale;
        float h = ld.tx.height * ld.fScale * fTxAddScale;
        
        float fMaxSlotDemand = 1f;
        if (App.Instance.Importer.SceneInfo.iFileVersion < SceneImporter.WEBPACKAGE_VERSION_1018) {
            fMaxSlotDemand = 0.25f;
        }
        
        float fRatio = w / h;
        // Width is fitted first, then height, and both keep the logo's aspect ratio.
        if (w > Screen.width * fMaxSlotDemand) {
            w = Screen.width * fMaxSlotDemand;
            h = w / fRatio;
        }
        if (h > Screen.height * fMaxSlotDemand) {
            h = Screen.height * fMaxSlotDemand;
            w = Mathf.Min(h * fRatio, Screen.width);
        }
        
        float x = 0;
        float y = 0;
        float offX = ld.fOffsetX * Screen.width;
        float offY = ld.fOffsetY * Screen.height;
        // For corner anchors, the vertical offset is replaced by the horizontal one, so both
        // margins use the same pixel distance, e.g. 0.01 on 1920 gives 19.2 px. CUSTOM instead
        // centres the logo on the offset point.
        if (ld.eAnchor != SceneImporter.LogoData.EnAnchor.CUSTOM) {
            offY = offX;
        }
        if (ld.eAnchor == SceneImporter.LogoData.EnAnchor.CUSTOM) {
            x = ld.fOffsetX * Screen.width - w * 0.5f;
            y = ld.fOffsetY * Screen.height - h * 0.5f;
        } else if (ld.eAnchor == SceneImporter.LogoData.EnAnchor.TOPLEFT) {
            x = offX;
            y = offY;
        } else if (ld.eAnchor == SceneImporter.LogoData.EnAnchor.BOTTOMLEFT) {
            x = offX;
            y = Screen.height - h - offY;
        } else if (ld.eAnchor == SceneImporter.LogoData.EnAnchor.TOPRIGHT) {
            x = Screen.width - w - offX;
            y = offY;
        } else if (ld.eAnchor == SceneImporter.LogoData.EnAnchor.BOTTOMRIGHT) {
            x = Screen.width - w - offX;
            y = Screen.height - h - offY;
        }
        

        // fTransparency is used directly as alpha; colour is reset to opaque afterwards.
        GUI.color = new Color(1, 1, 1, ld.fTransparency);
        GUI.DrawTexture(new Rect(x, y, w, h), ld.tx, ScaleMode.StretchToFill, true);
        

        GUI.color = new Color(1, 1, 1, 1);
    } //DrawLogo

	//====================================================================================================
    private void OnBtnCamMoveLeft()
	{
		// Requires MainCameras[0] to carry a UserCamera. Each handler ORs in one flag bit, so
		// several presses in a frame combine.
		UserCamera cam = App.Instance.MainCameras[0].GetComponent<UserCamera>();

		cam.MoveTrigger |= UserCamera.MVTR_LEFT;
		
	} //MoveLeft
	
	private void OnBtnCamMoveForward()
	{
		UserCamera cam = App.Instance.MainCameras[0].GetComponent<UserCamera>();
		cam.MoveTrigger |= UserCamera.MVTR_FORWARD;
	} //MoveForward
	
	private void OnBtnCamMoveBackward()
	{
		UserCamera cam = App.Instance.MainCameras[0].GetComponent<UserCamera>();
		cam.MoveTrigger |= UserCamera.MVTR_BACKWARD;
	} //MoveBackward

	private void OnBtnCamMoveRight()
	{
		UserCamera cam = App.Instance.MainCameras[0].GetComponent<UserCamera>();
		cam.MoveTrigger |= UserCamera.MVTR_RIGHT;
	} //MoveRight

	private void OnBtnCamRotateLeft()
	{
		UserCamera cam = App.Instance.MainCameras[0].GetComponent<UserCamera>();
		cam.MoveTrigger |= UserCamera.MVTR_YAW_LEFT;
	} //RotateLeft

	private void OnBtnCamRotateRight()
	{
		UserCamera cam = App.Instance.MainCameras[0].GetComponent<UserCamera>();
		cam.MoveTrigger |= UserCamera.MVTR_YAW_RIGHT;
	} //RotateRight

	private void OnBtnCamMoveUp()
	{
		UserCamera cam = App.Instance.MainCameras[0].GetComponent<UserCamera>();
		cam.MoveTrigger |= UserCamera.MVTR_UP;
	} //MoveUp
	
	private void OnBtnCamMoveDown()
	{
		UserCamera cam = App.Instance.MainCameras[0].GetComponent<UserCamera>();
		cam.MoveTrigger |= UserCamera.MVTR_DOWN;
	} //MoveDown

	private void SetCamCtrlPosition()
	{
        
	} //SetCamCtrlPosition
    //================================================================================


	public void OnViewportSizeChanged()
	{
        
	} //OnViewportSizeChanged

    /// <summary>
    /// Renders the first main camera once into a new screen-sized RenderTexture, which becomes the
    /// base layer of the launch transitions. Setting targetTexture back to null returns the camera
    /// to screen output.
    /// </summary>
    public void CaptureCamera() {
        m_Target = new RenderTexture(Screen.width, Screen.height, 0);
        App.Instance.MainCameras[0].targetTexture = m_Target;
        App.Instance.MainCameras[0].Render();
        App.Instance.MainCameras[0].targetTexture = null;
    }

    /// <summary>
    /// Release frees the GPU memory and DestroyImmediate frees the object. All three fields are
    /// nulled so later checks see them as gone.
    /// </summary>
    public void ClearDynTextures() {
        Debug.Log ("ClearDynTextures");
        if (m_Target != null) {
            m_Target.Release();
            UnityEngine.Object.DestroyImmediate(m_Target);
        }
        if (m_Target2 != null) {
            m_Target2.Release();
            UnityEngine.Object.DestroyImmediate(m_Target2);
        }
        if (m_txScreen != null) {
            UnityEngine.Object.DestroyImmediate(m_txScreen);
        }
        m_Target = null;
        m_Target2 = null;
        m_txScreen = null;
		Helper.MemCleanup(false);
    }
    
    /// <summary>
    /// ReadPixels copies from the currently active render target, and Apply uploads the result to
    /// the GPU. The image serves as the fading top layer of the FADE transition.
    /// </summary>
    public void CaptureScreen()
    {
        Rect r = new Rect(0, 0, Screen.width, Screen.height);
        
        m_txScreen = new Texture2D((int)r.width, (int)r.height);
        m_txScreen.ReadPixels(new Rect(0, 0, (int)r.width, (int)r.height), 0, 0);
        m_txScreen.Apply();
        
    } //CaptureScreen
    
    /// <summary>
    /// The top layer of the CLOTH_TURNOVER transition. It is public so it can be set from outside,
    /// and it is also released by ClearDynTextures.
    /// </summary>
    public RenderTexture m_Target2;
    private RenderTexture m_Target;
    
    private Texture2D m_txScreen;
    /// <summary>
    /// These are seconds since loading started. They act as fallback show times, so the four
    /// tutorial images still fade in at 2, 6, 10 and 14 s when progress lags behind. They are
    /// compared against fLoadingSecs in DrawCtrlTutorial.
    /// </summary>
    private float[] m_aTutGfxShowTs = new float[] {2f, 6f, 10f, 14f};
    
    private void DrawPreviewImg()
    {
       
    }
    
    /// <summary>
    /// Filled with "WxH" strings in Init.
    /// </summary>
    private List<string> m_ScreenRes = new List<string>();
    
    
    private void CheckDrawMsgBox() {
        
        
    } //CheckDrawMsgBox
    
    
    private void DoMsgBox(int windowID) {
        
        
        
        
    } //DoMsgBox
    
    
} //GuiFrame
