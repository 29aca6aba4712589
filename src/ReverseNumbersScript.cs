/*
 * Runs a reverse digit-span trial. While memorizing, Update shows one item from stringArray every
 * newStimTimerThreshold seconds and records it in stringStorage. StartRecall then reveals the
 * answer tiles, and StimButtonPress checks each tap against stringStorage from the last index down
 * to 0. A full correct pass raises the level and any wrong tap lowers it; either way
 * ToInitNewLevel starts a half-second pause that Update ends by calling InitNewLevel. Progress is
 * written through GameManager and PlayerPrefs only outside custom games, where custom level,
 * timing and auto-change settings replace the saved values.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ReverseNumbersScript : MonoBehaviour
{
    /// <summary>
    /// Items shown in the current level, in display order; InitNewLevel sizes it to currentLevel
    /// and recall reads it backwards.
    /// </summary>
    string[] stringStorage;
    public string[] stringArray;
    public Image[] tileArray;
    /// <summary>
    /// Index of the last item shown, so the same item is not drawn twice in a row; ToInitNewLevel
    /// resets it to -1 between levels.
    /// </summary>
    int previousNumber;
    public int stimBreadth;
    /// <summary>
    /// Not reset when a level starts: StartRecall leaves it above the threshold, so the next
    /// level's first item appears on its first memorize frame.
    /// </summary>
    float newStimTimer = 1.5f;
    float newStimTimerThreshold = 1.5f;
    public Text displayNumber;
    public Text levelText;
    public Text currentStateText;
    public GameState currentState;
    public int currentStimulus;
    public int currentLevel;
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
    /// Taps outside RECALL are ignored. s is compared as text with the stored item, so a button
    /// must pass exactly the string held in stringArray.
    /// </summary>
    public void StimButtonPress(string s)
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
                // Walks currentStimulus down toward 0; a correct tap at 0 completes the sequence.
                // Example: level 3 shown 4, 7, 2 expects taps 2, 7, 4.
                if (currentStimulus > 0)
                {
                    currentStimulus--;
                    currentStateText.text = "[Recall " + (currentStimulus + 1) + "/" + currentLevel + "]";
                }
                else
                {
                    // With auto change off, the level stays fixed but a fresh sequence still
                    // starts.
                    if (autoChangeLevel)
                    {
                        currentLevel++;
                    }
                    if (!isCustomGame)
                    {
                        gameManager.SetCurrentLevelPrefs("currentReverseNumbers", currentLevel);
                        // The highest level is written only when the new level beats it.
                        if (currentLevel > highestLevel)
                        {
                            highestLevel = currentLevel;
                            gameManager.SetHighestLevelPrefs("ReverseNumbers", highestLevel);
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
                    gameManager.SetCurrentLevelPrefs("currentReverseNumbers", currentLevel);
                }
                ToInitNewLevel();
            }
        }
    }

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
            if (PlayerPrefs.HasKey("ReverseNumbers"))
            {
                highestLevel = PlayerPrefs.GetInt("ReverseNumbers");
            }
            if (PlayerPrefs.HasKey("currentReverseNumbers"))
            {
                currentLevel = PlayerPrefs.GetInt("currentReverseNumbers");
            }
        }
        levelText.text = "Level " + currentLevel;
        InitNewLevel();
    }

    void ToInitNewLevel()
    {
        toInitNewLevel = true;
        initLevelTimer = 0;
        // Clears the repeat guard, so the next level's first item may match the previous level's
        // last item.
        previousNumber = -1;
        for (int c = 0; c < tileArray.Length; c++)
        {
            tileArray[c].gameObject.SetActive(false);
        }
    }

    void InitNewLevel()
    {
        currentState = GameState.MEMORIZE;
        // From here currentStimulus counts items shown so far, rising to currentLevel.
        currentStimulus = 0;
        currentStateText.text = "[Memorize]";
        displayNumber.gameObject.SetActive(true);
        stringStorage = new string[currentLevel];
        foreach (Image tile in tileArray)
        {
            tile.gameObject.SetActive(false);
        }
    }

    public void StartRecall()
    {
        currentState = GameState.RECALL;
        // Recall begins at the last item shown, because answers go in reverse.
        currentStimulus = stringStorage.Length - 1;
        currentStateText.text = "[Recall " + (currentStimulus + 1) + "/" + currentLevel + "]";
        // The enlarged label shrinks by one point per frame in Update until it is back to 20.
        currentStateText.fontSize = 30;
        for (int c = 0; c < tileArray.Length; c++)
        {
            tileArray[c].gameObject.SetActive(true);
        }
        displayNumber.gameObject.SetActive(false);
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

        // This timer runs every frame, and a press resets it to 0, so feedback images stay up for
        // about feedbackTimerThreshold seconds.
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
                // The last item keeps its full display interval; the next tick after that switches
                // to recall.
                if (currentStimulus < currentLevel)
                {
                    newStimTimer = 0;


                    int stim = -1;
                    bool foundRandomNumber = false;
                    while (!foundRandomNumber)
                    {
                        // Integer Random.Range excludes its upper bound, so indices run from 0 to
                        // stimBreadth - 2. The loop retries until the index differs from the
                        // previous one.
                        stim = Random.Range(0, stimBreadth - 1);
                        if (stim != previousNumber)
                        {
                            foundRandomNumber = true;
                            previousNumber = stim;
                        }
                    }
                    stringStorage[currentStimulus] = stringArray[stim];


                    displayNumber.text = stringStorage[currentStimulus];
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
