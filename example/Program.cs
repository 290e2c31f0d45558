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

	static T Elem<T>(string name, RyGUIelement parent = null) where T : RyGUIelement
	{
		return RyGUImanager.Create<T>(name, parent);
	}

	static T Popup<T>(string name, RyGUIbutton controlingButton) where T : Popup_Logic
	{
		RyGUIpopup popup = Elem<RyGUIpopup>(name);
		popup.gameObject.SetActive(false);
		T logic = popup.gameObject.AddComponent<T>();
		logic.m_Popup = popup;
		logic.m_ControlingButton = controlingButton;
		popup.gameObject.AddComponent<Popup_TweenInOut>();
		return logic;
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
		RyGUIstyledElement status = Elem<RyGUIstyledElement>("StatusBar");
		dialogs.m_StatusBar = status.gameObject.AddComponent<StatusBar_Logic>();
		dialogs.m_popup_GenericMessage = Elem<RyGUIpopup>("GenericMessage");
		dialogs.m_GenericMessage_Text = Elem<RyGUIstyledElement>("GenericMessage_Text", dialogs.m_popup_GenericMessage);
		Popup_GenericQuestion_Logic question = Add<Popup_GenericQuestion_Logic>("GenericQuestion");
		question.m_Popup = Elem<RyGUIpopup>("GenericQuestion_Popup");
		question.m_Button_Yes = Elem<RyGUIbutton>("Yes", question.m_Popup);
		question.m_Button_No = Elem<RyGUIbutton>("No", question.m_Popup);
		question.m_Message = Elem<RyGUIstyledElement>("Message", question.m_Popup);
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

		// GUI logic: the tool bar with its popups, the camera buttons and the status bar.
		ToolGUI_Logic tool = Add<ToolGUI_Logic>("ToolGUI");
		tool.m_ToolGroup = Elem<RyGUIstyledElement>("ToolGroup");
		tool.m_ShowHideGUI_Button = Elem<RyGUIbutton>("ShowHideGUI", tool.m_ToolGroup);
		tool.m_OpenFile_Button = Elem<RyGUIbutton>("OpenFile", tool.m_ToolGroup);
		Popup_CameraSettings_Logic camSettings = Popup<Popup_CameraSettings_Logic>("Popup_CameraSettings", Elem<RyGUIbutton>("CameraSettings", tool.m_ToolGroup));
		camSettings.m_CameraSensibility_Slider = Elem<RyGUIslider>("Sensibility", camSettings.m_Popup);
		camSettings.m_ObjectCollision_ToggleButton = Elem<RyGUIbutton>("ObjectCollision", camSettings.m_Popup);
		camSettings.m_OnFoot_ToggleButton = Elem<RyGUIbutton>("OnFoot", camSettings.m_Popup);
		camSettings.m_ResetCamera_Button = Elem<RyGUIbutton>("ResetCamera", camSettings.m_Popup);
		Popup_Settings_Logic settings = Popup<Popup_Settings_Logic>("Popup_Settings", Elem<RyGUIbutton>("Settings", tool.m_ToolGroup));
		settings.m_GraphicQuality_Slider = Elem<RyGUIslider>("GraphicQuality", settings.m_Popup);
		settings.m_GUIscale_Label = Elem<RyGUIstyledElement>("GUIscale", settings.m_Popup);
		settings.m_GUIscale_Label_ScaleMin = Elem<RyGUIstyledElement>("GUIscaleMin", settings.m_Popup);
		settings.m_GUIscale_Label_ScaleMax = Elem<RyGUIstyledElement>("GUIscaleMax", settings.m_Popup);
		settings.m_GUIscale_Slider = Elem<RyGUIslider>("GUIscaleSlider", settings.m_Popup);
		settings.m_GUIscale_ButtonApply = Elem<RyGUIbutton>("GUIscaleApply", settings.m_Popup);
		settings.m_ShowLogo_Button = Elem<RyGUIbutton>("ShowLogo", settings.m_Popup);
		settings.m_SetWindowMode_Button = Elem<RyGUIbutton>("WindowMode", settings.m_Popup);
		settings.m_AssociatePlayFiles_Button = Elem<RyGUIbutton>("AssociatePlayFiles", settings.m_Popup);
		Popup_DebugWindow_Logic debug = Popup<Popup_DebugWindow_Logic>("Popup_DebugWindow", Elem<RyGUIbutton>("DebugWindow", tool.m_ToolGroup));
		debug.m_DebugInfo_Scrollview = Elem<RySceneInfoWnd>("DebugInfo", debug.m_Popup);
		tool.m_PopUp_CameraSettings_Logic = camSettings;
		tool.m_Popup_Settings_Logic = settings;
		tool.m_Popup_DebugWindow_Logic = debug;
		foreach (Popup_Logic p in new Popup_Logic[] { camSettings, settings, debug })
			p.gameObject.SetActive(true);
		tool.gameObject.SetActive(true);

		UserCameraCtrl_Logic camCtrl = Add<UserCameraCtrl_Logic>("UserCameraCtrl");
		camCtrl.m_UserCameraControl_Group = Elem<RyGUIstyledElement>("UserCameraControl");
		camCtrl.m_Tween_BackAndForth = camCtrl.m_UserCameraControl_Group.gameObject.AddComponent<RyGUItween_BackAndForth>();
		RyGUIelement group = camCtrl.m_UserCameraControl_Group;
		camCtrl.m_BtnCamMoveLeft = Elem<RyGUIbutton>("MoveLeft", group);
		camCtrl.m_BtnCamMoveForward = Elem<RyGUIbutton>("MoveForward", group);
		camCtrl.m_BtnCamMoveRight = Elem<RyGUIbutton>("MoveRight", group);
		camCtrl.m_BtnCamMoveBackward = Elem<RyGUIbutton>("MoveBackward", group);
		camCtrl.m_BtnCamRotateUp = Elem<RyGUIbutton>("RotateUp", group);
		camCtrl.m_BtnCamRotateRight = Elem<RyGUIbutton>("RotateRight", group);
		camCtrl.m_BtnCamRotateLeft = Elem<RyGUIbutton>("RotateLeft", group);
		camCtrl.m_BtnCamRotateDown = Elem<RyGUIbutton>("RotateDown", group);
		camCtrl.m_BtnCamMoveUp = Elem<RyGUIbutton>("MoveUp", group);
		camCtrl.m_BtnCamMoveDown = Elem<RyGUIbutton>("MoveDown", group);
		camCtrl.gameObject.SetActive(true);

		GuiMain_Logic main = Add<GuiMain_Logic>("GuiMain");
		main.m_ToolGUI_Logic = tool;
		main.m_UserCameraCtrl_Logic = camCtrl;
		main.STATUSBAR = Elem<RyGUIstyledElement>("STATUSBAR").gameObject;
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
		return app;
	}
}
