/*
 * Runs a colour-sequence round. In MEMORIZE it shows one random colour per interval on
 * displayImage and records its index. In RECALL it reveals tiles coloured from colorArray and
 * checks each tap, in order, against the stored sequence. A fully correct sequence raises the
 * level when auto-change is on, and a wrong tap lowers it; either way the tiles hide and Update
 * starts a new round after a short delay. Custom games take their level, interval and auto-change
 * setting from the persistent GameManager and save nothing, while normal games write their
 * progress to PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.SceneManagement;

public class ColorsScript : MonoBehaviour
{

    /// <summary>
    /// Colour indices shown this round, sized to currentLevel; during recall the entry at
    /// currentStimulus is the answer expected next.
    /// </summary>
    private int[] stringStorage;

    /// <summary>
    /// Overwritten in Start with nine colours; recall tile i is painted colorArray[i].
    /// </summary>
    public Color[] colorArray;
    public Image[] tileArray;
    /// <summary>
    /// Last colour index shown, used to reroll so the same colour never appears twice in a row; set
    /// to -1 after each answer so any colour can open the next round.
    /// </summary>
    private int previousNumber;

    /// <summary>
    /// Time since the last colour appeared; because it starts at the threshold, the first colour
    /// shows almost at once.
    /// </summary>
    private float newStimTimer = 1.5f;
    /// <summary>
    /// Seconds between colours; replaced by the custom time per item in custom games.
    /// </summary>
    private float newStimTimerThreshold = 1.5f;
    /// <summary>
    /// Random.Range with ints excludes its upper bound, so indices 0 to stimBreadth - 2 are drawn;
    /// the no-repeat loop needs at least two choices, so stimBreadth must be at least 3.
    /// </summary>
    public int stimBreadth;


    public Image displayImage;
    public Text levelText;
    public Text currentStateText;
    public GameState currentState;
    /// <summary>
    /// NonSerialized, so the initializer, the saved or the custom level sets the value, never a
    /// scene value.
    /// </summary>
    [System.NonSerialized]
    public int currentLevel = 1;
    /// <summary>
    /// Number of colours shown so far during MEMORIZE, and index of the expected tap during RECALL.
    /// </summary>
    public int currentStimulus;

    public Image correctImage;
    public Image wrongImage;
    public float feedbackTimer;
    public float feedbackTimerThreshold = 0.12f;


    /// <summary>
    /// Set after an answer; Update counts initLevelTimer up to initLevelThreshold and then calls
    /// InitNewLevel.
    /// </summary>
    public bool toInitNewLevel;
    public float initLevelTimer;
    public float initLevelThreshold = 0.5f;

    public AudioSource correctAudio;
    public AudioSource errorAudio;

    /// <summary>
    /// Best level of normal games, stored in PlayerPrefs under "colors".
    /// </summary>
    public int highestLevel = 1;
    public int averageLevel = 1;

    private bool isCustomGame = false;


    public GameManager gameManager;

    private bool autoChangeLevel = true;



    // Use this for initialization
    void Start()
    {
        // Finds the GameManager object that DontDestroyOnLoad keeps alive across scene loads.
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
            // A normal game resumes at its saved current level.
            if (PlayerPrefs.HasKey("colors"))
            {
                highestLevel = PlayerPrefs.GetInt("colors");
            }
            if (PlayerPrefs.HasKey("currentColors"))
            {
                currentLevel = PlayerPrefs.GetInt("currentColors");
            }
        }

        levelText.text = "Level " + currentLevel;
        // At most nine colours exist, so tileArray must not have more than nine entries, or
        // StartRecall reads past the end.
        colorArray = new Color[9];
        colorArray[0] = Color.blue;
        colorArray[1] = Color.cyan;
        colorArray[2] = Color.gray;
        colorArray[3] = Color.green;
        colorArray[4] = Color.magenta;
        colorArray[5] = Color.red;
        colorArray[6] = Color.white;
        colorArray[7] = Color.yellow;
        colorArray[8] = Color.black;

        InitNewLevel();
    }

    /// <summary>
    /// Asks GameManager for an interstitial, then returns to the custom settings screen or to the
    /// training menu.
    /// </summary>
    public void BackButtonPress()
    {
        gameManager.RequestInterstitial();
        if (isCustomGame)
        {
            SceneManager.LoadScene("custom_game_scene");
        }
        else
        {
            SceneManager.LoadScene("training_menu");
        }
    }

    /// <summary>
    /// State remains RECALL during the delay after an answer; ToInitNewLevel hides the tiles so
    /// that no further taps arrive then.
    /// </summary>
    public void StimButtonPress(int s)
    {
        if (currentState == GameState.RECALL)
        {
            Debug.Log("Button number: " + s);
            if (s == stringStorage[currentStimulus])
            {
                Debug.Log("Correct!");
                correctAudio.Play();
                correctImage.gameObject.SetActive(true);
                feedbackTimer = 0;
                // Example at level 3: correct taps at indices 0 and 1 advance, and the tap at
                // index 2 completes the sequence.
                if (currentStimulus < currentLevel - 1)
                {
                    currentStimulus++;
                    currentStateText.text = "[Recall " + (currentStimulus + 1) + "/" + currentLevel + "]";
                }
                else
                {

                    if (autoChangeLevel)
                    {
                        currentLevel++;
                    }
                    if (!isCustomGame)
                    {
                        // The current level is stored after every completed round; the best is
                        // saved only when it is beaten, followed by an explicit Save.
                        gameManager.SetCurrentLevelPrefs("currentColors", currentLevel);
                        if (currentLevel > highestLevel)
                        {
                            highestLevel = currentLevel;
                            gameManager.SetHighestLevelPrefs("colors", highestLevel);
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
                // The level never falls below 1, and custom games with auto-change off keep their
                // level.
                if (currentLevel > 1 && autoChangeLevel)
                {
                    currentLevel--;
                    levelText.text = "Level " + currentLevel;
                }
                if (!isCustomGame)
                {
                    gameManager.SetCurrentLevelPrefs("currentColors", currentLevel);
                }
                // One wrong tap ends the round at once.
                ToInitNewLevel();
            }
        }
    }

    /// <summary>
    /// Starts the pause before the next round instead of the round itself, leaving time for the
    /// feedback images.
    /// </summary>
    private void ToInitNewLevel()
    {
        toInitNewLevel = true;
        initLevelTimer = 0;
        previousNumber = -1;

        for (int i = 0; i < tileArray.Length; i++)
        {
            tileArray[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Switches to MEMORIZE and allocates a new sequence sized to the current level; Update then
    /// fills one entry per interval.
    /// </summary>
    private void InitNewLevel()
    {
        currentState = GameState.MEMORIZE;
        currentStimulus = 0;
        currentStateText.text = "[Memorize]";
        // Runs after any level change, so the array length always matches the number of colours to
        // be shown.
        stringStorage = new int[currentLevel];
        foreach (Image t in tileArray)
        {
            t.gameObject.SetActive(false);
        }
    }

    public void StartRecall()
    {
        currentState = GameState.RECALL;
        currentStimulus = 0;
        currentStateText.text = "[Recall 1/" + currentLevel + "]";
        // Bumps the font to 30; Update shrinks it by one point per frame back to 20 as a pulse.
        currentStateText.fontSize = 30;

        for (int i = 0; i < tileArray.Length; i++)
        {
            tileArray[i].gameObject.SetActive(true);
            tileArray[i].color = colorArray[i];
        }
        // Hidden during recall; Update shows it again when the next round's first colour appears.
        displayImage.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {


        // Drives the font pulse started by StartRecall.
        if (currentStateText.fontSize > 20)
        {
            currentStateText.fontSize -= 1;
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

        // Runs every frame, and each answer resets the timer, so the feedback images disappear
        // about feedbackTimerThreshold seconds after an answer.
        feedbackTimer += Time.deltaTime;
        if (feedbackTimer > feedbackTimerThreshold)
        {
            feedbackTimer = 0;
            correctImage.gameObject.SetActive(false);
            wrongImage.gameObject.SetActive(false);
        }

        // Example at level 2 with a 1.5 s interval: two colours appear about 1.5 s apart, and once
        // currentStimulus reaches 2, StartRecall runs one interval later.
        if (currentState == GameState.MEMORIZE)
        {
            newStimTimer += Time.deltaTime;
            if (newStimTimer > newStimTimerThreshold)
            {

                if (currentStimulus < currentLevel)
                {
                    displayImage.gameObject.SetActive(true);
                    newStimTimer = 0;
                    int updatedValue = -1;
                    bool numFound = false;
                    // Rerolls until the index differs from the previous one.
                    while (!numFound)
                    {
                        updatedValue = Random.Range(0, stimBreadth - 1);
                        if (updatedValue != previousNumber)
                        {
                            numFound = true;
                            previousNumber = updatedValue;
                        }
                    }

                    // Records the index before advancing, so stringStorage[k] holds the k-th
                    // colour shown.
                    stringStorage[currentStimulus] = updatedValue;
                    displayImage.color = colorArray[updatedValue];

                    currentStateText.text = "[Memorize " + (currentStimulus + 1) + "/" + currentLevel + "]";
                    currentStimulus++;
                }
                else
                {
                    StartRecall();
                }
            }
        }
    }
}
