/*
 * Runs a physics-driven player cube in a forward runner. Each physics step pushes the cube
 * forward, steers it sideways, raises its speed at intervals along z and scrolls the sky texture.
 * The run ends through GameManager.EndGame on a fall, an obstacle or monster hit, or lava or acid
 * without the rocket. Trigger pickups add coins, start timed rocket and magnet coroutines, or arm
 * a missile launcher. Taps in Update only set flags (slowMotion, missleFlag, gateFlag), and the
 * per-frame methods act on them until they are cleared.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class PlayerControls : MonoBehaviour
{
    public Rigidbody playerBody;
    public bool collisionFlag;
    public TextMeshProUGUI moneyUi;
    public bool magnetFlag;
    public GameObject powerUpEffect;
    private GameObject powerUp;
    public GameObject propeller, guns, missle;
    public bool rocketFlag, slowMotion;
    public Renderer skyDome;
    private int money;
    private GameManager gameManager;
    public Animator anim, animGun;
    public Transform missilePoint;
    private int ammoCount;
    private GameObject ammo;
    /// <summary>
    /// Static, so the value is shared by every PlayerControls and is not reset when a scene
    /// reloads. Update sets it when the player taps with ammo left, and fireMissle clears it once
    /// the missile in flight is gone.
    /// </summary>
    public static bool missleFlag = false;
    private Renderer cubeSkin;
    /// <summary>
    /// changeColor drops forwardSpeed to this value 1.5 s before the rocket ends, and rocket then
    /// restores the speed saved at the start.
    /// </summary>
    private float rocketSpeedMin = 700;
    private bool gateFlag;
    private Transform gate;
    public Transform laserPoint;
    public GameObject laserEffect;
    public GameObject learn2;
    public PowerStatus rocketStatus;

    public Mesh cube01, cube02, cube03, cube04;
    public Texture cube01T, cube02T, cube03T, cube04T;
    private Mesh selectedSkin;
    private Texture selectedTex;
    private Color selectedColor;

    public float forwardSpeed = 1000f;
    public float sideSpeed = 1000f;
    private float nextTime2Fire;
    /// <summary>
    /// Grows by 0.01 every running physics step, and the sky offset is this value times the step
    /// length.
    /// </summary>
    private float randSky = 0.22f;

    void Start()
    {
        gameManager = FindObjectOfType<GameManager>();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Only ids 0 to 2 fill the selected fields. Any other id leaves them as they were, which
        // at Start means their default values.
        getSelectedSkin(GameData.instance.cubeSkin);
        applySkin(selectedSkin, selectedTex, selectedColor);
    }

    public void onSkinSelection(int id)
    {
        AudioManager.instance.PlayAudio("button");
        GameData.instance.cubeSkin = id;
        // The choice is stored and saved before it is applied, so the next Start shows the same
        // skin.
        GoogleServices.instance.saveData();
        getSelectedSkin(id);
        applySkin(selectedSkin, selectedTex, selectedColor);
    }

    void getSelectedSkin(int id)
    {
        if(id == 0)
        {
            // Skin 0 has no texture and is coloured by the red tint alone. The textured skins use
            // white so their texture shows unchanged.
            selectedColor = new Color32(255, 0, 0, 255);
            selectedSkin = cube01;
            selectedTex = null;

        } else if(id == 1)
        {
            selectedSkin = cube02;
            selectedTex = cube02T;
            selectedColor = new Color32(255, 255, 255, 255);

        } else if (id == 2)
        {
            selectedSkin = cube03;
            selectedTex = cube03T;
            selectedColor = new Color32(255, 255, 255, 255);

        } else if (id == 3)
        {
        }
    }

    void applySkin(Mesh cubeMesh, Texture cubeTexture, Color cubeColor)
    {
        gameObject.GetComponent<MeshFilter>().mesh = cubeMesh;
        // Renderer.material gives this renderer its own material instance, so other objects
        // sharing the material keep their look.
        gameObject.GetComponent<Renderer>().material.SetTexture("_MainTex", cubeTexture);
        gameObject.GetComponent<Renderer>().material.SetColor("_Color", cubeColor);
    }

    void Update()
    {
        // && binds tighter than ||, so either a first-touch Began or a mouse click counts as a
        // tap.
        if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began || Input.GetMouseButtonDown(0))
        {
            // A laser shot needs shootButton to set slowMotion first and fires at most every 0.2
            // s. Clearing the flag means each shot needs another button press. Otherwise a tap
            // with ammo left launches the missile.
            if (slowMotion && Time.time >= nextTime2Fire)
            {
                nextTime2Fire = Time.time + 0.2f;
                fireBullet();
                slowMotion = false;
            }
            else if (ammoCount > 0)
            {
                missleFlag = true;
            }
        }

        if (gateFlag)
        {
            openGate();
        }
    }

    void FixedUpdate()
    {
        // Once collisionFlag is set, the cube gets no more forward force or steering.
        if (!collisionFlag && gameManager.gameStart)
        {
            increaseSpeed();
            applyForce();
            randSky += 0.01f;
            // Inside FixedUpdate Time.deltaTime is the fixed step. After 100 steps randSky is
            // 1.22, so at a 0.02 s step the offset is 0.0244.
            skyDome.material.SetTextureOffset("_MainTex",new Vector2(randSky*Time.deltaTime,0));

        }

        if (missleFlag)
        {
            fireMissle();
        }

    }

    private void increaseSpeed()
    {
        // This holds whenever z is within 1 unit past a multiple of 300 (for example 600.4 gives
        // 0.4). Speed keeps rising while it is at most 2000: from 1000, fourteen increases reach
        // 2050, and then it stops.
        if(transform.position.z%300 <= 1.0f && forwardSpeed <= 2000)
        {
            forwardSpeed +=75f;
        }
    }
    void fireBullet()
    {
        AudioManager.instance.PlayAudio("laser");
        RaycastHit hit;
        // Only the first collider within 1000 units straight ahead is checked, and its tag picks
        // the effect.
        if (Physics.Raycast(laserPoint.position, transform.forward, out hit, 1000))
        {
            if(hit.transform.tag == "obstacle")
            {
                GameObject obj = Instantiate(laserEffect, hit.point, hit.transform.rotation);
                Destroy(obj, 1.0f);
            } 
            else if(hit.transform.tag == "target")
            {
                // The gate is the third child of the hit target's parent. Update then lowers it
                // through openGate.
                gate = hit.transform.parent.GetChild(2);
                gateFlag = true;
                GameObject obj = Instantiate(laserEffect, hit.point, hit.transform.rotation);
                Destroy(obj, 1.0f);
            }
            else if (hit.transform.tag == "monster")
            {
                hit.transform.GetComponent<Animation_Test>().DamageAni();
                GameObject obj = Instantiate(laserEffect, hit.point, hit.transform.rotation);
                Destroy(obj, 1.0f);
            }
        }
    }

    void fireMissle()
    {
        AudioManager.instance.PlayAudio("missile");
        // While the current missile exists it moves 50 units per second along world forward. Once
        // it has been destroyed, one round is used up and the next missile is spawned only if
        // rounds remain. With 3 rounds, the missile spawned at pickup plus two more make three
        // shots, and then the gun animation flag is set.
        if (ammo != null)
        {
            ammo.transform.Translate(Vector3.forward * 50f * Time.deltaTime, Space.World);
        }
        else
        {
            missleFlag = false;
            ammoCount--;
            if (ammoCount > 0)
            {
                ammo = Instantiate(missle, missilePoint.position, missilePoint.rotation);
                ammo.transform.parent = transform;
            }
            else
            {
                animGun.SetBool("gunFlag", true);
            }
        }

    }


    void applyForce()
    {
        // Past |x| > 7 all constraints are lifted so the cube can fall off the side. Inside the
        // track, Y is frozen.
        if (playerBody.position.x > 7 || playerBody.position.x < -7)
        { 
            playerBody.constraints = RigidbodyConstraints.None;
        }
        else
        {
            playerBody.constraints = RigidbodyConstraints.FreezePositionY;
        }
        playerBody.AddForce(0, 0, forwardSpeed * Time.deltaTime);

        if(Application.platform == RuntimePlatform.Android)
        {
            // On Android the tilt moves the transform directly each step instead of using forces.
            // Resetting rotation keeps the cube from tumbling.
            transform.Translate(Input.acceleration.x, 0, 0);
            transform.rotation = Quaternion.identity;
        }
        else
        {
            if (Input.GetKey("d"))
            {
                // VelocityChange adds straight to velocity and ignores mass.
                playerBody.AddForce(sideSpeed * Time.deltaTime, 0, 0, ForceMode.VelocityChange);
                transform.rotation = Quaternion.identity;
            }

            if (Input.GetKey("a"))
            {
                playerBody.AddForce(-sideSpeed * Time.deltaTime, 0, 0, ForceMode.VelocityChange);
                transform.rotation = Quaternion.identity;
            }
        }

        // Falling below y = -1, such as after leaving the track, ends the run.
        if (playerBody.position.y < -1 && !collisionFlag)
        {
            hideLearn2();
            collisionFlag = true;
            gameManager.EndGame();
        }
    }

    void OnCollisionEnter(Collision collision)
    {

        if (collision.collider.tag == "obstacle")
        {
            AudioManager.instance.PlayAudio("collide");
            hideLearn2();
            collisionFlag = true;
            gameManager.EndGame();

        }
        else if (collision.collider.tag == "monster")
        {
            collision.gameObject.GetComponent<Animation_Test>().AttackAni();
            collisionFlag = true;
            gameManager.EndGame();
        }
    }

    void OnTriggerEnter(Collider other)
    {

        if (other.tag == "coin")
        {
            // Coins are counted for this run only and shown with no decimals.
            money++;
            moneyUi.text = money.ToString("0");
            AudioManager.instance.PlayAudio("coin");
            Destroy(other.gameObject);
        }else if (other.tag == "rocket")
        {
            // Progress is updated on every rocket pickup. Only a pickup made while no rocket is
            // running starts the coroutine.
            rocketStatus.updateProgress(PowerUpDesc.durationR);
            AudioManager.instance.PlayAudio("powerUp");
            powerUp = Instantiate(powerUpEffect, transform.position, transform.rotation);
            powerUp.transform.parent = transform;
            Destroy(powerUp, 1.0f);
            if (!rocketFlag)
            {
                rocketFlag = true;
                propeller.SetActive(true);
                AudioManager.instance.PlayAudio("rocket");
                anim.SetBool("flag", false);
                StartCoroutine(rocket(other));
            }
        } else if (other.tag == "magnet")
        {
            AudioManager.instance.PlayAudio("powerUp");
            powerUp = Instantiate(powerUpEffect, transform.position, transform.rotation);
            powerUp.transform.parent = transform;
            Destroy(powerUp, 1.0f);
            StartCoroutine(magnet(other));
        } else if (other.tag == "gun")
        {
            AudioManager.instance.PlayAudio("reload");
            powerUp = Instantiate(powerUpEffect, transform.position, transform.rotation);
            powerUp.transform.parent = transform;
            Destroy(powerUp, 1.0f);
            Destroy(other.gameObject);
            guns.SetActive(true);
            animGun.SetBool("gunFlag", false);
            ammo = Instantiate(missle, missilePoint.position, missilePoint.rotation);
            ammo.transform.parent = transform;
            // Each gun pickup resets the rounds to the full amount, and a missile is already
            // loaded.
            ammoCount = PowerUpDesc.ammo;

            // The tutorial panel shows once per device, because the PlayerPrefs key stays set. It
            // is hidden after 6 s or when the run ends.
            if (!(PlayerPrefs.HasKey("learn2")))
            {
                PlayerPrefs.SetInt("learn2", 1);
                learn2.SetActive(true);
                Invoke("hideLearn2", 6.0f);
            }
        }
        else if (other.tag == "lava" || other.tag == "acid")
        {
            // The rocket makes lava and acid harmless.
            if (!rocketFlag)
            {
                collisionFlag = true;
                hideLearn2();
                gameManager.EndGame();
            }
        }
    }

    private void hideLearn2()
    {
        learn2.SetActive(false);
    }

    IEnumerator magnet(Collider power)
    {
        magnetFlag = true;
        power.GetComponent<MeshRenderer>().enabled = false;
        power.GetComponent<Collider>().enabled = false;
        // While magnetFlag is true, RadiusControls marks coins inside its radius to be attracted.
        yield return new WaitForSeconds(PowerUpDesc.durationM);
        magnetFlag = false;
        // The pickup may already have been destroyed during the wait. Unity's null check covers
        // that case.
        if(power != null)
        {
            Destroy(power.gameObject);
        }

    }

    IEnumerator rocket(Collider power)
    {
        // The speed before the boost is saved so it can be restored when the rocket ends.
        var normalSpeed = forwardSpeed;

        power.GetComponent<MeshRenderer>().enabled = false;
        power.GetComponent<Collider>().enabled = false;

        Collider user = gameObject.GetComponent<Collider>();

        cubeSkin = gameObject.GetComponent<Renderer>();
        cubeSkin.material.SetColor("_Color", Color.blue);
        StartCoroutine(changeColor());

        playerBody.useGravity = false;
        // With gravity off and the collider turned into a trigger, the cube floats and obstacles
        // cause no OnCollisionEnter.
        user.isTrigger = true;
        forwardSpeed = PowerUpDesc.speedBoost + 3000;
         
        yield return new WaitForSeconds(PowerUpDesc.durationR);

        user.isTrigger = false;
        rocketFlag = false;
        forwardSpeed = normalSpeed;
        playerBody.useGravity = true;
        anim.SetBool("flag", true);

        if (power != null)
        {
            Destroy(power.gameObject);
        }
    }

    IEnumerator changeColor()
    {
        // This runs 1.5 s before the rocket ends. It restores the skin and cuts the speed to
        // rocketSpeedMin so the boost slows down before normal play resumes.
        yield return new WaitForSeconds(PowerUpDesc.durationR - 1.5f);
        applySkin(selectedSkin, selectedTex, selectedColor);
        forwardSpeed = rocketSpeedMin;
    }

    public int getMoney()
    {
        return money;
    }

    /// <summary>
    /// Called from the UI to arm one laser shot for the next tap.
    /// </summary>
    public void shootButton()
    {
        slowMotion = true;
    }

    void openGate()
    {
        if (gate != null)
        {
            var toPos = gate.transform.position;
            toPos.y = -15;
            gate.transform.position = Vector3.MoveTowards(gate.transform.position, toPos, 10 * Time.deltaTime);
            // Exact equality works because MoveTowards returns the target exactly once it is
            // within one step of it.
            if (gate.transform.position.y == -15)
            {
                gateFlag = false;
            }
        }
    }

}
