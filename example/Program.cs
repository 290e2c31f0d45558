// The start: does what the viewer's Unity scene would do. It creates the GameObjects and components
// that the viewer's code dereferences, assigns the fields the scene would assign, and runs the
// engine stand-in's frame loop until Application.Quit.
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		BuildScene();
		Engine.Run(int.MaxValue);
		return 0;
	}

	/// <summary>Creates an inactive GameObject, so that fields can be set before Awake.</summary>
	static T Add<T>(string name, Transform parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		if (parent != null)
			go.transform.parent = parent;
		return go.AddComponent<T>();
	}

	static GUISkin Skin(params string[] customNames)
	{
		GUISkin skin = ScriptableObject.CreateInstance<GUISkin>();
		GUIStyle[] styles = new GUIStyle[Math.Max(10, customNames.Length)];
		for (int i = 0; i < styles.Length; i++)
			styles[i] = new GUIStyle { name = i < customNames.Length ? customNames[i] : "custom" + i };
		skin.customStyles = styles;
		return skin;
	}

	const RyGUIelement.EnAlignment TopLeft = RyGUIelement.EnAlignment.TopLeft;

	static T Elem<T>(string name, RyGUIelement parent = null) where T : RyGUIelement
	{
		return RyGUImanager.Create<T>(name, parent);
	}

	/// <summary>An element as the scene placed it: aligned in its parent (or the screen), offset from that side, sized, with its text's loca key.</summary>
	static T Elem<T>(string name, RyGUIelement parent, RyGUIelement.EnAlignment align, float x, float y, float w, float h, string locaKey = null) where T : RyGUIelement
	{
		T e = Elem<T>(name, parent);
		e.Alignment = align;
		e.Size = new Vector2(w, h);
		e.Offset = new Vector2(x, y);
		if (locaKey != null)
			(e as RyGUIstyledElement).LocaKey = locaKey;
		return e;
	}

	static RyGUIbutton Toggle(RyGUIbutton button)
	{
		button.IsToggle = true;
		return button;
	}

	/// <summary>A tool-bar button in the column at the top left, with the tooltip of what it opens.</summary>
	static RyGUIbutton ToolButton(string name, RyGUIelement toolGroup, int row, string tooltipKey)
	{
		RyGUIbutton button = Elem<RyGUIbutton>(name, toolGroup, TopLeft, 2f, 2f + 29f * row, 46f, 25f);
		button.CreateButtonLogic<RyGUIbuttonLogic_Tooltip>().m_LocaKey = tooltipKey;
		return button;
	}

	/// <summary>A tool-bar popup: it slides in beside the tool bar (ToolGUI_Logic.m_Position_Popups_Shown) and out past the left edge.</summary>
	static T Popup<T>(string name, RyGUIbutton controlingButton, float w, float h, string locaKey = null) where T : Popup_Logic
	{
		RyGUIpopup popup = Elem<RyGUIpopup>(name, null, TopLeft, 54f, 4f, w, h, locaKey);
		popup.gameObject.SetActive(false);
		T logic = popup.gameObject.AddComponent<T>();
		logic.m_Popup = popup;
		logic.m_ControlingButton = Toggle(controlingButton);
		popup.gameObject.AddComponent<Popup_TweenInOut>();
		return logic;
	}

	/// <summary>A dialog popup in the screen's centre.</summary>
	static RyGUIpopup Dialog(string name)
	{
		return Elem<RyGUIpopup>(name, null, RyGUIelement.EnAlignment.MiddleCenter, 0f, 0f, 360f, 140f);
	}

	/// <summary>A camera with the image effects that App.SetGfxQuality switches on every main camera.</summary>
	static GameObject RigCam(string name, Transform parent)
	{
		Camera cam = Add<Camera>(name, parent);
		cam.gameObject.AddComponent<AntialiasingAsPostEffect>();
		cam.gameObject.AddComponent<SSAOEffect>();
		cam.gameObject.SetActive(true);
		return cam.gameObject;
	}

	/// <summary>The scene: singletons, camera rig, default lights, GUI logic and the App object.</summary>
	public static App BuildScene()
	{
		RyInput input = Add<RyInput>("RyInput");
		input.gameObject.SetActive(true);
		Add<RyLocaManager>("RyLocaManager").gameObject.SetActive(true);
		RyGUImanager gui = Add<RyGUImanager>("RyGUImanager");
		string[] guiStyles = { "WND_Outline", "BTN_Default", "Tooltip", "WND_ContextMenu" };
		gui.m_Skin = Skin(guiStyles);
		gui.gameObject.SetActive(true);
		// The themer's serialized data: it themes the GUI skin, each custom style by app.xml's theme style of that name.
		gui.Themer.Skins.Add(gui.m_Skin);
		foreach (string style in guiStyles)
		{
			gui.Themer.Mapper.AddConnector(style);
			gui.Themer.Mapper.ConnectorDict[style].AddCustomStyle(style);
		}
		Add<GuiHelper>("GuiHelper").gameObject.SetActive(true);

		RyDialogManager dialogs = Add<RyDialogManager>("RyDialogManager");
		dialogs.m_Tooltip = Elem<RyGUITooltip>("Tooltip");
		RyGUIstyledElement status = Elem<RyGUIstyledElement>("StatusBar", null, RyGUIelement.EnAlignment.BottomLeft, 0f, 0f, 0f, 24f);
		status.FullWidth = true;
		dialogs.m_StatusBar = status.gameObject.AddComponent<StatusBar_Logic>();
		// The message popup: its text, OK bottom left and Close bottom right.
		dialogs.m_popup_GenericMessage = Dialog("GenericMessage");
		dialogs.m_GenericMessage_Text = Elem<RyGUIstyledElement>("GenericMessage_Text", dialogs.m_popup_GenericMessage, TopLeft, 10f, 10f, 340f, 85f);
		RyGUIbutton ok = Elem<RyGUIbutton>("OK", dialogs.m_popup_GenericMessage, RyGUIelement.EnAlignment.BottomLeft, 10f, 10f, 80f, 25f);
		ok.ButtonPurpose = RyGUIbutton.EnButtonPurpose.OK;
		RyGUIbutton close = Elem<RyGUIbutton>("Close", dialogs.m_popup_GenericMessage, RyGUIelement.EnAlignment.BottomRight, 10f, 10f, 80f, 25f);
		close.ButtonPurpose = RyGUIbutton.EnButtonPurpose.Close;
		dialogs.m_popup_GenericMessage.Buttons.Add(ok);
		dialogs.m_popup_GenericMessage.Buttons.Add(close);
		Popup_GenericQuestion_Logic question = Add<Popup_GenericQuestion_Logic>("GenericQuestion");
		question.m_Popup = Dialog("GenericQuestion_Popup");
		question.m_Button_Yes = Elem<RyGUIbutton>("Yes", question.m_Popup, RyGUIelement.EnAlignment.BottomLeft, 10f, 10f, 80f, 25f, "TXT_Yes");
		question.m_Button_No = Elem<RyGUIbutton>("No", question.m_Popup, RyGUIelement.EnAlignment.BottomRight, 10f, 10f, 80f, 25f, "TXT_No");
		question.m_Message = Elem<RyGUIstyledElement>("Message", question.m_Popup, TopLeft, 10f, 10f, 340f, 85f);
		// Both dialogs start closed, with their buttons, until something opens them.
		dialogs.m_popup_GenericMessage.Close();
		question.m_Popup.Close();
		question.gameObject.SetActive(true);
		dialogs.m_GenericQuestion = question;
		dialogs.m_TouchScreenKeyboardHelper = dialogs.gameObject.AddComponent<TouchScreenKeyboardHelper>();
		dialogs.gameObject.SetActive(true);

		// Camera rig: the user camera sits below a parent with the on-foot CharacterController.
		CharacterController ego = Add<CharacterController>("Player");
		GameObject cam = RigCam("Main Camera", ego.transform);
		cam.tag = "MainCamera";
		cam.AddComponent<UserCamera>();
		ego.gameObject.SetActive(true);

		Transform lights = new GameObject("_defaultLights").transform;
		foreach (string name in new[] { "default_sun_light_a", "default_sun_light_b", "default_sun_light_c", "default_sun_light_shadow" })
		{
			Light light = Add<Light>(name, lights);
			light.type = LightType.Directional;
			light.gameObject.SetActive(true);
		}

		Camera capture = Add<Camera>("CaptureCamera");
		capture.enabled = false;
		capture.gameObject.SetActive(true);
		ClothFxTurnover cloth = Add<ClothFxTurnover>("ClothFxTurnover");
		cloth.m_Cam = Add<Camera>("ClothFxCamera", cloth.transform);
		cloth.m_Cam.gameObject.SetActive(true);

		// GUI logic: the tool bar (a column at the top left; ShowHideGUI at its foot stays on screen when the
		// bar slides up to ToolGUI_Logic.m_Position_Menu_Hidden), its popups, the camera buttons at the bottom.
		ToolGUI_Logic tool = Add<ToolGUI_Logic>("ToolGUI");
		tool.m_ToolGroup = Elem<RyGUIstyledElement>("ToolGroup", null, TopLeft, 2f, 2f, 50f, 205f);
		tool.m_OpenFile_Button = ToolButton("OpenFile", tool.m_ToolGroup, 0, "TXID_DLG_CHOOSE_PLAYFILE");
		Popup_CameraSettings_Logic camSettings = Popup<Popup_CameraSettings_Logic>("Popup_CameraSettings",
			ToolButton("CameraSettings", tool.m_ToolGroup, 1, "TXID_GUI_CAM_SETTINGS"), 220f, 165f, "TXID_GUI_CAM_SETTINGS");
		Popup_Settings_Logic settings = Popup<Popup_Settings_Logic>("Popup_Settings",
			ToolButton("Settings", tool.m_ToolGroup, 2, "TXID_GUI_OPT_GRAPHIC_SETTINGS"), 220f, 240f, "TXID_GUI_OPT_GRAPHIC_SETTINGS");
		Popup_DebugWindow_Logic debug = Popup<Popup_DebugWindow_Logic>("Popup_DebugWindow",
			ToolButton("DebugWindow", tool.m_ToolGroup, 3, "TXID_MSG_DETAILS"), 300f, 300f);
		ToolButton("Quit", tool.m_ToolGroup, 4, "TXID_MSG_QUITAPPLICATION").CreateButtonLogic<RyGUIbuttonLogic_QuitApp>();
		tool.m_ShowHideGUI_Button = Toggle(Elem<RyGUIbutton>("ShowHideGUI", tool.m_ToolGroup, TopLeft, 2f, 177f, 46f, 26f));
		tool.m_ShowHideGUI_Button.CreateButtonLogic<RyGUIbuttonLogic_Tooltip>().m_LocaKey = "TXID_GUI_DESC_CONTROL";

		RyGUIpopup pop = camSettings.m_Popup;
		Elem<RyGUIstyledElement>("SensibilityLabel", pop, TopLeft, 10f, 25f, 200f, 20f, "TXID_GUI_TO_CAMSENSIBILITY");
		camSettings.m_CameraSensibility_Slider = Elem<RyGUIslider>("Sensibility", pop, TopLeft, 10f, 45f, 200f, 20f);
		camSettings.m_ObjectCollision_ToggleButton = Toggle(Elem<RyGUIbutton>("ObjectCollision", pop, TopLeft, 10f, 70f, 200f, 25f, "TXID_GUI_OBJECT_COLLISIONS"));
		camSettings.m_OnFoot_ToggleButton = Toggle(Elem<RyGUIbutton>("OnFoot", pop, TopLeft, 10f, 100f, 200f, 25f, "TXID_GUI_PER_PEDES"));
		camSettings.m_ResetCamera_Button = Elem<RyGUIbutton>("ResetCamera", pop, TopLeft, 10f, 130f, 200f, 25f, "TXID_GUI_TO_STARTPOS");
		pop = settings.m_Popup;
		Elem<RyGUIstyledElement>("GraphicQualityLabel", pop, TopLeft, 10f, 25f, 200f, 20f, "TXID_GUI_OPT_GRAPHIC_QUAL");
		settings.m_GraphicQuality_Slider = Elem<RyGUIslider>("GraphicQuality", pop, TopLeft, 10f, 45f, 200f, 20f);
		settings.m_GUIscale_Label = Elem<RyGUIstyledElement>("GUIscale", pop, TopLeft, 10f, 70f, 200f, 20f, "TXID_TXT_GUIZOOM");
		settings.m_GUIscale_Label_ScaleMin = Elem<RyGUIstyledElement>("GUIscaleMin", pop, TopLeft, 10f, 90f, 40f, 20f);
		settings.m_GUIscale_Slider = Elem<RyGUIslider>("GUIscaleSlider", pop, TopLeft, 55f, 90f, 110f, 20f);
		settings.m_GUIscale_Label_ScaleMax = Elem<RyGUIstyledElement>("GUIscaleMax", pop, TopLeft, 170f, 90f, 40f, 20f);
		settings.m_GUIscale_ButtonApply = Elem<RyGUIbutton>("GUIscaleApply", pop, TopLeft, 10f, 115f, 200f, 25f);
		// It flips on click and its handler then sets the toggle state from the logo flag, so a release does not flip it once more.
		settings.m_ShowLogo_Button = Toggle(Elem<RyGUIbutton>("ShowLogo", pop, TopLeft, 10f, 145f, 200f, 25f));
		settings.m_ShowLogo_Button.IsToggledOnRelease = false;
		// Its handler swaps the key to the other mode on each click; the start is windowed.
		settings.m_SetWindowMode_Button = Elem<RyGUIbutton>("WindowMode", pop, TopLeft, 10f, 175f, 200f, 25f, "TXID_TXT_FULLSCREEN");
		settings.m_AssociatePlayFiles_Button = Elem<RyGUIbutton>("AssociatePlayFiles", pop, TopLeft, 10f, 205f, 200f, 25f);
		debug.m_DebugInfo_Scrollview = Elem<RySceneInfoWnd>("DebugInfo", debug.m_Popup, TopLeft, 5f, 5f, 290f, 290f);
		tool.m_PopUp_CameraSettings_Logic = camSettings;
		tool.m_Popup_Settings_Logic = settings;
		tool.m_Popup_DebugWindow_Logic = debug;
		foreach (Popup_Logic p in new Popup_Logic[] { camSettings, settings, debug })
			p.gameObject.SetActive(true);
		tool.gameObject.SetActive(true);

		// The camera buttons: move forward/left/back/right, up/down and turn up/left/down/right, in a group
		// above the status bar that slides out past the left edge (its tween moves the offset).
		UserCameraCtrl_Logic camCtrl = Add<UserCameraCtrl_Logic>("UserCameraCtrl");
		RyGUIelement group = Elem<RyGUIstyledElement>("UserCameraControl", null, RyGUIelement.EnAlignment.BottomLeft, 4f, 28f, 250f, 95f, "TXID_GUI_DESC_CONTROL");
		camCtrl.m_UserCameraControl_Group = group;
		camCtrl.m_Tween_BackAndForth = group.gameObject.AddComponent<RyGUItween_BackAndForth>();
		camCtrl.m_Tween_BackAndForth.m_TweenTarget = RyGUItween.TweenTarget.Offset;
		camCtrl.m_BtnCamMoveForward = Elem<RyGUIbutton>("MoveForward", group, TopLeft, 40f, 25f, 30f, 30f);
		camCtrl.m_BtnCamMoveLeft = Elem<RyGUIbutton>("MoveLeft", group, TopLeft, 5f, 60f, 30f, 30f);
		camCtrl.m_BtnCamMoveBackward = Elem<RyGUIbutton>("MoveBackward", group, TopLeft, 40f, 60f, 30f, 30f);
		camCtrl.m_BtnCamMoveRight = Elem<RyGUIbutton>("MoveRight", group, TopLeft, 75f, 60f, 30f, 30f);
		camCtrl.m_BtnCamMoveUp = Elem<RyGUIbutton>("MoveUp", group, TopLeft, 110f, 25f, 30f, 30f);
		camCtrl.m_BtnCamMoveDown = Elem<RyGUIbutton>("MoveDown", group, TopLeft, 110f, 60f, 30f, 30f);
		camCtrl.m_BtnCamRotateUp = Elem<RyGUIbutton>("RotateUp", group, TopLeft, 180f, 25f, 30f, 30f);
		camCtrl.m_BtnCamRotateLeft = Elem<RyGUIbutton>("RotateLeft", group, TopLeft, 145f, 60f, 30f, 30f);
		camCtrl.m_BtnCamRotateDown = Elem<RyGUIbutton>("RotateDown", group, TopLeft, 180f, 60f, 30f, 30f);
		camCtrl.m_BtnCamRotateRight = Elem<RyGUIbutton>("RotateRight", group, TopLeft, 215f, 60f, 30f, 30f);
		camCtrl.gameObject.SetActive(true);

		GuiMain_Logic main = Add<GuiMain_Logic>("GuiMain");
		main.m_ToolGUI_Logic = tool;
		main.m_UserCameraCtrl_Logic = camCtrl;
		RyGUIstyledElement statusBar = Elem<RyGUIstyledElement>("STATUSBAR", null, RyGUIelement.EnAlignment.BottomLeft, 0f, 0f, 0f, 24f);
		statusBar.FullWidth = true;
		main.STATUSBAR = statusBar.gameObject;
		main.gameObject.SetActive(true);

		// IMS projector rig (-ims): inactive until App.InitIMS; IMSManager reads ims_config.xml into the
		// three cameras below origin/head/ctrl and switches the key/mouse controllers and IS_camera_control.
		GameObject imsRoot = new GameObject("IMS_ROOT");
		imsRoot.SetActive(false);
		IMSManager ims = imsRoot.AddComponent<IMSManager>();
		Transform origin = Add<SimpleKeyMouseCtrl>("origin", imsRoot.transform).transform;
		Transform head = new GameObject("head").transform;
		head.parent = origin;
		Transform ctrl = Add<SimpleKeyMouseCtrl>("ctrl", head).transform;
		ctrl.gameObject.AddComponent<IS_camera_control>();
		ims.GBJ_CAM_MAIN = RigCam("CamMain", ctrl);
		ims.GBJ_CAM_LEFT = RigCam("CamLeft", ctrl);
		ims.GBJ_CAM_RIGHT = RigCam("CamRight", ctrl);
		origin.gameObject.SetActive(true);
		ctrl.gameObject.SetActive(true);

		// OVR rig (-ovr): inactive until App.InitOVR; the player controller, switched on when a scene is
		// ready, carries the collision capsule and the eye cameras.
		GameObject ovrRoot = new GameObject("OVR_ROOT");
		ovrRoot.SetActive(false);
		CharacterController player = Add<CharacterController>("OVRPlayerController", ovrRoot.transform);
		RigCam("CameraLeft", player.transform);
		RigCam("CameraRight", player.transform);

		// The viewer object: App finds its importer and controller on the same GameObject.
		App app = Add<App>("App");
		SceneImporter importer = app.gameObject.AddComponent<SceneImporter>();
		importer.m_ClothFxTurnover = cloth.gameObject;
		importer.DEFAULT_CUBMAP = new Cubemap(32, TextureFormat.RGB24, false);  // the scene's default cubemap asset, blank
		SceneController controller = app.gameObject.AddComponent<SceneController>();
		controller.m_CaptureCamera = capture.gameObject;
		app.m_Skin = Skin();
		app.m_DbgLayout = Skin();
		app.m_SkinUC = Skin();
		app.m_SkinCustUC = Skin();
		app.m_RyGUI_Logic = main;
		app.IMS_ROOT = imsRoot;
		app.OVR_ROOT = ovrRoot;
		app.gameObject.SetActive(true);

		// The IMGUI windows at the right: the operations menu (GUI depth 160) behind the scene statistics
		// (150), and the version and fps box in the corner.
		GameObject windows = new GameObject("InfoWindows");
		windows.AddComponent<SceneOpWnd>().m_Skin = app.m_DbgLayout;
		windows.AddComponent<SceneInfoWnd>().m_Skin = app.m_DbgLayout;
		windows.AddComponent<InfoWndGui>().m_Skin = app.m_DbgLayout;
		return app;
	}
}
