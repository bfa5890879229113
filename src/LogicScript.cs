/*
 * Runs a ring-selecting game. It spawns coloured rings. The player selects rings near a click and
 * cashes them in with a right click. A time budget drains, and the round ends when it falls below
 * zero. Start measures the camera and screen, then calls resetGame to lay out six starter rings.
 * Update handles input, wind drift, timers and the easing of a shared rotation speed onto every
 * object tagged "Ring". clickedButton marks a ring as selected by negating its colour, and the
 * points and time it earns wait until a right click destroys the negative rings. RingLogic reads
 * the static clicked and mousePos fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class LogicScript : MonoBehaviour
{
    public GameObject ring;
    public GameObject bracket;
    public GameObject explosion;
    public GameObject title;
    public GameObject timeBar;
    public Text text;

    /// <summary>
    /// Step by which the scroll wheel and the context menu items move the target speed.
    /// </summary>
    public int ringInterval = 100;
    /// <summary>
    /// A negative value passed to spawnRing picks a random colour from 1 up to its magnitude, so -6
    /// gives 1 to 6.
    /// </summary>
    public int ringType = -6;

    /// <summary>
    /// Half-width of the square around a click inside which a ring counts as hit.
    /// </summary>
    public float ringClickRange = 2;

    /// <summary>
    /// These are static so every RingLogic can read them without a reference. clickedButton sets
    /// both, and the first ring to run Update afterwards logs positions and clears clicked.
    /// </summary>
    public static bool clicked;
    public static Vector3 mousePos;

    public int ringSpeed;

    /// <summary>
    /// Turns wind values into distance moved per frame rather than per second, so drift speed
    /// depends on frame rate.
    /// </summary>
    float globalMult = 0.01f;
    /// <summary>
    /// Each frame, each active wind axis spawns a ring with a chance of 1 in spawnRate.
    /// </summary>
    public int spawnRate = 200;

    public bool startGame;
    public int globalWindX, globalWindY;
    public int windCount;
    /// <summary>
    /// Seconds between wind changes while a round runs.
    /// </summary>
    public float updateTime = 20;

    /// <summary>
    /// currentSpeed moves one unit per frame toward ringSpeed and is the value rings receive.
    /// currentWindX and currentWindY ease toward the global wind by 0.01 per frame.
    /// </summary>
    int currentSpeed;
    float currentWindX, currentWindY;
    public float deltaTime;
    private float timer;

    public float playerScore;
    public float playerTime, playerMaxTime;
    public int playerLevel;

    /// <summary>
    /// Score and time earned by selected rings, held until a right click banks them.
    /// </summary>
    float tempScore, tempTime;
    /// <summary>
    /// selectedRings counts rings selected since the last bank and sets the drain rate.
    /// selectedTime is a count of frames during which no time drains.
    /// </summary>
    float selectedRings;
    public float selectedTime;

    /// <summary>
    /// Half-extents of the view in world units.
    /// </summary>
    float cameraX, cameraY;
    float screenX, screenY;
    /// <summary>
    /// Assumes a 16:9 view to derive cameraX from the orthographic half-height.
    /// </summary>
    float aspectX = 16, aspectY = 9;


    // Start is called before the first frame update
    void Start()
    {
        // orthographicSize is half the view height, so cameraX ends up as half the width: a size
        // of 9 gives cameraX 16.
        cameraY = Camera.allCameras[0].orthographicSize;
        cameraX = cameraY * aspectX / aspectY;
        screenX = Screen.width;
        screenY = Screen.height;

        Debug.Log("Camera Size: (" + (cameraX * 2).ToString() + "," + (cameraY * 2).ToString() + ")");
        Debug.Log("Screen: (" + screenX.ToString() + "," + screenY.ToString() + ")");

        mousePos = new Vector3();

        ringSpeed = ringInterval;
        currentSpeed = ringSpeed;

        resetGame();
    }

    // Update is called once per frame
    void Update()
    {
        // This local hides the static mousePos, which is only written in clickedButton.
        Vector3 mousePos = Input.mousePosition;
        deltaTime = Time.deltaTime;

        if (Input.GetMouseButtonDown(2))
        {
            // A middle click drops a random-colour ring at the cursor.
            spawnRing(screenXtoCameraX(mousePos.x), screenYtoCameraY(mousePos.y), ringType);
        }

        float scroll = Input.GetAxis("Mouse ScrollWheel");
        if (scroll != 0)
        {

            Debug.Log("Scroll Wheel: " + scroll.ToString());
            if (scroll > 0)
            {
                // Scrolling only moves the target; the easing block further down carries
                // currentSpeed toward it one unit per frame.
                ringSpeed += ringInterval;
            }
            else
            {
                ringSpeed -= ringInterval;
            }

        }

        // This block only runs while the global wind is nonzero. resetGame zeroes the wind, so
        // drift, spawning and the whole round tick stop between rounds until changeWind runs
        // again.
        if (globalWindX != 0 || globalWindY != 0)
        {
            
            GameObject[] driftRings = GameObject.FindGameObjectsWithTag("Ring");

            foreach (var ring in driftRings)
            {

                // Only unselected rings (positive colour) drift; selected ones stay where they
                // were picked.
                if (ring.GetComponent<RingLogic>().ringColor > 0)
                {

                    ring.transform.position = new Vector3(ring.transform.position.x + currentWindX * globalMult, ring.transform.position.y + currentWindY * globalMult, 0);

                }

                // A ring is removed once it is more than 20 units past any edge of the view. Rings
                // spawned by the wind start 10 units out, so they survive until they have crossed
                // the view.
                if (ring.transform.position.x > cameraX + 20 || ring.transform.position.x < -cameraX - 20 || ring.transform.position.y > cameraY + 20 || ring.transform.position.y < -cameraY - 20)
                {
                    Object.Destroy(ring);
                }

            }

            // Each axis eases by 0.01 per frame, so a change from 0 to 5 takes about 500 frames.
            if (currentWindX < globalWindX)
            {
                currentWindX += 0.01f;
            }
            else if (currentWindX > globalWindX)
            {
                currentWindX -= 0.01f;
            }

            if (currentWindY < globalWindY)
            {
                currentWindY += 0.01f;
            }
            else if (currentWindY > globalWindY)
            {
                currentWindY -= 0.01f;
            }

            if (currentWindX > 0)
            {
                // Spawns on the upwind side, 10 units past the edge, so the ring drifts into view.
                // The y value is an even number from -14 to 12.
                if (Random.Range(0, spawnRate) == 0)
                {
                    spawnRing(-cameraX - 10, ((Random.Range(0, 14) - 7) * 2), -6);
                }
            }
            else if (currentWindX < 0)
            {

                if (Random.Range(0, spawnRate) == 0)
                {
                    spawnRing(cameraX + 10, ((Random.Range(0, 14) - 7) * 2), -6);
                }
            }


            if (currentWindY > 0)
            {
                if (Random.Range(0, spawnRate) == 0)
                {
                    // The x value is an even number from -26 to 22.
                    spawnRing(((Random.Range(0, 25) - 13) * 2), -cameraY - 10, -6);
                }
            }
            else if (currentWindY < 0)
            {
                if (Random.Range(0, spawnRate) == 0)
                {
                    spawnRing(((Random.Range(0, 25) - 13) * 2), cameraY + 10, -6);
                }
            }

            if (startGame)
            {

                text.text = playerScore.ToString();

                // Frames added to selectedTime by a selection pause the drain. After that, time
                // drains each frame by (selectedRings + windCount*0.1)*0.1. For example, 2
                // selected rings after 3 wind changes lose 0.23 per frame.
                if (selectedTime > 0) 
                {
                    selectedTime--;
                }
                else
                {
                    playerTime -= (selectedRings + (windCount * 0.1f)) * 0.1f;
                }
            
            
                // The bar's width is the fraction of the maximum time, tinted with the level
                // colour at alpha 60/255.
                timeBar.GetComponent<RectTransform>().localScale = new Vector3(playerTime / playerMaxTime, 1, 1);
                Color newColor = getRingColor(playerLevel);
                timeBar.GetComponent<Image>().color = new Color(newColor.r, newColor.g, newColor.b,60 / 255f);

                // Passing the maximum raises the level and doubles the maximum (1000 to 2000), so
                // the bar falls back to just over half.
                if (playerTime > playerMaxTime)
                {
                    playerLevel++;
                    playerMaxTime *= 2;
                }


                // timer counts seconds. Every updateTime seconds the wind changes and windCount
                // rises, which raises the drain rate.
                if (timer <= updateTime)
                {
                    timer += Time.deltaTime;
                }
                else
                {
                    changeWind();
                    windCount++;
                    timer = 0;
                }

                // Running out of time explodes every ring and clears the brackets. resetGame then
                // lays out new starter rings and zeroes the wind.
                if (playerTime < 0)
                {
                    
                    GameObject[] theRings = GameObject.FindGameObjectsWithTag("Ring");
                    foreach (GameObject ring in theRings)
                    {

                        spawnExplosion(ring.transform.position.x, ring.transform.position.y, ring.GetComponent<RingLogic>().ringColor);
                        Destroy(ring);

                    }

                    GameObject[] theBrackets = GameObject.FindGameObjectsWithTag("Bracket");
                    foreach (GameObject bracket in theBrackets)
                    {

                        Destroy(bracket);

                    }

                    resetGame();
                    startGame = false;
                }


            }

        }

        // Moves currentSpeed one unit per frame toward ringSpeed and pushes it to every ring. Each
        // RingLogic then eases its own motor one unit per frame toward that value.
        if (ringSpeed != currentSpeed)
        {
            if (currentSpeed < ringSpeed)
            {
                currentSpeed++;
            }
            else if (currentSpeed > ringSpeed)
            {
                currentSpeed--;
            }

            GameObject[] rings = GameObject.FindGameObjectsWithTag("Ring");
            foreach (var ring in rings)
            {

                ring.GetComponent<RingLogic>().ringSpeed = currentSpeed;

            }
        }

        // A right click banks the selection. The first selected ring found moves the pending score
        // and time into the player totals and zeroes them, so later rings add nothing more. The
        // first bank of a round also starts the game with a wind change. If no ring is selected,
        // the pending values stay and only the brackets are cleared.
        if (Input.GetMouseButtonDown(1))
        {

            GameObject[] theRings = GameObject.FindGameObjectsWithTag("Ring");
            foreach (GameObject ring in theRings)
            {

                if (ring.GetComponent<RingLogic>().ringColor < 0)
                {
                    title.SetActive(false);
                    if (!startGame)
                    {
                        changeWind();
                        startGame = true;
                    }
                    playerScore += tempScore;
                    tempScore = 0;

                    playerTime += tempTime;
                    tempTime = 0;

                    selectedRings = 0;
                    selectedTime = 0;

                    spawnExplosion(ring.transform.position.x, ring.transform.position.y, ring.GetComponent<RingLogic>().ringColor);
                    Destroy(ring);
                }

            }

            GameObject[] theBrackets = GameObject.FindGameObjectsWithTag("Bracket");
            foreach (GameObject bracket in theBrackets)
            {

                Destroy(bracket);

            }
        }




    }

    /// <summary>
    /// Converts the pointer to coordinates relative to the view centre and publishes them through
    /// the static fields. It then selects every unselected ring whose centre lies inside the square
    /// of ±ringClickRange around that point.
    /// </summary>
    public void clickedButton()
    {
        clicked = true;
        Vector3 mousePos = Input.mousePosition;

        float clickX = screenXtoCameraX(mousePos.x);
        float clickY = screenYtoCameraY(mousePos.y);

        LogicScript.mousePos = new Vector3(clickX, clickY);

        GameObject[] rings = GameObject.FindGameObjectsWithTag("Ring");
        foreach (var ring in rings)
        {

            float ringX = ring.transform.position.x;
            float ringY = ring.transform.position.y;

            if(ring.GetComponent<RingLogic>().ringColor > 0 &&
                ringX > clickX - ringClickRange &&
                ringX < clickX + ringClickRange &&
                ringY > clickY - ringClickRange &&
                ringY < clickY + ringClickRange)
            {

                // Selecting before a round starts clears the score left over from the last round.
                if (!startGame)
                {
                    playerScore = 0;
                    text.text = playerScore.ToString();
                }

                spawnBrackets(ringX, ringY);
                int curColor = ring.GetComponent<RingLogic>().ringColor;
                // Negating the colour marks the ring as selected. This excludes it from drift and
                // from being selected again, and lets a right click find it. Higher colours give
                // more score and less time: colour 6 adds 60 score and 10 time, while colour 1
                // adds 10 score and 60 time.
                ring.GetComponent<RingLogic>().ringColor *= -1;
                tempScore += curColor * 10;

                tempTime += (7 - curColor) * 10;
                selectedTime += (7 - curColor) * 10;

                selectedRings++;


            }

        }
    }

    /// <summary>
    /// Changes only the target speed; the easing in Update carries the rings there.
    /// </summary>
    [ContextMenu("Global Ringspeed up")]
    public void ringSpeedUp()
    {

        ringSpeed += ringInterval;

    }

    [ContextMenu("Global Ringspeed down")]
    public void ringSpeedDown()
    {

        ringSpeed -= ringInterval;

    }


    /// <summary>
    /// For a negative ringColor the colour is random from 1 to -ringColor, because the int overload
    /// of Random.Range excludes its upper bound. A new ring starts at currentSpeed so it matches
    /// the rings already spinning.
    /// </summary>
    public void spawnRing(float camerax, float cameray, int ringColor)
    {

        GameObject newGameObject = Instantiate(ring, new Vector3(camerax, cameray, 0.0f), transform.rotation);
        newGameObject.SetActive(true);


        if (ringColor < 0)
        {
            newGameObject.GetComponent<RingLogic>().ringColor = Random.Range(1, (-ringColor) + 1);
        }
        else
        {

            newGameObject.GetComponent<RingLogic>().ringColor = ringColor;
        }

        newGameObject.GetComponent<RingLogic>().ringSpeed = currentSpeed;

    }

    /// <summary>
    /// Maps a pixel x to an offset from the screen centre in world units: the centre gives 0 and
    /// the edges give ±cameraX. On a width of 1920, x = 1440 gives (1440-960)*cameraX/960 =
    /// 0.5*cameraX.
    /// </summary>
    float screenXtoCameraX(float scrX)
    {

        return (scrX - (screenX / 2)) * cameraX / (screenX / 2);
    }

    float screenYtoCameraY(float scrY)
    {


        return (scrY - (screenY / 2)) * cameraY / (screenY / 2);
    }

    /// <summary>
    /// Places two brackets on the ring. The second has both scale axes of the prefab negated,
    /// mirroring it through the ring centre.
    /// </summary>
    public void spawnBrackets(float ringx, float ringy)
    {

        GameObject bracket1 = Instantiate(bracket, new Vector3(ringx, ringy, 0.0f), transform.rotation);
        bracket1.SetActive(true);
        GameObject bracket2 = Instantiate(bracket, new Vector3(ringx, ringy, 0.0f), transform.rotation);
        bracket2.SetActive(true);
        bracket2.transform.localScale = new Vector3(-bracket.transform.localScale.x, -bracket.transform.localScale.y, 1);


    }

    public void spawnExplosion(float ringx, float ringy, int ringColor)
    {

        GameObject newExplosion = Instantiate(explosion, new Vector3(ringx, ringy, 0.0f), transform.rotation);
        newExplosion.SetActive(true);

        // The particles take the ring's colour. getRingColor drops the sign, so selected rings
        // keep their hue.
        newExplosion.GetComponent<ParticleSystem>().startColor = getRingColor(ringColor);

        newExplosion.GetComponent<ParticleSystem>().Play();

    }

    /// <summary>
    /// Drops the sign, returns black for 0, and otherwise cycles every 6: 1 red, 2 orange, 3
    /// yellow, 4 green, 5 blue, 6 magenta, then 7 red again. The time bar uses the same palette for
    /// the player level.
    /// </summary>
    public Color getRingColor(int colorid)
    {

        if(colorid < 0)
        {
            colorid *= -1;
        }

        if (colorid == 0)
        {
            return new Color(0 / 255f, 0 / 255f, 0 / 255f);
        }

        if (colorid % 6 == 1)
        {
            return new Color(255 / 255f, 0 / 255f, 0 / 255f);
        }

        if (colorid % 6 == 2)
        {
            return new Color(255 / 255f, 165 / 255f, 0 / 255f);
        }
        if (colorid % 6 == 3)
        {
            return new Color(255 / 255f, 255 / 255f, 0 / 255f);
        }
        if (colorid % 6 == 4)
        {
            return new Color(0 / 255f, 255 / 255f, 0 / 255f);
        }
        if (colorid % 6 == 5)
        {
            return new Color(0 / 255f, 0 / 255f, 255 / 255f);
        }
        if (colorid % 6 == 0)
        {
            return new Color(255 / 255f, 0 / 255f, 255 / 255f);
        }

        return new Color(255 / 255f, 255 / 255f, 255 / 255f);
    }

    /// <summary>
    /// Each wind axis is -5 to 5 (Random.Range(1,12) gives 1 to 11), rerolled until both are not
    /// zero. The target speed is the truncated average times 100: 5 and 4 give 9/2 = 4, so 400.
    /// When the average truncates to 0, as with 1 and 0, the target is ±100 by the sign of the sum.
    /// A zero sum, such as 2 and -2, gives 100.
    /// </summary>
    void changeWind()
    {

        globalWindX = Random.Range(1, 12) - 6;
        globalWindY = Random.Range(1, 12) - 6;

        while (globalWindX == 0 && globalWindY == 0)
        {
            globalWindX = Random.Range(1, 12) - 6;
            globalWindY = Random.Range(1, 12) - 6;
        }

        int average = (globalWindX + globalWindY) / 2;
        if (average == 0)
        {

            if (globalWindX + globalWindY < 0)
            {

                ringSpeed = -100;

            }
            else
            {

                ringSpeed = 100;

            }
        }
        else
        {

            ringSpeed = average * 100;
        }


    }

    /// <summary>
    /// Lays out six starter rings, colours 1 to 6, in a hexagon at 35% of the half-width and 25% or
    /// 50% of the half-height. It also resets selection, time, level and wind. Time starts at 500
    /// of 1000, so the bar is half full. playerScore is left alone; clickedButton clears it on the
    /// first selection of a new round.
    /// </summary>
    void resetGame()
    {

        title.SetActive(true);

        spawnRing(-cameraX * 0.35f, cameraY * 0.25f, 1);
        spawnRing(0, (cameraY * 0.5f), 2);
        spawnRing(cameraX * 0.35f, cameraY * 0.25f, 3);
        spawnRing(cameraX * 0.35f, cameraY * -0.25f, 4);
        spawnRing(0, (cameraY * -0.5f), 5);
        spawnRing(-cameraX * 0.35f, cameraY * -0.25f, 6);
        ringSpeed = 100;


        tempScore = 0;


        tempTime = 0;

        selectedRings = 0;
        selectedTime = 0;

        windCount = 0;
        playerTime = 500;
        playerMaxTime = 1000;

        playerLevel = 1;

        timeBar.GetComponent<RectTransform>().localScale = new Vector3(playerTime / playerMaxTime, 1, 1);
        Color newColor = getRingColor(playerLevel);
        timeBar.GetComponent<Image>().color = new Color(newColor.r, newColor.g, newColor.b, 60 / 255f);

        globalWindX = 0;
        globalWindY = 0;

        currentWindX = 0;
        currentWindY = 0;

    }
}
