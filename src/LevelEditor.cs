/*
 * Holds the state of an in-game level editor component: boolean flags that decide which editor
 * window is shown, a Rect for each window giving its screen position and size, references to the
 * selected stamp, platform and portal pieces, and the current and pending Level. Awake sizes and
 * places the windows from the screen dimensions at startup. It also adds a green two-point
 * LineRenderer to this object, copies the ground indicator prefab reference, and finally publishes
 * the component through the static instance field. Before Awake runs, instance is null and every
 * Rect is zero.
 */
using UnityEngine;
using System.Security.Cryptography;

public partial class LevelEditor : MonoBehaviour
{
	public GUISkin thisMetalGUISkin;
	public GameObject gameLogicObject;
	public Texture2D machineIcon;
	public Texture2D platformIcon;
	public Texture2D rigidBodyIcon;
	public GameObject iconObject;
	public bool updateMachinesInEditMode = false;
	
	/// <summary>
	/// These start false while the matching display flags below start true, so each pair differs
	/// until some code sets them equal.
	/// </summary>
	private bool m_lastDisplayMachineIcons = false;
	private bool m_lastDisplayPlatformIcons = false;
	private bool m_lastDisplayRigidBodies = false;
	
	public bool displayMachineIcons = true;
	public bool displayPlatformIcons = true;
	public bool displayRigidBodyIcons = true;
	
	private bool m_playingLevel = false;
	/// <summary>
	/// Of the window flags, only the welcome screen starts shown.
	/// </summary>
	private bool m_showWelcomeScreen = true;
	private bool m_showMainMenu = false;
	private bool m_showLevelSetupMenu = false;
	private bool m_showLicenceWindow = false;
	private bool m_showShareWindow = false;
	private bool m_showNeedOnlineWindow = false;
	private bool m_showBlockPlacementMenu = false;
	private bool m_showStampPlacementMenu = false;
	private bool m_showStampEditMenu = false;
	private bool m_showNoStamp = false;
	private bool m_showPlatformPlacementMenu = false;
	private bool m_showPlatformEditMenu = false;
	private bool m_showPlatformBlocksEditMenu = false;
	private bool m_showPlatformPointsEditMenu = false;
	private bool m_showSetPlatformLocationMenu = false;
	private bool m_showPickupsPlacementMenu = false;
	private bool m_showStartMarkerMenu = false;
	private bool m_showEndMarkerMenu = false;
	private bool m_showEndMarkerSizeMenu = false;
	private bool m_showBallOutHeightMenu = false;
	private bool m_showLevelList = false;
	private bool m_showLoadConfirmation = false;
	private bool m_showNewConfirmation = false;
	private bool m_showLevelDetails = false;
	
	private bool m_showMachinePlacementMenu = false;
	private bool m_showPortalPlacementMenu = false;
	private bool m_showPortalEditMenu = false;
	private bool m_showPortalSetPointALocationAndRotationMenu = false;
	private bool m_showPortalSetPointBLocationAndRotationMenu = false;
	
	private bool m_showPreviewScreenMenu = false;
	
	/// <summary>
	/// Both render flags start true, unlike the window flags around them.
	/// </summary>
	private bool m_stampBlocksShouldRender = true;
	private bool m_platformBlocksShouldRender = true;
	
	private bool m_firstTimePreviewScreen = false;
	
	private float m_flickerInterval = 0.5f;
	
	private bool m_levelIsDirty = false;
	
	/// <summary>
	/// Rect is a struct, so any of these that Awake does not assign stay at zero position and zero
	/// size.
	/// </summary>
	private Rect m_levelMenuWindowRect;
	private Rect m_levelListWindowRect;
	private Rect m_newConfirmationWindowRect;
	private Rect m_loadConfirmationWindowRect;
	private Rect m_levelDetailsWindowRect;
	private Rect m_levelLicenceWindowRect;
	private Rect m_levelShareWindowRect;
	private Rect m_levelNeedOnlineRect;
	private Rect m_levelSetupWindowRect;
	private Rect m_markStartPositionWindowRect;
	private Rect m_markEndPositionWindowRect;
	private Rect m_markEndPositionSizeWindowRect;
	private Rect m_markBallOutHeightWindowRect;
	
	private Rect m_blockPlacementWindowRect;
	private Rect m_stampPlacementWindowRect;
	private Rect m_stampEditWindowRect;
	private Rect m_noStampWindowRect;
	
	private Rect m_platformPlacementWindowRect;
	private Rect m_platformEditWindowRect;
	private Rect m_platformBlockEditWindowRect;
	private Rect m_platformPointEditWindowRect;
	private Rect m_platformSetLocationWindowRect;
	
	private Rect m_pickupPlacementWindowRect;
	
	private Rect m_machinePlacementWindowRect;
	private Rect m_machineEditWindowRect;
	private Rect m_machineTypeListWindowRect;
	private Rect m_machineStampWindowRect;
	private Rect m_playingWindowRect;
	
