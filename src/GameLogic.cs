/*
 * Runs one level of a marble game as a Unity component on the player ball, and checks in-app
 * purchases through OuyaSDK. Awake registers this object as the SDK listener for menu, pause,
 * resume, gamer UUID, product, purchase and receipt callbacks, and starts the DoIAP coroutine.
 * DoIAP waits on flags that those callbacks set, so each request goes out only after the one
 * before it has finished. Start prepares icons, fonts, level text, machines and platforms, then
 * calls Startup, which opens the level in preview or straight into play. Update runs a state
 * machine on the static currentState, and OnGUI draws the overlays and menus for the same state.
 * Purchase and receipt callbacks store the premium unlock in PlayerPrefs, which
 * HasPurchasedPremiumLevels reads.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Game manager class. Contains the scripting for the game
/// </summary>
public class GameLogic : MonoBehaviour, OuyaSDK.IMenuButtonUpListener, OuyaSDK.IMenuAppearingListener, OuyaSDK.IPauseListener, OuyaSDK.IResumeListener, OuyaSDK.IFetchGamerUUIDListener, OuyaSDK.IGetProductsListener, OuyaSDK.IPurchaseListener, OuyaSDK.IGetReceiptsListener
{
	/// <summary>
	/// Cleared and refilled from the incoming list each time OuyaGetProductsOnSuccess runs, so a
	/// repeated callback replaces the cached products instead of adding duplicates.
	/// </summary>
	private List<OuyaSDK.Product> m_products = new List<OuyaSDK.Product>();
	/// <summary>
	/// Rebuilt by OuyaGetReceiptsOnSuccess; HasPurchasedPremiumLevels searches it for the premium
	/// identifier when the PlayerPrefs key is absent.
	/// </summary>
	private List<OuyaSDK.Receipt> m_receipts = new List<OuyaSDK.Receipt>();

    /// <summary>
    /// current state of the application
    /// </summary>
    public enum LevelState
    {
        /// <summary>
        /// States count up from zero in declaration order. Update and OnGUI each switch on
        /// currentState, so a state added here needs a case in both to show any behaviour or
        /// overlay.
        /// </summary>
        LevelState_Preview = 0,
        /// <summary>
        /// Set just before the scene is reloaded. Because currentState is static, the value
        /// outlives Application.LoadLevel, and Startup in the new load sees it and skips the
        /// preview.
        /// </summary>
        LevelState_Restarting,
        LevelState_Pausing,
        LevelState_Playing,
        LevelState_Finished,
        /// <summary>
        /// When a level is completed, Update moves through Finished, ScoreSummary,
        /// ScoreSummaryCountPickups, ScoreSummaryBonus and then ScoreSummaryAssessment. Each step
        /// waits waitTimeAfterFinish seconds or counts a value down.
        /// </summary>
        LevelState_ScoreSummary,
        LevelState_ScoreSummaryCountPickups,
        LevelState_ScoreSummaryShowBonus,
        LevelState_ScoreSummaryBonus,
        LevelState_ScoreSummaryAssessment,
        /// <summary>
        /// Entered from Playing when the ball falls below levelBallOutHeight - 1. After
        /// waitTimeAfterFinish the level is reset in place or the scene is reloaded.
        /// </summary>
        LevelState_BallOut,
        /// <summary>
        /// Chosen by Startup when the loaded scene is named "LevelEditor". Update has no case for
        /// this state, so it only does the per-frame HUD and machine refresh.
        /// </summary>
        LevelState_Editor
    }

    /// <summary>
    /// Static, so all instances share it and it keeps its value across scene loads. The Restarting
    /// handoff to the next load depends on that.
    /// </summary>
    public static LevelState currentState = LevelState.LevelState_Preview;

    /// <summary>
    /// The menu button, menu appearing, pause and resume callbacks only log the current method's
    /// signature through reflection. None of them changes game state.
    /// </summary>
    public void OuyaMenuButtonUp()
    {
        Debug.Log(MethodInfo.GetCurrentMethod().ToString());
    }

    public void OuyaMenuAppearing()
    {
        Debug.Log(MethodInfo.GetCurrentMethod().ToString());
    }

    /// <summary>
    /// Logging only. Pausing the game is done by Escape or the A button in Update and does not
    /// depend on this callback.
    /// </summary>
    public void OuyaOnPause() 
    {
		Debug.Log(MethodInfo.GetCurrentMethod().ToString());
    }
    
    public void OuyaOnResume() 
    {
		Debug.Log(MethodInfo.GetCurrentMethod().ToString());
    }

	/// <summary>
	/// Written when the UUID arrives. DoIAP waits on the gotUUID flag, not on this string.
	/// </summary>
	private string m_gamerUUID = string.Empty;
	
	#region IFetchGamerUUIDListener implementation
	/// <summary>
	/// Setting gotUUID ends the first failure-checked wait in DoIAP, which then requests the
	/// product list.
	/// </summary>
	public void OuyaFetchGamerUUIDOnSuccess(string gamerUUID)
	{
		Debug.Log(MethodInfo.GetCurrentMethod().ToString());
		m_gamerUUID = gamerUUID;
		gotUUID = true;
	}

	/// <summary>
	/// IAPFailed is one flag shared by all three waits in DoIAP. Once it is set, the next wait loop
	/// that checks it ends the coroutine, and no later request is sent.
	/// </summary>
	public void OuyaFetchGamerUUIDOnFailure(int errorCode, string errorMessage)
	{
		Debug.Log(MethodInfo.GetCurrentMethod().ToString());
		IAPFailed = true;
	}

	public void OuyaFetchGamerUUIDOnCancel()
	{
		Debug.Log(MethodInfo.GetCurrentMethod().ToString());
	}
	#endregion
	
	#region IGetProductsListener implementation
	/// <summary>
	/// After copying the products, it sets gotProductList, which lets DoIAP go on to request
	/// receipts.
	/// </summary>
	public void OuyaGetProductsOnSuccess(List<OuyaSDK.Product> products)
	{
		m_products.Clear();
		foreach(OuyaSDK.Product product in products)
		{
			m_products.Add(product);
		}
        gotProductList = true;
	}
	
	/// <summary>
	/// Logs the error code and message, then sets IAPFailed so that DoIAP stops instead of waiting
	/// for a product list that will not arrive.
	/// </summary>
	public void OuyaGetProductsOnFailure(int errorCode, string errorMessage)
	{
		Debug.LogError(string.Format("OuyaGetProductsOnFailure: error={0} errorMessage={1}", errorCode, errorMessage));
        IAPFailed = true;
	}
	
	public void OuyaGetProductsOnCancel()
	{
		Debug.LogError("OuyaGetProductsOnCancel:");
	}
	#endregion
	
	#region IPurchaseListener implementation

	/// <summary>
	/// Only the "MW1_UnlockPremiumLevelsAndEditor" product changes state. Any value stored under
	/// that key unlocks, because HasPurchasedPremiumLevels checks whether the key exists, not its
	/// value.
	/// </summary>
	public void OuyaPurchaseOnSuccess(OuyaSDK.Product product)
	{
		if(product.identifier == "MW1_UnlockPremiumLevelsAndEditor")
		{
			PlayerPrefs.SetInt("MW1_UnlockPremiumLevelsAndEditor", 1);
		}

        // The analytics event is logged for every successful purchase, including products that
        // unlock nothing here.
        FlurryAndroid.logEvent("OuyaPurchaseOnSuccess");
	}

	/// <summary>
	/// Changes no state, so after a failed purchase the assessment menu still offers "Buy All
	/// Levels".
	/// </summary>
	public void OuyaPurchaseOnFailure(int errorCode, string errorMessage)
	{
		Debug.LogError(string.Format("OuyaPurchaseOnFailure: error={0} errorMessage={1}", errorCode, errorMessage));
        FlurryAndroid.logEvent("OuyaPurchaseOnFailure");
	}

	public void OuyaPurchaseOnCancel()
	{
		Debug.LogError("OuyaPurchaseOnCancel:");
        FlurryAndroid.logEvent("OuyaPurchaseOnCancel");
	}
	#endregion
	
	#region IGetReceiptsListener

	/// <summary>
	/// Every receipt is copied into m_receipts. A premium receipt also writes the same PlayerPrefs
	/// key as a purchase, so an earlier purchase unlocks this device after the receipt list
	/// arrives. gotReceiptList is the last flag DoIAP waits for.
	/// </summary>
	public void OuyaGetReceiptsOnSuccess(List<OuyaSDK.Receipt> receipts)
	{
		m_receipts.Clear();
		foreach(OuyaSDK.Receipt receipt in receipts)
		{
			if(receipt.identifier == "MW1_UnlockPremiumLevelsAndEditor")
			{
				PlayerPrefs.SetInt("MW1_UnlockPremiumLevelsAndEditor", 1);
			}
			m_receipts.Add(receipt);
		}
        gotReceiptList = true;
	}
	
	/// <summary>
	/// Sets IAPFailed, which ends DoIAP's wait for receipts after its next yield.
	/// </summary>
	public void OuyaGetReceiptsOnFailure(int errorCode, string errorMessage)
	{
		Debug.LogError(string.Format("OuyaGetReceiptsOnFailure: error={0} errorMessage={1}", errorCode, errorMessage));
        IAPFailed = true;
	}
	
	public void OuyaGetReceiptsOnCancel()
	{
		Debug.LogError("OuyaGetReceiptsOnCancel:");
	}
	#endregion
	
	/// <summary>
	/// Undoes the eight registrations made in Awake, one for one. Any listener added there needs a
	/// matching unregister here.
	/// </summary>
	private void OnDestroy()
	{
		OuyaSDK.unregisterMenuButtonUpListener(this);
		OuyaSDK.unregisterMenuAppearingListener(this);
		OuyaSDK.unregisterPauseListener(this);
		OuyaSDK.unregisterResumeListener(this);
		OuyaSDK.unregisterFetchGamerUUIDListener(this);
		OuyaSDK.unregisterGetProductsListener(this);
		OuyaSDK.unregisterPurchaseListener(this);
		OuyaSDK.unregisterGetReceiptsListener(this);
    }

	/// <summary>
	/// A coroutine that yields one frame per loop pass. It runs four stages strictly in order: IAP
	/// init, gamer UUID, product list, receipt list. Each stage is requested only after the flag
	/// from the stage before it is set.
	/// </summary>
	private IEnumerator DoIAP()
	{
		// This first wait has no failure exit. It polls isIAPInitComplete every frame until it
		// returns true.
		while(!OuyaSDK.isIAPInitComplete()) {
			yield return 0;
		}
		Debug.Log("IAP init complete");

		OuyaSDK.fetchGamerUUID();
		
		// The failure check comes after the yield, so at least one frame passes after a request
		// before a failure can end the coroutine.
		while(!gotUUID) {
			yield return 0;
			
			if(IAPFailed) {
				yield break;
			}
		}

		// Wraps each identifier string from OuyaGameObject.Singleton.Purchasables in a
		// Purchasable. If that list is empty, an empty request is still sent.
		List<OuyaSDK.Purchasable> productIdentifierList = new List<OuyaSDK.Purchasable>();
		foreach(string productId in OuyaGameObject.Singleton.Purchasables)
		{
			productIdentifierList.Add(new OuyaSDK.Purchasable(productId));
		}
		OuyaSDK.requestProductList(productIdentifierList);
		
		while(!gotProductList) {
			yield return 0;
			
			if(IAPFailed) {
				yield break;
			}
		}

		// Receipts are requested only after the product list has arrived, so a failed product
		// request also means no receipts are fetched.
		OuyaSDK.requestReceiptList();
		
		while(!gotReceiptList) {
			yield return 0;
			
			if(IAPFailed) {
				yield break;
			}
		}
	}
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake() {
		// Registration happens in Awake, so the listeners are in place before Start runs and
		// before DoIAP sends its first request.
		OuyaSDK.registerMenuButtonUpListener(this);
		OuyaSDK.registerMenuAppearingListener(this);
		OuyaSDK.registerPauseListener(this);
		OuyaSDK.registerResumeListener(this);
		OuyaSDK.registerFetchGamerUUIDListener(this);
		OuyaSDK.registerGetProductsListener(this);
		OuyaSDK.registerPurchaseListener(this);
		OuyaSDK.registerGetReceiptsListener(this);

		// The three confetti prefabs are loaded once here and instantiated by OnTriggerStay when
		// the ball reaches the finish line.
		circleConfetti = (GameObject)Resources.Load("ConfettiCirclesPS");
		diamondConfetti = (GameObject)Resources.Load("ConfettiDiamondsPS");
		starConfetti = (GameObject)Resources.Load("ConfettiStarPS");
        // Loads every GameObject under the Resources folder Fireworks. The assessment state picks
        // one at random when the AWESOME threshold is reached.
        fireworks = Resources.LoadAll("Fireworks/", typeof(GameObject));
        fireworksAudio = (GameObject)Resources.Load("FireworksAudio", typeof(GameObject));

		// Started last, after the listeners are registered, so no callback from its requests can
		// arrive before this object is listening.
		StartCoroutine(DoIAP());
	}

	/// <summary>
	/// ResetLevel moves the ball here, and Startup puts the main camera here before choosing
	/// preview or play.
	/// </summary>
	public Vector3 playerStart = Vector3.zero;
	/// <summary>
	/// Recorded at the end of Startup, after the camera has been placed for preview or play.
	/// </summary>
	public Vector3 cameraStartPos = Vector3.zero;
	public static bool resetReplayer = false;
	/// <summary>
	/// Static pickup total for the current attempt. Startup and ResetLevel set it to 0 and
	/// HitPlayer lowers it. The summary counts it down as the "Pickups" line.
	/// </summary>
	public static int score = 0;
	/// <summary>
	/// Copied from currentSeconds at the end of each Update that does not return early, so other
	/// components can read the elapsed time.
	/// </summary>
	public static int currentSecondsGlobal = 0;
	/// <summary>
	/// The pause in seconds used at each stage of the finish sequence, the score summary and
	/// ball-out.
	/// </summary>
	public float waitTimeAfterFinish = 1.0f;

	/// <summary>
	/// The level par time in seconds
	/// </summary>
	public int levelParTime = 0;
	/// <summary>
	/// For ordinary levels, Start overwrites this with the scene name parsed as an integer, so
	/// those scenes must be named by number.
	/// </summary>
	public int levelNumber = 0;
	/// <summary>
	/// Start finds the objects named "Machines" and "Platforms". Update and FixedUpdate then walk
	/// their direct children every frame.
	/// </summary>
	private GameObject m_machineParent = null;
    private GameObject m_platformParent = null;
	/// <summary>
	/// The time origin for currentSeconds. Startup, SwitchToPlaying and ResetLevel each set it to
	/// Time.time, so the preview does not count toward the level time.
	/// </summary>
	private float m_levelStartTime = 0;
	/// <summary>
	/// Whole seconds since m_levelStartTime. It is updated only while Playing on an unlocked level,
	/// and compared with levelParTime for the bonus.
	/// </summary>
	private int currentSeconds = 0;
	/// <summary>
	/// The UI text for the level number
	/// </summary>
	public GUIText LevelText = null;
	/// <summary>
	/// Each HUD text has a Shadow twin that is given the same text and visibility.
	/// </summary>
	public GUIText LevelTextShadow = null;
	/// <summary>
	/// The level finished ui text
	/// </summary>
	public GUIText LevelFinishedText = null;
	public GUIText LevelFinishedTextShadow = null;
	/// <summary>
	/// Set by both BallOut and EndLevel. The wait in those two states is measured from this time.
	/// </summary>
	private float m_timeLevelFinished = 0.0f;
	/// <summary>
	/// Start time of the current summary stage. It is set to Time.time when CountPickups, Bonus and
	/// Assessment are entered, so each stage's wait is measured from its own start.
	/// </summary>
	private float m_timescoreSummaryStarted = 0.0f;
	/// <summary>
	/// The level ball out ui text
	/// </summary>
	public GUIText BallOutText = null;
	public GUIText BallOutTextShadow = null;
	/// <summary>
	/// The time text ui control
	/// </summary>
	public GUIText TimeText = null;
	public GUIText TimeTextShadow = null;
	/// <summary>
	/// The par text ui control
	/// </summary>
	public GUIText ParText = null;
	public GUIText ParTextShadow = null;
	/// <summary>
	/// The multi-line text drawn inside the summary box by OnGUI. Each summary stage rebuilds it
	/// with the current counters.
	/// </summary>
	public string ScoreSummary = string.Empty;
	/// <summary>
	/// The score string ui control
	/// </summary>
	public GUIText ScoreString = null;
	public GUIText ScoreStringShadow = null;
	/// <summary>
	/// The hi-score ui control
	/// </summary>
	public GUIText HiScoreText = null;
	public GUIText HiScoreTextShadow = null;
	/// <summary>
	/// The help text ui control
	/// </summary>
	public GUIText HelpText = null;
	public GUIText HelpTextShadow = null;
	public GUIText HelpHint = null;
	public GUIText HelpHintShadow = null;
	public GUIText LevelControls = null;
	public GUIText LevelControlsShadow = null;
	public GUIText LevelLOCKED = null;
	public GUIText LevelLOCKEDShadow = null;
	/// <summary>
	/// The level ball-out height
	/// </summary>
	public float levelBallOutHeight = -5f;
	/// <summary>
	/// The preview camera component
	/// </summary>
	public Camera PreviewCameraPerspective = null;
	/// <summary>
	/// The main game camera component
	/// </summary>
	public Camera MainCameraPerspective = null;
    /// <summary>
    /// When true, Start does not call Startup, resets go through m_editorObject.ReloadLevel, and
    /// leaving the preview cancels play mode instead of loading the frontend.
    /// </summary>
    public bool levelEditor = false;
    /// <summary>
    /// When true, Startup skips putting the LevelRB bodies to sleep, and restarts reset in place
    /// instead of reloading the scene.
    /// </summary>
    public bool levelSpawner = false;
    public LevelSpawner levelSpawnerObject = null;
	/// <summary>
	/// Button sizes and fonts in this skin are rewritten by screen height whenever the font block
	/// in Start, SwitchToPlaying or the Finished state runs.
	/// </summary>
	public GUISkin thisMetalGUISkinFrontEnd;
	public Texture glasses;
	public AudioClip levelMusic = null;

	/// <summary>
	/// Held as a string for display. Update replaces it with the level's entry from
	/// GameManager.highscores when that entry is greater than 0.
	/// </summary>
	private string m_hiScore = "0";
	/// <summary>
	/// Summary counters. Example: score 850 and par 60, finished at 45 seconds, gives 16 seconds
	/// under par, a bonus of 1600 and a total of 2450.
	/// </summary>
	private int m_pickupCountdown = 0;
	private int m_bonusCountdown = 0;
	private int m_secondsUnderPar = 0;
	private int m_totalScore = 0;
	/// <summary>
	/// True while AudioManager.SwapMusic has returned false. Update retries the swap every frame
	/// until it succeeds.
	/// </summary>
	private bool m_needToTrySwapAgain = false;
	private string m_leaderBoard = string.Empty;
	
	/// <summary>
	/// The final total at or above this shows "AWESOME!" and fireworks. With the default of 0,
	/// every total qualifies.
	/// </summary>
	public int AssessmentAwesome = 0;
	
    /// <summary>
    /// Set only by Startup when the scene is "LevelEditor". Elsewhere a null value means an
    /// ordinary numbered level, and code that parses the scene name as an integer checks this
    /// first.
    /// </summary>
    private LevelEditor m_editorObject = null;
	
	/// <summary>
	/// Used in OnGUI to turn 100 degrees per second into radians for the bobbing motion of the
	/// leaderboard ticker.
	/// </summary>
	const float DEG_TO_RAD = Mathf.PI / 180f;
	
	private GameObject m_finishLine = null;
	private float m_lastTimeHit = 0.0f;
	/// <summary>
	/// Minimum seconds between two counted hits in HitPlayer.
	/// </summary>
	private float m_hitInterval = 2.0f;

    /// <summary>
    /// Hits the player.
    /// </summary>
    /// <param name='scoreToDeduct'>
    /// Score to deduct.
    /// </param>
	public void HitPlayer(int scoreToDeduct) {
		// A hit within m_hitInterval seconds of the last counted hit is ignored completely,
		// including the score deduction.
		if(m_lastTimeHit + m_hitInterval < Time.time) {
			
	        // With points to lose, the ball spills between 5 and 9 pickups, since the int overload
	        // of Random.Range excludes its maximum. Each pickup is worth an equal share, so part
	        // of the loss can be collected again.
	        if (score > 0)
	        {
	            int half = UnityEngine.Random.Range(5, 10);
	            // Example: score 300, deduct 100, half 5 gives 20 per pickup, 100 in all. With
	            // score 60 the share is 60 / 5 = 12. Integer division drops any remainder.
	            int individualScore = score > scoreToDeduct ? scoreToDeduct / half : score / half;
	            // The three prefab keys must exist in EditorManager.pickups. A missing key makes
	            // the dictionary lookup throw.
	            GameObject[] pickupTypes = new GameObject[3] { EditorManager.pickups["GoldDiamond"], EditorManager.pickups["GreenDiamond"], EditorManager.pickups["Ruby"] };
	            for (int i = 0; i < half; i++)
	            {
	                GameObject pickup = pickupTypes[UnityEngine.Random.Range(0, pickupTypes.Length)];
	                // Spawned 2 units above the ball so they fall and scatter.
	                GameObject deployedPickup = (GameObject)Instantiate(pickup, transform.position + Vector3.up * 2f, Quaternion.identity);
	                Pickup pickupComponent = deployedPickup.GetComponent<Pickup>();
	                pickupComponent.scoreForPickup = individualScore;
	                pickupComponent.m_originalScore = individualScore;
	                pickupComponent.scoreDeviation = 0;
	                pickupComponent.setForPickup = true;
	                // A Rigidbody with gravity, a random push and a non-trigger collider make the
	                // dropped pickups bounce as solid bodies.
	                Rigidbody rBody = deployedPickup.AddComponent<Rigidbody>();
	                rBody.useGravity = true;
	                rBody.AddForce(UnityEngine.Random.onUnitSphere * 50.0f);
	                MeshCollider coll = deployedPickup.GetComponent<MeshCollider>();
	                coll.isTrigger = false;
	            }
	        }
	        // The deduction is applied even when score was already 0, and then clamped so score
	        // never goes below zero.
	        score -= scoreToDeduct;
	        if (score < 0)
	        {
	            score = 0;
	        }
			// Updated only when a hit is counted, so ignored hits do not extend the cooldown.
			m_lastTimeHit = Time.time;
		}
	}
	
    /// <summary>
    /// Sets the finish line.
    /// </summary>
    /// <param name='position'>
    /// Position.
    /// </param>
    /// <param name='scale'>
    /// Scale.
    /// </param>
	public void SetFinishLine(Vector3 position, Vector3 scale) {
		// Looked up by name on each call. OnTriggerStay matches on the same name "FinishLine", so
		// renaming the object breaks both.
		m_finishLine = GameObject.Find("FinishLine");
		m_finishLine.transform.position = position;
		m_finishLine.transform.localScale = scale;
	}
	
    /// <summary>
    /// Startup this instance.
    /// </summary>
    public void Startup()
    {
        // Except with a spawner, every child of "LevelRB" is put to sleep with mass 0.1, and each
        // child must have a Rigidbody.
        if (!levelSpawner)
        {
	        GameObject piecesRB = GameObject.Find("LevelRB");
	        foreach(Transform structure in piecesRB.transform) {
		        Rigidbody obj = structure.gameObject.GetComponent<Rigidbody>();
		        obj.Sleep();
		        obj.mass = 0.1f;
	        }
        }
        MainCameraPerspective.transform.position = playerStart;
        Debug.Log(Application.loadedLevelName);
        // The editor scene switches to the Editor state and fetches the LevelEditor component from
        // the object named "Editor".
        if (Application.loadedLevelName == "LevelEditor")
        {
            currentState = LevelState.LevelState_Editor;
            m_editorObject = GameObject.Find("Editor").GetComponent<LevelEditor>();
        }
        // Restarting comes over from before the scene reload through the static currentState, so
        // the player goes straight into play without the preview.
        if (currentState == LevelState.LevelState_Restarting)
        {
            FlurryAndroid.logEvent(string.Format("Restarting Level {0}", levelNumber));
            ResetLevel(true);
            SwitchToPlaying();
        }
        else
        {
            // Otherwise the level opens in preview: the preview camera hierarchy is activated and
            // the main camera is moved onto it.
            currentState = LevelState.LevelState_Preview;
            m_levelStartTime = Time.time;
            GameManager.RecursiveActive(PreviewCameraPerspective.transform, true);
                MainCameraPerspective.transform.position = PreviewCameraPerspective.transform.position;
            FlurryAndroid.logEvent(string.Format("Previewing Level {0}", levelNumber));
            Debug.Log("Player has completed level: " + GameManager.playerHasCompletedLevelNumber.ToString());
            // A level counts as locked when the completed count is below levelNumber - 1. With 5
            // completed, level 6 is open (5 is not below 5), but level 7 is blurred (5 is below
            // 6). Locked levels also get no controls text.
            if (GameManager.playerHasCompletedLevelNumber < levelNumber - 1)
            {
                BlurEffect blurer = PreviewCameraPerspective.GetComponent<BlurEffect>();
                if (blurer != null)
                {
                    blurer.enabled = true;
                }
            }
            else
            {
                BlurEffect blurer = PreviewCameraPerspective.GetComponent<BlurEffect>();
                if (blurer != null)
                {
                    blurer.enabled = false;
                }
                if (levelEditor)
                {
                    LevelControls.text = "Press [ENTER] to Test";
                    LevelControls.gameObject.active = true;
                    LevelControlsShadow.text = "Press [ENTER] to Test";
                    LevelControlsShadow.gameObject.active = true;
                }
                else
                {
                    LevelControls.text = string.Empty;
                    LevelControls.gameObject.active = true;
                    LevelControlsShadow.text = string.Empty;
                    LevelControlsShadow.gameObject.active = true;
                }
            }
        }
        cameraStartPos = MainCameraPerspective.transform.position;
        // Runs on both branches. With inGame false it also copies the preview camera's position
        // and size onto the main camera.
        ResetLevel(false);
        score = 0;

        AudioManager.Init();
		// A failed swap is retried from Update each frame through m_needToTrySwapAgain.
		m_needToTrySwapAgain = !AudioManager.SwapMusic(levelMusic);
    }

    /// <summary>
    /// Switches to playing state
    /// </summary>
    private void SwitchToPlaying() {
        // Enters the Playing state, switches from the preview camera hierarchy to the main one,
        // and shows the HUD texts except the ball-out message.
        FlurryAndroid.logEvent(string.Format("Playing Level {0}", levelNumber));
        currentState = LevelState.LevelState_Playing;
        GameManager.RecursiveActive(PreviewCameraPerspective.transform, false);
        GameManager.RecursiveActive(MainCameraPerspective.transform, true);
	    LevelControls.gameObject.active = false;
	    LevelText.gameObject.active = true;
	    TimeText.gameObject.active = true;
	    ParText.gameObject.active = true;
	    ScoreString.gameObject.active = true;
	    BallOutText.gameObject.active = false;
	    LevelControlsShadow.gameObject.active = false;
	    LevelTextShadow.gameObject.active = true;
	    TimeTextShadow.gameObject.active = true;
	    ParTextShadow.gameObject.active = true;
	    ScoreStringShadow.gameObject.active = true;
	    BallOutTextShadow.gameObject.active = false;
		// The hi-score HUD is shown only when GameManager.mwOnline is set.
		if(GameManager.mwOnline) {
		    HiScoreText.gameObject.active = true;
		    HiScoreTextShadow.gameObject.active = true;
		}
		// Screens taller than 600 pixels get 300x50 buttons and "mainFont"; smaller ones get
		// 150x25 buttons and "mainFontSmall". Every GUIText in the scene gets the same font. Start
		// and the Finished state repeat this block, so a size change must be made in all three.
		if(Screen.height > 600) {
			thisMetalGUISkinFrontEnd.button.fixedHeight = 50.0f;
	    	thisMetalGUISkinFrontEnd.button.fixedWidth = 300.0f;
			thisMetalGUISkinFrontEnd.textField.fixedHeight = 50.0f;

			Font font = (Font)Resources.Load("mainFont", typeof(Font));
			thisMetalGUISkinFrontEnd.button.font = font;
			thisMetalGUISkinFrontEnd.box.font = font;
			thisMetalGUISkinFrontEnd.label.font = font;
			thisMetalGUISkinFrontEnd.textField.font = font;
			GUIText[] texts = (GUIText[])FindSceneObjectsOfType(typeof(GUIText));
			foreach(GUIText text in texts) {
				text.font = font;
			}
		} else {
			thisMetalGUISkinFrontEnd.button.fixedHeight = 25.0f;
			thisMetalGUISkinFrontEnd.textField.fixedHeight = 25.0f;
	    	thisMetalGUISkinFrontEnd.button.fixedWidth = 150.0f;
	    	
			Font font = (Font)Resources.Load("mainFontSmall", typeof(Font));
			thisMetalGUISkinFrontEnd.button.font = font;
			thisMetalGUISkinFrontEnd.box.font = font;
			thisMetalGUISkinFrontEnd.label.font = font;
			thisMetalGUISkinFrontEnd.textField.font = font;
					
			GUIText[] texts = (GUIText[])FindSceneObjectsOfType(typeof(GUIText));
			foreach(GUIText text in texts) {
				text.font = font;
			}
		}
        // The timer restarts here, so time spent in the preview is not counted.
        m_levelStartTime = Time.time;
    }

	/// <summary>
	/// Resets or creates a new level.
	/// </summary>
	/// <param name='inGame'>
	/// In game.
	/// </param>
	private void ResetLevel(bool inGame)
	{
        // Stops the fireworks fade and camera turn left from an earlier assessment.
        startFireworks = false;
		// The BallInput component on this object must be present; its physics are reset first.
		BallInput desktopInput = GetComponent<BallInput>();
		desktopInput.ResetPhysics();
        // In the editor, the level is rebuilt by the editor object, both cameras take its
        // background colour, and every Icon object is destroyed.
        if (levelEditor) {
            m_editorObject.ReloadLevel();
	        MainCameraPerspective.backgroundColor = m_editorObject.currentLevel.backgroundColor;
	        PreviewCameraPerspective.backgroundColor = m_editorObject.currentLevel.backgroundColor;
	        Icon[] icons = (Icon[])FindObjectsOfType(typeof(Icon));
	        foreach (Icon icon in icons)
	        {
	            DestroyObject(icon.gameObject);
	        }
        } else if (levelSpawnerObject != null) {
            levelSpawnerObject.ReloadLevel();
	        MainCameraPerspective.backgroundColor = levelSpawnerObject.currentLevel.backgroundColor;
	        PreviewCameraPerspective.backgroundColor = levelSpawnerObject.currentLevel.backgroundColor;
        }
		transform.position = playerStart;
		// Only a preview reset copies the preview camera's position and orthographic size.
		// Restarts during play keep the main camera where it is.
		if(inGame == false)	{
			MainCameraPerspective.transform.position = PreviewCameraPerspective.transform.position;
			MainCameraPerspective.orthographicSize = PreviewCameraPerspective.orthographicSize;
		}
		
		m_levelStartTime = Time.time;
		// Clears leftover momentum so the ball starts still at playerStart.
		rigidbody.velocity = Vector3.zero;
		LevelText.text = "Level\n" + levelNumber.ToString();
		ParText.text = "Par\n" + levelParTime.ToString();	
		HiScoreText.text = "HI-Score\n" + m_hiScore.ToString();
		LevelTextShadow.text = "Level\n" + levelNumber.ToString();
		ParTextShadow.text = "Par\n" + levelParTime.ToString();	
		HiScoreTextShadow.text = "HI-Score\n" + m_hiScore.ToString();
		score = 0;
	}
	
	/// <summary>
	/// set if the player is out
	/// </summary>
	private void BallOut()
	{
		// Shows the ball-out text and stamps m_timeLevelFinished; Update restarts or reloads after
		// waitTimeAfterFinish.
		currentState = LevelState.LevelState_BallOut;
		BallOutText.gameObject.active = true;
		BallOutTextShadow.gameObject.active = true;
		m_timeLevelFinished = Time.time;
		FlurryAndroid.logEvent(string.Format("Ballout on Level {0}", levelNumber));
	}
	
	/// <summary>
	/// Ends the level with success.
	/// </summary>
	private void EndLevel()
	{
		// Shows the finished text and stamps the time. Update's Finished case then waits
		// waitTimeAfterFinish before scoring.
		currentState = LevelState.LevelState_Finished;
		LevelFinishedText.gameObject.active = true;
		LevelFinishedTextShadow.gameObject.active = true;
		m_timeLevelFinished = Time.time;
	}

	/// <summary>
	/// Raises the collision stay event.
	/// </summary>
	/// <param name='collisionInfo'>
	/// Info.
	/// </param>
	private void OnCollisionStay(Collision collisionInfo)
	{
	    // Draws a red debug ray along each contact normal while touching "FinishLine"; it has no
	    // effect on the game.
	    foreach (ContactPoint contact in collisionInfo.contacts)
	    {
		    if(collisionInfo.gameObject.name == "FinishLine"){
			    Debug.DrawRay(contact.point, contact.normal * 10, Color.red);
	        }
	    }
	}

	/// <summary>
	/// Raises the trigger stay event
	/// </summary>
	/// <param name='collider'>
	/// Collider.
	/// </param>
	void OnTriggerStay(Collider collider)
	{
        // OnTriggerStay fires on every physics step while the ball is inside the trigger. The
        // state checks keep the sound, confetti and EndLevel from repeating once the finish or
        // summary has begun.
        if (collider.gameObject.name == "FinishLine" && currentState != LevelState.LevelState_Finished && currentState != LevelState.LevelState_ScoreSummary &&
            currentState != LevelState.LevelState_ScoreSummaryCountPickups && currentState != LevelState.LevelState_ScoreSummaryBonus &&
            currentState != LevelState.LevelState_ScoreSummaryAssessment)
        {
            AudioManager.PlaySample("Win", 0.25f);
            // Each confetti effect appears one unit up and one unit forward from the main camera,
            // so it is in view.
            Instantiate(circleConfetti, (MainCameraPerspective.transform.position + (Vector3.up + MainCameraPerspective.transform.forward)), Quaternion.identity);
            Instantiate(diamondConfetti, (MainCameraPerspective.transform.position + (Vector3.up + MainCameraPerspective.transform.forward)), Quaternion.identity);
            Instantiate(starConfetti, (MainCameraPerspective.transform.position + (Vector3.up + MainCameraPerspective.transform.forward)), Quaternion.identity);
            EndLevel();
		}
	}
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start() {
        // Loads the controller icon textures from Resources/Icons. They are paired with captions
        // in GUIContent objects that OnGUI draws as control legends.
        O = (Texture2D)Resources.Load("Icons/OUYA_O", typeof(Texture2D));
        U = (Texture2D)Resources.Load("Icons/OUYA_U", typeof(Texture2D));
        Y = (Texture2D)Resources.Load("Icons/OUYA_Y", typeof(Texture2D));
        A = (Texture2D)Resources.Load("Icons/OUYA_A", typeof(Texture2D));
        R1 = (Texture2D)Resources.Load("Icons/OUYA_R1", typeof(Texture2D));
		DPAD = (Texture2D)Resources.Load("Icons/OUYA_DPAD", typeof(Texture2D));
		DPADH = (Texture2D)Resources.Load("Icons/OUYA_DPAD_HORIZ", typeof(Texture2D));
        DPADL = (Texture2D)Resources.Load("Icons/OUYA_DPAD_LEFT", typeof(Texture2D));
        DPADR = (Texture2D)Resources.Load("Icons/OUYA_DPAD_RIGHT", typeof(Texture2D));
		LS = (Texture2D)Resources.Load("Icons/OUYA_LS", typeof(Texture2D));
        selectionOptions = new GUIContent("Navigate Options", DPADH);
        activate = new GUIContent("Select Option", O);
        playLevel = new GUIContent("Play Level", O);
        selectFields = new GUIContent("Navigate Controls", DPAD);
        selectLevel = new GUIContent("Select Level", DPAD);
        back = new GUIContent("Back", A);
		jump = new GUIContent("Jump", O);
		brake = new GUIContent("Brake", U);
		rotor = new GUIContent("Rotor", R1);
        move = new GUIContent("Roll", LS);
		reset = new GUIContent("Reset", Y);
        options = new GUIContent("Options", A);
        pauseIcon = (Texture2D)Resources.Load("UI/PauseIcon", typeof(Texture2D));
		lastTimeScoreShown = Time.time;
		// Online only: starts fetching this level's hi-score and leaderboard. The results later
		// appear in GameManager.highscores and scoreEntries, which Update and OnGUI read.
		if(GameManager.mwOnline) {
			CoroutineHandler.instance.HandleCoroutine(GameManager.GetHiScoreForLevel(Application.loadedLevelName));
			CoroutineHandler.instance.HandleCoroutine(GameManager.GetScoresForLevel(Application.loadedLevelName));
		}
		// The level description is optional. Without a text asset at LevelInfo_Desktop/ plus the
		// scene name, m_levelInfo stays empty and the preview skips it.
		TextAsset textInfoFile = (TextAsset)Resources.Load("LevelInfo_Desktop/" + Application.loadedLevelName, typeof(TextAsset));
		if(textInfoFile != null) {
			m_levelInfo = textInfoFile.text;
		}
		if(Screen.height > 600) {
			thisMetalGUISkinFrontEnd.button.fixedHeight = 50.0f;
	    	thisMetalGUISkinFrontEnd.button.fixedWidth = 300.0f;
			thisMetalGUISkinFrontEnd.textField.fixedHeight = 50.0f;
			
			Font font = (Font)Resources.Load("mainFont", typeof(Font));
			thisMetalGUISkinFrontEnd.button.font = font;
			thisMetalGUISkinFrontEnd.box.font = font;
			thisMetalGUISkinFrontEnd.label.font = font;
			thisMetalGUISkinFrontEnd.textField.font = font;
			GUIText[] texts = (GUIText[])FindSceneObjectsOfType(typeof(GUIText));
			foreach(GUIText text in texts) {
				text.font = font;
			}
		} else {
			thisMetalGUISkinFrontEnd.button.fixedHeight = 25.0f;
			thisMetalGUISkinFrontEnd.textField.fixedHeight = 25.0f;
	    	thisMetalGUISkinFrontEnd.button.fixedWidth = 150.0f;
	    	
			Font font = (Font)Resources.Load("mainFontSmall", typeof(Font));
			thisMetalGUISkinFrontEnd.button.font = font;
			thisMetalGUISkinFrontEnd.box.font = font;
			thisMetalGUISkinFrontEnd.label.font = font;
			thisMetalGUISkinFrontEnd.textField.font = font;
					
			GUIText[] texts = (GUIText[])FindSceneObjectsOfType(typeof(GUIText));
			foreach(GUIText text in texts) {
				text.font = font;
			}
		}

        // On ordinary levels the scene name becomes the level number, so scene "7" gives
        // levelNumber 7. A non-numeric name makes int.Parse throw.
        if (m_editorObject == null)
        {
            levelNumber = int.Parse(Application.loadedLevelName);
        }

        EditorManager.Startup();
        // Restores saved progress before Startup uses it to decide whether this level is locked.
        if (PlayerPrefs.HasKey("PlayerHasCompletedLevelNumber"))
        {
            GameManager.playerHasCompletedLevelNumber = PlayerPrefs.GetInt("PlayerHasCompletedLevelNumber");
        }
        m_machineParent = GameObject.Find("Machines");
        m_platformParent = GameObject.Find("Platforms");
        // Each child of "Machines" must carry a Machine. OnStartup runs once here, and
        // UpdateFromGame then runs every frame from Update.
        foreach (Transform child in m_machineParent.transform)
        {
            Machine machine = child.GetComponent<Machine>();
            machine.OnStartup();
        }
        BallInput ballInput = GetComponent<BallInput>();
		ballInput.camera = this.MainCameraPerspective.GetComponent<Camera>();
        // In editor mode Startup is not called here.
        if (!levelEditor)
        {
            Startup();
        }

        // Expects at least one WorldFlagTexturizer in the scene, since element 0 is read directly.
        UnityEngine.Object [] texturizers = FindObjectsOfType(typeof(WorldFlagTexturizer));
        WorldFlagTexturizer texColor = texturizers[0] as WorldFlagTexturizer;

        // The stored country index, or 0 on first run (0 is also saved then), is sent to every
        // texturizer through SetTextureDelayed.
        int randomIndex = 0;
        if(PlayerPrefs.HasKey("CountryIndex")) {
            randomIndex = PlayerPrefs.GetInt("CountryIndex");
        } else {
            randomIndex = 0;
            PlayerPrefs.SetInt("CountryIndex", randomIndex);
        }

        for(int i = 0; i < texturizers.Length; i++) {
            WorldFlagTexturizer curTexOld = texturizers[i] as WorldFlagTexturizer;

            curTexOld.SetTextureDelayed(randomIndex);
        }
	}

	private Texture O;
	private Texture U;
	private Texture Y;
	private Texture A;
	private Texture R1;
    private Texture DPADL;
    private Texture DPADR;
    private Texture DPADU;
    private Texture DPADD;
	private Texture DPADH;
	private Texture DPAD;
    private Texture LS;
    private string m_levelInfo = string.Empty;

    /// <summary>
    /// Menu navigation is throttled against Time.realtimeSinceStartup, which keeps running while
    /// timeScale is 0 during the pause.
    /// </summary>
    private float m_selectInterval = 0.25f;
    /// <summary>
    /// Ranges from 0 to 2 and wraps at both ends. It matches the control names "0", "1" and "2"
    /// that OnGUI gives to Main Menu, Try Again, and Resume or Next Level.
    /// </summary>
    private int m_selectedControlIndex = 0;
    private float m_lastTimeSelected = 0.0f;

    private Texture2D pauseIcon;

    private GameObject circleConfetti = null;
    private GameObject starConfetti = null;
    private GameObject diamondConfetti = null;
    private UnityEngine.Object [] fireworks = null;
    private GameObject fireworksAudio = null;
    private GameObject[] playerImposter;
    public static GameObject winningImposter;

    private GUIContent selectionOptions = null;
    private GUIContent activate = null;
    private GUIContent jump = null;
    private GUIContent brake = null;
    private GUIContent rotor = null;
    private GUIContent move = null;
    private GUIContent reset = null;
    private GUIContent options = null;
    private GUIContent selectLevel = null;
    private GUIContent playLevel= null;
    private GUIContent selectFields = null;
    private GUIContent back = null;
	
	/// <summary>
	/// Completion flags for the DoIAP stages, set by the SDK callbacks above.
	/// </summary>
	private bool gotUUID = false;
	private bool gotReceiptList = false;
	private bool gotProductList = false;
    private bool IAPFailed = false;

    /// <summary>
    /// Leaderboard ticker state: the entry now scrolling, its horizontal offset, its bob angle, and
    /// whether the intro line comes first.
    /// </summary>
    private int lastScoreIndex = 0;
    private float lastTimeScoreShown = 0.0f;
    private float angle = 0.0f;
    private bool showIntroductionFirst = true;
    /// <summary>
    /// Starting at the screen width means each ticker line enters from the right edge.
    /// </summary>
    private float scoreOffsetX = Screen.width;

    private float virtualX = 0.0f;
    private bool virtualA = false;
    private bool virtualESC = false;

    /// <summary>
    /// Set once per assessment when AWESOME is reached and cleared by ResetLevel. While set, Update
    /// fades the background and turns the camera.
    /// </summary>
    private bool startFireworks = false;
    private Color startBackgroundColor;

    /// <summary>
    /// Updates the game hierarchy.
    /// </summary>
	void Update() {
        // The Lerp factor is Time.time * 0.01, which Lerp clamps to 1. It depends on seconds since
        // the game started; at 50 seconds the colour is halfway to black. The camera turns 1
        // degree per frame toward a pitch of -90.
        AudioManager.Update();
		if(startFireworks)
		{
			Camera.main.backgroundColor = Color.Lerp(startBackgroundColor, Color.black, Time.time*0.01f);
			Camera.main.transform.rotation = Quaternion.RotateTowards(Camera.main.transform.rotation, Quaternion.Euler(-90, 0f, 0f), 1);
		}
		// The hi-score index is the scene number minus one, so scene "3" reads highscores[2]. A
		// zero entry leaves the current text in place.
		if(m_editorObject == null && GameManager.highscores != null && GameManager.highscores[int.Parse(Application.loadedLevelName) - 1] > 0) {
			m_hiScore = GameManager.highscores[int.Parse(Application.loadedLevelName) - 1].ToString();
		}
		if(m_needToTrySwapAgain) {
			m_needToTrySwapAgain = !AudioManager.SwapMusic(levelMusic);
		}
		switch (currentState)
		{
			case LevelState.LevelState_Pausing:
				// Time.deltaTime is scaled, so with timeScale 0 this adds nothing, and Time.time
				// is stopped as well.
				m_levelStartTime += Time.deltaTime;
                if (Input.GetKeyDown(KeyCode.Escape)) {
					Time.timeScale = 1;
                    currentState = LevelState.LevelState_Playing;
                }
		        // Left from 0 wraps to 2, right from 2 wraps to 0. Pressing a key early has no
		        // effect until 0.25 real seconds have passed since the last move.
		        if(m_lastTimeSelected + m_selectInterval < Time.realtimeSinceStartup) {
			        if(Input.GetKeyDown(KeyCode.LeftArrow) || OuyaInputManager.GetButtonDown("DPL", OuyaSDK.OuyaPlayer.player1) || GameManager.OuyaLeftStickLeft()) {
                        m_selectedControlIndex--;
                        if(m_selectedControlIndex < 0) {
                            m_selectedControlIndex = 2;
                        }
				        m_lastTimeSelected = Time.realtimeSinceStartup;
			        }
			        if(Input.GetKeyDown(KeyCode.RightArrow) || OuyaInputManager.GetButtonDown("DPR", OuyaSDK.OuyaPlayer.player1) || GameManager.OuyaLeftStickRight()) {
                        m_selectedControlIndex++;
                        if(m_selectedControlIndex > 2) {
                            m_selectedControlIndex = 0;
                        }
				        m_lastTimeSelected = Time.realtimeSinceStartup;
			        }
		        }
		        break;
			case LevelState.LevelState_Preview:
                // Leaving the preview returns immediately, which skips the HUD and machine refresh
                // at the end of Update for this frame.
                if (Input.GetKeyDown(KeyCode.Escape) || OuyaInputManager.GetButtonDown("A", OuyaSDK.OuyaPlayer.player1) || virtualESC) {
	                if (levelEditor)
	                {
		                m_editorObject.CancelPlayMode();
	                }
	                else
	                {
                        GameManager.cameFromGame = true;
		                Application.LoadLevel("Frontend");
	                }
					virtualESC = false;
	                return;
                }
                // Restarting is set first. The editor and spawner reset in place; ordinary levels
                // reload the scene, and Startup in the new load reads Restarting and goes straight
                // to play. initKeyStates clears the button states so this press is not read again.
                if (Input.GetKeyDown(KeyCode.Return) || OuyaInputManager.GetButtonDown("O", OuyaSDK.OuyaPlayer.player1) || virtualA)
                {
					OuyaInputManager.initKeyStates();
                    currentState = LevelState.LevelState_Restarting;
	                if (levelEditor)
	                {
	                    ResetLevel(false);
	                    SwitchToPlaying();
	                }
                    else if (levelSpawner) {
	                    ResetLevel(false);
	                    SwitchToPlaying();
                    }
	                else
	                {
		                Application.LoadLevel(Application.loadedLevelName);
	                }
					virtualA = false;
	                return;
                }
                break;
			case LevelState.LevelState_Playing:
		        Vector3 curPos = transform.position;
                // With the default levelBallOutHeight of -5, the ball is out once its y drops
                // below -6.
                if (curPos.y < (levelBallOutHeight-1f) && currentState != LevelState.LevelState_Finished
					&& currentState != LevelState.LevelState_ScoreSummary && currentState != LevelState.LevelState_ScoreSummaryCountPickups &&
					currentState != LevelState.LevelState_ScoreSummaryBonus && currentState != LevelState.LevelState_ScoreSummaryAssessment)
				{
					BallOut();
				}
				// Pausing sets timeScale 0 and preselects index 2, which is Resume.
				if(Input.GetKeyDown(KeyCode.Escape) || OuyaInputManager.GetButtonDown("A", OuyaSDK.OuyaPlayer.player1)) {
					currentState = LevelState.LevelState_Pausing;
                    m_selectedControlIndex = 2;
					Time.timeScale = 0;
					return;
				}
				if (Input.GetKeyDown(KeyCode.H)) {
					HelpText.gameObject.active = !HelpText.gameObject.active;
					HelpTextShadow.gameObject.active = !HelpTextShadow.gameObject.active;
					return;
				}
		        // On a locked level, restarting and the timer are both skipped, so currentSeconds
		        // keeps its earlier value.
		        if (GameManager.playerHasCompletedLevelNumber < this.levelNumber - 1)
		        {
		         }
		         else
		         {
			        if (Input.GetKeyDown(KeyCode.Backspace) || OuyaInputManager.GetButtonDown("Y", OuyaSDK.OuyaPlayer.player1))
			        {
				        if (levelEditor)
				        {
					        ResetLevel(true);
					        SwitchToPlaying();
				        }
				        else
				        {
					        ResetLevel(true);
					        SwitchToPlaying();
				        }
			        }
			        // Whole seconds only: 12.7 seconds of play shows as 12.
			        currentSeconds = Mathf.FloorToInt(Time.time - m_levelStartTime);
		        }
				break;
			case LevelState.LevelState_Finished:
				// Runs once, after the wait: it hides the HUD, records progress, and moves on to
				// ScoreSummary.
				if (m_timeLevelFinished + waitTimeAfterFinish < Time.time)
				{
					LevelText.enabled = false;
					ParText.enabled = false;
					HiScoreText.enabled = false;
					LevelTextShadow.enabled = false;
					ParTextShadow.enabled = false;
					HiScoreTextShadow.enabled = false;
					ScoreString.enabled = false;
					ScoreStringShadow.enabled = false;
					TimeText.enabled = false;
					TimeTextShadow.enabled = false;
                    // Progress only goes up. Finishing level 4 with 3 completed stores 4, while
                    // replaying level 2 leaves 4 alone.
                    if (m_editorObject == null)
                    {
                        int current = int.Parse(Application.loadedLevelName);
                        if (GameManager.playerHasCompletedLevelNumber < current)
                        {
                            GameManager.playerHasCompletedLevelNumber = current;
                            PlayerPrefs.SetInt("PlayerHasCompletedLevelNumber", current);
                        }
                    }
					LevelFinishedText.gameObject.active = false;
					LevelFinishedTextShadow.gameObject.active = false;
                    // Placeholder text showing zeros until the counters are filled in by the next
                    // state.
                    ScoreSummary = "SCORE\nPickups - " + 0 + "\n" + "Time Bonus - " + 0 + " ( " + 0 + " seconds x 100 )\n" + "\n" + "Total Score - " + "0" + "\n" + "  ";
					currentState = LevelState.LevelState_ScoreSummary;
					if(Screen.height > 600) {
						thisMetalGUISkinFrontEnd.button.fixedHeight = 50.0f;
				    	thisMetalGUISkinFrontEnd.button.fixedWidth = 300.0f;
						thisMetalGUISkinFrontEnd.textField.fixedHeight = 50.0f;
						
						Font font = (Font)Resources.Load("mainFont", typeof(Font));
						thisMetalGUISkinFrontEnd.button.font = font;
						thisMetalGUISkinFrontEnd.box.font = font;
						thisMetalGUISkinFrontEnd.label.font = font;
						thisMetalGUISkinFrontEnd.textField.font = font;
						GUIText[] texts = (GUIText[])FindSceneObjectsOfType(typeof(GUIText));
						foreach(GUIText text in texts) {
							text.font = font;
						}
					} else {
						thisMetalGUISkinFrontEnd.button.fixedHeight = 25.0f;
						thisMetalGUISkinFrontEnd.textField.fixedHeight = 25.0f;
				    	thisMetalGUISkinFrontEnd.button.fixedWidth = 150.0f;
				    	
						Font font = (Font)Resources.Load("mainFontSmall", typeof(Font));
						thisMetalGUISkinFrontEnd.button.font = font;
						thisMetalGUISkinFrontEnd.box.font = font;
						thisMetalGUISkinFrontEnd.label.font = font;
						thisMetalGUISkinFrontEnd.textField.font = font;
								
						GUIText[] texts = (GUIText[])FindSceneObjectsOfType(typeof(GUIText));
						foreach(GUIText text in texts) {
							text.font = font;
						}
					}
					return;
				}
				break;
			case LevelState.LevelState_ScoreSummary:
				if(m_timescoreSummaryStarted+waitTimeAfterFinish < Time.time) {
	                currentState = LevelState.LevelState_ScoreSummaryCountPickups;
					m_pickupCountdown = score;
					// At or under par, the bonus seconds are par + 1 - time. Par 60 at 45 seconds
					// gives 16 seconds and a 1600 bonus; exactly 60 gives 1 second. Over par, both
					// counters keep their current values, which are 0 on a fresh scene load.
					if(currentSeconds <= levelParTime) {
						m_secondsUnderPar = (levelParTime + 1) - currentSeconds;
						m_bonusCountdown = m_secondsUnderPar*100;
					}
                    ScoreSummary = "SCORE\nPickups - " + m_pickupCountdown.ToString() + "\n" + "Time Bonus - " + m_bonusCountdown + " ( " + m_secondsUnderPar + " seconds x 100 )\n" + "\n" + "Total Score - " + "0" + "\n" + "  ";
					m_timescoreSummaryStarted = Time.time;
					return;
				}
				break;
			case LevelState.LevelState_ScoreSummaryCountPickups:
				if(m_pickupCountdown > 0) {
					// The step aims to finish in about a third of a second. At 60 fps the
					// throttler is 60 / 3 = 20, so a score of 850 drops by 42 per frame and takes
					// 21 frames.
					int framerateThrottler = (int)(1.0f / Time.deltaTime) / 3;
					int pickupStep = Mathf.Max(1, score / framerateThrottler);
					m_pickupCountdown -= pickupStep;
					m_totalScore += pickupStep;
					ScoreSummary = "SCORE\nPickups - " + m_pickupCountdown.ToString() + "\n" + "Time Bonus - " + m_bonusCountdown + " ( " + m_secondsUnderPar + " seconds x 100 )\n" + "\n" + "Total Score - " + m_totalScore + "\n" + "  ";
				} else {	
					m_pickupCountdown = 0;
                    ScoreSummary = "SCORE\nPickups - " + m_pickupCountdown.ToString() + "\n" + "Time Bonus - " + m_bonusCountdown + " ( " + m_secondsUnderPar + " seconds x 100 )\n" + "\n" + "Total Score - " + m_totalScore + "\n" + "  ";
					// The last step can overshoot (42 × 21 = 882 for a score of 850). Setting the
					// total back to score makes it exact before the bonus is added.
					m_totalScore = score;
					// The bonus stage starts once waitTimeAfterFinish has passed since the pickup
					// count began.
					if (m_timescoreSummaryStarted + waitTimeAfterFinish < Time.time)
					{
		                currentState = LevelState.LevelState_ScoreSummaryBonus;
						m_timescoreSummaryStarted = Time.time;
					}
				}
				break;
			case LevelState.LevelState_ScoreSummaryBonus:
				if(m_bonusCountdown > 0) {
					// Uses the same per-frame scheme as the pickup count, applied to the bonus of
					// secondsUnderPar × 100.
					int framerateThrottler = (int)(1.0f / Time.deltaTime) / 3;
					int bonusStep = Mathf.Max(1, (m_secondsUnderPar*100) / framerateThrottler);
					m_bonusCountdown -= bonusStep;
					m_totalScore += bonusStep;
                    ScoreSummary = "SCORE\nPickups - " + m_pickupCountdown.ToString() + "\n" + "Time Bonus - " + m_bonusCountdown + " ( " + m_secondsUnderPar + " seconds x 100 )\n" + "\n" + "Total Score - " + m_totalScore + "\n" + "  ";
				} else {
					m_bonusCountdown = 0;
                    ScoreSummary = "SCORE\nPickups - " + m_pickupCountdown.ToString() + "\n" + "Time Bonus - " + m_bonusCountdown + " ( " + m_secondsUnderPar + " seconds x 100 )\n" + "\n" + "Total Score - " + m_totalScore + "\n" + "  ";
					// Fixes the total at exactly score + bonus; for example 850 + 1600 = 2450.
					m_totalScore = score + m_secondsUnderPar*100;
					if (m_timescoreSummaryStarted + waitTimeAfterFinish < Time.time)
					{
						if(m_secondsUnderPar > 0) {
							// The under-par flag is saved per scene name, for example
							// "GotLevelUnderPar7".
							PlayerPrefs.SetInt("GotLevelUnderPar"+Application.loadedLevelName, 1);
						}
		                currentState = LevelState.LevelState_ScoreSummaryAssessment;
                        m_selectedControlIndex = 2;
		                m_timescoreSummaryStarted = Time.time;
	                }
				}
				break;
				case LevelState.LevelState_ScoreSummaryAssessment:

				    // assessment menu navigation
				    if(Input.GetKeyDown(KeyCode.Escape)) {
					    Time.timeScale = 1;
				        currentState = LevelState.LevelState_Playing;
				    }
		            // Same wrapping navigation as the pause menu, with index 2 preselected on
		            // entry.
		            if(m_lastTimeSelected + m_selectInterval < Time.realtimeSinceStartup) {
			            if(Input.GetKeyDown(KeyCode.LeftArrow) || OuyaInputManager.GetButtonDown("DPL", OuyaSDK.OuyaPlayer.player1) || GameManager.OuyaLeftStickLeft()) {
                            m_selectedControlIndex--;
                            if(m_selectedControlIndex < 0) {
                                m_selectedControlIndex = 2;
                            }
				            m_lastTimeSelected = Time.realtimeSinceStartup;
			            }
			            if(Input.GetKeyDown(KeyCode.RightArrow) || OuyaInputManager.GetButtonDown("DPR", OuyaSDK.OuyaPlayer.player1) || GameManager.OuyaLeftStickRight()) {
                            m_selectedControlIndex++;
                            if(m_selectedControlIndex > 2) {
                                m_selectedControlIndex = 0;
                            }
				            m_lastTimeSelected = Time.realtimeSinceStartup;
			            }
		            }

					string additionalText = string.Empty;
					// The AWESOME flag is written every frame while the total qualifies. The
					// fireworks prefab, its audio and the starting background colour are set up
					// only once, guarded by startFireworks.
					if(m_totalScore >= AssessmentAwesome) {
						additionalText = "AWESOME!";
                        PlayerPrefs.SetInt("GotLevelAwesome" + Application.loadedLevelName, 1);
	                    if (!startFireworks) {
		                    startFireworks = true;
		                    startBackgroundColor = Camera.main.backgroundColor;
		                    GameObject fires = (GameObject)Instantiate(fireworks[UnityEngine.Random.Range(0, fireworks.Length)]);
		                    fires.transform.position = Camera.main.transform.position;
		                    GameObject firesAud = (GameObject)Instantiate(fireworksAudio);
	                    }
					}
					else {
						additionalText = "WELL DONE!";
					}
					ScoreSummary = "SCORE\nPickups - " + m_pickupCountdown.ToString() + "\n" + "Time Bonus - " + m_bonusCountdown + " ( " + m_secondsUnderPar + " seconds x 100 )\n" + "\n" + "Total Score - " + m_totalScore + "\n" + " " + additionalText;
					break;
			case LevelState.LevelState_BallOut:
				// On ordinary levels the scene reloads with currentState still BallOut. Because
				// that is not Restarting, Startup opens the fresh load in preview.
				if (m_timeLevelFinished + waitTimeAfterFinish < Time.time)
				{
                    if (levelEditor)
                    {
                        ResetLevel(true);
                        SwitchToPlaying();
                    }
                    else if (levelSpawner) {
                        ResetLevel(true);
                        SwitchToPlaying();
                    }
                    else
		            {
				        BallOutText.gameObject.active = false;
				        BallOutTextShadow.gameObject.active = false;
				        FlurryAndroid.logEvent(string.Format("Loading level {0}", Application.loadedLevelName));
				        Application.LoadLevel(Application.loadedLevelName);
		            }
					return;
				}
				break;
		}
		
		// This HUD refresh runs on every frame that no case above returned from early.
		currentSecondsGlobal = currentSeconds;
		TimeText.text = "Time\n" + currentSeconds;
		TimeTextShadow.text = "Time\n" + currentSeconds;
		ParText.text = "Par Time\n" + levelParTime;
		ParTextShadow.text = "Par Time\n" + levelParTime;
		ScoreString.text = "Score\n" + score.ToString();
		ScoreStringShadow.text = "Score\n" + score.ToString();
		HiScoreText.text = "Hi-Score\n" + m_hiScore.ToString();
		HiScoreTextShadow.text = "Hi-Score\n" + m_hiScore.ToString();
		// Each child of "Machines" must have a Machine component; all are advanced after the state
		// handling each frame.
		foreach (Transform child in m_machineParent.transform)
		{
			Machine machine = child.GetComponent<Machine>();
			machine.UpdateFromGame();
		}
	}

    /// <summary>
    /// Each child of "Platforms" is expected to have a MovingPlatform on itself or a descendant.
    /// All are stepped at the physics rate, not the frame rate.
    /// </summary>
    private void FixedUpdate() {
        foreach (Transform child in m_platformParent.transform)
        {
            MovingPlatform platform = child.GetComponentInChildren<MovingPlatform>();
            platform.FixedUpdateInternal();
        }
    }
    
	/// <summary>
	/// Two passes per GUI event. The first draws the preview title, level info and leaderboard
	/// ticker; the second draws menus, the summary box and the control legends.
	/// </summary>
	void OnGUI()
	{
		GUI.skin = thisMetalGUISkinFrontEnd;
		switch (currentState) {
			case LevelState.LevelState_Preview:
				GUI.color = Color.black;
				// Drop shadow: the same label is drawn in black offset by 2 pixels, then in white
				// on top.
				GUI.Label(new Rect(2, 41, Screen.width + 2, Screen.height * 0.1f + 2), "Level " + Application.loadedLevelName);
				GUI.color = Color.white;
				GUI.Label(new Rect(0, 40, Screen.width, Screen.height * 0.1f), "Level " + Application.loadedLevelName);
				if(m_levelInfo.Length > 0) {
					GUI.color = Color.black;
					GUI.Label(new Rect(Screen.width*0.1f + 2, Screen.height-Screen.height*0.3f + 2, Screen.width-Screen.width*0.1f*2 + 2, Screen.height*0.2f + 2), m_levelInfo);
					GUI.color = Color.white;
					GUI.Label(new Rect(Screen.width*0.1f, Screen.height-Screen.height*0.3f, Screen.width-Screen.width*0.1f*2, Screen.height*0.2f), m_levelInfo);
				}
				// The ticker runs only on ordinary levels that have leaderboard entries for this
				// level.
				if(m_editorObject == null && GameManager.scoreEntries != null && GameManager.scoreEntries[int.Parse(Application.loadedLevelName)-1].Count > 0) {
					// The angle advances 100 degrees per second, so the text bobs by up to 12.5%
					// of the screen height. It moves left at one eighth of the screen width per
					// second, so crossing from +width to -width takes 16 seconds.
					angle = angle + 100 * DEG_TO_RAD * Time.deltaTime;
					float y = Mathf.Sin(angle) * (Screen.height * 0.125f);
					scoreOffsetX = scoreOffsetX - Screen.width*0.125f * Time.deltaTime;
					if(showIntroductionFirst)
					{
						// Draw a simple drop shadow.
						GUI.color = Color.black;
						GUI.Label(new Rect(1+scoreOffsetX, 1+y, Screen.width + 1, Screen.height + 1), " Top 100 Marble Masters...");
						
						// Draw the actual text.
						GUI.color = Color.white;
						GUI.Label(new Rect(0+scoreOffsetX, 0+y, Screen.width, Screen.height), " Top 100 Marble Masters...");
						// Once the intro line has fully left the screen, the entries take over
						// from the right edge.
						if(scoreOffsetX < -Screen.width) {
							showIntroductionFirst = false;
							scoreOffsetX = Screen.width;
						}
					} else {
						if(lastScoreIndex < GameManager.scoreEntries[int.Parse(Application.loadedLevelName)-1].Count) {
							// Draw a simple drop shadow.
							GUI.color = Color.black;
							GUI.Label(new Rect(1+scoreOffsetX, 1+y, Screen.width + 1, Screen.height + 1), (lastScoreIndex+1).ToString()+". "+GameManager.scoreEntries[int.Parse(Application.loadedLevelName)-1][lastScoreIndex].userName+"\n"+GameManager.scoreEntries[int.Parse(Application.loadedLevelName)-1][lastScoreIndex].score);
							
							// Draw the actual text.
							GUI.color = Color.white;
							GUI.Label(new Rect(0+scoreOffsetX, 0+y, Screen.width, Screen.height), (lastScoreIndex+1).ToString()+". "+GameManager.scoreEntries[int.Parse(Application.loadedLevelName)-1][lastScoreIndex].userName+"\n"+GameManager.scoreEntries[int.Parse(Application.loadedLevelName)-1][lastScoreIndex].score);
							if(scoreOffsetX < -Screen.width) {
								lastScoreIndex = lastScoreIndex + 1;
								scoreOffsetX = Screen.width;
							}
						} else {
							// After the last entry, the ticker goes back to the intro line and
							// starts over.
							lastScoreIndex = 0;
							showIntroductionFirst = true;
						}
	                }
				}
				break;
		}
		
		GUI.color = Color.white;
		GUI.skin = thisMetalGUISkinFrontEnd;
		switch(currentState) {
            case LevelState.LevelState_Pausing:
                // Three buttons are named "0", "1" and "2" to match m_selectedControlIndex. Each
                // fires on a mouse click, or on O or Return while its index is selected.
                GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
                GUILayout.BeginVertical();
                GUILayout.FlexibleSpace();
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                GUILayout.Box("Paused", GUILayout.MinWidth(900), GUILayout.MaxWidth(900));
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                GUI.SetNextControlName("0");
                // timeScale is restored before loading because it is global and stays at 0 across
                // scene loads.
                if (GUILayout.Button("Main Menu") || (m_selectedControlIndex == 0 && (OuyaInputManager.GetButtonDown("O", OuyaSDK.OuyaPlayer.player1) || Input.GetKeyDown(KeyCode.Return)))) {
					OuyaInputManager.initKeyStates();
                    GameManager.cameFromGame = true;
					Time.timeScale = 1;
		            Application.LoadLevel("Frontend");
                }
                GUI.SetNextControlName("1");
                // Setting Restarting before the reload makes the new load skip the preview.
                if (GUILayout.Button("Try Again") || (m_selectedControlIndex == 1 && (OuyaInputManager.GetButtonDown("O", OuyaSDK.OuyaPlayer.player1) || Input.GetKeyDown(KeyCode.Return)))) {
					OuyaInputManager.initKeyStates();
					currentState = LevelState.LevelState_Restarting;
                    Time.timeScale = 1;
                    Application.LoadLevel(Application.loadedLevelName);
                }
                GUI.SetNextControlName("2");
				if (GUILayout.Button("Resume") || (m_selectedControlIndex == 2 && (OuyaInputManager.GetButtonDown("O", OuyaSDK.OuyaPlayer.player1) || Input.GetKeyDown(KeyCode.Return)))) {
					OuyaInputManager.initKeyStates();
                    Time.timeScale = 1;
                    currentState = LevelState.LevelState_Playing;
                }
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.FlexibleSpace();
                GUILayout.EndVertical();
                GUILayout.EndArea();

                GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height * 0.95f));
                GUILayout.BeginVertical();
                GUILayout.FlexibleSpace();
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
	            GUILayout.Label(selectionOptions);
                GUILayout.Label(activate);
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.EndVertical();
                GUILayout.EndArea();

                // Gives keyboard focus to the selected button so it shows as highlighted.
                GUI.FocusControl(m_selectedControlIndex.ToString());
	            break;
			// All four summary states share the score box. The buttons become active only in
			// Assessment; before that they are drawn disabled.
			case LevelState.LevelState_ScoreSummary:
			case LevelState.LevelState_ScoreSummaryCountPickups:
			case LevelState.LevelState_ScoreSummaryBonus:
			case LevelState.LevelState_ScoreSummaryAssessment:
				GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
	            GUILayout.BeginVertical();
	            GUILayout.FlexibleSpace();
	            GUILayout.BeginHorizontal();
	            GUILayout.FlexibleSpace();
	            GUILayout.Box(ScoreSummary, GUILayout.MinWidth(900), GUILayout.MaxWidth(900));
	            GUILayout.FlexibleSpace();
	            GUILayout.EndHorizontal();
	            if (currentState == LevelState.LevelState_ScoreSummaryAssessment)
	            {
	                GUILayout.BeginHorizontal();
	                GUILayout.FlexibleSpace();
	                GUI.SetNextControlName("0");
					// Online, the total is posted before each exit: Main Menu, Try Again or Next
					// Level.
					if (GUILayout.Button("Main Menu") || (m_selectedControlIndex == 0 && (OuyaInputManager.GetButtonDown("O", OuyaSDK.OuyaPlayer.player1) || Input.GetKeyDown(KeyCode.Return)))) {
						OuyaInputManager.initKeyStates();
						GameManager.cameFromGame = true;
						if (GameManager.mwOnline) {
							GameManager.PostScore(m_totalScore);
						}
			            Application.LoadLevel("Frontend");
			        }
	                GUI.SetNextControlName("1");
					if (GUILayout.Button("Try Again") || (m_selectedControlIndex == 1 && (OuyaInputManager.GetButtonDown("O", OuyaSDK.OuyaPlayer.player1) || Input.GetKeyDown(KeyCode.Return)))) {
						OuyaInputManager.initKeyStates();
						currentState = LevelState.LevelState_Restarting;
						if (GameManager.mwOnline) {
							GameManager.PostScore(m_totalScore);
						}
			            Application.LoadLevel(Application.loadedLevelName);
			        }
	                // In the editor, cur is set to NUMBER_OF_LEVELS, so Next Level is never
	                // offered there.
	                int cur = m_editorObject == null ? int.Parse(Application.loadedLevelName) : GameManager.NUMBER_OF_LEVELS;
	                // Levels up to 9 lead on for free. Level 9 offers level 10, but level 10
	                // offers Next Level only with premium, and otherwise shows "Buy All Levels" in
	                // the same slot. Levels past 10 without premium get a disabled button.
	                if (cur < GameManager.NUMBER_OF_LEVELS && (cur <= 9 || HasPurchasedPremiumLevels()))
	                {
		                GUI.SetNextControlName("2");
						if (GUILayout.Button("Next Level") || (m_selectedControlIndex == 2 && (OuyaInputManager.GetButtonDown("O", OuyaSDK.OuyaPlayer.player1) || Input.GetKeyDown(KeyCode.Return)))) {
                           	FlurryAndroid.logEvent(string.Format("Player going to next level on Level {0}", levelNumber));
							OuyaInputManager.initKeyStates();
							if (GameManager.mwOnline)
	                        {
	                            GameManager.PostScore(m_totalScore);
	                        }
	                        // The next scene is loaded by its number, matching the numeric scene
	                        // names that Start parses.
	                        GameManager.currentLevel = cur + 1;
	                        Application.LoadLevel((cur + 1).ToString());
	                    }
	                }
	                else if (cur == 10 && !HasPurchasedPremiumLevels())
	                {
		                GUI.SetNextControlName("2");
						if (GUILayout.Button("Buy All Levels") || (m_selectedControlIndex == 2 && (OuyaInputManager.GetButtonDown("O", OuyaSDK.OuyaPlayer.player1) || Input.GetKeyDown(KeyCode.Return)))) {
                            FlurryAndroid.logEvent(string.Format("Player attempting to buy levels on level {0}", levelNumber));
		                    // The purchase result arrives later in OuyaPurchaseOnSuccess, which
		                    // writes the unlock key this check reads.
		                    PurchasePremiumLevelsAndLevelEditor();
							OuyaInputManager.initKeyStates();
	                    }
	                }
	                else
	                {
	                    // A disabled button keeps the row layout the same when no next level is
	                    // available.
	                    GUI.enabled = false;
	                    GUILayout.Button("Next Level");
	                    GUI.enabled = true;
	                }
	                GUILayout.FlexibleSpace();
	                GUILayout.EndHorizontal();
	                GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height * 0.95f));
	                GUILayout.BeginVertical();
	                GUILayout.FlexibleSpace();
	                GUILayout.BeginHorizontal();
	                GUILayout.FlexibleSpace();
		            GUILayout.Label(selectionOptions);
	                GUILayout.Label(activate);
	                GUILayout.FlexibleSpace();
	                GUILayout.EndHorizontal();
	                GUILayout.EndVertical();
	                GUILayout.EndArea();

	                GUI.FocusControl(m_selectedControlIndex.ToString());
	            }
	            else
	            {
	                GUILayout.BeginHorizontal();
	                GUILayout.FlexibleSpace();
	                GUI.enabled = false;
	                GUILayout.Button("Main Menu");
	                GUILayout.Button("Try Again");
	                GUILayout.Button("Next Level");
	                GUI.enabled = true;
	                GUILayout.FlexibleSpace();
	                GUILayout.EndHorizontal();
	            }
	            GUILayout.FlexibleSpace();
	            GUILayout.EndVertical();
	            GUILayout.EndArea();
				break;
		case LevelState.LevelState_Playing:
			// Shows the in-play control legend along the bottom 5% band of the screen.
			GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height * 0.95f));
                    GUILayout.BeginVertical();
                    GUILayout.FlexibleSpace();
                    GUILayout.BeginHorizontal();
                    GUILayout.FlexibleSpace();
						GUILayout.Label(move);
	                    GUILayout.Label(jump);
						GUILayout.Label(brake);
						GUILayout.Label(rotor);
	                    GUILayout.Space(100.0f);
	                    GUILayout.Label(reset);
	                    GUILayout.Label(options);
	                    GUILayout.FlexibleSpace();
	                    GUILayout.EndHorizontal();
	                    GUILayout.EndVertical();
						GUILayout.EndArea();
			break;
			case LevelState.LevelState_Preview:
				// Preview legend: the play and back controls.
				GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height * 0.95f));
                GUILayout.BeginVertical();
                GUILayout.FlexibleSpace();
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                GUILayout.Label(playLevel);
                GUILayout.Label(back);
                
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.EndVertical();
				GUILayout.EndArea();
			break;
		}
        // Drawn after everything else so the alert appears on top; only on ordinary levels.
        if (m_editorObject == null && InGameAlert.instance != null)
        {
            InGameAlert.instance.InternalOnGUI();
        }
	}

	/// <summary>
	/// Checks three sources in order: the PlayerPrefs key (any value), the cached receipts, then
	/// progress of 12 or more completed levels.
	/// </summary>
	private bool HasPurchasedPremiumLevels()
	{
        if (PlayerPrefs.HasKey("MW1_UnlockPremiumLevelsAndEditor")) {
            return true;
        }

		foreach(OuyaSDK.Receipt receipt in m_receipts)
		{
			if(receipt.identifier == "MW1_UnlockPremiumLevelsAndEditor")
			{
				return true;
			}
		}
        if (GameManager.playerHasCompletedLevelNumber >= 12) {
            return true;
        }
        return false;
	}

	/// <summary>
	/// Logs the attempt, then sends the premium identifier as a Purchasable through the cast. The
	/// answer comes back through the purchase listener callbacks.
	/// </summary>
	private void PurchasePremiumLevelsAndLevelEditor()
	{
        FlurryAndroid.logEvent(string.Format("RequestPurchase in game on level {0}", levelNumber));
		OuyaSDK.requestPurchase((OuyaSDK.Purchasable)"MW1_UnlockPremiumLevelsAndEditor");
	}
}
