/*
 * Runs the title screen: immediate-mode GUI draws a bottom main menu, a six-column level grid or a
 * login window, while Update reads keyboard and gamepad input, throttled by m_selectInterval, and
 * acts on selection fields that OnGUI also reads and sets. Awake registers eight OuyaSDK listener
 * kinds, which OnDestroy removes, and starts DoIAP, which fetches the gamer UUID, the products and
 * the receipts in turn, each step waiting for a flag that its callback sets. Premium levels and
 * the editor unlock through a PlayerPrefs key, a receipt or progress. Login and account creation
 * run as coroutines over HTTP, and stored credentials trigger auto-login in Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// Implements the eight OuyaSDK listener interfaces, so one component receives menu, lifecycle and
/// store callbacks; all are registered in Awake and removed in OnDestroy.
/// </summary>
public class MainMenuTitle : MonoBehaviour,
	OuyaSDK.IMenuButtonUpListener,
	OuyaSDK.IMenuAppearingListener,
	OuyaSDK.IPauseListener,
	OuyaSDK.IResumeListener,
	OuyaSDK.IFetchGamerUUIDListener,
	OuyaSDK.IGetProductsListener,
	OuyaSDK.IPurchaseListener,
    OuyaSDK.IGetReceiptsListener
{

    /// <summary>
    /// Mirrors the registrations in Awake one for one, so each listener kind added there is removed
    /// here.
    /// </summary>
    void OnDestroy()
	{
		OuyaSDK.unregisterMenuButtonUpListener( this );
		OuyaSDK.unregisterMenuAppearingListener( this );
        OuyaSDK.unregisterPauseListener( this );
        OuyaSDK.unregisterResumeListener( this );
        OuyaSDK.unregisterFetchGamerUUIDListener( this );
        OuyaSDK.unregisterGetProductsListener( this );
        OuyaSDK.unregisterPurchaseListener( this );
        OuyaSDK.unregisterGetReceiptsListener( this );
	}
		
	/// <summary>
	/// The menu button, menu appearing, pause and resume callbacks only log their own method name
	/// through reflection; none of them changes any state.
	/// </summary>
	public void OuyaMenuButtonUp()
	{
		Debug.Log( System.Reflection.MethodBase.GetCurrentMethod().ToString() );
	}
	
	public void OuyaMenuAppearing()
	{
        Debug.Log(System.Reflection.MethodBase.GetCurrentMethod().ToString());
	}

	public void OuyaOnPause()
	{
        Debug.Log(System.Reflection.MethodBase.GetCurrentMethod().ToString());
	}
	
	public void OuyaOnResume()
	{
        Debug.Log(System.Reflection.MethodBase.GetCurrentMethod().ToString());
	}
		
	/// <summary>
	/// Stores the UUID and sets gotUUID, which releases the first wait loop in DoIAP.
	/// </summary>
	public void OuyaFetchGamerUUIDOnSuccess( string gamerUUID )
	{
        Debug.Log(System.Reflection.MethodBase.GetCurrentMethod().ToString());
        m_gamerUUID = gamerUUID;
        gotUUID = true;
	}
	
	/// <summary>
	/// Sets IAPFailed, which makes whichever DoIAP wait loop is running exit at its next check; the
	/// error code and message are not logged.
	/// </summary>
	public void OuyaFetchGamerUUIDOnFailure( int errorCode, string errorMessage )
	{
		Debug.Log( System.Reflection.MethodBase.GetCurrentMethod().ToString() );
        IAPFailed = true;
	}
	
	/// <summary>
	/// Only logs; it sets neither gotUUID nor IAPFailed, so DoIAP keeps yielding in its UUID loop.
	/// </summary>
	public void OuyaFetchGamerUUIDOnCancel()
	{
        Debug.Log(System.Reflection.MethodBase.GetCurrentMethod().ToString());
	}
		
	/// <summary>
	/// Clears the list first, so a repeated success callback replaces m_products rather than
	/// appending to it; gotProductList then releases DoIAP's product wait loop.
	/// </summary>
	public void OuyaGetProductsOnSuccess( List<OuyaSDK.Product> products )
	{        
		m_products.Clear();
		foreach( OuyaSDK.Product p in products ) 
		{
			m_products.Add(p);
		}

		gotProductList = true;
	}
	
	/// <summary>
	/// Logs the error and sets IAPFailed, so DoIAP stops at its next check.
	/// </summary>
	public void OuyaGetProductsOnFailure( int errorCode, string errorMessage )
	{
		Debug.LogError( System.String.Format("OuyaGetProductsOnFailure: error={0} errorMessage={1}", errorCode, errorMessage ) );
        IAPFailed = true;
	}
	
	/// <summary>
	/// Logs as an error only; neither gotProductList nor IAPFailed is set.
	/// </summary>
	public void OuyaGetProductsOnCancel()
	{        
		Debug.LogError( "OuyaGetProductsOnCancel:" );
	}

    /// <summary>
    /// Writes the unlock key when the purchased identifier matches; HasPurchasedPremiumLevels tests
    /// only whether the key exists, so the stored 1 is never read back. Every success, matching or
    /// not, is sent as an analytics event.
    /// </summary>
    public void OuyaPurchaseOnSuccess(OuyaSDK.Product product)
    {
        if( product.identifier == "MW1_UnlockPremiumLevelsAndEditor" )
        {
            PlayerPrefs.SetInt("MW1_UnlockPremiumLevelsAndEditor", 1);
        }
        FlurryAndroid.logEvent("OuyaPurchaseOnSuccess");
        
    }

    /// <summary>
    /// Purchase failure and cancel only log locally and send an analytics event; no purchase state
    /// changes.
    /// </summary>
    public void OuyaPurchaseOnFailure(int errorCode, string errorMessage)
    {
        Debug.LogError(System.String.Format("OuyaPurchaseOnFailure: error={0} errorMessage={1}", errorCode, errorMessage));
        FlurryAndroid.logEvent("OuyaPurchaseOnFailure");
    }

    public void OuyaPurchaseOnCancel()
    {
        Debug.LogError("OuyaPurchaseOnCancel:");
        FlurryAndroid.logEvent("OuyaPurchaseOnCancel");
    }

    /// <summary>
    /// Rebuilds m_receipts from the given list and writes the unlock key for a matching receipt, so
    /// a purchase made earlier is restored into PlayerPrefs; gotReceiptList then releases the last
    /// wait loop in DoIAP.
    /// </summary>
    public void OuyaGetReceiptsOnSuccess(List<OuyaSDK.Receipt> receipts)
    {
        m_receipts.Clear();
        foreach (OuyaSDK.Receipt r in receipts)
        {
            if (r.identifier == "MW1_UnlockPremiumLevelsAndEditor")
            {
                PlayerPrefs.SetInt("MW1_UnlockPremiumLevelsAndEditor", 1);
            }
            m_receipts.Add(r);
        }
        
        gotReceiptList = true;
    }

    /// <summary>
    /// Sets IAPFailed so DoIAP exits its receipt loop.
    /// </summary>
    public void OuyaGetReceiptsOnFailure(int errorCode, string errorMessage)
    {
        Debug.LogError(System.String.Format("OuyaGetReceiptsOnFailure: error={0} errorMessage={1}", errorCode, errorMessage));
        IAPFailed = true;
    }

    /// <summary>
    /// Only logs; the receipt wait loop in DoIAP keeps yielding.
    /// </summary>
    public void OuyaGetReceiptsOnCancel()
    {
        Debug.LogError("OuyaGetReceiptsOnCancel:");
    }

    /// <summary>
    /// Coroutine that runs the store setup in a fixed order: wait for IAP init, fetch the gamer
    /// UUID, request products, then request receipts, each request made only after the previous
    /// step's success flag is set. Inside each wait the flag is tested, one frame passes, and then
    /// IAPFailed is checked, so a failure callback ends the coroutine on the following resume.
    /// </summary>
    IEnumerator DoIAP()
    {
        // This loop has no failure check; it yields every frame until isIAPInitComplete returns
        // true.
        while (false == OuyaSDK.isIAPInitComplete())
        {
            yield return null;
        }
        Debug.Log("IAP init complete");


        OuyaSDK.fetchGamerUUID();


        while (false == gotUUID)
        {
            yield return null;
            if (IAPFailed)
            {
                yield break;
            }
        }

        // Wraps each identifier from OuyaGameObject.Singleton.Purchasables in a Purchasable, so
        // the product request covers exactly that list.
        var productIdentifierList = new List<OuyaSDK.Purchasable>();

        foreach (string productId in OuyaGameObject.Singleton.Purchasables)
        {
            productIdentifierList.Add(new OuyaSDK.Purchasable(productId));
        }


        OuyaSDK.requestProductList(productIdentifierList);


        while (false == gotProductList)
        {
            yield return null;
            if (IAPFailed)
            {
                yield break;
            }
        }        

        // Reached only after gotProductList is set; receipts are the last step, and the coroutine
        // ends once they arrive.
        OuyaSDK.requestReceiptList();

        while (false == gotReceiptList)
        {
            yield return null;
            if (IAPFailed)
            {
                yield break;
            }
        }
    }

	/// <summary>
	/// Runs before Start: starts the analytics session, registers the eight listeners that
	/// OnDestroy removes, sets the screen mode, sizes the login window and launches DoIAP.
	/// </summary>
	private void Awake()
	{

        FlurryAndroid.onStartSession("YOUR_FLURRY_API_KEY", false, false, false);

        OuyaSDK.registerMenuButtonUpListener(this);
		OuyaSDK.registerMenuAppearingListener( this );
        OuyaSDK.registerPauseListener( this );
        OuyaSDK.registerResumeListener( this );
        OuyaSDK.registerFetchGamerUUIDListener( this );
        OuyaSDK.registerGetProductsListener( this );
        OuyaSDK.registerPurchaseListener( this );
        OuyaSDK.registerGetReceiptsListener( this );

        //For the Ouya, we can use a higher resolution
        Screen.SetResolution(1920, 1080, true);

        // Picks the login window size by screen height and centres it; at 1920x1080 the large case
        // gives x = 960 - 470 = 490 and y = 540 - 270 = 270 for a 940 by 540 window. Screens 600
        // pixels high or less get 500 by 400.
        if (Screen.height > 600)
        {

            onlineWindowRect = new Rect(Screen.width / 2 - (940 / 2), (Screen.height / 2) - (540 / 2), 940, 540);
        }
        else
        {
            onlineWindowRect = new Rect(Screen.width / 2 - (500 / 2), (Screen.height / 2) - (400 / 2), 500, 400);
        }


        // DoIAP starts only after the listeners above are registered, so the callbacks for its
        // requests have a receiver.
        StartCoroutine(DoIAP());
	}

    /// <summary>
    /// Draws one of three screens on each GUI event, chosen in priority order: the login window
    /// when showLoginWindow is set, otherwise the level grid when m_showLevelSelect is set,
    /// otherwise the main menu. The alert overlay is drawn last in every case. Screen changes are
    /// requested here through fields and applied in Update.
    /// </summary>
    void OnGUI()
    {

        // The top-right 64 by 64 area is opened and closed with no controls inside it.
        GUI.skin = thisMetalGUISkin;

        GUILayout.BeginArea(new Rect(Screen.width - 64, 0, 64, 64));

      


        GUILayout.EndArea();

       
        
        // Front-end skin for the login window and the main menu; the level grid switches back to
        // thisMetalGUISkin.
        GUI.skin = thisMetalGUISkinFrontEnd;

        if (showLoginWindow)
        {

            // Window id 0 matches the GUI.FocusWindow(0) call inside OnlineWindowFunc, and the
            // returned rect is assigned back so the window keeps its position between passes.
            onlineWindowRect = GUI.Window(0, onlineWindowRect, OnlineWindowFunc, string.Empty, GUI.skin.GetStyle("window"));
            // Bottom hint bar: three icon labels centred horizontally by flexible space and pushed
            // to the bottom of the top 95 percent of the screen; the level grid and main menu draw
            // the same kind of bar.
            GUILayout.BeginArea(new Rect(0, 0, Screen.width, (float)Screen.height * 0.95f));
            GUILayout.BeginVertical();
            GUILayout.FlexibleSpace();
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();

            GUILayout.Label(selectFields);
            GUILayout.Label(activate);
            GUILayout.Label(back);
            
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
            GUILayout.EndArea();
        }
        else if (m_showLevelSelect)
        {
            GUI.skin = thisMetalGUISkin;
            // Rebuilt on every GUI event with one entry per level, indexed from 0, while level
            // names and PlayerPrefs keys use i + 1.
            GUIContent[] levels = new GUIContent[GameManager.NUMBER_OF_LEVELS];

            for (int i = 0; i < GameManager.NUMBER_OF_LEVELS; i++)
            {
                levels[i] = new GUIContent();
                // Levels up to one past the highest completed one are open; for example, with
                // playerHasCompletedLevelNumber 4, indices 0 to 4 (levels 1 to 5) are open and
                // later ones show "?" or the padlock.
                if (i < GameManager.playerHasCompletedLevelNumber + 1)
                {

                    // An image is set only for indices below the number of loaded thumbnail
                    // textures.
                    if (i < levelThumbnails.Length)
                    {
                        // Counts up to three conditions: the stored completed-level number reaches
                        // this level, its awesome flag is 1, and its under-par flag is 1. For
                        // level 3 with a stored completed number of 3, under par but not awesome,
                        // the count is 2 and the key is "3_2Stars".
                        int numCompletedLevelConditions = 0;

                        if (PlayerPrefs.HasKey("PlayerHasCompletedLevelNumber"))
                        {
                            if (PlayerPrefs.GetInt("PlayerHasCompletedLevelNumber") >= i + 1)
                            {
                                numCompletedLevelConditions++;
                            }
                        }

                        if (PlayerPrefs.HasKey("GotLevelAwesome" + (i + 1)))
                        {
                            if (PlayerPrefs.GetInt("GotLevelAwesome" + (i + 1)) == 1)
                            {
                                numCompletedLevelConditions++;
                            }
                        }

                        if (PlayerPrefs.HasKey("GotLevelUnderPar" + (i + 1)))
                        {
                            if (PlayerPrefs.GetInt("GotLevelUnderPar" + (i + 1)) == 1)
                            {
                                numCompletedLevelConditions++;
                            }
                        }

                        // The presence of the "_1Star" texture decides whether star variants are
                        // used for this level; without it the plain texture keyed by the level
                        // number is used whatever the count. When it is present, the "_2Stars" and
                        // "_3Stars" textures must exist too, since the dictionary indexer throws
                        // on a missing key.
                        if (m_thumbnailDictionary.ContainsKey((i + 1).ToString() + "_1Star"))
                        {
                            if (numCompletedLevelConditions == 0)
                            {
                                levels[i].image = m_thumbnailDictionary[(i + 1).ToString()];
                            }
                            else if (numCompletedLevelConditions == 1)
                            {
                                levels[i].image = m_thumbnailDictionary[(i + 1).ToString() + "_1Star"];
                            }
                            else if (numCompletedLevelConditions == 2)
                            {
                                levels[i].image = m_thumbnailDictionary[(i + 1).ToString() + "_2Stars"];
                            }
                            else if (numCompletedLevelConditions == 3)
                            {
                                levels[i].image = m_thumbnailDictionary[(i + 1).ToString() + "_3Stars"];
                            }
                        }
                        else
                        {
                            levels[i].image = m_thumbnailDictionary[(i + 1).ToString()];
                        }


                    }

                    // Indices above 9, level 11 onward, are premium: without a purchase the
                    // padlock replaces any thumbnail and the text is empty.
                    if (i > 9)
                    {
                        GUI.backgroundColor = Color.green;
                        if (HasPurchasedPremiumLevels())
                        {
                            levels[i].text = string.Empty;
                        }
                        else
                        {
                            levels[i].text = string.Empty;
                            levels[i].image = PadLock;                            
                        }
                        GUI.backgroundColor = Color.white;

                    }
                    else
                    {
                          levels[i].text = string.Empty;
                    }
                }
                else
                {
                    // Locked premium levels also show the padlock unless purchased; locked
                    // non-premium levels, and premium ones once purchased, show "?".
                    if (i > 9)
                    {
                        GUI.backgroundColor = Color.green;
                        if (HasPurchasedPremiumLevels())
                        {
                            levels[i].text = "?";
                        }
                        else
                        {
                            levels[i].text = string.Empty;
                            levels[i].image = PadLock;                            
                        }
                        GUI.backgroundColor = Color.white;

                    }
                    else
                    {
                          levels[i].text = "?";
                    }

                }

            }
            // The grid area is inset 10 percent per side on screens taller than 600 pixels and 5
            // percent otherwise; at 1920 wide the large case gives x = 192 and width 1536.
            if (Screen.height > 600)
            {
                GUILayout.BeginArea(new Rect((0 + (Screen.width * 0.1f)), ((Screen.height * 0.1f)), Screen.width - (Screen.width * 0.2f), Screen.height));
            }
            else
            {
                GUILayout.BeginArea(new Rect((0 + (Screen.width * 0.05f)), ((Screen.height * 0.05f)), Screen.width - (Screen.width * 0.1f), Screen.height));
            }
        
            // Six cells per row, matching the steps of 6 that Update uses for up and down; a mouse
            // click writes the clicked index back into selectedIndex.
            selectedIndex = GUILayout.SelectionGrid(selectedIndex, levels, 6);
            GUILayout.EndArea();

            // Escape or the A button does not leave the grid at once; it sets
            // m_activateJumpToMain, which Update applies on its next run, so this GUI pass still
            // draws the grid.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                selectedIndex = -1;
                m_activateJumpToMain = true;
            }

            if (OuyaInputManager.GetButtonDown("A", OuyaSDK.OuyaPlayer.player1))
            {
                selectedIndex = -1;
                m_activateJumpToMain = true;
            }
            
            GUILayout.BeginArea(new Rect(0, 0, Screen.width, (float)Screen.height * 0.95f));
            GUILayout.BeginVertical();
            GUILayout.FlexibleSpace();
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();

            GUILayout.Label(selectLevel);
            GUILayout.Label(playLevel);
            GUILayout.Label(back);

            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
            GUILayout.EndArea();

        }
        else
        {
            // Centres a strip 300 pixels per menu item, or 150 on small screens; with three items
            // at 1920 wide, the area starts at 960 - 450 = 510.
            if (Screen.height > 600)
            {
                GUILayout.BeginArea(new Rect(Screen.width / 2 - (300f * ((float)m_currentMenuItems.Length)) / 2f, Screen.height - 200.0f, Screen.width / 2 + (300f * ((float)m_currentMenuItems.Length) / 2f), Screen.height - 150.0f));
            }
            else
            {
                GUILayout.BeginArea(new Rect(Screen.width / 2 - (150f * ((float)m_currentMenuItems.Length)) / 2f, Screen.height - 75.0f, Screen.width / 2 + (150f * ((float)m_currentMenuItems.Length) / 2f), Screen.height - 75.0f));
            }

    
            GUILayout.BeginHorizontal();
            foreach (string s in m_currentMenuItems)
            {
                // Names each button after its label so that GUI.FocusControl below can highlight
                // the item at m_currentlySelectedControlIndex.
                GUI.SetNextControlName(s);
                
                if (s == "Level Editor")
                {
                    GUI.backgroundColor = Color.green;
                }

                // A click only records the menu array and the item; Update sees the non-empty
                // m_selectedMenuItem and calls ActivateMenu outside the GUI pass.
                if (GUILayout.Button(s))
                {
                    m_selectedMenu = m_currentMenuItems;
                    m_selectedMenuItem = s;
                }
                GUI.backgroundColor = Color.white;
            }
            GUILayout.EndHorizontal();
            GUILayout.EndArea();

            // Keeps the index inside the current array before it is used to look up the focused
            // item's name.
            if (m_currentlySelectedControlIndex >= m_currentMenuItems.Length)
            {
                m_currentlySelectedControlIndex = 0;
            }            
            GUI.FocusControl(m_currentMenuItems[m_currentlySelectedControlIndex]);

                        

            GUILayout.BeginArea(new Rect(0, 0, Screen.width, (float)Screen.height * 0.95f));
            GUILayout.BeginVertical();
            GUILayout.FlexibleSpace();
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();

            GUILayout.Label(selectionOptions);
            GUILayout.Label(activate);
            GUILayout.Label(selectAFlag);
           
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
            GUILayout.EndArea();
        }        

        // Drawn after every branch, so alerts appear over the menu, the grid and the window.
        InGameAlert.instance.InternalOnGUI();
    }

    /// <summary>
    /// Parses a pipe-separated id|name|token string into GameManager; the string needs at least
    /// three parts and a numeric first part, or the indexing or int.Parse throws before the welcome
    /// alert is shown.
    /// </summary>
    public void OnKongregateAPILoaded(string userInfoString)
    {

        GameManager.isKongregate = true;
        string[] splitStrings = userInfoString.Split('|');

        GameManager.userId = int.Parse(splitStrings[0]);
        GameManager.kusername = splitStrings[1];
        GameManager.gameAuthToken = splitStrings[2];

        alertObject.ShowMessage("Welcome to Marble World, " + GameManager.kusername, 5);    
    }
	
	// Use this for initialization
	private void Start ()
    {
        // Needs at least one WorldFlagTexturizer in the scene, since element 0 is read. Reads the
        // saved flag index, writing 0 when none is stored, and hands it to every flag found.
        Object[] WorldFlags = FindObjectsOfType(typeof(WorldFlagTexturizer));

        WorldFlagTexturizer flag = WorldFlags[0] as WorldFlagTexturizer;
        int countryIndex = 0;
        if (PlayerPrefs.HasKey("CountryIndex"))
        {
            countryIndex = PlayerPrefs.GetInt("CountryIndex");
        }
        else
        {
            countryIndex = 0;
            PlayerPrefs.SetInt("CountryIndex", countryIndex);
        }

        foreach (Object o in WorldFlags)
        {
            WorldFlagTexturizer f = o as WorldFlagTexturizer;

            f.SetTextureDelayed(countryIndex);
        }

        alertObject.Init();

        // Fresh per-level score arrays on every Start, with one ScoreList created for each level.
        GameManager.highscores = new int[GameManager.NUMBER_OF_LEVELS];
        GameManager.scoreEntries = new GameManager.ScoreList[GameManager.NUMBER_OF_LEVELS];
        for (int i = 0; i < GameManager.NUMBER_OF_LEVELS; i++)
        {
            GameManager.scoreEntries[i] = new GameManager.ScoreList();
        }

        // Auto-login runs only when not already online and both stored credentials exist; LoginMW
        // reads them from GameManager, so they are copied there first.
        if (false == GameManager.mwOnline)
        {        

            if (PlayerPrefs.HasKey("mwUser") && PlayerPrefs.HasKey("mwPassword"))
            {
                GameManager.mwUser = PlayerPrefs.GetString("mwUser");
                GameManager.mwPassword = PlayerPrefs.GetString("mwPassword");
                StartCoroutine(LoginMW());
            }
        }
        else
        {

        }

        // Thumbnails load from a Resources folder, and their texture names become the dictionary
        // keys used by OnGUI, such as "7", "7_1Star", "7_2Stars" and "7_3Stars".
        levelThumbnails = UnityEngine.Resources.LoadAll("LevelThumbnailsLarge", typeof(Texture));

        thisMetalGUISkinFrontEnd.button.fixedHeight = 50.0f;
        thisMetalGUISkinFrontEnd.button.fixedWidth = 300.0f;
        thisMetalGUISkinFrontEnd.textField.fixedHeight = 50.0f;

        Font guiFont = (Font)Resources.Load("mainFont", typeof(Font));
        thisMetalGUISkinFrontEnd.button.font = guiFont;
        thisMetalGUISkin.button.font = guiFont;
        thisMetalGUISkin.box.font = guiFont;
        thisMetalGUISkinFrontEnd.box.font = guiFont;
        thisMetalGUISkin.label.font = guiFont;
        thisMetalGUISkinFrontEnd.label.font = guiFont;
        thisMetalGUISkinFrontEnd.textField.font = guiFont;


        GUIText[] guiTexts = (GUIText[])GameObject.FindSceneObjectsOfType(typeof(GUIText));
        foreach (GUIText g in guiTexts)
        {
            g.font = guiFont;
        }

        // OnGUI and ActivateMenu index this array, so it has to be set before the first GUI pass,
        // which Start precedes.
        m_currentMenuItems = m_mainMenuItemsNoGameCenter;

        // Returning from a level reopens the grid on that level's cell; currentLevel is 1-based,
        // so level 5 becomes index 4. The flag is cleared so that a later visit starts at the main
        // menu.
        if (GameManager.cameFromGame)
        {
            m_showLevelSelect = true;
            selectedIndex = GameManager.currentLevel - 1;
            GameManager.cameFromGame = false;
        }

        // Dictionary.Add throws on a repeated key, so every texture in the thumbnails folder needs
        // a unique name.
        m_thumbnailDictionary.Clear();

        foreach (Texture t in levelThumbnails)
        {
            m_thumbnailDictionary.Add(t.name, t);
        }




        m_perspectiveCamera = GameObject.Find("MainCameraPerspective");

        if (PlayerPrefs.HasKey("PlayerHasCompletedLevelNumber"))
        {
            GameManager.playerHasCompletedLevelNumber = PlayerPrefs.GetInt("PlayerHasCompletedLevelNumber");
        }

        AudioManager.Init();
        // SwapMusic may return false; the flag makes Update retry every frame until it succeeds.
        m_needToTrySwapAgain = !AudioManager.SwapMusic(titleMusic);

        // Each hint pairs a caption with a controller icon texture, and OnGUI draws them in its
        // bottom bars.
        selectAFlag = new GUIContent("Select Flag", DPADV); 
        selectionOptions = new GUIContent("Navigate Options", DPADH); 
        activate = new GUIContent("Select Option", O); 
        playLevel = new GUIContent("Play Level", O);
        selectFields = new GUIContent("Navigate Controls", DPAD);
        selectLevel = new GUIContent("Select Level", DPAD);
        back = new GUIContent("Back", A); 

        FlurryAndroid.logEvent("Game Started");
        
    }

    /// <summary>
    /// Resolves which item to act on: a click recorded by OnGUI wins, found by matching
    /// m_selectedMenuItem in m_selectedMenu; otherwise the focused item at
    /// m_currentlySelectedControlIndex is used.
    /// </summary>
    private void ActivateMenu()
    {
        string actionString = string.Empty;
        if( m_selectedMenuItem.Length > 0 )
        {
            foreach( string s in m_selectedMenu )
            {
                if( s == m_selectedMenuItem )
                {
                    actionString = s;
                }
            }
        }
        else
        {
            actionString = m_currentMenuItems[m_currentlySelectedControlIndex];
        }

        AudioManager.PlaySample("BigPop", 1.0f);

        // Actions are taken only while a main menu array is current; "Play Game" opens the grid
        // with the first level selected.
        if (m_currentMenuItems == m_mainMenuItems || m_currentMenuItems == m_mainMenuItemsNoGameCenter)
        {
            if (actionString == "Play Game")
            {
                m_showLevelSelect = true;                
                selectedIndex = 0;
            }

            // Unlocked players load the editor scene; others get a purchase request, whose success
            // callback writes the unlock key.
            if (actionString == "Level Editor")
            {
                if (HasPurchasedPremiumLevels())
                {
                    Application.LoadLevel("LevelEditor");
                }
                else
                {
                    PurchasePremiumLevelsAndLevelEditor();
                }
            }

            // Opening the window puts the selection on index 2, the Create Account button, not on
            // a text field.
            if( actionString == "Online" )
            {
                m_currentOnlineSelectedIndex = 2;
                showLoginWindow = true;            
            }
        }

        // Reset after every activation, so main menu focus returns to its first item.
        m_currentlySelectedControlIndex = 0;
    }

    /// <summary>
    /// True if the unlock key exists in PlayerPrefs with any value, if a loaded receipt has the
    /// premium identifier, or if playerHasCompletedLevelNumber is 12 or more, checked in that
    /// order.
    /// </summary>
    private bool HasPurchasedPremiumLevels()
    {

        if (PlayerPrefs.HasKey("MW1_UnlockPremiumLevelsAndEditor"))
        {            
            return true;
        }
        foreach (OuyaSDK.Receipt r in m_receipts)
        {
            if (r.identifier == "MW1_UnlockPremiumLevelsAndEditor")
            {
                return true;
            }

        }

        if (GameManager.playerHasCompletedLevelNumber >= 12)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only starts the request; the result arrives later through OuyaPurchaseOnSuccess,
    /// OuyaPurchaseOnFailure or OuyaPurchaseOnCancel.
    /// </summary>
    private void PurchasePremiumLevelsAndLevelEditor()
    {
        FlurryAndroid.logEvent("Purchase Started");
        OuyaSDK.requestPurchase(new OuyaSDK.Purchasable("MW1_UnlockPremiumLevelsAndEditor"));
    }


    /// <summary>
    /// Coroutine; creatingAccount makes an overlapping start return at once, and it is cleared at
    /// the end of every path, including the validation failures. Names and passwords containing
    /// either quote character are refused before any request is sent.
    /// </summary>
    IEnumerator CreateAccountMW()
    {
        if (creatingAccount)
        {
            yield break;
        }

        creatingAccount = true;
        Debug.Log("CreatingAccount");

        if (GameManager.mwUser.Length > 0 && GameManager.mwPassword.Length > 0)
        {
            if (GameManager.mwUser.Contains("\"") || GameManager.mwUser.Contains("\'") || GameManager.mwPassword.Contains("\"") || GameManager.mwPassword.Contains("\'"))
            {
                statusText = "Status: username or password cannot contain quotes.";
            }
            else
            {
                statusText = "Status: Creating Account...";

                // Both values are URL-escaped and sent as query parameters of a GET request; the
                // coroutine resumes when the request completes.
                WWW createUser = new WWW("http://www.scores.example/mw/createuser.php?username=" + WWW.EscapeURL(GameManager.mwUser) + "&password=" + WWW.EscapeURL(GameManager.mwPassword) );

                yield return createUser;

                Debug.Log(createUser.text);

                // The reply checks are separate ifs on substrings, so the last matching check
                // decides statusText; an error sets the connection message but the text checks
                // still run.
                if (createUser.error != null)
                {
                    statusText = "Status: Connection to server could not be established.  Try again later";
                }

                // On success the credentials are stored for auto-login, the player is marked
                // online and the window closes.
                if (createUser.text.Contains("success"))
                {
                    statusText = "Status: User created.";
                    PlayerPrefs.SetString("mwUser", GameManager.mwUser);
                    PlayerPrefs.SetString("mwPassword", GameManager.mwPassword);
                    GameManager.mwOnline = true;
                    FlurryAndroid.logEvent("Created Online Account");
                    alertObject.ShowMessage("Logged in.  Welcome " + GameManager.mwUser, 3.0f);
                    showLoginWindow = false;
                }

                if (createUser.text.Contains("failure"))
                {
                    statusText = "Status: Create user failed.  Try again.";
                }

                if (createUser.text.Contains("taken"))
                {
                    statusText = "Status: Username is taken.  Try again.";
                }
            }
        }
        else
        {
            statusText = "Status: Missing username or password.";
        }

        creatingAccount = false;
    }

    /// <summary>
    /// Same guard-and-validate pattern as CreateAccountMW, using loggingIn. Here the reply must
    /// equal "success" or "failure" exactly; any other text leaves the status at "Status: Logging
    /// in...".
    /// </summary>
    IEnumerator LoginMW()
    {
        if (loggingIn)
        {
            yield break;
        }

        loggingIn = true;

        Debug.Log("Logging In");

        if (GameManager.mwUser.Length > 0 && GameManager.mwPassword.Length > 0)
        {
            if (GameManager.mwUser.Contains("\"") || GameManager.mwUser.Contains("\'") || GameManager.mwPassword.Contains("\"") || GameManager.mwPassword.Contains("\'"))
            {
                statusText = "Status: username or password cannot contain quotes.";
            }
            else
            {
                alertObject.ShowMessage("Logging into Marble World Online...", 3.0f);
                statusText = "Status: Logging in...";

                WWW loginUser = new WWW("http://www.scores.example/mw/loginuser.php?username=" + WWW.EscapeURL(GameManager.mwUser) + "&password=" + WWW.EscapeURL(GameManager.mwPassword) );

                yield return loginUser;


                // A connection error skips the reply checks entirely.
                if (loginUser.error != null)
                {
                    statusText = "Status: Connection to server could not be established.  Try again later";
                }
                else
                {
                    // Success stores the credentials that Start uses for automatic login on a
                    // later visit, marks the player online and closes the window.
                    if (loginUser.text == "success")
                    {
                        alertObject.ShowMessage("Logged in.  Welcome back " + GameManager.mwUser, 3.0f);
                        statusText = "Status: Logged in.";
                        PlayerPrefs.SetString("mwUser", GameManager.mwUser);
                        PlayerPrefs.SetString("mwPassword", GameManager.mwPassword);
                        GameManager.mwOnline = true;
                        FlurryAndroid.logEvent("Logged Into Online Account");
                        showLoginWindow = false;
                    }

                    if (loginUser.text == "failure")
                    {
                        alertObject.ShowMessage("Could not log in :(  Try again later.", 3.0f);
                        statusText = "Status: Login failed.  Try again.";
                    }
                }
            }
        }
        else
        {
            statusText = "Status: Missing username or password.";
        }

        loggingIn = false;
    }

    /// <summary>
    /// Body of window 0. Selection indices map to controls: 0 user name, 1 password, 2 Create
    /// Account, 3 Log In or Disconnect, 4 Close; each control is named by its index, so the
    /// FocusControl call at the end focuses the selected one.
    /// </summary>
    void OnlineWindowFunc(int windowID)
    {
        // Keyboard arrows are read from the GUI event only while a text field is selected;
        // Update's field branch reads only gamepad buttons and the stick.
        if (m_currentOnlineSelectedIndex == 0 || m_currentOnlineSelectedIndex == 1)
        {
            Event e = Event.current;
            if (null != e)
            {

                if (e.keyCode == KeyCode.UpArrow)
                {

                    if (e.type == EventType.KeyDown)
                    {
                        // Up from the user name field wraps to index 2, the Create Account button,
                        // and down from the password field is clamped to 2 as well, so either
                        // direction can leave the fields for the buttons.
                        m_currentOnlineSelectedIndex--;
                        if (m_currentOnlineSelectedIndex < 0)
                        {
                            m_currentOnlineSelectedIndex = 2;
                        }
                        AudioManager.PlaySample("Pop", 1.0f);
                        m_lastTimeSelected = Time.time;
                    }
                }

                if (e.keyCode == KeyCode.DownArrow)
                {

                    if (e.type == EventType.KeyDown)
                    {
                        m_currentOnlineSelectedIndex++;
                        if (m_currentOnlineSelectedIndex > 1)
                        {
                            m_currentOnlineSelectedIndex = 2;
                        }
                        AudioManager.PlaySample("Pop", 1.0f);
                        m_lastTimeSelected = Time.time;
                    }
                }
            }
        }

        GUILayout.Label("Online Log In");
        GUILayout.BeginVertical();

        GUILayout.Space(20);

        GUILayout.Label("User Name:");

        if (m_currentOnlineSelectedIndex == 0)
        {
            GUI.backgroundColor = Color.green;
        }
        else
        {
            GUI.backgroundColor = Color.white;
        }
        GUI.SetNextControlName("0");
        // The text and password fields edit GameManager's credentials directly, so what is typed
        // is exactly what LoginMW and CreateAccountMW send.
        GameManager.mwUser = GUILayout.TextField(GameManager.mwUser);
        GUI.backgroundColor = Color.white;

        GUILayout.Label("Password:");
        if (m_currentOnlineSelectedIndex == 1)
        {
            GUI.backgroundColor = Color.green;
        }
        else
        {
            GUI.backgroundColor = Color.white;
        }
        GUI.SetNextControlName("1");
        GameManager.mwPassword = GUILayout.PasswordField(GameManager.mwPassword, '*');
        GUI.backgroundColor = Color.white;

        GUILayout.EndVertical();

        GUILayout.BeginHorizontal();
        GUI.SetNextControlName("2");
        // Each button fires on a click, or when its index is selected and O or Return is pressed.
        if (GUILayout.Button("Create Account") || (m_currentOnlineSelectedIndex == 2 && ((OuyaInputManager.GetButtonDown("O", OuyaSDK.OuyaPlayer.player1) || Input.GetKeyDown(KeyCode.Return)))))
        {
            OuyaInputManager.initKeyStates();
            StartCoroutine(CreateAccountMW());
        }

        // Slot 3 is Disconnect while online and Log In otherwise; both use the control name "3".
        if (GameManager.mwOnline)
        {
            GUI.SetNextControlName("3");
            // Disconnect deletes the stored credentials, so Start will not auto-login on a later
            // visit, and clears the in-memory ones.
            if (GUILayout.Button("Disconnect") || (m_currentOnlineSelectedIndex == 3 && ((OuyaInputManager.GetButtonDown("O", OuyaSDK.OuyaPlayer.player1) || Input.GetKeyDown(KeyCode.Return)))))
            {
                OuyaInputManager.initKeyStates();
                showLoginWindow = false;
                statusText = "Status: Idle";
                PlayerPrefs.DeleteKey("mwUser");
                PlayerPrefs.DeleteKey("mwPassword");
                GameManager.mwUser = string.Empty;
                GameManager.mwPassword = string.Empty;
                GameManager.mwOnline = false;
            }
        }
        else
        {
            GUI.SetNextControlName("3");
            if (GUILayout.Button("Log In") || (m_currentOnlineSelectedIndex == 3 && ((OuyaInputManager.GetButtonDown("O", OuyaSDK.OuyaPlayer.player1) || Input.GetKeyDown(KeyCode.Return)))))
            {
                OuyaInputManager.initKeyStates();
                StartCoroutine(LoginMW());
            }
        }

        GUI.SetNextControlName("4");
        // Close also fires on Escape or the A button whatever is selected. justClosedOnline makes
        // Update skip menu confirmation on its next throttled pass, so the closing press does not
        // also activate a menu item.
        if (GUILayout.Button("Close") || Input.GetKeyDown(KeyCode.Escape) || ( m_currentOnlineSelectedIndex == 4 && ( (OuyaInputManager.GetButtonDown("O", OuyaSDK.OuyaPlayer.player1) || Input.GetKeyDown(KeyCode.Return))) || OuyaInputManager.GetButtonDown("A", OuyaSDK.OuyaPlayer.player1)))
        {
            OuyaInputManager.initKeyStates();
            showLoginWindow = false;    
            justClosedOnline = true;

        }
        GUILayout.EndHorizontal();
        GUILayout.Label(statusText);

        GUILayout.Label("* Your details are for online scores ONLY. We do NOT use your information for anything else.  Period.");
        // Focus is renewed on every call, so the highlighted control follows
        // m_currentOnlineSelectedIndex.
        GUI.FocusControl(m_currentOnlineSelectedIndex.ToString() );
        GUI.FocusWindow(0);
    }


    // Update is called once per frame
    private void Update ()
    {
        // Applies the back request recorded by OnGUI or by a confirmed back slot, outside the GUI
        // pass.
        if (m_activateJumpToMain)
        {
            m_activateJumpToMain = false;
            m_showLevelSelect = false;
        }

        AudioManager.Update();

        // Retries the music swap that failed in Start until it returns true.
        if (m_needToTrySwapAgain)
        {
            m_needToTrySwapAgain = !AudioManager.SwapMusic(titleMusic);
        }


        // Navigation and confirmation below run only once m_selectInterval (0.25 seconds) has
        // passed since the last selection change; each handler that moves a selection restarts
        // that wait.
        if (m_lastTimeSelected + m_selectInterval < Time.time)
        {
            if (m_showLevelSelect)
            {
                
                // selectedIndex ranges over 0 to NUMBER_OF_LEVELS, where the top value is one past
                // the last level and acts as a back slot when confirmed; left from 0 wraps to that
                // slot and right from it wraps to 0.
                if (Input.GetKeyDown(KeyCode.LeftArrow) || OuyaInputManager.GetButtonDown("DPL", OuyaSDK.OuyaPlayer.player1) || GameManager.OuyaLeftStickLeft())
                {
                    selectedIndex--;
                    Debug.Log("DPL pressed in level code");

                    if (selectedIndex < 0)
                    {
                        selectedIndex = GameManager.NUMBER_OF_LEVELS;
                    }
                    AudioManager.PlaySample("Pop", 1.0f);
                    m_lastTimeSelected = Time.time;
                }

                

                if (Input.GetKeyDown(KeyCode.RightArrow) || OuyaInputManager.GetButtonDown("DPR", OuyaSDK.OuyaPlayer.player1) || GameManager.OuyaLeftStickRight())
                {
                    selectedIndex++;
                    Debug.Log("DPR pressed in level code");
                    if (selectedIndex > GameManager.NUMBER_OF_LEVELS)
                    {
                        selectedIndex = 0;
                    }
                    AudioManager.PlaySample("Pop", 1.0f);
                    m_lastTimeSelected = Time.time;
                }

                // Up moves one row of 6 and wraps from the end: with N = NUMBER_OF_LEVELS, index 2
                // becomes -4 and then N + (-4 + 1) = N - 3.
                if (Input.GetKeyDown(KeyCode.UpArrow) || OuyaInputManager.GetButtonDown("DPU", OuyaSDK.OuyaPlayer.player1) || GameManager.OuyaLeftStickUp())
                {
                    selectedIndex -= 6;
                    Debug.Log("DPU pressed in level code");

                    if (selectedIndex < 0)
                    {
                        selectedIndex = GameManager.NUMBER_OF_LEVELS + (selectedIndex + 1);
                    }
                    AudioManager.PlaySample("Pop", 1.0f);
                    m_lastTimeSelected = Time.time;
                }

                // Down moves one row and wraps to the start: index N - 2 becomes N + 4, which
                // exceeds N, then N + 4 - N - 1 = 3.
                if (Input.GetKeyDown(KeyCode.DownArrow) || OuyaInputManager.GetButtonDown("DPD", OuyaSDK.OuyaPlayer.player1) || GameManager.OuyaLeftStickDown())
                {
                    selectedIndex += 6;
                    Debug.Log("DPD pressed in level code");

                    if (selectedIndex > GameManager.NUMBER_OF_LEVELS)
                    {
                        selectedIndex = selectedIndex - GameManager.NUMBER_OF_LEVELS - 1;
                    }
                    AudioManager.PlaySample("Pop", 1.0f);
                    m_lastTimeSelected = Time.time;
                }
            }
            else if (showLoginWindow)
            {
                // While a text field is selected, the gamepad moves between the fields and the
                // buttons and O opens the on-screen keyboard; each move drops the keyboard
                // reference so its text stops being copied.
                if (m_currentOnlineSelectedIndex == 0 || m_currentOnlineSelectedIndex == 1)
                {
                    if (OuyaInputManager.GetButtonDown("DPU", OuyaSDK.OuyaPlayer.player1) || GameManager.OuyaLeftStickUp())
                    {
                        m_currentOnlineSelectedIndex--;
                        keyboard = null;
                        if (m_currentOnlineSelectedIndex < 0)
                        {
                            m_currentOnlineSelectedIndex = 2;
                        }
                        AudioManager.PlaySample("Pop", 1.0f);
                        m_lastTimeSelected = Time.time;
                    }

                    if (OuyaInputManager.GetButtonDown("DPD", OuyaSDK.OuyaPlayer.player1) || GameManager.OuyaLeftStickDown())
                    {
                        m_currentOnlineSelectedIndex++;
                        keyboard = null;
                        if (m_currentOnlineSelectedIndex > 1)
                        {
                            m_currentOnlineSelectedIndex = 2;
                        }
                        AudioManager.PlaySample("Pop", 1.0f);
                        m_lastTimeSelected = Time.time;
                        
                    }

                    // While a keyboard is open, its text is copied every frame into the field
                    // selected at that moment, so the field follows the typing; if the selection
                    // is on a button, the reference is dropped.
                    if (null != keyboard)
                    {
                        if (m_currentOnlineSelectedIndex == 0)
                        {
                            GameManager.mwUser = keyboard.text;
                            
                        }
                        else if (m_currentOnlineSelectedIndex == 1)
                        {
                            GameManager.mwPassword = keyboard.text;
                            
                        }
                        else
                        {
                            keyboard = null;
                        }
                    }

                    if (m_currentOnlineSelectedIndex == 0 && OuyaInputManager.GetButtonDown("O", OuyaSDK.OuyaPlayer.player1))
                    {

                        OuyaInputManager.initKeyStates();
                        // Opened without autocorrection and single-line, starting from the field's
                        // current text; the password keyboard passes true for the last argument,
                        // secure entry.
                        keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default, false, false, false);
                        keyboard.text = GameManager.mwUser;
                    }

                    if (m_currentOnlineSelectedIndex == 1 && OuyaInputManager.GetButtonDown("O", OuyaSDK.OuyaPlayer.player1))
                    {

                        OuyaInputManager.initKeyStates();
                        keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default, false, false, true);
                        keyboard.text = GameManager.mwPassword;
                    }
                }
                else
                {
                                        
                    // On the button row, up goes to the password field and down to the user name
                    // field, whichever button was selected.
                    if (Input.GetKeyDown(KeyCode.UpArrow) || OuyaInputManager.GetButtonDown("DPU", OuyaSDK.OuyaPlayer.player1) || GameManager.OuyaLeftStickUp())
                    {
                        m_currentOnlineSelectedIndex = 1;
                        AudioManager.PlaySample("Pop", 1.0f);
                        m_lastTimeSelected = Time.time;
                    }

                    if (Input.GetKeyDown(KeyCode.DownArrow) || OuyaInputManager.GetButtonDown("DPD", OuyaSDK.OuyaPlayer.player1) || GameManager.OuyaLeftStickDown())
                    {
                        m_currentOnlineSelectedIndex = 0;
                        AudioManager.PlaySample("Pop", 1.0f);
                        m_lastTimeSelected = Time.time;
                    }
                
                    // Left and right cycle among buttons 2 to 4: left from 2 gives 1, which is
                    // below 2 and becomes 4, and right from 4 gives 5, which becomes 2.
                    if (Input.GetKeyDown(KeyCode.LeftArrow) || OuyaInputManager.GetButtonDown("DPL", OuyaSDK.OuyaPlayer.player1) || GameManager.OuyaLeftStickLeft())
                    {
                        m_currentOnlineSelectedIndex--;
                        if (m_currentOnlineSelectedIndex < 2)
                        {
                            m_currentOnlineSelectedIndex = 4;
                        }
                        AudioManager.PlaySample("Pop", 1.0f);
                        m_lastTimeSelected = Time.time;
                    }

                    if (Input.GetKeyDown(KeyCode.RightArrow) || OuyaInputManager.GetButtonDown("DPR", OuyaSDK.OuyaPlayer.player1) || GameManager.OuyaLeftStickRight())
                    {
                        m_currentOnlineSelectedIndex++;
                        if (m_currentOnlineSelectedIndex > 4)
                        {
                            m_currentOnlineSelectedIndex = 2;
                        }

                        AudioManager.PlaySample("Pop", 1.0f);
                       
                        m_lastTimeSelected = Time.time;
                    }
                }
            }
            else
            {
                // Up steps the flag forward through indices 0 to 252, wrapping 252 to 0; the new
                // index is applied to every flag, logged to analytics and saved. A missing saved
                // value counts as 0 and is written first.
                if (Input.GetKeyDown(KeyCode.UpArrow)|| OuyaInputManager.GetButtonDown("DPU", OuyaSDK.OuyaPlayer.player1) || GameManager.OuyaLeftStickUp())
                {
                    Debug.Log("DPU pressed in flag code");
                    
                    Object[] WorldFlags = FindObjectsOfType(typeof(WorldFlagTexturizer));

                    WorldFlagTexturizer flag = WorldFlags[0] as WorldFlagTexturizer;
                    int countryIndex = 0;
                    if (PlayerPrefs.HasKey("CountryIndex"))
                    {
                        countryIndex = PlayerPrefs.GetInt("CountryIndex");
                    }
                    else
                    {
                        countryIndex = 0;
                        PlayerPrefs.SetInt("CountryIndex", countryIndex);
                    }

                    int newCountryIndex = countryIndex;
                    newCountryIndex++;
                    if (newCountryIndex >= 253)
                    {
                        newCountryIndex = 0;
                    }
                    Debug.Log(newCountryIndex);
                    FlurryAndroid.logEvent(string.Format("User changed flag to {0}", newCountryIndex));
                    foreach (Object o in WorldFlags)
                    {
                        WorldFlagTexturizer f = o as WorldFlagTexturizer;

                        f.SetTextureDelayed(newCountryIndex);
                    }
                    PlayerPrefs.SetInt("CountryIndex", newCountryIndex);


                    m_lastTimeSelected = Time.time;
                }

                // Down steps backward through the same range, wrapping 0 to 252.
                if (Input.GetKeyDown(KeyCode.DownArrow) || OuyaInputManager.GetButtonDown("DPD", OuyaSDK.OuyaPlayer.player1) || GameManager.OuyaLeftStickDown())
                {
                    Debug.Log("DPD pressed in flag code");
                    
                    Object[] WorldFlags = FindObjectsOfType(typeof(WorldFlagTexturizer));

                    WorldFlagTexturizer flag = WorldFlags[0] as WorldFlagTexturizer;
                    int countryIndex = 0;
                    if (PlayerPrefs.HasKey("CountryIndex"))
                    {
                        countryIndex = PlayerPrefs.GetInt("CountryIndex");
                    }
                    else
                    {
                        countryIndex = 0;
                        PlayerPrefs.SetInt("CountryIndex", countryIndex);
                    }

                    int newCountryIndex = countryIndex;
                    newCountryIndex--;
                    if (newCountryIndex < 0)
                    {
                        newCountryIndex = 252;
                    }
                    Debug.Log(newCountryIndex);
                    FlurryAndroid.logEvent(string.Format("User changed flag to {0}", newCountryIndex));
                    foreach (Object o in WorldFlags)
                    {
                        WorldFlagTexturizer f = o as WorldFlagTexturizer;

                        f.SetTextureDelayed(newCountryIndex);
                    }
                    PlayerPrefs.SetInt("CountryIndex", newCountryIndex);

                    m_lastTimeSelected = Time.time;
                }


                // Left and right move focus along the bottom menu with wraparound; OnGUI focuses
                // the button whose label is the item at this index.
                if (Input.GetKeyDown(KeyCode.LeftArrow) || OuyaInputManager.GetButtonDown("DPL", OuyaSDK.OuyaPlayer.player1) || GameManager.OuyaLeftStickLeft())
                {
                    m_currentlySelectedControlIndex--;
                    if (m_currentlySelectedControlIndex < 0)
                    {
                        m_currentlySelectedControlIndex = m_currentMenuItems.Length - 1;
                    }
                    AudioManager.PlaySample("Pop", 1.0f);

                    m_lastTimeSelected = Time.time;
                }

                if (Input.GetKeyDown(KeyCode.RightArrow) || OuyaInputManager.GetButtonDown("DPR", OuyaSDK.OuyaPlayer.player1) || GameManager.OuyaLeftStickRight())
                {
                    m_currentlySelectedControlIndex++;
                    if (m_currentlySelectedControlIndex == m_currentMenuItems.Length)
                    {
                        m_currentlySelectedControlIndex = 0;
                    }
                    AudioManager.PlaySample("Pop", 1.0f);

                    m_lastTimeSelected = Time.time;
                }
            }

            // Confirmation is ignored while the login window is open, because the window handles O
            // and Return itself, and on the pass right after it closed.
            if (false == justClosedOnline && false == showLoginWindow && (Input.GetKeyDown(KeyCode.Return) || OuyaInputManager.GetButtonDown("O", OuyaSDK.OuyaPlayer.player1)))
            {
                if (m_showLevelSelect)
                {
                    // Confirming the back slot, index N, returns to the main menu; -1 means no
                    // cell, so nothing happens.
                    if (selectedIndex == GameManager.NUMBER_OF_LEVELS)
                    {                                

                        selectedIndex = -1;
                        m_activateJumpToMain = true;
                    }
                    else if (selectedIndex != -1)
                    {
                        // Only open levels start, and a locked index is ignored. Both branches
                        // load the scene named by the 1-based level number, but indices above 9
                        // first need HasPurchasedPremiumLevels and otherwise start the purchase
                        // flow.
                        if (selectedIndex < (GameManager.playerHasCompletedLevelNumber + 1))
                        {
                            GameLogic.resetReplayer = true;
                            if (selectedIndex > 9)
                            {
                                if (HasPurchasedPremiumLevels())
                                {
                                    GameManager.currentLevel = selectedIndex + 1;
                                    OuyaInputManager.initKeyStates();
                                    FlurryAndroid.logEvent(string.Format("Started Level {0} from main menu", (selectedIndex+1).ToString()));
                                    Application.LoadLevel((selectedIndex + 1).ToString());
                                }
                                else
                                {
                                    FlurryAndroid.logEvent(string.Format("Player tried to Start Level {0} from main menu, but needs to purchase", (selectedIndex + 1).ToString()));
                                    PurchasePremiumLevelsAndLevelEditor();
                                    OuyaInputManager.initKeyStates();
                                
                                }
                            }
                            else
                            {
                                GameManager.currentLevel = selectedIndex + 1;
                                OuyaInputManager.initKeyStates();
                                FlurryAndroid.logEvent(string.Format("Started Level {0} from main menu", (selectedIndex + 1).ToString()));
                                Application.LoadLevel((selectedIndex + 1).ToString());
                            }
                        }
                    }
                }
                else
                {
                    ActivateMenu();
                    OuyaInputManager.initKeyStates();
                }
            }

            // Applies a mouse click that OnGUI recorded, then clears it so it fires once; it waits
            // while the login window is shown.
            if (false == showLoginWindow && m_selectedMenuItem.Length > 0)
            {
                ActivateMenu();
                m_selectedMenuItem = string.Empty;
                m_selectedMenu = null;
            }

            // Cleared on the first throttled pass after closing, the same pass on which
            // confirmation was skipped.
            if (justClosedOnline)
            {
                justClosedOnline = false;
            }
        }
        
        // Spawns one ball every ballDropInterval seconds at the bounds object's height, offset
        // randomly by up to 10 units in x and z.
        if (m_lastTimeSpawnedBall + ballDropInterval < Time.time)
        {
            Vector3 v =  new Vector3(boundsObject.transform.position.x + UnityEngine.Random.Range(-10.0f, 10.0f), boundsObject.transform.position.y, boundsObject.transform.position.z + UnityEngine.Random.Range(-10.0f, 10.0f));

            Instantiate(ballObjectToSpawn, v, Quaternion.identity);

            m_lastTimeSpawnedBall = Time.time;
        }
        

	}

    public InGameAlert alertObject;

    public GameObject boundsObject;
    public GameObject ballObjectToSpawn;
    public float ballDropInterval = 1.0f;

    public GUIText promptObject;
    public GUIText offlineText;
    public GUIText promptObjectShadow;
    public GUIText offlineTextShadow;
    public float promptInterval = 1.0f;
    public float lastTimePromptShown = 0.0f;
    public bool promptOn = false;

    /// <summary>
    /// Shown under the login window buttons; the login and account coroutines overwrite it with
    /// their outcome.
    /// </summary>
    public string statusText = "Status: Idle";

    public bool showLoginWindow = false;

    public bool showVideoWindow = false;


    public AudioClip titleMusic;

    public Texture PadLock;

    public Texture O;
    public Texture U;
    public Texture Y;
    public Texture A;
    public Texture DPADL;
    public Texture DPADR;
    public Texture DPADU;
    public Texture DPADD;
    public Texture DPADH;
    public Texture DPADV;
    public Texture DPAD;
    private GUIContent selectionOptions;
    private GUIContent selectAFlag;
    private GUIContent activate;
    private GUIContent selectLevel;
    private GUIContent playLevel;
    private GUIContent selectFields;
    private GUIContent back;

	/// <summary>
	/// Time of the last ball spawn, compared against ballDropInterval in Update.
	/// </summary>
	private float m_lastTimeSpawnedBall = 0.0f;
    private bool m_premiumLevelsAndEditorUnlocked = false;

    /// <summary>
    /// Minimum seconds between handled navigation inputs in Update.
    /// </summary>
    private float m_selectInterval = 0.25f;
    private float m_lastTimeSelected = 0.0f;

    public GUISkin thisMetalGUISkin;
    public GUISkin thisMetalGUISkinFrontEnd;

    private string[] supportedResolutions;

    /// <summary>
    /// Set when SwapMusic fails; Update retries while it is true.
    /// </summary>
    private bool m_needToTrySwapAgain = false;

    /// <summary>
    /// Filled by a main menu click in OnGUI and consumed by Update through ActivateMenu; empty
    /// means no pending click.
    /// </summary>
    private string m_selectedMenuItem = string.Empty;
    private string[] m_selectedMenu;

    private bool m_showLevelSelect = false;
    /// <summary>
    /// Back request from OnGUI or a confirmed back slot, applied and cleared at the start of the
    /// next Update.
    /// </summary>
    private bool m_activateJumpToMain = false;

    /// <summary>
    /// Keyed by texture name as loaded from the thumbnails folder in Start.
    /// </summary>
    Dictionary<string, Texture> m_thumbnailDictionary = new Dictionary<string, Texture>();

    
    GameObject m_perspectiveCamera;

    private string m_gamerUUID = string.Empty;

    List<OuyaSDK.Product> m_products = new List<OuyaSDK.Product>();
    /// <summary>
    /// Filled by OuyaGetReceiptsOnSuccess and scanned by HasPurchasedPremiumLevels.
    /// </summary>
    List<OuyaSDK.Receipt> m_receipts = new List<OuyaSDK.Receipt>();

    public Texture2D displayModeGlassesNormal;
    public Texture2D displayModeGlassesOptimized;
    public Texture2D displayModeSidebySide;
    public Texture2D displayModeOverUnder;
    public Texture2D displayMode2D;
    public Texture2D displayButtonTexture;

    /// <summary>
    /// Position and size set in Awake; GUI.Window returns it on each pass.
    /// </summary>
    Rect onlineWindowRect;

    /// <summary>
    /// Selected login control: 0 user name, 1 password, 2 Create Account, 3 Log In or Disconnect, 4
    /// Close.
    /// </summary>
    int m_currentOnlineSelectedIndex = 0;
    /// <summary>
    /// Set when the window closes, so the next throttled Update does not treat the same press as a
    /// menu confirmation.
    /// </summary>
    bool justClosedOnline = false;

    private string[] m_mainMenuItems = new string[] { "Play Game", "Game Center", "Quit" };
    /// <summary>
    /// The array Start makes current; ActivateMenu handles each of its three labels.
    /// </summary>
    private string[] m_mainMenuItemsNoGameCenter = new string[] { "Play Game", "Level Editor", "Online" };

    private string[] m_mainMenuItems_MultiplayerNonAuthority = new string[] { };
    private string[] m_mainMenuItems_MultiplayerAuthority = new string[] { };



    private string[] m_controlsSelect = new string[] { "Classic", "Modern", "Back" };

    private string[] m_optionsSelect = new string[] { "Controls", "Back" };

    private string[] m_currentMenuItems;

    /// <summary>
    /// Index into m_currentMenuItems of the focused bottom button; Update wraps it and OnGUI resets
    /// it to 0 when out of range.
    /// </summary>
    public int m_currentlySelectedControlIndex = 0;

    /// <summary>
    /// Each success flag releases one wait loop in DoIAP; IAPFailed ends the coroutine at its next
    /// check.
    /// </summary>
    bool gotUUID = false;
    bool gotReceiptList = false;
    bool gotProductList = false;

    bool IAPFailed = false;

    private int selectedCategory = 0;
    /// <summary>
    /// Level grid selection: -1 none, 0 to NUMBER_OF_LEVELS - 1 a level, and NUMBER_OF_LEVELS the
    /// back slot.
    /// </summary>
    private int selectedIndex = -1;

    private Object[] levelThumbnails;

    private string[] categories = new string[] { "Official", "Local", "Online" };

    /// <summary>
    /// Reentry guards for the two network coroutines, set at their start and cleared at their end.
    /// </summary>
    bool creatingAccount = false;
    bool loggingIn = false;

    /// <summary>
    /// On-screen keyboard opened for a login field; null when no keyboard is being read.
    /// </summary>
    TouchScreenKeyboard keyboard;
}