	private Rect m_portalPlacementWindowRect;
	private Rect m_portalEditWindowRect;
	private Rect m_portalPointALocationAndRotationWindowRect;
	private Rect m_portalPointBLocationAndRotationWindowRect;
	
	private Rect m_previewScreenWindowRect;
	
	private Rect m_welcomeWindowRect;
	
	/// <summary>
	/// Index into operations, so 0 selects "General" and the valid range is 0 to 9.
	/// </summary>
	private int selectedOperation = 0;
	
	/// <summary>
	/// Static and assigned in Awake, so it stays null until a LevelEditor has woken; a second
	/// LevelEditor waking would replace the first.
	/// </summary>
	public static LevelEditor instance = null;
	
	private Vector2 scrollPositionQuality = Vector2.zero;
	private Vector2 scrollPositionBallType = Vector2.zero;
	private Vector2 scrollPositionPlatforms = Vector2.zero;
	private Vector2 scrollPositionStamps = Vector2.zero;
	
	private Level m_currentLevel;
	private Level m_pendingLevel;
	
	public GameObject ocean;
	
	private bool m_allowUpdates = true;
	
	private Camera m_editorCamera;
	private Camera m_selectorCamera;
	private Camera m_screenShotCamera;
	private GameObject m_editorCursor;
	private int m_editorCursorRotation = 0;
	private Vector3 m_lastEditorCameraPosition = Vector3.zero;
	
	private GameObject m_startPositionMarker;
	private GameObject m_endPositionMarker;
	private GameObject m_sizeCube;
	
	private GameObject m_machineParent;
	private GameObject m_platformParent;
	private GameObject m_levelParent;
	private GameObject m_levelRBParent;
	private GameObject m_pickupParent;
	private GameObject m_gameLogicObject;
	
	public GameObject previewCameraPerspective;
	public GameObject mainCameraPerspective;
	
	private GameObject m_selector;
	
	private Stamp m_currentlySelectedStamp;
	private GameObject m_currentlySelectedStampParent;
	
	private Platform m_currentlySelectedPlatform;
	private PlatformParent m_currentlySelectedPlatformParent;
	private MovingPlatform m_currentlySelectedMovingPlatform;
	private PlatformPointsParent m_currentlySelectedPlatformPointParent;
	
	private Portal m_currentlySelectedPortal;
	private PortalParent m_currentlySelectedPortalParent;
	private PortalPoint m_currentlySelectedPortalPointA;
	private PortalPoint m_currentlySelectedPortalPointB;
	
	/// <summary>
	/// Read-only: callers can get the current level but cannot replace it through this property.
	/// </summary>
	public Level currentLevel { get { return m_currentLevel; } }
	
	private string[] m_machineList;
	private string[] m_blockList;
	private string[] m_pickupList;
	private string[] m_portalList;
	
	/// <summary>
	/// Each selection index starts at the first entry of its list.
	/// </summary>
	private int m_selectedBlockIndex = 0;
	private int m_selectedPickupIndex = 0;
	private int m_selectedMachineIndex = 0;
	
	private float m_lastTimeChangedPlatformBlocks = 0f;
	private float m_lastTimeChangedStampBlocks = 0f;
	
	public RenderTexture m_levelTexture;
	private Texture2D m_capturedTexture;
	
	private float m_lastEditorCameraZoom = 0f;
	
	/// <summary>
	/// Ten entries; their order fixes which number selectedOperation uses for each mode, so
	/// inserting or reordering entries shifts every later index.
	/// </summary>
	private string[] operations = new string[] {
		"General", 
		"Level Setup",
		"Blocks", 
		"Pick Ups", 
		"Platforms", 
		"Machines",
		"Portals",
		"Preview Screen", 
		"User Stamps", 
		"MW Stamps"
		};
	
	private bool m_firstTimeShare = false;
	
	private GameObject m_directionalLight;
	
	private string m_md5 = string.Empty;
	
	private bool m_lightsOn = true;
	/// <summary>
	/// Ambient light starts white with lights on, matching the default of a fully lit scene.
	/// </summary>
	private Color m_ambientLight = Color.white;
	
	public GameObject groundIndicatorPrefab;
	
	private GameObject m_floorIndicator;
	
	public Texture2D displayModeGlassesNormal, displayModeGlassesOptimized, displayModeSidebySide, displayModeOverUnder, displayMode2D, displayButtonTexture;
	
