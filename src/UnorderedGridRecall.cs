/*
 * Runs an unordered spatial-span trial on a grid. Memorize steps light tiles one at a time and
 * append each index to numberStorage; at recall the player may tap the shown tiles in any order.
 * Each correct tap removes one matching entry, so a tile shown twice must be tapped twice, and a
 * tap on a tile no longer listed counts as an error. currentStimulus counts correct taps upward,
 * and a correct tap made when it equals currentLevel - 1 passes the level. Pauses, level changes
 * and saving through GameManager and PlayerPrefs only outside custom games follow the reverse grid
 * trial.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UnorderedGridRecall : MonoBehaviour
{
    public Image[] tileArray;
    public int stimBreadth;
    float newStimTimer = 1.5f;
    float newStimTimerThreshold = 1.5f;
    public Text levelText;
    public Text currentStateText;

    GameState currentState;
    int currentStimulus;
    /// <summary>
    /// Tiles still to be recalled: filled during memorize and emptied by correct taps.
    /// </summary>
    List<int> numberStorage;

    int currentLevel = 1;
    int previousTile = -1;

    public Image correctImage;
    public Image wrongImage;
    public float feedbackTimer;
    public float feedBackTimerThreshold = 0.12f;

    public bool toInitNewLevel;
    public float initLevelTimer;
    public float initLevelTheshold = 0.5f;

    int highestLevel;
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
            SceneManager.LoadScene("UnorderedTrainingMenu");
        }
    }

    /// <summary>
    /// Besides reporting a match, removes it: finds the last index holding buttonNo, removes that
    /// entry, and returns true; otherwise it returns false and leaves the list unchanged. Example:
    /// with [3, 5, 3], tapping 3 removes index 2 and leaves [3, 5].
    /// </summary>
    bool DoesStorageContainNumber(int buttonNo)
    {
        bool found = false;
        int assignedIndex = 0;
        for (int a = 0; a < numberStorage.Count; a++)
        {
            if (numberStorage[a] == buttonNo)
            {
                found = true;
                assignedIndex = a;
            }
        }
        if (found)
        {
            numberStorage.RemoveAt(assignedIndex);
            return true;
        }
        else
        {
            return false;
        }
    }

    public void StimButtonPress(int buttonNo)
    {
        if (currentState == GameState.RECALL)
        {
            Debug.Log("Button number: " + buttonNo);
            if (DoesStorageContainNumber(buttonNo))
            {
                Debug.Log("Correct!");
                correctAudio.Play();
                correctImage.gameObject.SetActive(true);
                feedbackTimer = 0;
                // currentStimulus counts correct taps, so the tap made when it equals currentLevel
                // - 1 is the last. Example: at level 3 the taps arrive with counts 0, 1, 2.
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
                        gameManager.SetCurrentLevelPrefs("currentUnorderedPositiongrid", currentLevel);
                        if (currentLevel > highestLevel)
                        {
                            highestLevel = currentLevel;
                            gameManager.SetHighestLevelPrefs("unorderedPositiongrid", highestLevel);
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
                    gameManager.SetCurrentLevelPrefs("currentUnorderedPositiongrid", currentLevel);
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
            if (PlayerPrefs.HasKey("unorderedPositiongrid"))
            {
                highestLevel = PlayerPrefs.GetInt("unorderedPositiongrid");
            }
            if (PlayerPrefs.HasKey("currentUnorderedPositiongrid"))
            {
                currentLevel = PlayerPrefs.GetInt("currentUnorderedPositiongrid");
            }
        }
        levelText.text = "Level " + currentLevel;
        InitNewLevel();
        foreach (Image tile in tileArray)
        {
            tile.color = Color.gray;
        }
    }

    void ToInitNewLevel()
    {
        currentState = GameState.TRANSITIONING;
        toInitNewLevel = true;
        initLevelTimer = 0;
        // Clears the repeat guard, so the next level may open on the previous level's last tile.
        previousTile = -1;
    }

    void InitNewLevel()
    {
        currentState = GameState.MEMORIZE;
        currentStimulus = 0;
        currentStateText.text = "[Memorize]";
        // A fresh empty list, since correct taps consume entries from the previous one.
        numberStorage = new List<int>();
    }

    void StartRecall()
    {
        currentState = GameState.RECALL;
        // Counts upward from 0, because order does not matter here.
        currentStimulus = 0;
        currentStateText.fontSize = 30;
        foreach (Image tile in tileArray)
        {
            tile.color = Color.gray;
        }
        // Matches the label StimButtonPress builds when currentStimulus is 0.
        currentStateText.text = "[Recall 1/" + currentLevel + "]";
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
            if (initLevelTimer > initLevelTheshold)
            {
                toInitNewLevel = false;
                InitNewLevel();
            }
        }

        // A press resets this timer to 0, so feedback images stay up for about
        // feedBackTimerThreshold seconds.
        feedbackTimer += Time.deltaTime;
        if (feedbackTimer > feedBackTimerThreshold)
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
                    foreach (Image tile in tileArray)
                    {
                        tile.color = Color.gray;
                    }

                    int stim = 0;
                    bool foundRandomTile = false;
                    while (!foundRandomTile)
                    {
                        // Integer Random.Range excludes its upper bound. Only consecutive repeats
                        // are blocked, so a tile can return later in the same sequence, such as 3,
                        // 5, 3.
                        stim = Random.Range(0, stimBreadth - 1);
                        if (stim != previousTile)
                        {
                            foundRandomTile = true;
                            previousTile = stim;
                        }
                    }
                    // Appended in display order; recall ignores that order.
                    numberStorage.Add(stim);
                    tileArray[stim].color = Color.black;
                    currentStateText.text = "[Memorize " + (currentStimulus + 1) + "/" + currentLevel + "]";
                    currentStimulus++;
                }
                else
                {
                    // Reached one interval after the last tile, so that tile stays black for a
                    // full interval.
                    StartRecall();
                }
            }
        }
    }
}
