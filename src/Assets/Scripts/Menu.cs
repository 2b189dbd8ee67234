/*
 * Runs the menu scene as a state machine over the static state field: main screen, car choice,
 * level choice, and lose and win result screens, all drawn with immediate-mode GUI in OnGUI. Level
 * scenes set state before loading this scene, so it reopens on the right screen. Start sets up
 * orientation, the analytics client and session, textures, styles, the time text and the
 * unlocked-level table from PlayerPrefs. OnGUI reads and changes that table and the static Drive
 * fields level and car. Update counts down the ad delay and maps Escape to one step back.
 */
using System;
using com.tinylabproductions.google_universal_analytics;
using UnityEngine;
using Object = UnityEngine.Object;

public class Menu : MonoBehaviour {
    private Texture mainMenu;
    private Texture selectCar;
    private Texture selectLevel;
    private Texture backTexture;
    private Texture youLose;
    private Texture youWin;
    private Texture btnTexture;
    private GUIStyle btnStyle;
    private GUIStyle textStyle;

	/// <summary>
	/// PlayerPrefs key under which the analytics client id is kept across runs.
	/// </summary>
	private const string KEY_CLIENT_ID = "google-analytics-client-id";

    public const int STATE_MAIN = 0;
    public const int STATE_CAR = 1;
    public const int STATE_LEVEL = 2;
    public const int STATE_LOSE = 3;
    public const int STATE_WIN = 4;
	
	/// <summary>
	/// Shared across scene loads; Drive null-checks it before sending events.
	/// </summary>
	public static Client analytics;
    /// <summary>
    /// Makes Start send SessionStart once per process, even though Start runs on every menu load.
    /// </summary>
    private static bool sessionStarted = false;
    private static GameObject admobplugin;
    private static GameObject adbuddiz;

    /// <summary>
    /// Returns the stored id, generating and saving a random one on first use so later launches
    /// report the same id.
    /// </summary>
    private static string clientId {
		get {
			var id = PlayerPrefs.GetString (KEY_CLIENT_ID, string.Empty);
			if (id == string.Empty) {
				id = Client.randomClientId;
				PlayerPrefs.SetString (KEY_CLIENT_ID, id);
			}
			return id;
		}
	}

	public void OnApplicationQuit() {
		if (sessionStarted && analytics != null) {
			analytics.SessionEnd();
		}
  	}

	/// <summary>
	/// Ends the analytics session on pause and starts a new one on resume.
	/// </summary>
	public void OnApplicationPause(bool pauseStatus) {
		if (analytics != null) {
			if (pauseStatus) {
				analytics.SessionEnd ();
			}
			else {
				analytics.SessionStart();
			}
		}
	}

	/// <summary>
	/// Indexed by level number; slot 0 is never used, and Start reads slots 1 to 15.
	/// </summary>
	private bool[] levelsUnlocked = new bool[16];
    private string secondsText;
    public static int state;
    /// <summary>
    /// shown and cooldown belong to each scene instance, so every return to the menu waits 0.5 s
    /// before the result-screen ad logic runs once.
    /// </summary>
    private bool shown;
    private float cooldown = 0.5f;

    // Use this for initialization
    void Start () {
        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
        Screen.autorotateToPortrait = false;
        Screen.autorotateToPortraitUpsideDown = false;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

		// Created once; the static client survives later menu loads.
		if (analytics == null) {
			analytics = new Client ("UA-XXXXXXXX-X", clientId, "Fun Kid Racing", "1.0");
		}

		if (!sessionStarted && analytics != null) {
			analytics.SessionStart ();
			sessionStarted = true;
		}

        useGUILayout = false;
        mainMenu = (Texture)Resources.Load("Start window");
        selectCar = (Texture)Resources.Load("Choose car window");
        selectLevel = (Texture)Resources.Load("Choose level window");
        youLose = (Texture)Resources.Load("end_level_failed_window");
        youWin = (Texture)Resources.Load("end_you_win_window");
        btnTexture = (Texture)Resources.Load("SkyTexture");
        backTexture = (Texture)Resources.Load("back_button");
        btnStyle = new GUIStyle();
        btnStyle.alignment = TextAnchor.MiddleCenter;
        btnStyle.fontSize = Mathf.RoundToInt(Screen.height*0.05f);
        btnStyle.fontStyle = FontStyle.Bold;
        textStyle = new GUIStyle();
        var c = new Color(0.5625f, 0.828125f, 0.8984375f);
        textStyle.normal.textColor = textStyle.active.textColor = textStyle.hover.textColor = textStyle.focused.textColor = c;
        textStyle.fontSize = Mathf.RoundToInt(Screen.height * 0.06f);
        // Truncates the level time to one decimal: 12.37 gives FloorToInt(123.7) = 123, shown as
        // 12.3 seconds.
        secondsText = "" + (Mathf.FloorToInt(Drive.levelTime*10.0f)/10.0f) + " seconds";
        textStyle.fontStyle = FontStyle.Bold;

        // Level 1 is always unlocked.
        PlayerPrefs.SetInt("level1",1);
        PlayerPrefs.Save();

        for (int i = 1; i < 16; i++)
        {
            levelsUnlocked[i] = PlayerPrefs.GetInt("level" + i, 0) == 1;
        }

        // Created only when the static reference is null; a destroyed Unity object also compares
        // equal to null.
        if (admobplugin == null)
        {
            admobplugin = (GameObject)Instantiate(Resources.Load("adMob"));
        }

        if (adbuddiz == null)
        {
            adbuddiz = (GameObject) Instantiate(Resources.Load("adBuddiz"));
        }
    }

