/*
 * Moves a first-person rigidbody player whose "down" can point along any world axis, reading the
 * current orientation from the GravitySwitch on the same object each frame. Update turns axis
 * input into a velocity across the plane of the current floor and keeps the rigidbody's own speed
 * along the gravity axis; FixedUpdate then applies that velocity. A raycast along the player's
 * local down tracks time spent off the ground, which drives the landing sound, fall damage and
 * footstep audio. Entering the end-room trigger shows the completion text, stops the play timer
 * and reloads scene 0 after five seconds.
 */
using UnityEngine;
using System.Collections;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Scales the input vector, which is clamped to length 1, so full input gives 10 units per
    /// second within the floor plane.
    /// </summary>
    private float speed = 10f;
    public float mouseSensitivity = 1f;
    public GameObject endGameText;

    //cursor settings
    public Vector2 hotspot;
    public CursorMode cursorMode;
    public CursorLockMode cursorLock;
    public bool cursorVisible;

    /// <summary>
    /// Held state of W, S, A and D at indices 0 to 3, written by updateControlFlags.
    /// </summary>
    private bool[] controlFlags = new bool[4];

    Vector3 current_Velocity;
    Vector3 playerVelocity = new Vector3();
    Vector3 randVec;

    /// <summary>
    /// The rigidbody's speed along the world axis of the current orientation, set in
    /// determineVelocity. Its sign depends on the axis, so landing damage checks its size in both
    /// directions.
    /// </summary>
    float downwardVelocity;
    Vector3 downwardDirection;

    GameObject startRoom;
    GameObject endRoom;

    Vector2 m_Input;

    /// <summary>
    /// A copy of GravitySwitch.playerOrient, refreshed at the top of every Update.
    /// </summary>
    GatewayMisc.Orient p_Orient;

    enum Surface
    {
        NORMAL,
        METAL
    };

    Vector3 initial_position;

    //mouse look variables
    float rotationY = 0F;
    float timer;
    bool playing;
    bool playerInitialised = false;
    int health;
    bool isGrounded;
    GameObject PathCubeParent;
    Rigidbody playerRigidbody;
    GameObject playerCameraGObj;
    Collider groundCollider;
    AudioSource[] playerSounds;
    AudioSource footSteps;
    AudioSource footStepsMetal;
    AudioSource fallSound;
    Surface floorSurface;
    /// <summary>
    /// Runs while the ground raycast misses, so on landing it holds how long the player was off the
    /// ground.
    /// </summary>
    Stopwatch jumpTimer = new Stopwatch();
    RaycastHit hit = new RaycastHit();
    public bool specifySpawn;
    public Vector3 spawnPosition;

    void Start()
    {
        Debug.Log("WOOOP");
        gameObject.name = "Player";
        playing = true;
        timer = 0;
        health = 100;
        downwardVelocity = 0;

        endRoom = GameObject.Find("EndRoom (0)");
        PathCubeParent = GameObject.Find("PathCubeParent");
        // The spawn position is applied before initial_position is recorded below, so a Shift+R
        // reset returns to it.
        if (specifySpawn)
        {
            transform.position = spawnPosition;
        }
        setEndText();

        // Needs a GravitySwitch on the same object; Update and resetPosition look it up again.
        p_Orient = GetComponent<GravitySwitch>().playerOrient;
        m_Input = new Vector2(0, 0);

        //Style the Cursor
        Cursor.SetCursor(null, hotspot, cursorMode);
        Cursor.lockState = cursorLock;
        Cursor.visible = cursorVisible;

        randVec = new Vector3(10, 10, 10);

        playerRigidbody = gameObject.GetComponent<Rigidbody>();

        playerCameraGObj = gameObject.transform.FindChild("Camera").gameObject;

        // Sources are picked by their order on the object: 0 is the fall sound, 3 and 4 are
        // footsteps on normal and metal floors, and 5 plays at the end room. At least six are
        // needed.
        playerSounds = gameObject.GetComponents<AudioSource>();

        fallSound = playerSounds[0];

        footSteps = playerSounds[3];
        footStepsMetal = playerSounds[4];

        initial_position = transform.position;

        // Also forces the NegY orientation at the start of play.
        resetPosition();
    }

    /// <summary>
    /// Pushes away from the floor only while grounded: the force runs opposite to the orientation's
    /// sign, so NegX pushes along +x and PosY pushes along -y. It uses AddForce's default force
    /// mode, once per key press.
    /// </summary>
    void Jump()
    {
        float jumpStrength = 300f;
        if (isGrounded)
        {
            if (p_Orient == GatewayMisc.Orient.NegX)
            {
                playerRigidbody.AddForce(Vector3.right * jumpStrength);
            }
            else if (p_Orient == GatewayMisc.Orient.PosX)
            {
                playerRigidbody.AddForce(Vector3.left * jumpStrength);
            }
            else if (p_Orient == GatewayMisc.Orient.NegY)
            {
                playerRigidbody.AddForce(Vector3.up * jumpStrength);
            }
            else if (p_Orient == GatewayMisc.Orient.PosY)
            {
                playerRigidbody.AddForce(Vector3.down * jumpStrength);
            }
            else if (p_Orient == GatewayMisc.Orient.NegZ)
            {
                playerRigidbody.AddForce(Vector3.forward * jumpStrength);
            }
            else if (p_Orient == GatewayMisc.Orient.PosZ)
            {
                playerRigidbody.AddForce(Vector3.back * jumpStrength);

            }
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        // Matched by exact object name. Each matching entry starts another countdown.
        if (collider.gameObject.name == "EndRoom (0)")
        {
            endGameText.SetActive(true);
            playing = false;
            playerSounds[5].Play();
            StartCoroutine("EndGameTimer");
        }
    }

    /// <summary>
    /// The local timer hides the field. It counts down 5 seconds of scaled frame time, then loads
    /// scene index 0.
    /// </summary>
    IEnumerator EndGameTimer()
    {
        float timer = 5;

        while (timer > 0)
        {
            timer -= Time.deltaTime;
            yield return null;
        }
        Application.LoadLevel(0);
    }

    void Update()
    {
        if (playing)
        {
            timer += Time.deltaTime;
        }
        if (Input.GetKey(KeyCode.R) && Input.GetKey(KeyCode.LeftShift))
        {
            resetPosition();
        }
        // Refreshed before determineVelocity so the kept gravity-axis component belongs to the
        // current orientation.
        p_Orient = GetComponent<GravitySwitch>().playerOrient;
        updateControlFlags();
        updatePlayerVelocity();
        determineVelocity();

        // Casts 2.5 units along the player's own down, so ground detection follows the player's
        // rotation when gravity switches.
        if (Physics.Raycast(transform.position, transform.TransformDirection(Vector3.down), out hit, 2.5f))
        {
            if (!isGrounded)
            {
                isGrounded = true;
                jumpTimer.Stop();
                // Read before Reset, which would zero it.
                long jumpTime = jumpTimer.ElapsedMilliseconds;
                jumpTimer.Reset();
                // Only falls longer than one second play the fall sound. Damage needs more than 10
                // units per second along the gravity axis. Example: -15.7 is cast to -15 before
                // doubling, so the damage is 30 and health drops from 100 to 70.
                if (jumpTime > 1000)
                {
                    fallSound.Play();

                    if (downwardVelocity > 10 || downwardVelocity < -10)
                    {
                        health = health - Mathf.Abs((int)downwardVelocity * 2);
                    }

                }
            }

        }
        else
        {
            isGrounded = false;

            // Started only once per airborne spell, so the elapsed time covers the whole fall.
            if (!jumpTimer.IsRunning)
            {
                jumpTimer.Start();
            }
        }

        //jump controls
        if (Input.GetKeyDown(KeyCode.Space))
        {
            Jump();
        }

        //restart level
        if (Input.GetKeyDown(KeyCode.I))
        {
            Application.LoadLevel(0);
        }

        //show/hide path
        if (Input.GetKeyDown(KeyCode.P))
        {
            // Toggles the object found at Start; this needs an object named "PathCubeParent" in
            // the scene.
            if (!PathCubeParent.activeSelf)
            {
                PathCubeParent.SetActive(true);
            }
            else
            {
                PathCubeParent.SetActive(false);
            }
        }

        //Play different footsteps depending on the surface
        var hitName = string.Empty;
        // Only the first five characters of the hit object's name are compared. Shorter names, or
        // no hit, count as a normal floor.
        if (hit.transform != null && hit.transform.gameObject.name.Length >= 5)
        {
            hitName = hit.transform.gameObject.name.Substring(0, 5);
        }
        if (hitName == "Shaft")
        {
            floorSurface = Surface.METAL;
        }
        else
        {
            floorSurface = Surface.NORMAL;
        }
        if (isGrounded)
        {
            if (Input.GetButton("Vertical") || Input.GetButton("Horizontal"))
            {
                // A clip starts only when neither clip is playing, so the two footstep loops never
                // overlap.
                if (!footStepsMetal.isPlaying && !footSteps.isPlaying)
                {
                    if (floorSurface == Surface.METAL)
                    {
                        footStepsMetal.Play();
                    }
                    else if (floorSurface == Surface.NORMAL)
                    {
                        footSteps.Play();
                    }
                }
            }
        }
        if (!isGrounded)
        {
            footStepsMetal.Pause();
            footSteps.Pause();
        }
        // When the surface changes, the other surface's clip is stopped.
        if (floorSurface == Surface.METAL)
        {
            footSteps.Stop();
        }
        if (floorSurface == Surface.NORMAL)
        {
            footStepsMetal.Stop();
        }
        // Once the keys are released, the clip stops only after it has played past 0.5 seconds, so
        // a short tap still gives about half a second of footsteps.
        if (floorSurface == Surface.METAL && footStepsMetal.time > 0.5 && !Input.GetButton("Vertical") && !Input.GetButton("Horizontal"))
        {
            footStepsMetal.Stop();
        }
        if (floorSurface == Surface.NORMAL && footSteps.time > 0.5 && !Input.GetButton("Vertical") && !Input.GetButton("Horizontal"))
        {
            footSteps.Stop();
        }

        cursorRotate();
    }

    void FixedUpdate()
    {
        // Replaces the whole velocity every physics step. Gravity and jump speed survive only
        // because determineVelocity copied the gravity-axis component from the rigidbody.
        playerRigidbody.velocity = playerVelocity;
    }

    /// <summary>
    /// Builds the world direction from input on the player's local right and forward axes. It
    /// multiplies the two components inside the floor plane by speed and replaces the gravity-axis
    /// component with the rigidbody's current value. Example with NegY and input (0,1) facing +z:
    /// the result is (0, rb.y, 10). If no branch matches, playerVelocity keeps its last value.
    /// </summary>
    void determineVelocity()
    {
        if (p_Orient == GatewayMisc.Orient.PosX || p_Orient == GatewayMisc.Orient.NegX)
        {
            playerVelocity = m_Input.x * transform.right + m_Input.y * transform.forward;
            playerVelocity.y *= speed;
            playerVelocity.z *= speed;
            playerVelocity.x = playerRigidbody.velocity.x;
            downwardVelocity = playerVelocity.x;
        }
        else if (p_Orient == GatewayMisc.Orient.PosY || p_Orient == GatewayMisc.Orient.NegY)
        {
            playerVelocity = m_Input.x * transform.right + m_Input.y * transform.forward;
            playerVelocity.x *= speed;
            playerVelocity.z *= speed;
            playerVelocity.y = playerRigidbody.velocity.y;
            downwardVelocity = playerVelocity.y;
        }
        else if (p_Orient == GatewayMisc.Orient.PosZ || p_Orient == GatewayMisc.Orient.NegZ)
        {
            playerVelocity = m_Input.x * transform.right + m_Input.y * transform.forward;
            playerVelocity.x *= speed;
            playerVelocity.y *= speed;
            playerVelocity.z = playerRigidbody.velocity.z;
            downwardVelocity = playerVelocity.z;
        }
    }


    /// <summary>
    /// Sets a flag on the frame a key goes down and clears it on the frame it comes up.
    /// </summary>
    void updateControlFlags()
    {
        if (Input.GetKeyDown(KeyCode.W))
        {
            controlFlags[0] = true;
        }
        if (Input.GetKeyDown(KeyCode.S))
        {
            controlFlags[1] = true;
        }
        if (Input.GetKeyDown(KeyCode.A))
        {
            controlFlags[2] = true;
        }
        if (Input.GetKeyDown(KeyCode.D))
        {
            controlFlags[3] = true;
        }
        if (Input.GetKeyUp(KeyCode.W))
        {
            controlFlags[0] = false;
        }
        if (Input.GetKeyUp(KeyCode.S))
        {
            controlFlags[1] = false;
        }
        if (Input.GetKeyUp(KeyCode.A))
        {
            controlFlags[2] = false;
        }
        if (Input.GetKeyUp(KeyCode.D))
        {
            controlFlags[3] = false;
        }
    }

    void updatePlayerVelocity()
    {
        float inputX = Input.GetAxis("Horizontal");
        float inputY = Input.GetAxis("Vertical");

        m_Input = new Vector2(inputX, inputY);
        // Keeps diagonal input from being faster: (1,1) has a squared length of 2 and becomes
        // about (0.707, 0.707).
        if (m_Input.sqrMagnitude > 1)
        {
            m_Input.Normalize();
        }

    }

    /// <summary>
    /// Moves the player back to initial_position and zeroes the planned velocity. A PosY
    /// orientation is first switched to NegX, so the final NegY call always starts from a side
    /// orientation in that case.
    /// </summary>
    void resetPosition()
    {
        transform.position = initial_position;
        playerVelocity = new Vector3(0f, 0f, 0f);

        if (gameObject.GetComponent<GravitySwitch>().playerOrient == GatewayMisc.Orient.PosY)
        {
            gameObject.GetComponent<GravitySwitch>().Reorient(GatewayMisc.Orient.NegX);
        }
        gameObject.GetComponent<GravitySwitch>().Reorient(GatewayMisc.Orient.NegY);
    }

    void updatePlayerIndividualVelocity(int controlFlag, Vector3 direction)
    {
        current_Velocity = playerVelocity;
        // Adds direction times speed only while the flag at that index is held.
        if (controlFlags[controlFlag])
        {
            playerVelocity += direction * speed;
        }
    }

    /// <summary>
    /// Mouse X turns the whole body about its local up axis. Mouse Y pitches only the camera child,
    /// with the pitch added up in rotationY and clamped to ±90 degrees. Moving the mouse up makes
    /// the pitch negative.
    /// </summary>
    void cursorRotate()
    {
        float rotationX = 90;
        gameObject.transform.Rotate(0, (Input.GetAxis("Mouse X") * mouseSensitivity), 0);
        rotationY -= Input.GetAxis("Mouse Y") * mouseSensitivity;
        rotationY = Mathf.Clamp(rotationY, -rotationX, rotationX);

        playerCameraGObj.transform.localRotation = Quaternion.Euler(rotationY, 0, 0);
    }

    //Find endgame text located in the scene
    void setEndText()
    {
        // Sets the completion message and hides it until OnTriggerEnter shows it. If the object is
        // missing, endGameText keeps its inspector value.
        if (GameObject.Find("EndGameText") != null)
        {
            endGameText = GameObject.Find("EndGameText");
            endGameText.GetComponent<UnityEngine.UI.Text>().text = "LEVEL COMPLETE!";
            endGameText.SetActive(false);
        }
        else
        {
            Debug.LogWarning("could not find text object");
        }
    }

    /// <summary>
    /// Draws 10-unit world-axis lines from the player in the scene view.
    /// </summary>
    void drawAxes()
    {
        Debug.DrawLine(transform.position, transform.position + new Vector3(10, 0, 0), Color.red);
        Debug.DrawLine(transform.position, transform.position + new Vector3(0, 10, 0), Color.green);
        Debug.DrawLine(transform.position, transform.position + new Vector3(0, 0, 10), Color.blue);
    }

}
