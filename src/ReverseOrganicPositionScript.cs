/*
 * Runs a reverse spatial-span trial with free-floating buttons. Each memorize step grays all
 * buttons, blackens one chosen at random, and scatters every button into a random non-overlapping
 * layout, storing both the target index and that layout. At recall all buttons turn gray and the
 * last step's layout returns. Each correct tap in StimButtonPress brings back the layout of the
 * step before, so the player must pick each step's target where it stood, newest first. Level
 * changes, saving, and the pause before InitNewLevel follow the same pattern as the other reverse
 * trials, with TRANSITIONING blocking taps during the pause.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ReverseOrganicPositionScript : MonoBehaviour
{
    public int stimBreadth;
    public Transform canvasTransform;

    /// <summary>
    /// Buttons in use, in index order; each entry's list index equals its buttonNumber, which is
    /// the value numberStorage records.
    /// </summary>
    public List<GameObject> stimButtonList = new List<GameObject>();
    /// <summary>
    /// Starts above the default 1.5 s threshold, so the first step is shown on the first memorize
    /// frame.
    /// </summary>
    float newStimTimer = 2f;
    float newStimTimerThreshold = 1.5f;
    public Text levelText;
    public Text currentStateText;

    GameState currentState;
    int currentStimulus;
    /// <summary>
    /// vectStorage[step][button] holds every button's anchored position as it was on screen during
    /// that memorize step.
    /// </summary>
    Vector2[][] vectStorage;
    /// <summary>
    /// Target button index for each step, in display order.
    /// </summary>
    int[] numberStorage;

    int currentLevel = 1;

    public Image correctImage;
    public Image wrongImage;
    public float feedbackTimer;
    public float feedbackTimerThreshold = 0.12f;

    public bool toInitNewLevel;
    public float initLevelTimer;
    public float initLevelThreshold = 0.5f;

    public int highestLevel = 1;
    public int averageLevel = 1;
    public AudioSource correctAudio;
    public AudioSource errorAudio;
    bool isCustomGame;
    public GameObject[] stimButtons;
    bool autoChangeLevel = true;

    public GameManager gameManager;

    public void BackButtonPress()
    {
        gameManager.RequestInterstitial();
        if (isCustomGame)
        {
            SceneManager.LoadScene("custom_game_scene");
        }
        else
        {
            SceneManager.LoadScene("ReverseTrainingMenu");
        }
    }

    /// <summary>
    /// Compares s.buttonNumber with the target of the current step, counting down from the last
    /// step.
    /// </summary>
    public void StimButtonPress(StimButtonScript s)
    {
        if (currentState == GameState.RECALL)
        {
            Debug.Log("Button number: " + s.buttonNumber);
            if (s.buttonNumber == numberStorage[currentStimulus])
            {
                Debug.Log("Correct!");
                correctAudio.Play();
                correctImage.gameObject.SetActive(true);
                feedbackTimer = 0;
                if (currentStimulus > 0)
                {
                    currentStimulus--;
                    currentStateText.text = "[Recall " + (currentStimulus + 1) + "/" + currentLevel + "]";
                    // Moves every button back to the layout that was showing when the previous
                    // target was displayed.
                    for (int c = 0; c < stimButtonList.Count; c++)
                    {
                        stimButtonList[c].GetComponent<RectTransform>().anchoredPosition = vectStorage[currentStimulus][c];
                    }
                }
                else
                {
                    if (autoChangeLevel)
                    {
                        currentLevel++;
                    }

                    if (!isCustomGame)
                    {
                        gameManager.SetCurrentLevelPrefs("currentReverseOrganicposition", currentLevel);
                        if (currentLevel > highestLevel)
                        {
                            highestLevel = currentLevel;
                            gameManager.SetHighestLevelPrefs("organicReverseposition", highestLevel);
                            PlayerPrefs.Save();
                        }
                    }

                    levelText.text = "Level " + currentLevel;
                    ToInitNewLevel();
                }
            }
            else
            {
                Debug.Log("Incorrect!");
                errorAudio.Play();
                wrongImage.gameObject.SetActive(true);
                feedbackTimer = 0;
                // The level never drops below 1.
                if (currentLevel > 1)
                {
                    if (autoChangeLevel)
                    {
                        currentLevel--;
                        levelText.text = "Level " + currentLevel;
                    }
                }
                if (!isCustomGame)
                {
                    gameManager.SetCurrentLevelPrefs("currentReverseOrganicposition", currentLevel);
                }

                ToInitNewLevel();
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        if (gameManager.currentIsCustomGame)
        {
            isCustomGame = true;
            currentLevel = gameManager.customLevel;
            newStimTimerThreshold = gameManager.customTimePerItem;
            autoChangeLevel = gameManager.customAutoChangeLevel;
        }
        else
        {
            if (PlayerPrefs.HasKey("organicReverseposition"))
            {
                highestLevel = PlayerPrefs.GetInt("organicReverseposition");
            }
            if (PlayerPrefs.HasKey("currentReverseOrganicposition"))
            {
                currentLevel = PlayerPrefs.GetInt("currentReverseOrganicposition");
            }
        }
        levelText.text = "Level " + currentLevel;

        // Takes the first stimBreadth entries of stimButtons, reparents them to the canvas,
        // numbers them, and parks them at anchored position (1000, 1000), the same spot
        // ToInitNewLevel uses between levels.
        for (int c = 0; c < stimBreadth; c++)
        {
            GameObject go = stimButtons[c];
            stimButtonList.Add(go);
            go.transform.SetParent(canvasTransform);
            go.GetComponent<StimButtonScript>().buttonNumber = c;
            go.GetComponent<RectTransform>().anchoredPosition = Vector2.one * 1000;
            Button b = go.GetComponent<Button>();
            // b is declared inside the loop, so each lambda captures its own button and reports
            // that button's StimButtonScript.
            b.onClick.AddListener(() =>
            {
                StimButtonPress(b.GetComponent<StimButtonScript>());
            });
        }
        InitNewLevel();
    }

    void ToInitNewLevel()
    {
        // TRANSITIONING makes StimButtonPress ignore taps during the pause.
        currentState = GameState.TRANSITIONING;
        toInitNewLevel = true;
        initLevelTimer = 0;

        for (int c = 0; c < stimButtonList.Count; c++)
        {
            stimButtonList[c].GetComponent<RectTransform>().anchoredPosition = Vector2.one * 1000;
        }
    }

    void InitNewLevel()
    {
        currentState = GameState.MEMORIZE;
        currentStimulus = 0;
        currentStateText.text = "[Memorize]";
        // One layout per step, each with a slot for every button.
        vectStorage = new Vector2[currentLevel][];
        for (int a = 0; a < vectStorage.Length; a++)
        {
            vectStorage[a] = new Vector2[stimBreadth];
        }
        numberStorage = new int[currentLevel];
    }

    void StartRecall()
    {
        currentState = GameState.RECALL;
        currentStimulus = numberStorage.Length - 1;
        currentStateText.text = "[Recall " + (currentStimulus + 1) + "/" + currentLevel + "]";
        currentStateText.fontSize = 30;
        // All buttons go gray at recall, so colour gives no hint of the target.
        foreach (GameObject go in stimButtonList)
        {
            go.GetComponent<Image>().color = Color.gray;
        }

        for (int c = 0; c < stimButtonList.Count; c++)
        {
            stimButtonList[c].GetComponent<RectTransform>().anchoredPosition = vectStorage[currentStimulus][c];
        }
    }

    void Update()
    {
        if (currentStateText.fontSize > 20)
        {
            currentStateText.fontSize--;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BackButtonPress();
        }

        if (toInitNewLevel)
        {
            initLevelTimer += Time.deltaTime;
            if (initLevelTimer > initLevelThreshold)
            {
                toInitNewLevel = false;
                InitNewLevel();
            }
        }

        feedbackTimer += Time.deltaTime;
        if (feedbackTimer > feedbackTimerThreshold)
        {
            feedbackTimer = 0;
            correctImage.gameObject.SetActive(false);
            wrongImage.gameObject.SetActive(false);
        }

        if (currentState == GameState.MEMORIZE)
        {
            newStimTimer += Time.deltaTime;
            if (newStimTimer > newStimTimerThreshold)
            {
                if (currentStimulus < currentLevel)
                {
                    newStimTimer = 0;
                    foreach (GameObject button in stimButtonList)
                    {
                        button.GetComponent<Image>().color = Color.gray;
                    }
                    // Draws from the full range 0 to stimBreadth - 1 with no repeat check, so one
                    // target can follow itself.
                    int randomInt = Random.Range(0, stimBreadth);
                    numberStorage[currentStimulus] = randomInt;

                    stimButtonList[randomInt].GetComponent<Image>().color = Color.black;

                    bool validLayout = false;
                    int loopCounter = 0;
                    // Rejection sampling inside one frame: positions are redrawn until no two
                    // padded rectangles overlap.
                    while (!validLayout)
                    {
                        loopCounter++;
                        validLayout = true;
                        foreach (GameObject button in stimButtonList)
                        {
                            // Integer Random.Range excludes its upper bound, so x falls in
                            // -140..139 and y in -240..159.
                            button.GetComponent<RectTransform>().anchoredPosition = new Vector2(Random.Range(-140, 140), Random.Range(-240, 160));
                        }

                        Rect[] rectArray = new Rect[stimButtonList.Count];
                        // Scale factors relative to a 350 by 500 size. With the extra 1.5 factor
                        // they enlarge each rectangle so that buttons keep a gap. Example: width
                        // 40 and xScale 2 give width 120, with x moved left by 90.
                        float xScale = Screen.width / 350f;
                        float yScale = Screen.height / 500f;
                        for (int c = 0; c < stimButtonList.Count; c++)
                        {
                            rectArray[c] = GetWorldRect(stimButtonList[c].GetComponent<RectTransform>());
                            rectArray[c].width *= xScale * 1.5f;
                            rectArray[c].x -= rectArray[c].width / 2 * 1.5f;
                            rectArray[c].height *= yScale * 1.5f;
                            rectArray[c].y -= rectArray[c].height / 2 * 1.5f;
                        }

                        // Each pair is checked twice; a single overlap rejects the whole layout.
                        for (int c = 0; c < rectArray.Length; c++)
                        {
                            for (int b = 0; b < rectArray.Length; b++)
                            {
                                if (b != c)
                                {
                                    if (rectArray[c].Overlaps(rectArray[b]))
                                    {
                                        validLayout = false;
                                    }
                                }
                            }
                        }

                        // After 1000 attempts the current layout is accepted even if buttons
                        // overlap, which bounds the work done in one frame.
                        if (loopCounter > 1000)
                        {
                            validLayout = true;
                            Debug.Log("Emergency escape from while!");
                        }

                        // Only an accepted layout is stored and advances the step, so vectStorage
                        // matches what was on screen when each target was shown.
                        if (validLayout)
                        {
                            for (int c = 0; c < stimButtonList.Count; c++)
                            {
                                vectStorage[currentStimulus][c] = stimButtonList[c].GetComponent<RectTransform>().anchoredPosition;
                            }

                            currentStateText.text = "[Memorize " + (currentStimulus + 1) + "/" + currentLevel + "]";
                            currentStimulus++;
                        }
                    }
                }
                else
                {
                    // Reached one threshold interval after the last step, so the last layout stays
                    // up for a full interval.
                    StartRecall();
                }
            }
        }
    }

    /// <summary>
    /// Builds a Rect from the world-space bottom-left corner (GetWorldCorners fills bottom-left
    /// first) and the rect's local size. Position and size are therefore in different units
    /// whenever the transform is scaled.
    /// </summary>
    public Rect GetWorldRect(RectTransform rt)
    {
        Vector3[] corners = new Vector3[4];

        rt.GetWorldCorners(corners);
        Vector3 bottomLeft = corners[0];

        Vector2 size = new Vector2(rt.rect.size.x, rt.rect.size.y);

        return new Rect(bottomLeft, size);
    }
}
