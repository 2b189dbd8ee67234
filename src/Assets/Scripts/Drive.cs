/*
 * Controls the player car in a level scene and reports the outcome through static fields that Menu
 * reads. Each frame, Update pushes the car forward while input asks for it. It also pins the car
 * to its starting depth and x/y rotation so it moves in a plane, and checks the lose conditions.
 * OnTriggerEnter counts coins and detects the finish. Win, loss and back actions set Menu.state
 * before loading the Menu scene, so that scene opens on the matching screen, where levelTime and
 * levelPoints are shown.
 */
using UnityEngine;

public class Drive : MonoBehaviour {
    /// <summary>
    /// Starting z position and x/y Euler angles, captured in Start and reapplied every Update so
    /// only z rotation and x/y movement survive physics.
    /// </summary>
    private float zPos;
    private float xRot;
    private float yRot;

    /// <summary>
    /// Camera height at start; shake jitter is applied around this value rather than around the
    /// camera's current y.
    /// </summary>
    private float originY;

    private GameObject goSkin;
    public static float speed;
    public static float levelTime;
    public static int levelPoints;
    /// <summary>
    /// level and car are static so Menu can set them before loading a level scene; car picks the
    /// "car" + n prefab.
    /// </summary>
    public static int level = 1;
    public static int car = 1;

    private Texture backTexture;
    private Texture playTexture;
    /// <summary>
    /// Velocity magnitude from the previous frame, used to detect sudden impacts.
    /// </summary>
    private float oldMagnitude;
    public static bool childrenMergeDone;
    private float shakeCooldown;
	
