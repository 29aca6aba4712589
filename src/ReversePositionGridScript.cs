/*
 * Runs a reverse spatial-span trial on a fixed grid of tiles. Each memorize step grays every tile,
 * blackens one random tile, and stores its index in numberStorage. At recall all tiles turn gray,
 * and StimButtonPress expects tile indices in the reverse of display order. A full correct pass
 * raises the level and any error lowers it. ToInitNewLevel sets TRANSITIONING for a half-second
 * pause before Update calls InitNewLevel, and progress is saved through GameManager and
 * PlayerPrefs only outside custom games.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ReversePositionGridScript : MonoBehaviour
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
    /// Tile index lit at each step, sized to currentLevel.
    /// </summary>
    int[] numberStorage;

    int currentLevel = 1;
    /// <summary>
    /// Keeps the same tile from lighting twice in a row; reset to -1 between levels.
    /// </summary>
    int previousTile = -1;

    public Image correctImage;
    public Image wrongImage;
    public float feedbackTimer;
    public float feedBackTimerThreshold = 0.12f;

    public bool toInitNewLevel;
    public float initLevelTimer;
    public float initLevelTheshold = 0.5f;

    /// <summary>
    /// Stays 0 when no saved key exists, so in a regular game the first completed level above 0 is
    /// saved as the highest.
    /// </summary>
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
            SceneManager.LoadScene("ReverseTrainingMenu");
        }
    }

    /// <summary>
    /// buttonNo is a tile index and must match that tile's position in tileArray.
    /// </summary>
    public void StimButtonPress(int buttonNo)
    {
        if (currentState == GameState.RECALL)
        {
            Debug.Log("Button number: " + buttonNo);
            if (buttonNo == numberStorage[currentStimulus])
            {
                Debug.Log("Correct!");
                correctAudio.Play();
                correctImage.gameObject.SetActive(true);
                feedbackTimer = 0;
                // Counts down from the last tile shown. Example: shown 5, 2, 8 expects taps 8, 2,
                // 5.
                if (currentStimulus > 0)
                {
                    currentStimulus--;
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
                        gameManager.SetCurrentLevelPrefs("currentReversePositiongrid", currentLevel);
                        if (currentLevel > highestLevel)
                        {
                            highestLevel = currentLevel;
                            gameManager.SetHighestLevelPrefs("ReversePositionGrid", highestLevel);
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
                    gameManager.SetCurrentLevelPrefs("currentReversePositiongrid", currentLevel);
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
            if (PlayerPrefs.HasKey("ReversePositionGrid"))
            {
                highestLevel = PlayerPrefs.GetInt("ReversePositionGrid");
            }
            if (PlayerPrefs.HasKey("currentReversePositiongrid"))
            {
                currentLevel = PlayerPrefs.GetInt("currentReversePositiongrid");
            }
        }
        levelText.text = "Level " + currentLevel;
        InitNewLevel();
        // Tiles stay visible throughout: gray is the idle colour and black marks the tile
        // currently shown.
        foreach (Image tile in tileArray)
        {
            tile.color = Color.gray;
        }
    }

    /// <summary>
    /// The tiles stay gray and on screen during the pause, so TRANSITIONING ignores their taps.
    /// </summary>
    void ToInitNewLevel()
    {
        currentState = GameState.TRANSITIONING;
        toInitNewLevel = true;
        initLevelTimer = 0;
        previousTile = -1;
    }

    void InitNewLevel()
    {
        currentState = GameState.MEMORIZE;
        currentStimulus = 0;
        currentStateText.text = "[Memorize]";
        // Tile colours are left unchanged here; the first memorize step grays them again.
        numberStorage = new int[currentLevel];
    }

    void StartRecall()
    {
        currentState = GameState.RECALL;
        // Recall starts from the last stored tile.
        currentStimulus = numberStorage.Length - 1;
        // The larger font shrinks one point per frame in Update, back to 20.
        currentStateText.fontSize = 30;
        foreach (Image tile in tileArray)
        {
            tile.color = Color.gray;
        }
        currentStateText.text = "[Recall " + (currentStimulus + 1) + "/" + currentLevel + "]";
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
                // The last tile stays black for a full interval before recall begins.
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
                        // Integer Random.Range excludes its upper bound, so tiles 0 to stimBreadth
                        // - 2 can be drawn; the loop retries until the tile differs from the
                        // previous one.
                        stim = Random.Range(0, stimBreadth - 1);
                        if (stim != previousTile)
                        {
                            foundRandomTile = true;
                            previousTile = stim;
                        }
                    }
                    numberStorage[currentStimulus] = stim;
                    tileArray[stim].color = Color.black;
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