	/// <summary>
	/// Unity calls Awake once when the component is loaded, before Start. So the window layout here
	/// reflects the screen size at that moment, and nothing shown recomputes it on a resolution
	/// change.
	/// </summary>
	private void Awake()
	{
		// Centred dialogs use Screen.width / 2 and Screen.height / 2 with integer division. On a
		// 1920 by 1080 screen this gives x = 960 - 260 = 700 and y = 540 - 50 = 490 for a 540 by
		// 100 window. With an odd width such as 1365, the half rounds down to 682.
		m_noStampWindowRect = new Rect(Screen.width / 2 - 260, Screen.height / 2 - 50, 540, 100);
		
		m_welcomeWindowRect = new Rect(Screen.width / 2 - 260, Screen.height / 2 - 70, 540, 140);

		m_levelMenuWindowRect = new Rect(0, 40, 150, 240);
		// The subtracted offsets here are exactly half the width and height, so on 1920 by 1080
		// the list window lands at 790, 410 and spans to 1130, 670, centred on the screen.
		m_levelListWindowRect = new Rect(Screen.width / 2 - 170, Screen.height / 2 - 130, 340, 260);
		m_levelDetailsWindowRect = new Rect(Screen.width / 2 - 170, Screen.height / 2 - 170, 340, 340);
		
		m_levelLicenceWindowRect = new Rect(Screen.width / 2 -250, Screen.height / 2 -165, 500, 330);
		m_levelShareWindowRect = new Rect(Screen.width / 2 -260, Screen.height / 2 -175, 540, 350);
		m_levelNeedOnlineRect = new Rect(Screen.width / 2 -250, Screen.height / 2 -60, 500, 120);
		
		m_newConfirmationWindowRect = new Rect(Screen.width / 2 - 160, Screen.height / 2 - 65, 320, 130);
		m_loadConfirmationWindowRect = new Rect(Screen.width / 2 - 200, Screen.height / 2 - 65, 400, 130);
		
		m_levelSetupWindowRect = new Rect(Screen.width / 2 - 170, Screen.height / 2 - 240, 340, 480);
		
		// Bottom-docked panels sit at the left edge with y = Screen.height minus a value 20 larger
		// than their height. On a 1080 high screen this gives y 940 and a bottom edge at 1060,
		// leaving a 20-pixel gap.
		m_markStartPositionWindowRect = new Rect(0, Screen.height - 140, 320, 120);
		m_markEndPositionWindowRect = new Rect(0, Screen.height - 140, 320, 120);
		m_markEndPositionSizeWindowRect = new Rect(0, Screen.height - 140, 320, 120);
		m_markBallOutHeightWindowRect = new Rect(0, Screen.height - 120, 320, 100);
		
		// The placement windows follow the same 20-pixel bottom margin. For example, the 300 high
		// block window starts at Screen.height - 320.
		m_blockPlacementWindowRect = new Rect(0, Screen.height - 320, 400, 300);
		m_pickupPlacementWindowRect = new Rect(0, Screen.height - 240, 400, 220);
		
		m_stampPlacementWindowRect = new Rect(0, Screen.height - 460, 400, 440);
		m_stampEditWindowRect = new Rect(0, Screen.height - 280, 400, 260);
		
		m_platformPlacementWindowRect = new Rect(0, Screen.height - 380, 400, 360);
		m_platformEditWindowRect = new Rect(0, Screen.height - 410, 400, 390);
		
		m_platformBlockEditWindowRect = new Rect(0, Screen.height - 220, 320, 200);
		m_platformPointEditWindowRect = new Rect(0, Screen.height - 220, 320, 200);
		m_platformSetLocationWindowRect = new Rect(0, Screen.height - 140, 320, 120);
		
		m_machinePlacementWindowRect = new Rect(0, Screen.height - 240, 320, 220);
		// The small playing window keeps the same margin: 80 high at Screen.height - 100.
		m_playingWindowRect = new Rect(0, Screen.height- 100, 100, 80);
		
		m_portalPlacementWindowRect = new Rect(0, Screen.height - 340, 400, 320);
		m_portalEditWindowRect = new Rect(0, Screen.height - 220, 400, 200);
		
		m_portalPointALocationAndRotationWindowRect = new Rect(0, Screen.height - 220, 400, 200);
		m_portalPointBLocationAndRotationWindowRect = new Rect(0, Screen.height - 220, 400, 200);
		
		m_previewScreenWindowRect = new Rect(0, Screen.height - 190, 400, 170);
		
		// AddComponent attaches a new LineRenderer to this GameObject each time Awake runs. The
		// material is built from a shader looked up by name at runtime.
		LineRenderer rend = gameObject.AddComponent<LineRenderer>();
		rend.material = new Material(Shader.Find("Particles/Additive"));
		// Both ends are green and 0.1 wide, and two vertices make a single straight segment.
		rend.SetColors(Color.green, Color.green);
		rend.SetWidth(0.1f, 0.1f);
		rend.SetVertexCount(2);
		// This stores the prefab asset reference itself; no Instantiate call is made here.
		m_floorIndicator = groundIndicatorPrefab;
		
		// Assigned last, after the window layout and the line renderer are set up.
		instance = this;		
	}
}
