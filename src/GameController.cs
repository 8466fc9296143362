/*
 * Runs one water-slide run. On load it restores saved counts from PlayerPrefs, spawns the player
 * model and a chain of slide blocks, and places coins, walls and power-ups on each block's
 * waypoints. Each frame it ticks the timers for the resume countdown, immunity, invisibility and
 * speed boost. SpawnBlock picks the next part from the previous block's type and the
 * isCurrentSliderDirect flag, SpawnSlider snaps that part onto the previous block's end point, and
 * SpawnItemAt fills its waypoints. Awake sets Time.timeScale to 0, and Update's countdown sets it
 * back to 1. A crash goes through EndGame, and LateEndGame shows the lose window two seconds
 * later.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityStandardAssets.ImageEffects;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Filled by the Instance getter on first access.
    /// </summary>
    private static GameController _instance;
    public GameObject lanridorRec;
    /// <summary>
    /// Last spawned block. SpawnBlock chooses the next part from its type, and SpawnSlider attaches
    /// the new block to its imEnder. While it is null, the next block becomes the first one, placed
    /// at the origin.
    /// </summary>
    private EndBlock previousBlock;
    public GameObject[] obstacles;
    public Transform blockBox;
    /// <summary>
    /// Number of SpawnBlock calls Start makes. One call can add two blocks, so the starting track
    /// can be longer than this.
    /// </summary>
    public int allBlocks;
    private int blocksWithoutObstacles;
    /// <summary>
    /// Incremented by every SpawnSlider; it only feeds the spawned object's name.
    /// </summary>
    public int countBlocks;
    public GameObject enterTube;
    float zRotationRandom;
    public PlayerControl player;
    public GameObject[] transitionBlock;
    public GameObject nitroBlock;

    /// <summary>
    /// Number of blocks spawned before SpawnSlider rolls a new biome.
    /// </summary>
    public int biomCounterMax = 15;
    int randBiom;
    public int score;
    public int scoreTop;
    public int cristals;
    public AudioSource soundsManager;
    public AudioSource musicsManager;
    public AudioClip[] soundsBox;
    public AudioClip[] musicsBox;

    [Header("------====GUI====------")]
    public Text scoreCount;
    public Text scoreCountLose;
    public Text scoreMaxLose;
    public Text cristalsCount;
    public Text cristalsCountShop;
    public Text cristalsCountLose;
    public GameObject wndGame;
    public GameObject wndLose;
    public GameObject wndPause;
    public GameObject wndTutor;
    public GameObject wndLoading;
    public Text afterPauseText;
    public Image shadow;
    float alpha;
    bool isStarted;

    public GameObject[] shipsShield;
    public Material[] shipsImmunity;
    public Material[] shipsDif;

    public GameObject[] shieldElements;
    public GameObject[] immunityElements;
    public GameObject[] shieldElementsShop;
    public GameObject[] immunityElementsShop;
    public GameObject shielEffect, immunityEffect;
    /// <summary>
    /// Charge counts, also used as the number of HUD and shop icons to show, so they must not
    /// exceed the length of those element arrays.
    /// </summary>
    public int shieldValue, immunityValue;
    public bool shieldActive, immunityActive;
    /// <summary>
    /// timeImmunity drains only while immunityActive; on every other frame Update refills it to
    /// timeImmunityMaximum.
    /// </summary>
    public float timeImmunity, timeImmunityMaximum;
    bool isUnPaused;
    /// <summary>
    /// Resume countdown in seconds. It drops at 1.5 times real time and is shown rounded up.
    /// </summary>
    public float unpausedTimer;
    /// <summary>
    /// Read from the "mode" key: 1 turns on the camera Twirl effect and 2 sets the player speed to
    /// 40. It also picks which best-score key SavePlayerPrefs uses.
    /// </summary>
    public int gameMode;
    public Material matStandartDif, matOpacity;

    public bool isX2;
    public GameObject x2Button;

    public int deathCount;
    public static GameController Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<GameController>();
            }
            return _instance;
        }
    }
    [Header("Water Slider")]
    public GameObject playerShipBox;
    public UnityEngine.Object playerPrefab;
    public UnityEngine.Object[] sliders;
    public Material[] biomMaterials;
    public UnityEngine.Object wallPrefab;
    public UnityEngine.Object coinPrefab;
    public UnityEngine.Object invisiblePrefab;
    public UnityEngine.Object speedPrefab;

    public int idSkin;
    public int idCar;
    public bool useResurrection;
    public int biomCurrent = 0;
    /// <summary>
    /// Counts down once per spawned block. At 0 or below, the next SpawnSlider rolls a biome, so a
    /// fresh run picks one on its first block.
    /// </summary>
    public int biomCounter;
    /// <summary>
    /// Lane offset (-1, 0 or 1) for the next non-wall item.
    /// </summary>
    int itemRandomLine = 0;

    /// <summary>
    /// Accumulator that decides between coin runs and random items. Starting at -0.5 and gaining
    /// 0.03–0.08 per waypoint, it takes about 7 to 17 waypoints before the first coin.
    /// </summary>
    float itemRandomValue = -0.5f;

    public bool isInvisibleActive;
    float invisibleTime;

    public bool isSpeedActive;
    float speedTime;

    /// <summary>
    /// Set only when a wall is placed and cleared by a coin or power-up, so two walls never land on
    /// consecutive item placements.
    /// </summary>
    bool prevItemIsWall;

    /// <summary>
    /// Current orientation of the track; it flips after every directToDown or downToDirect
    /// transition block.
    /// </summary>
    public bool isCurrentSliderDirect = true;
    public bool isEndGame = false;

    void Awake()
    {
        // GetInt returns 0 for keys never written, so a first launch starts with empty counts.
        deathCount = PlayerPrefs.GetInt("deathCount");
        gameMode = PlayerPrefs.GetInt("mode");
        shieldValue = PlayerPrefs.GetInt("shieldValue");
        immunityValue = PlayerPrefs.GetInt("immunityValue");
        cristals = PlayerPrefs.GetInt("cristals");
        scoreTop = PlayerPrefs.GetInt("scoreTop");

        LANRIDORFlurry.Instance.pSetEventStr("Start Level 1");
        // Passing 0 reloads crystals from PlayerPrefs and fills the three crystal labels.
        GimmeMoney(0);

        // The tutorial shows only while the "tutor" flag is 0; the flag is then set so later runs
        // go straight to the countdown.
        if (PlayerPrefs.GetInt("tutor") == 0)
        {
            wndGame.SetActive(false);
            wndTutor.SetActive(true);
            PlayerPrefs.SetInt("tutor", 1);
        }
        else {
            AfterPause();
            // Overrides the 3 seconds set by AfterPause, so the first countdown lasts about 5.3
            // real seconds (8 / 1.5).
            unpausedTimer = 8;
        }
        // Freezes scaled time until the countdown ends; the countdown uses unscaled time, so it
        // still runs.
        Time.timeScale = 0;
    }

    /// <summary>
    /// Creates a fresh ship under playerShipBox with a zeroed local pose and rotation state, then
    /// applies the saved skin and car. It also clears isDead and isEndGame so EndGame can fire
    /// again.
    /// </summary>
    public void SpawnPlayer() {
        isEndGame = false;
        idSkin = PlayerPrefs.GetInt("idSkin");
        idCar = PlayerPrefs.GetInt("idCar");
        player.isDead = false;
        // Instantiate returns an Object, so this cast requires playerPrefab to be a GameObject.
        player.ship = ((GameObject)Instantiate(playerPrefab, Vector3.zero, Quaternion.identity)).transform;

        player.ship.SetParent(playerShipBox.transform);
        player.ship.transform.localPosition = Vector3.zero;
        player.ship.transform.localRotation = Quaternion.identity;
        player.pc = player.ship.GetComponent<PlayerContainer>();

        player.speedRotate = 0;
        player.rotateValue = 0;
        player.UpdatePosition();

        // The saved idSkin and idCar must be valid indices into playerSkins and cars. Every car is
        // hidden first so only the chosen one stays visible.
        player.pc.skin.material = player.playerSkins[idSkin];
        for (int i = 0; i < player.pc.cars.Length; i++) {
            player.pc.cars[i].SetActive(false);
        }
        player.pc.cars[idCar].SetActive(true);
    }
    // Use this for initialization
    void Start()
    {
        previousBlock = null;
        isCurrentSliderDirect = true;
        timeImmunity = timeImmunityMaximum;
        // The black overlay starts opaque and fades in Update. Time.deltaTime is 0 while timeScale
        // is 0, so the fade waits for the countdown to end.
        alpha = 1;
        isStarted = true;
        // Replaces any inspector reference; SpawnPlayer and the first SpawnBlock both need it set.
        player = FindObjectOfType<PlayerControl>();

        SpawnPlayer();

        // The first call finds previousBlock null, so it creates the origin block and binds the
        // player's tube references to it.
        for (int i = 0; i < allBlocks; i++)
        {
            SpawnBlock();
            blocksWithoutObstacles = i;
        }

        UpdateShield();
        UpdateImmunity();

        switch (gameMode)
        {
            case 1:
                Camera.main.GetComponent<Twirl>().enabled = true;
                break;
            case 2:
                player.speed = 40;
                break;
        }
    }
    /// <summary>
    /// Swaps every listed obstacle, and every object tagged "obstacle", to matOpacity and disables
    /// its MeshCollider, so they stop colliding. ChangeMaterialToDif reverses both. Each object
    /// needs both components, or GetComponent returns null and the call throws.
    /// </summary>
    public void ChangeMaterialToOpacity()
    {
        foreach (GameObject go in obstacles)
        {
            go.GetComponent<MeshRenderer>().material = matOpacity;
            go.GetComponent<MeshCollider>().enabled = false;
            GameObject[] obsStatic = GameObject.FindGameObjectsWithTag("obstacle");
            foreach (GameObject ob in obsStatic)
            {
                ob.GetComponent<MeshRenderer>().material = matOpacity;
                ob.GetComponent<MeshCollider>().enabled = false;
            }

        }
    }
    public void ChangeMaterialToDif()
    {
        foreach (GameObject go in obstacles)
        {
            go.GetComponent<MeshRenderer>().material = matStandartDif;
            go.GetComponent<MeshCollider>().enabled = true;
            GameObject[] obsStatic = GameObject.FindGameObjectsWithTag("obstacle");
            foreach (GameObject ob in obsStatic)
            {
                ob.GetComponent<MeshRenderer>().material = matStandartDif;
                ob.GetComponent<MeshCollider>().enabled = true;
            }

        }
    }
    // Update is called once per frame
    void Update()
    {
        // Q restarts the resume countdown, E and W make obstacles see-through, and S restores
        // them.
        if (Input.GetKey(KeyCode.Q))
        {
            AfterPause();
        }

        if (Input.GetKey(KeyCode.E))
        {
            ChangeMaterialToOpacity();
        }
        if (Input.GetKey(KeyCode.W))
        {
            ChangeMaterialToOpacity();
        }
        if (Input.GetKey(KeyCode.S))
        {
            ChangeMaterialToDif();
        }

        // In mode 1 the twirl angle grows by 2 per second of scaled time until it reaches 100.
        if (gameMode == 1 && Camera.main.GetComponent<Twirl>().angle < 100)
            Camera.main.GetComponent<Twirl>().angle += Time.deltaTime * 2;

        if (isStarted)
        {
            alpha -= Time.deltaTime;
            shadow.color = new Color(0, 0, 0, alpha);
            if (alpha <= 0)
            {
                isStarted = false;
            }
        }

        // Fog end distance grows by 20 per second until it reaches 45; it may overshoot by one
        // frame's step.
        if (RenderSettings.fogEndDistance < 45)
            RenderSettings.fogEndDistance += Time.deltaTime * 20;

        scoreCount.text = score.ToString();
        scoreCountLose.text = score.ToString();
        scoreMaxLose.text = scoreTop.ToString();
        // Unscaled time is needed here because timeScale is 0. Starting from AfterPause's 3, the
        // countdown takes 2 real seconds and shows 3, 2, 1. When it ends, the overlays close, time
        // resumes and the player is re-enabled with its rotation stopped.
        if (isUnPaused)
        {
            unpausedTimer -= Time.unscaledDeltaTime * 1.5f;
            afterPauseText.text = Mathf.CeilToInt(unpausedTimer).ToString();
            if (unpausedTimer <= 0)
            {
                isUnPaused = !isUnPaused;
                afterPauseText.transform.parent.gameObject.SetActive(false);
                wndGame.SetActive(true);
                Time.timeScale = 1;
                player.enabled = true;
                wndLose.SetActive(false);
                wndPause.SetActive(false);
                player._RotateStop();
            }
        }

        if (immunityActive)
        {
            timeImmunity -= Time.deltaTime;
            // Drains the fill of the highest shown immunity icon, so immunityValue must be at
            // least 1 while immunity is active.
            immunityElements[immunityValue - 1].GetComponent<Image>().fillAmount = timeImmunity / timeImmunityMaximum;
            if (timeImmunity <= 0)
            {
                // When the timer runs out, one charge is spent, obstacles become solid again and
                // the icons are redrawn.
                immunityActive = false;
                immunityEffect.SetActive(false);
                ChangeMaterialToDif();
                immunityValue -= 1;
                UpdateImmunity();
            }
        }
        else {
            timeImmunity = timeImmunityMaximum;
        }

        if (isInvisibleActive)
        {
            invisibleTime -= Time.deltaTime;
            if (invisibleTime < 0)
            {
                isInvisibleActive = false;
            }
        }

        // On expiry this undoes the +5 speed and the wider field of view set by ActivateSpeed.
        if (isSpeedActive)
        {
            speedTime -= Time.deltaTime;
            if (speedTime < 0)
            {
                isSpeedActive = false;
                player.speed -= 5;
                Camera.main.fieldOfView = 65;
            }
        }
    }

    /// <summary>
    /// Hides every HUD and shop shield icon, then shows the first shieldValue of each, so both
    /// arrays need at least that many entries.
    /// </summary>
    public void UpdateShield()
    {
        foreach (GameObject go in shieldElements)
        {
            go.SetActive(false);
        }
        foreach (GameObject go in shieldElementsShop)
        {
            go.SetActive(false);
        }
        for (int i = 0; i < shieldValue; i++)
        {
            shieldElements[i].SetActive(true);
            shieldElementsShop[i].SetActive(true);
        }
    }

    /// <summary>
    /// Same as UpdateShield, and it also refills the shown icons, since Update drains their fill
    /// while immunity runs.
    /// </summary>
    public void UpdateImmunity()
    {
        foreach (GameObject go in immunityElements)
        {
            go.SetActive(false);
        }
        foreach (GameObject go in immunityElementsShop)
        {
            go.SetActive(false);
        }
        for (int i = 0; i < immunityValue; i++)
        {
            immunityElements[i].SetActive(true);
            immunityElementsShop[i].SetActive(true);
            immunityElementsShop[i].GetComponent<Image>().fillAmount = 1;
            immunityElements[i].GetComponent<Image>().fillAmount = 1;
        }
    }

    public void _ActiveShield()
    {

    }

    public void _ActiveImmunity()
    {

    }

    public void _Buy(int idItem)
    {

    }

    /// <summary>
    /// Only starts the countdown and closes the lose and pause windows; Update restores timeScale
    /// when the timer reaches 0.
    /// </summary>
    public void AfterPause()
    {
        wndLose.SetActive(false);
        wndPause.SetActive(false);
        isUnPaused = true;
        afterPauseText.transform.parent.gameObject.SetActive(true);
        unpausedTimer = 3f;
    }

    public void _ToMenu()
    {
        // Restores time first; otherwise the loaded menu would start with timeScale 0.
        Time.timeScale = 1;
        wndLoading.SetActive(true);
        Application.LoadLevel("menu");
    }

    public void SavePlayerPrefs()
    {
        PlayerPrefs.SetInt("shieldValue", shieldValue);
        PlayerPrefs.SetInt("immunityValue", immunityValue);
        PlayerPrefs.SetInt("cristals", cristals);
        // The best score is kept separately for each game mode and is written and reported only
        // when beaten. This key is different from the plain "scoreTop" that Awake reads and
        // LateEndGame writes.
        if (score > PlayerPrefs.GetInt("scoreTop_" + gameMode.ToString()))
        {
            PlayerPrefs.SetInt("scoreTop_" + gameMode.ToString(), score);
            LANRIDORFlurry.Instance.pSetEventKeyVal("score in mode(" + gameMode.ToString() + ") = ", score.ToString());
        }
        PlayerPrefs.Save();
    }
    public void SaveSHOP()
    {
        PlayerPrefs.SetInt("cristals", cristals);
        PlayerPrefs.SetInt("shieldValue", shieldValue);
        PlayerPrefs.SetInt("immunityValue", immunityValue);
        PlayerPrefs.Save();
    }

    public void _amazonNewLife()
    {
        // An extra life costs 450 crystals; with fewer, nothing happens. A fresh model replaces the
        // crashed one and the run resumes through the normal countdown.
        if (cristals >= 450)
        {
            cristals -= 450;
            PlayerPrefs.SetInt("cristals", cristals);
            PlayerPrefs.Save();
            // Refreshes the crystal labels from the value just saved.
            GimmeMoney(0);
            // The crashed ragdoll ship is removed before SpawnPlayer builds a new one.
            Destroy(player.ship.gameObject);
            SpawnPlayer();
            AfterPause();
        }
    }

    /// <summary>
    /// Picks the next part(s) from the previous block. After a straight block on the direct track:
    /// 20% gives a rotating part, half of the time preceded by a transition; 15% gives a transition
    /// plus a straight block; 65% gives a straight block. After a straight block on the down track,
    /// the odds are 5%, 5%, 20% and 70%. After a rotating part: 20% gives another rotating part as
    /// above, 50% a straight block, 10% a transition plus a rotating part, and 20% repeats the same
    /// type. Each transition flips isCurrentSliderDirect before the following part is chosen.
    /// </summary>
    public void SpawnBlock()
    {
        if (previousBlock)
        {
            if (previousBlock.type == SliderPart.direct && isCurrentSliderDirect)
            {
                float rand = UnityEngine.Random.Range(0f, 1f);
                if (rand < 0.2f)
                {
                    bool isHard = (UnityEngine.Random.Range(0, 2) == 0);
                    bool isDirToDown = (UnityEngine.Random.Range(0, 2) == 0);
                    if (isDirToDown)
                    {
                        previousBlock = SpawnSlider(GetPartByType(isCurrentSliderDirect, true, false, false));

                        isCurrentSliderDirect = !isCurrentSliderDirect;
                    }
                    // isRotate is true here, so the isLevel argument is ignored and only
                    // orientation and hard or soft matter.
                    previousBlock = SpawnSlider(GetPartByType(isCurrentSliderDirect, isDirToDown, isHard, true));
                }
                else if (rand < 0.35f)
                {
                    previousBlock = SpawnSlider(GetPartByType(isCurrentSliderDirect, true, false, false));

                    isCurrentSliderDirect = !isCurrentSliderDirect;
                    previousBlock = SpawnSlider(SliderPart.direct);
                }
                else
                {
                    previousBlock = SpawnSlider(SliderPart.direct);
                }
            }
            else if (previousBlock.type == SliderPart.direct && !isCurrentSliderDirect)
            {
                float rand = UnityEngine.Random.Range(0f, 1f);
                if (rand < 0.05f)
                {
                    bool isDirToDown = (UnityEngine.Random.Range(0, 2) == 0);
                    previousBlock = SpawnSlider(GetPartByType(isCurrentSliderDirect, true, false, false));
                    isCurrentSliderDirect = !isCurrentSliderDirect;
                    // The random bool fills the hard/soft slot here, so this rotating part is hard
                    // or soft at random.
                    previousBlock = SpawnSlider(GetPartByType(isCurrentSliderDirect, true, isDirToDown, true));
                }
                else if (rand < 0.1f)
                {
                    bool isHard = (UnityEngine.Random.Range(0, 2) == 0);
                    previousBlock = SpawnSlider(GetPartByType(isCurrentSliderDirect, false, isHard, true));
                }
                else if (rand < 0.3f)
                {
                    previousBlock = SpawnSlider(GetPartByType(isCurrentSliderDirect, true, false, false));

                    isCurrentSliderDirect = !isCurrentSliderDirect;
                    previousBlock = SpawnSlider(SliderPart.direct);
                }
                else
                {
                    previousBlock = SpawnSlider(SliderPart.direct);
                }
            }
            else if (previousBlock.type == SliderPart.softDirect || previousBlock.type == SliderPart.hardDirect ||
                     previousBlock.type == SliderPart.softDown || previousBlock.type == SliderPart.hardDown)
            {
                float rand = UnityEngine.Random.Range(0f, 1f);
                if (rand < 0.2f)
                {
                    bool isHard = (UnityEngine.Random.Range(0, 2) == 0);
                    bool isDirToDown = (UnityEngine.Random.Range(0, 2) == 0);
                    if (isDirToDown)
                    {
                        previousBlock = SpawnSlider(GetPartByType(isCurrentSliderDirect, true, false, false));

                        isCurrentSliderDirect = !isCurrentSliderDirect;
                    }
                    previousBlock = SpawnSlider(GetPartByType(isCurrentSliderDirect, isDirToDown, isHard, true));
                }
                else if (rand < 0.7f)
                {
                    previousBlock = SpawnSlider(SliderPart.direct);
                }
                else if (rand < 0.8f)
                {
                    bool isHard = (UnityEngine.Random.Range(0, 2) == 0);

                    previousBlock = SpawnSlider(GetPartByType(isCurrentSliderDirect, true, false, false));

                    isCurrentSliderDirect = !isCurrentSliderDirect;
                    previousBlock = SpawnSlider(GetPartByType(isCurrentSliderDirect, false, isHard, true));
                }
                else
                {
                    previousBlock = SpawnSlider(previousBlock.type);
                }
            }
        }
        else
        {
            // First block: the player starts with both tube references on it.
            previousBlock = SpawnSlider(SliderPart.direct);
            player.currentTube = previousBlock.transform;
            player.prevTube = previousBlock.transform;
        }
    }

    /// <summary>
    /// isRotate takes priority over isLevel. For example, cDir false with isLevel true and isRotate
    /// false returns downToDirect; with all flags false the result is direct.
    /// </summary>
    public SliderPart GetPartByType(bool cDir = true, bool isLevel = false, bool isHard = false, bool isRotate = false)
    {
        if (isRotate)
        {
            if (isHard)
            {
                if (cDir)
                {
                    return SliderPart.hardDirect;
                }
                else
                {
                    return SliderPart.hardDown;
                }
            }
            else
            {
                if (cDir)
                {
                    return SliderPart.softDirect;
                }
                else
                {
                    return SliderPart.softDown;
                }
            }
        }
        if (isLevel)
        {
            if (cDir)
            {
                return SliderPart.directToDown;
            }
            else
            {
                return SliderPart.downToDirect;
            }
        }

        return SliderPart.direct;
    }

    /// <summary>
    /// The numeric value indexes the sliders array, so sliders must hold prefabs in exactly this
    /// order (0 = direct … 6 = softDown).
    /// </summary>
    public enum SliderPart
    {
        direct,
        directToDown,
        downToDirect,
        hardDirect,
        hardDown,
        softDirect,
        softDown
    }

    public EndBlock SpawnSlider(SliderPart partNum)
    {
        biomCounter -= 1;
        if (biomCounter <= 0)
        {
            biomCounter = biomCounterMax;
            // The integer Range excludes 3, so the biome is 0, 1 or 2 and may repeat the previous
            // one.
            biomCurrent = UnityEngine.Random.Range(0, 3);
        }
        countBlocks += 1;
        GameObject go = Instantiate(sliders[(int)(partNum)], Vector3.zero, Quaternion.identity) as GameObject;
        go.name = countBlocks.ToString() + " " + isCurrentSliderDirect.ToString() + " " + partNum.ToString();
        EndBlock end = go.GetComponent<EndBlock>();
        end.SetMaterialsSet(biomCurrent);
        end.type = partNum;
        if (previousBlock != null)
        {
            // Parenting to the previous end point and zeroing the local pose snaps the block onto
            // it. Reparenting to blockBox keeps that world pose by default.
            end.transform.SetParent(previousBlock.imEnder.transform);
            end.transform.localPosition = Vector3.zero;
            end.transform.localRotation = Quaternion.identity;
            end.transform.SetParent(blockBox.transform);

            // Half of the attached blocks are mirrored on X, and endTrigger gets the same scale.
            int rotateSide = (UnityEngine.Random.Range(0, 2) == 0) ? 1 : -1;
            if (rotateSide == -1)
            {
                end.transform.localScale = new Vector3(rotateSide, 1, 1);
                end.endTrigger.transform.localScale = new Vector3(rotateSide, 1, 1);
            }

            // Buildings are hidden on the block just after a rotating part and on the block just
            // before one.
            if (previousBlock.type == SliderPart.softDirect ||
                previousBlock.type == SliderPart.hardDirect ||
                previousBlock.type == SliderPart.softDown ||
                previousBlock.type == SliderPart.hardDown)
            {
                end.buildings.gameObject.SetActive(false);
            }

            if (partNum == SliderPart.softDirect ||
                partNum == SliderPart.hardDirect ||
                partNum == SliderPart.softDown ||
                partNum == SliderPart.hardDown)
            {
                previousBlock.buildings.gameObject.SetActive(false);
            }

            end.previousBlock = previousBlock.gameObject;
            previousBlock.nextBlock = end.gameObject;
        }
        else {
            end.transform.position = Vector3.zero;
            // Only the first block is tilted 30 degrees about X at the origin; every later block
            // inherits its pose from the chain.
            end.transform.rotation = Quaternion.Euler(30,0,0);
        }

        // Buildings keep the block's yaw and roll but drop its pitch, so the slope's tilt is not
        // applied to them.
        end.buildings.rotation = Quaternion.Euler(0, end.transform.rotation.eulerAngles.y, end.transform.rotation.eulerAngles.z);

        for (int i = 0; i < end.wayPoints.Length; i++)
        {
            SpawnItemAt(end.wayPoints[i]);
        }

        return end;
    }

    /// <summary>
    /// Once itemRandomValue is above 0, every waypoint gets a coin. Past 1 it drops by 1–2 (1.05 −
    /// 1.5 = −0.45, for example), starting a stretch of random items. There, each waypoint rolls:
    /// under 2% a speed pickup, under 5% invisibility, under 20% a wall unless the last item was a
    /// wall, otherwise nothing.
    /// </summary>
    public void SpawnItemAt(Transform wayPoint) {
        itemRandomValue += UnityEngine.Random.Range(0.03f, 0.08f);
        GameObject go = null;

        if (itemRandomValue > 0) {
            go = Instantiate(coinPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            if (itemRandomValue > 1) {
                itemRandomValue -= UnityEngine.Random.Range(1f, 2f);
            }
            prevItemIsWall = false;
        }
        else {
            float rand = UnityEngine.Random.Range(0f, 1f);
            if (rand < 0.02f) {
                go = Instantiate(speedPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                prevItemIsWall = false;
            }
            else if (rand < 0.05f) {
                prevItemIsWall = false;
                go = Instantiate(invisiblePrefab, Vector3.zero, Quaternion.identity) as GameObject;
            }
            else if (rand < 0.2f && !prevItemIsWall) {
                go = Instantiate(wallPrefab, Vector3.zero, Quaternion.identity) as GameObject;
                prevItemIsWall = true;
            }
        }

        if (go != null)
        {

            go.transform.SetParent(wayPoint);
            // Every spawned prefab needs an Obstacle component. Walls sit centred facing 0 or 180
            // degrees; other items use the current lane offset.
            if (go.GetComponent<Obstacle>().type == Obstacle.ObstacleType.Wall)
            {
                go.transform.localPosition = new Vector3(0, 0, 0);
                go.transform.localRotation = Quaternion.Euler(0, (UnityEngine.Random.Range(0f, 1f) < 0.5f) ? 0 : 180, 0);

            }
            else {
                go.transform.localPosition = new Vector3(itemRandomLine * 1f, 0, 0);
                go.transform.localRotation = Quaternion.identity;
            }
            // After each placed item there is a 40% chance of moving to a new lane.
            if (UnityEngine.Random.Range(0f, 1f) < 0.4f) {
                // Random.Range(int,int) excludes the upper bound, so the lane is -1, 0 or 1.
                itemRandomLine = UnityEngine.Random.Range(-1, 2);
            }
        }
    }

    /// <summary>
    /// isEndGame lets only the first hit count. The sign of direction sets the sideways push (0
    /// pushes straight up), and both forces are rotated by this controller's own rotation.
    /// </summary>
    public void EndGame(float direction = 0)
    {
        if (!isEndGame)
        {
            PlayerContainer pc = player.pc;
            pc.car.GetComponent<Rigidbody>().isKinematic = false;
            pc.car.GetComponent<Rigidbody>().AddForce(transform.rotation * new Vector3(direction * 15, 40, 0), ForceMode.Force);
            pc.ragdoll.ragdolled = true;
            pc.ragdollPelvis.AddForce(transform.rotation * new Vector3(direction * 600, 25000, 0), ForceMode.Force);
            pc.waterParticle.SetActive(false);
            player.isDead = true;
            isEndGame = true;
            StartCoroutine(LateEndGame());
        }
    }

    public void GimmeMoney(int value)
    {
        // Starts from the saved value, not the field, and clamps the sum to 0–99999999. For
        // example, saved 10 plus -25 gives 0.
        cristals = PlayerPrefs.GetInt("cristals", 0) + value;
        cristals = Mathf.Clamp(cristals, 0, 99999999);
        PlayerPrefs.SetInt("cristals", cristals);
        cristalsCount.text = cristals.ToString();
        cristalsCountLose.text = cristals.ToString();
        cristalsCountShop.text = cristals.ToString();
    }

    public void ActivateSpeed()
    {
        // Only the first pickup adds speed. A repeat pickup while active just resets the timer to
        // 5 seconds without stacking.
        if (!isSpeedActive)
        {
            player.speed += 5;
            Camera.main.fieldOfView = 75;
        }
        isSpeedActive = true;
        speedTime = 5.0f;
    }

    public void ActivateInvisible()
    {
        isInvisibleActive = true;
        // Each pickup restarts the full 10 seconds.
        invisibleTime = 10.0f;
    }

    IEnumerator LateEndGame()
    {
        // Two seconds of scaled time let the ragdoll play out before the lose window opens.
        yield return new WaitForSeconds(2.0f);
        LANRIDORFlurry.Instance.pSetEventStr("Lose Level 1");
        SavePlayerPrefs();
        wndGame.SetActive(false);
        wndLose.SetActive(true);
        player.enabled = false;
        soundsManager.PlayOneShot(soundsBox[3]);
        // The x2 button is shown only while useResurrection is false.
        x2Button.SetActive(!useResurrection);
        scoreTop = Mathf.Max(score, scoreTop);
        PlayerPrefs.SetInt("scoreTop",scoreTop);
    }
}