    /// <summary>
    /// Drive reads car when a level starts and loads the "car" + carNr prefab.
    /// </summary>
    private void doSelectCar(int carNr)
    {
        Drive.car = carNr;
        analytics.Event("Action", "Picked car", "Car nr. " + carNr, carNr);
        state = STATE_LEVEL;
    }

    private void OnGUI()
    {
        switch (state)
        {
            case STATE_MAIN:
                GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), mainMenu);
                // The buttons are invisible areas over the background image: the upper one opens
                // car choice, the lower one quits.
                if (GUI.Button(new Rect(Screen.width / 2 - Screen.width * 0.2f, Screen.height * 0.3f, Screen.width * 0.4f, Screen.height * 0.2f), "", GUIStyle.none))
                {
                    state = STATE_CAR;
                }
                if (GUI.Button(new Rect(Screen.width / 2 - Screen.width * 0.2f, Screen.height * 0.5f, Screen.width * 0.4f, Screen.height * 0.2f), "", GUIStyle.none))
                {
                    Application.Quit();
                }
                break;
            case STATE_CAR:
                GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), selectCar);
                // Four car buttons in a 2×2 grid on either side of the centre line.
                if (GUI.Button(new Rect(Screen.width / 2 - Screen.width * 0.28f, Screen.height * 0.255f, Screen.width * 0.25f, Screen.height * 0.23f), "", GUIStyle.none))
                {
                    doSelectCar(1);
                }
                if (GUI.Button(new Rect(Screen.width / 2 + Screen.width * 0.03f, Screen.height * 0.255f, Screen.width * 0.25f, Screen.height * 0.23f), "", GUIStyle.none))
                {
                    doSelectCar(2);
                }
                if (GUI.Button(new Rect(Screen.width / 2 - Screen.width * 0.28f, Screen.height * 0.555f, Screen.width * 0.25f, Screen.height * 0.23f), "", GUIStyle.none))
                {
                    doSelectCar(3);
                }

                if (GUI.Button(new Rect(Screen.width / 2 + Screen.width * 0.03f, Screen.height * 0.555f, Screen.width * 0.25f, Screen.height * 0.23f), "", GUIStyle.none))
                {
                    doSelectCar(4);
                }

                if (GUI.Button(new Rect(Screen.width * 0.05f, Screen.height * 0.05f, Screen.height * 0.15f, Screen.height * 0.15f), backTexture, GUIStyle.none))
                {
                    state = STATE_MAIN;
                }
                break;
            case STATE_LEVEL:
                GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), selectLevel);
                // Button size and gap scale with the screen; startX centres four buttons and three
                // gaps, since half their width is width*2 + sep*1.5.
                var width = Screen.width*0.18f;
                var height = Screen.height*0.15f;
                var sep = Screen.height*0.05f;
                var startX = Screen.width/2 - sep*1.5f - width*2;
                var rect = new Rect(startX, Screen.height/2 - sep - height, width, height);
                for (var i = 1; i < 4; i++)
                {
                    for (var j = 1; j < 5; j++)
                    {
                        GUI.DrawTexture(rect, btnTexture);
                        // Rows i and columns j map to levels 1 to 12; for example, row 2, column 3
                        // gives level 7.
                        var level = (i-1)*4 + j;
                        // Locked buttons show "Locked" and ignore clicks.
                        if (GUI.Button(rect, (levelsUnlocked[level]) ? level.ToString() : "Locked", btnStyle))
                        {
                            if (levelsUnlocked[level])
                            {
                                Drive.level = level;
                                Application.LoadLevel("Level" + level);
                            }
                        }
                        rect.x += width + sep;
                    }
                    rect.x = startX;
                    rect.y += sep + height;
                }

                if (GUI.Button(new Rect(Screen.width * 0.05f, Screen.height * 0.05f, Screen.height * 0.15f, Screen.height * 0.15f), backTexture, GUIStyle.none))
                {
                    state = STATE_CAR;
                }
                break;
            case STATE_LOSE:
                // count is static and starts at 1, so the first result screen after launch raises
                // it to 2 and calls AdBuddizBinding.showAd, and every second screen after that
                // does too.
                if (!shown && cooldown <= 0)
                {
                    count++;
                    shown = true;
                    if ((count % 2) == 0)
                    {
                        AdBuddizBinding.showAd();
                    }
                }
                GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), youLose);
                if (GUI.Button(new Rect(Screen.width / 2 - Screen.width * 0.25f, Screen.height * 0.6f, Screen.width * 0.5f, Screen.height * 0.2f), "", GUIStyle.none))
                {
					Application.LoadLevel("Level" + Drive.level);
                }
                if (GUI.Button(new Rect(Screen.width*0.05f, Screen.height*0.05f, Screen.height*0.15f, Screen.height*0.15f), backTexture, GUIStyle.none))
                {
                    state = STATE_LEVEL;
                }
                results();
                break;
            case STATE_WIN:
                if (!shown && cooldown <= 0)
                {
                    count++;
                    shown = true;
                    if ((count % 2) == 0)
                    {
                        AdBuddizBinding.showAd();
                    }
                }
                // Unlocks the next level, up to 12, on every GUI pass while this screen shows;
                // PlayerPrefs.Save is called in Start.
                if (Drive.level < 12)
                {
                    unlockLevel(Drive.level + 1);
                }
                GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), youWin);
                results();
                if (GUI.Button(new Rect(Screen.width / 2, Screen.height * 0.6f, Screen.width * 0.4f, Screen.height * 0.2f), "", GUIStyle.none))
                {
                    // After level 12 the next button returns to level choice instead of loading a
                    // level.
                    if (Drive.level == 12)
                    {
                        state = STATE_LEVEL;
                    }
                    else
                    {
                        Drive.level++;
                        Application.LoadLevel("Level" + Drive.level);
                    }
                }
                // Replays the same level.
                if (GUI.Button(new Rect(Screen.width / 2 - Screen.width * 0.4f, Screen.height * 0.6f, Screen.width * 0.4f, Screen.height * 0.2f), "", GUIStyle.none))
                {
                    Application.LoadLevel("Level" + Drive.level);
                }
                if (GUI.Button(new Rect(Screen.width * 0.05f, Screen.height * 0.05f, Screen.height * 0.15f, Screen.height * 0.15f), backTexture, GUIStyle.none))
                {
                    state = STATE_LEVEL;
                }
                break;
        }

        // Drawn after the switch, so it sits in the top-right corner on every screen.
        Rect rectGiftiz = new Rect(
            Screen.width - Screen.height*0.22f,
            Screen.height*0.02f,
            Screen.height*0.2f,
            Screen.height*0.2f
        );
     
        GUI.DrawTexture(rectGiftiz, GetGiftizButtonTexture());
     
        if (GUI.Button(rectGiftiz, "", GUIStyle.none)) {
            GiftizBinding.buttonClicked();
        }
    }

     
    /// <summary>
    /// Maps GiftizBinding's button state to a texture loaded from Resources on each call; Idle
    /// returns null.
    /// </summary>
    public Texture GetGiftizButtonTexture() {
        Texture texture = null;
         
        switch(GiftizBinding.giftizButtonState) {
            case GiftizBinding.GiftizButtonState.Idle:
                texture = null;
                break;
             
            case GiftizBinding.GiftizButtonState.Available:
                texture = (Texture)Resources.Load("giftiz_logo");
                break;
             
            case GiftizBinding.GiftizButtonState.Unlocked:
                texture = (Texture)Resources.Load("giftiz_logo_badge");
                break;
             
            case GiftizBinding.GiftizButtonState.Inactive:
                texture = (Texture)Resources.Load("giftiz_logo_warning");
                break;
        }
         
        return texture;
    }

    /// <summary>
    /// Updates both PlayerPrefs and the in-memory table, so the level grid shows the change at
    /// once.
    /// </summary>
    private void unlockLevel(int level)
    {
        PlayerPrefs.SetInt("level" + level, 1);
        levelsUnlocked[level] = true;
    }

    /// <summary>
    /// Draws the time and points from the last run as outlined text to the right of centre.
    /// </summary>
    void results()
    {
        OGUI.DrawOutline(new Rect(Screen.width / 2 - Screen.width * 0.02f, Screen.height * 0.38f, Screen.width * 0.4f, Screen.height * 0.1f), secondsText, textStyle, new Color(0.1875f, 0.47265625f, 0.55859375f));
        OGUI.DrawOutline(new Rect(Screen.width / 2 - Screen.width * 0.02f, Screen.height * 0.46f, Screen.width * 0.4f, Screen.height * 0.1f), Drive.levelPoints.ToString(), textStyle, new Color(0.1875f, 0.47265625f, 0.55859375f));
    }

    private static int count = 1;

    // Update is called once per frame
	void Update ()
	{
	    if (cooldown > 0)
	    {
	        cooldown -= Time.deltaTime;
	    }
	    // Escape steps back one screen: result screens go to level choice, level choice to car
	    // choice, car choice to main, and main quits.
	    if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (state == STATE_LOSE || state == STATE_WIN)
            {
                state = STATE_LEVEL;
            }
            else if (state == STATE_LEVEL)
            {
                state = STATE_CAR;
            }
            else if (state == STATE_CAR)
            {
                state = STATE_MAIN;
            }
            else
            {
				Application.Quit();
            }
        }
	}
}
