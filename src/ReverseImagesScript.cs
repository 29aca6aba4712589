/*
 * Runs a reverse-order memory game with pictures: each level shows currentLevel pictures one at a
 * time, then the player must tap them back in reverse order. Start loads the level and sprite set,
 * and InitNewLevel picks the level's sprite pool and enters MEMORIZE. Update shows one item every
 * newStimTimerThreshold seconds and calls StartRecall after the last one. StimButtonPress then
 * checks presses against stringStorage from the end backwards. A wrong press or a finished
 * sequence goes through ToInitNewLevel, which hides the tiles and lets Update start the next level
 * after initLevelThreshold seconds. Level progress is saved through GameManager except in custom
 * games.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;

public class ReverseImagesScript : MonoBehaviour
{
    /// <summary>
    /// Holds the sequence shown in MEMORIZE as indexes into chosenSprites, sized to currentLevel by
    /// InitNewLevel and read from its last slot to its first during recall.
    /// </summary>
    private int[] stringStorage;

    public Texture2D texture;
    public Sprite[] sprites;
    public Sprite[] chosenSprites;
    public Image[] tileArray;
    /// <summary>
    /// Indexes into sprites already taken this level; InitNewLevel checks each random pick against
    /// it so chosenSprites holds no repeats.
    /// </summary>
    private List<int> chosenSpriteNumbers;
    /// <summary>
    /// Last index shown, so Update never shows the same picture twice in a row; ToInitNewLevel sets
    /// it to -1 so the first pick of a level is free.
    /// </summary>
    int previousNumber;
    public int stimBreadth;
    /// <summary>
    /// Starts equal to the threshold, and Update needs the timer strictly above it, so the first
    /// item appears after one frame's delta.
    /// </summary>
    private float newStimTimer = 1.5f;
    private float newStimTimerThreshold = 1.5f;
    public Image displayImage;
    public Text levelText;
    public Text currentStateText;
    public GameState currentState;
    public int currentStimulus;

    public int currentLevel;

    public Image correctImage;
    public Image wrongImage;
    public float feedbackTimer;

    public float feedbackTimerThreshold = 0.12f;

    public bool toInitNewLevel = false;
    public float initLevelTimer = 0f;
    public float initLevelThreshold = 0.5f;
    public AudioSource correctAudio;
    public AudioSource errorAudio;

    public int highestLevel = 1;
    public int averageLevel = 1;
    private bool isCustomGame = false;
    private bool autoChangeLevel = true;

    public GameManager gameManager;

    public void BackButtonPress()
    {
		gameManager.RequestInterstitial();
		if (isCustomGame) {
			SceneManager.LoadScene ("custom_game_scene");
		} else {
			SceneManager.LoadScene ("ReverseTrainingMenu");
		}
    }

    /// <summary>
    /// Acts only in RECALL, and presses must match stringStorage from the last index down to 0;
    /// e.g. with [3,0,5] the expected presses are 5, then 0, then 3. A correct press at index 0
    /// finishes the level and a wrong press ends it at once; both schedule a new level through
    /// ToInitNewLevel.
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
                // Restarting the feedback timer keeps the tick visible for feedbackTimerThreshold
                // seconds before Update hides it.
                feedbackTimer = 0f;
                if (currentStimulus > 0)
                {
                    currentStimulus--;
                    currentStateText.text = "[Recall " + (currentStimulus + 1) + "/" + currentLevel + "]";
                } else
                {
                    // With auto change off, as custom games may set, the same level repeats.
                    if (autoChangeLevel)
                    {
                        currentLevel++;
                    }

                    // Saves the new current level and, if it beats the stored best, the highest
                    // level too; custom games leave saved progress alone.
                    if (!isCustomGame)
                    {
                        gameManager.SetCurrentLevelPrefs("currentReverseEmojis", currentLevel);
                        if (currentLevel > highestLevel)
                        {
                            highestLevel = currentLevel;
                            gameManager.SetHighestLevelPrefs("ReverseEmojis", highestLevel);
                            PlayerPrefs.Save();
                        }
                    } 

                    levelText.text = "Level " + currentLevel;
                    ToInitNewLevel();
                }
            } else
            {
                Debug.Log("Incorrect!");
                errorAudio.Play();

                wrongImage.gameObject.SetActive(true);
                feedbackTimer = 0f;
                // Level never drops below 1; e.g. a miss at level 1 stays at level 1.
                if (currentLevel > 1 && autoChangeLevel)
                {
                    currentLevel--;
                    levelText.text = "Level " + currentLevel;
                }

                if (!isCustomGame)
                {
                    gameManager.SetCurrentLevelPrefs("currentReverseEmojis", currentLevel);
                }

                ToInitNewLevel();
            }
        }
    }

    /// <summary>
    /// Custom games take level, time per item and auto-change from GameManager. Normal games read
    /// the saved best and current level from PlayerPrefs and keep the inspector values when a key
    /// is missing.
    /// </summary>
    void Start()
    {
		gameManager = GameObject.Find ("GameManager").GetComponent<GameManager> ();
		if (gameManager.currentIsCustomGame) {
			isCustomGame = true;
			currentLevel = gameManager.customLevel;
			newStimTimerThreshold = gameManager.customTimePerItem;
			autoChangeLevel = gameManager.customAutoChangeLevel;
		} else {
			if (PlayerPrefs.HasKey ("ReverseEmojis")) {
				highestLevel = PlayerPrefs.GetInt ("ReverseEmojis");
			}
			if (PlayerPrefs.HasKey ("currentReverseEmojis")) {
				currentLevel = PlayerPrefs.GetInt ("currentReverseEmojis");
			}
		}
		levelText.text = "Level " + currentLevel;

		// Loads every sprite stored under the texture's name in Resources. chosenSprites is sized
		// to stimBreadth, so InitNewLevel's unique-pick loop only ends if at least stimBreadth
		// sprites load.
		sprites = Resources.LoadAll<Sprite>(texture.name);
		chosenSprites = new Sprite[stimBreadth];
		chosenSpriteNumbers = new List<int> ();

		InitNewLevel ();
    }

    /// <summary>
    /// Hides the tiles so no more presses land and arms the delay; InitNewLevel itself runs from
    /// Update once initLevelTimer passes initLevelThreshold.
    /// </summary>
    void ToInitNewLevel()
    {
		toInitNewLevel = true;
		initLevelTimer = 0f;
		previousNumber = -1;
		for (int i = 0; i < tileArray.Length; i++) {
			tileArray [i].gameObject.SetActive (false);
		}
    }

    /// <summary>
    /// Draws a fresh set of distinct sprites by retrying random indexes until one is not in
    /// chosenSpriteNumbers, then returns to MEMORIZE with a zeroed sequence of length currentLevel.
    /// </summary>
    void InitNewLevel()
    {
        chosenSpriteNumbers.Clear();
        for (int l = 0; l < chosenSprites.Length; l++) {
			bool foundUnique = false;
			int randomNum = 0;
			while (!foundUnique) {
				bool isDupe = false;
				randomNum = Random.Range (0, sprites.Length);
				foreach (int n in chosenSpriteNumbers) {
					if (randomNum == n) {
						isDupe = true;
					}
				}
				if (!isDupe) {
					foundUnique = true;
				}
			}
			chosenSprites [l] = sprites [randomNum];
			chosenSpriteNumbers.Add (randomNum);
		}

        currentState = GameState.MEMORIZE;
        currentStimulus = 0;
		currentStateText.text = "[Memorize]";
		stringStorage = new int[currentLevel];

        foreach (Image im in tileArray)
        {
            im.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Recall starts at the last stored item. Tile i shows chosenSprites[i], the same indexing
    /// stringStorage uses, so tileArray must not be longer than stimBreadth.
    /// </summary>
    public void StartRecall()
    {
        currentState = GameState.RECALL;
        currentStimulus = stringStorage.Length - 1;
        currentStateText.text = "[Recall " + (currentStimulus + 1) + "/" + currentLevel + "]";
        // Bumps the text to size 30; Update shrinks it by one per frame back to 20, giving a short
        // pulse.
        currentStateText.fontSize = 30;

		for (int i = 0; i < tileArray.Length; i++) {
			tileArray [i].gameObject.SetActive (true);
			tileArray [i].sprite = chosenSprites [i];
		}

		displayImage.gameObject.SetActive (false);
    }

    void Update()
    {
        if (currentStateText.fontSize > 20)
        {
            currentStateText.fontSize = currentStateText.fontSize - 1;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BackButtonPress();
        }

        if (toInitNewLevel)
        {
            initLevelTimer = initLevelTimer + Time.deltaTime;

            if (initLevelTimer > initLevelThreshold)
            {
                toInitNewLevel = false;
                InitNewLevel();
            }
        }

        // Runs every frame, so the feedback images disappear about feedbackTimerThreshold seconds
        // after the last press reset the timer.
        feedbackTimer = feedbackTimer + Time.deltaTime;
        if (feedbackTimer > feedbackTimerThreshold)
        {
            feedbackTimer = 0f;
            correctImage.gameObject.SetActive(false);
            wrongImage.gameObject.SetActive(false);
        }

        if (currentState == GameState.MEMORIZE)
        {
            newStimTimer = newStimTimer + Time.deltaTime;

            // Shows one item per threshold period. After all currentLevel items are shown, the
            // else branch calls StartRecall without resetting the timer, so the next level's first
            // item shows on its first MEMORIZE frame.
            if (newStimTimer > newStimTimerThreshold)
            {
                if (currentStimulus < currentLevel)
                {
                    displayImage.gameObject.SetActive(true);
                    
                    newStimTimer = 0f;
                    int stimNumber = -1;
                    bool foundUnique = false;
					while (!foundUnique)
					{
						// The integer Random.Range excludes its upper bound, so stimBreadth 6
						// gives picks in 0..4. Because previousNumber is excluded, stimBreadth
						// must be at least 3 for this loop to end.
						stimNumber = Random.Range(0, stimBreadth - 1);
                        if (stimNumber != previousNumber)
                        {
                            foundUnique = true;
							previousNumber = stimNumber;
                        }
					}

					stringStorage[currentStimulus] = stimNumber;
                    displayImage.sprite = chosenSprites[stimNumber];

                    currentStateText.text = "[Memorize " + (currentStimulus + 1) + "/" + currentLevel + "]";
                    
                    currentStimulus++;
                } else
                {
                    StartRecall();
                }
            }
        }
    }
}