	// Use this for initialization
	void Start () {
	    zPos = transform.position.z;
        xRot = transform.localEulerAngles.x;
        yRot = transform.localEulerAngles.y;
	    // Reset here because these statics would otherwise carry over from the previous run.
	    levelTime = 0;
	    levelPoints = 0;
	    backTexture = (Texture) Resources.Load("back_button");
		playTexture = (Texture) Resources.Load("Play button");
		originY = Camera.main.transform.position.y;

        if (Menu.analytics != null)
        {
            Menu.analytics.Event("Level", "Played", "Level nr. " + level, level);
        }
	}

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("coin"))
        {
            // Each coin adds 15 points, and the coin object is destroyed so it cannot be counted
            // twice.
            levelPoints += 15;
            Instantiate(Resources.Load("coinSound"));
            Destroy(other.gameObject);
        }

        if (other.CompareTag("finish"))
        {
            Menu.state = Menu.STATE_WIN;

            // level6 is only unlocked later by Menu's win screen, so this holds only while level 6
            // is still locked.
            if (level == 5 && PlayerPrefs.GetInt("level6", 0) == 0)
            {
                GiftizBinding.missionComplete();
            }

			if (Menu.analytics != null) {
				Menu.analytics.Event("Level", "Won", "Level nr. "+level, level);
			}

			Application.LoadLevel("Menu");
		}
    }

    private void OnGUI() {
        // Keeps the screen awake during play; set on every GUI pass.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        useGUILayout = false;

        if (GUI.Button(new Rect(Screen.width * 0.05f, Screen.height * 0.05f, Screen.height * 0.15f, Screen.height * 0.15f), backTexture, GUIStyle.none))
        {
            Menu.state = Menu.STATE_LEVEL;
            Application.LoadLevel("Menu");
        }
		GUI.Button (new Rect (Screen.width*0.95f-Screen.height*0.15f, Screen.height*0.8f, Screen.height*0.15f, Screen.height*0.15f), playTexture, GUIStyle.none);
    }

    private bool goForward
    {
        get
        {
            // Any touch on the right half of the screen accelerates; otherwise the right arrow key
            // does.
            foreach (var touch in Input.touches)
            {
                if (touch.position.x > Screen.width/2)
                {
                    return true;
                }
            }
            return Input.GetKey(KeyCode.RightArrow);
        }    
    }

    public void OnApplicationQuit()
    {
		if (Menu.analytics != null)
		{
			Menu.analytics.SessionEnd();
		}
    }

	// Update is called once per frame
	void Update () {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Menu.state = Menu.STATE_LEVEL;
            Application.LoadLevel("Menu");
        }
        // Until the skin exists, CombineChildren is added once and polled each frame. When it
        // reports done, the chosen car prefab is attached as a child, the combined mesh becomes
        // the collider and the car's own renderer is hidden.
        if (!goSkin)
        {
            var children = gameObject.GetComponent<CombineChildren>();
            if (children == null) children = gameObject.AddComponent<CombineChildren>();
            if (children.done)
            {
                goSkin = (GameObject) Instantiate(Resources.Load("car" + car));
                goSkin.transform.parent = transform;
                goSkin.transform.localPosition = new Vector3(0, 0.2f, -1f);
                ((MeshCollider) collider).sharedMesh = GetComponent<MeshFilter>().mesh;
                transform.renderer.enabled = false;
            }
        }

	    if (goForward)
	    {
            // Push only below speed 20 and while upright, meaning the z angle is below 90 or above
            // 270; both terms scale with deltaTime.
            if (rigidbody.velocity.magnitude < 20)
            {
                if (transform.localEulerAngles.z < 90 || transform.localEulerAngles.z > 270)
                {
                    this.rigidbody.angularVelocity += new Vector3(0,0,Time.deltaTime*0.5f);
                    this.rigidbody.AddForce(new Vector3(Time.deltaTime*800, 0,0));
                }
            }
	    }

        transform.position = new Vector3(transform.position.x, transform.position.y, zPos);
        transform.localEulerAngles = new Vector3(xRot, yRot, transform.localEulerAngles.z);

        // Signed speed is negative when moving toward -x, so the engine pitch drops when rolling
        // backwards.
        speed = rigidbody.velocity.magnitude;
        if (rigidbody.velocity.x < 0) speed = -speed;

        // Being upside down (z angle from 90 to 270) and nearly stopped counts as a loss.
        if (!(transform.localEulerAngles.z < 90 || transform.localEulerAngles.z > 270))
        {
            if (Mathf.Abs(speed) < 1)
            {
                Menu.state = Menu.STATE_LOSE;
				if (Menu.analytics != null) {
					Menu.analytics.Event("Level", "Lost", "Level nr. "+level, level);
				}
				Application.LoadLevel("Menu");
            }
        }

        if (rigidbody.velocity.x == 0)
            speed = 0;
        // Pitch rises with speed: speed 15 gives 2, and speed -7.5 gives 0.5.
        audio.pitch = 1 + speed/15;

        levelTime += Time.deltaTime;

        // Falling below y = -12 ends the run as a loss.
        if (transform.position.y < -12)
        {
            Menu.state = Menu.STATE_LOSE;
			if (Menu.analytics != null) {
				Menu.analytics.Event("Level", "Lost", "Level nr. "+level, level);
			}

			Application.LoadLevel("Menu");
        }


        var magnitudeChange = Mathf.Abs(oldMagnitude - rigidbody.velocity.magnitude);
        // A change of more than 8 between two frames, such as a hard landing, starts a half-second
        // camera shake.
        if (magnitudeChange > 8)
        {
            shakeScreen();
        }

	    oldMagnitude = rigidbody.velocity.magnitude;

	    if (shakeCooldown > 0)
	    {
	        shakeCooldown -= Time.deltaTime;
            // Each shake frame offsets x and y by up to ±0.15.
            Camera.main.transform.position = new Vector3(Camera.main.transform.position.x + (Random.value - 0.5f) * 0.3f, originY + (Random.value - 0.5f) * 0.3f, Camera.main.transform.position.z);
	    }
	}

    private void shakeScreen()
    {
        shakeCooldown = 0.5f;
    }
}
