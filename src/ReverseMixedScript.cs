/*
 * Runs the mixed reverse-order memory game. Each item is a random index shown as a colour, a grid
 * cell, a picture or a number, and the player answers the items in reverse order using the input
 * set for each item's form. Update picks an index and a type code per item and stores them in
 * numberStorage and stimTypeArray. StartRecall and StimButtonPress read them back from the last
 * item down and show the matching input set. Wrong answers and completed sequences both go through
 * ToInitNewLevel, and Update starts the next level after initLevelThreshold seconds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;

public class ReverseMixedScript : MonoBehaviour
{
    /// <summary>
    /// Form of each item, parallel to numberStorage; recall uses it to choose which input set to
    /// show for the item being answered.
    /// </summary>
    private StimType[] stimTypeArray;
    /// <summary>
    /// Type code of the last item shown; -1 lets the first item take any code. It is not reset
    /// between levels.
    /// </summary>
    private int previousStimTypeCode = -1;
    /// <summary>
    /// The index shown for each item, which is also the expected button value at recall, read from
    /// the last slot to the first.
    /// </summary>
    private int[] numberStorage;

    public Texture2D texture;
    public Sprite[] sprites;
    public Sprite[] chosenSprites;
    private List<int> chosenSpriteNumbers;

    /// <summary>
    /// Colour and grid-position answers share this set of images, told apart by colour: colorArray
    /// entries for COLORS, grey for GRID_POSITION.
    /// </summary>
    public Image[] posAndColorInputArray;
    public Image[] imageInputArray;
    public Image[] numberTileArray;
    public Text[] numberTextArray;
    /// <summary>
    /// Nine colours set in Start; any index into it, for a shown colour or a coloured input, must
    /// be below 9.
    /// </summary>
    private Color[] colorArray;

    int previousNumber;
    public int stimBreadth;
    private float newStimTimer = 1.5f;
    private float newStimTimerThreshold = 1.5f;
    public Text displayNumber;
    public Image imageImage;
    public Image colorImage;

    /// <summary>
    /// Grid cells that display a GRID_POSITION item; the cell at the item's index turns black.
    /// </summary>
    public Image[] displayPosGridArray;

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
    /// Acts only in RECALL and checks the press against numberStorage at currentStimulus. With
    /// items left, a correct answer steps back one item and shows the input set for that item's
    /// type; at index 0 it levels up. A wrong answer ends the level. E.g. items [2 as COLORS, 5 as
    /// NUMBERS] expect 5 on the number tiles, then 2 on the coloured tiles.
    /// </summary>
    public void StimButtonPress(int s)
    {

        if (currentState == GameState.RECALL)
        {
            Debug.Log("Button number: " + s);

            if (s == numberStorage[currentStimulus])
            {
                Debug.Log("Correct!");
                correctAudio.Play();
                correctImage.gameObject.SetActive(true);
                feedbackTimer = 0f;

                // Hides every input set before the next one is shown. All three arrays are indexed
                // with posAndColorInputArray's length, so imageInputArray and numberTileArray must
                // be at least that long.
                for (int i = 0; i < posAndColorInputArray.Length; i++) {
                    posAndColorInputArray [i].gameObject.SetActive (false);
                    imageInputArray [i].gameObject.SetActive (false);
                    numberTileArray [i].gameObject.SetActive (false);
                }


                if (currentStimulus > 0)
                {
                    currentStimulus--;
                    currentStateText.text = "[Recall " + (currentStimulus + 1) + "/" + currentLevel + "]";
                    // Picks the next input set from the type of the item now being answered, as
                    // StartRecall does for the first one.
                    switch(stimTypeArray[currentStimulus])
                    {
					case StimType.COLORS:
					for (int i = 0; i < posAndColorInputArray.Length; i++) {
						posAndColorInputArray [i].gameObject.SetActive (true);
						posAndColorInputArray [i].color = colorArray [i];
					}
					break;
					case StimType.GRID_POSITION:
					for (int i = 0; i < posAndColorInputArray.Length; i++) {
						posAndColorInputArray [i].gameObject.SetActive (true);
						posAndColorInputArray [i].color = Color.gray;
					}
					break;
					case StimType.IMAGES:
					for (int i = 0; i < imageInputArray.Length; i++) {
						imageInputArray [i].gameObject.SetActive (true);
						// Picture tile i shows chosenSprites[i], the indexing used when the item
						// was displayed, so the stored index names the tile holding the shown
						// picture.
						imageInputArray [i].sprite = chosenSprites [i];
					}
					break;
					case StimType.NUMBERS:
					for (int i = 0; i < imageInputArray.Length; i++) {
						numberTileArray[i].gameObject.SetActive(true);
						// Labels count from 1, like the number display, which shows the stored
						// index plus one; e.g. stored 4 appears as 5 and sits on tile 4.
						numberTextArray [i].text = string.Empty + (i+1);
					}
					break;
                    }
                } else
                {

				// After the last item, all inputs stay hidden until the next level's recall.
				for (int i = 0; i < posAndColorInputArray.Length; i++) {
					posAndColorInputArray [i].gameObject.SetActive (false);
					imageInputArray [i].gameObject.SetActive (false);
					numberTileArray [i].gameObject.SetActive (false);
				}
                    if (autoChangeLevel)
                    {
                        currentLevel++;
                    }

                    // Custom games do not touch saved progress. Otherwise the current level is
                    // saved, and the best level under ReverseMixed is raised when beaten.
                    if (!isCustomGame)
                    {
                        gameManager.SetCurrentLevelPrefs("currentReverseMixed", currentLevel);
                        if (currentLevel > highestLevel)
                        {
                            Debug.Log("Setting prefs for mixed: " + currentLevel);
                            highestLevel = currentLevel;
                            gameManager.SetHighestLevelPrefs("ReverseMixed", highestLevel);
                            PlayerPrefs.Save();
                        }
                    } 

                    levelText.text = "Level " + currentLevel;
                    ToInitNewLevel();
                }
            } else
            {
				// A wrong answer hides every input set at once, so no further presses are shown a
				// valid set until the next recall.
				for (int i = 0; i < posAndColorInputArray.Length; i++) {
					posAndColorInputArray [i].gameObject.SetActive (false);
					imageInputArray [i].gameObject.SetActive (false);
					numberTileArray [i].gameObject.SetActive (false);
				}

                Debug.Log("Incorrect!");
                errorAudio.Play();

                wrongImage.gameObject.SetActive(true);
                feedbackTimer = 0f;
                // Drops one level when auto change is on, never below 1.
                if (currentLevel > 1 && autoChangeLevel)
                {
                    currentLevel--;
                    levelText.text = "Level " + currentLevel;
                }

                if (!isCustomGame)
                {
                    gameManager.SetCurrentLevelPrefs("currentReverseMixed", currentLevel);
                }

                ToInitNewLevel();
            }
        }
    }

    /// <summary>
    /// Custom games take level, item time and auto-change from GameManager. Normal games load the
    /// best and current level from PlayerPrefs, with best falling back to 1.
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
            if (PlayerPrefs.HasKey("ReverseMixed"))
            {
                highestLevel = PlayerPrefs.GetInt("ReverseMixed");
                Debug.Log("Has prefs: highest level: " + highestLevel);
            } else
            {
                highestLevel = 1;
            }
            if (PlayerPrefs.HasKey("currentReverseMixed"))
            {
                currentLevel = PlayerPrefs.GetInt("currentReverseMixed");
            }
        }
		levelText.text = "Level " + currentLevel;

        // Order matters: a COLORS item with index k is shown as colorArray[k], and coloured input
        // k uses the same entry.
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


        // Picks stimBreadth distinct sprites by retrying any random index already in
        // chosenSpriteNumbers; the loop only ends if sprites has at least stimBreadth entries.
        sprites = Resources.LoadAll<Sprite>(texture.name);
        chosenSprites = new Sprite[stimBreadth];
        chosenSpriteNumbers = new List<int>();
        for (int l = 0; l < chosenSprites.Length; l++)
        {
            bool foundUnique = false;
            int randomNum = 0;
            while (!foundUnique)
            {
                bool isDupe = false;
                randomNum = Random.Range(0, sprites.Length);
                foreach (int n in chosenSpriteNumbers)
                {
                    if (randomNum == n)
                    {
                        isDupe = true;
                    }
                }
                if (!isDupe)
                {
                    foundUnique = true;
                }
            }
            chosenSprites[l] = sprites[randomNum];
            chosenSpriteNumbers.Add(randomNum);
        }

        // Starts with all input sets hidden, since none is used until recall.
        for (int i = 0; i < posAndColorInputArray.Length; i++)
        {
            posAndColorInputArray[i].gameObject.SetActive(false);
            imageInputArray[i].gameObject.SetActive(false);
            numberTileArray[i].gameObject.SetActive(false);
        }

        InitNewLevel();
    }

    /// <summary>
    /// Arms the delayed restart, which Update completes by calling InitNewLevel. previousNumber is
    /// reset so the new level's first index is unconstrained.
    /// </summary>
    void ToInitNewLevel()
    {
        toInitNewLevel = true;
        initLevelTimer = 0f;
        previousNumber = -1;
        for (int i = 0; i < posAndColorInputArray.Length; i++)
        {
            posAndColorInputArray[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Redraws the level's distinct sprites, returns to MEMORIZE, and allocates numberStorage and
    /// stimTypeArray of length currentLevel, which Update fills one slot per item.
    /// </summary>
    void InitNewLevel()
    {
        chosenSpriteNumbers.Clear();
        for (int l = 0; l < chosenSprites.Length; l++)
        {
            bool foundUnique = false;
            int randomNum = 0;
            while (!foundUnique)
            {
                bool isDupe = false;
                randomNum = Random.Range(0, sprites.Length);
                foreach (int n in chosenSpriteNumbers)
                {
                    if (randomNum == n)
                    {
                        isDupe = true;
                    }
                }
                if (!isDupe)
                {
                    foundUnique = true;
                }
            }
            chosenSprites[l] = sprites[randomNum];
            chosenSpriteNumbers.Add(randomNum);
        }
        currentState = GameState.MEMORIZE;
        currentStimulus = 0;
        currentStateText.text = "[Memorize]";
        displayNumber.gameObject.SetActive(true);
        numberStorage = new int[currentLevel];
        stimTypeArray = new StimType[currentLevel];

        foreach (Image s in posAndColorInputArray)
        {
            s.gameObject.SetActive(false);
        }

        foreach (Image s in displayPosGridArray)
        {
            s.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Recall begins at the last item. Every display element and input set is hidden, then only the
    /// set for that item's type is shown. numberStorage.Length equals currentLevel, so the counter
    /// starts at currentLevel of currentLevel.
    /// </summary>
    public void StartRecall()
    {
        currentState = GameState.RECALL;
        currentStimulus = numberStorage.Length - 1;
        currentStateText.text = "[Recall " + (currentStimulus + 1) + "/" + currentLevel + "]";
        // Update shrinks this back to 20 by one size per frame.
        currentStateText.fontSize = 30;
        displayNumber.gameObject.SetActive(false);
        imageImage.gameObject.SetActive(false);
        colorImage.gameObject.SetActive(false);

        foreach (Image s in displayPosGridArray)
        {
            s.gameObject.SetActive(false);
        }

        for (int i = 0; i < posAndColorInputArray.Length; i++) {
            posAndColorInputArray [i].gameObject.SetActive (false);
            imageInputArray [i].gameObject.SetActive (false);
            numberTileArray [i].gameObject.SetActive (false);
        }
    

        Debug.Log("recall:" + stimTypeArray[currentStimulus]);

        switch (stimTypeArray[currentStimulus])
        {

            case StimType.COLORS:
                for (int i = 0; i < posAndColorInputArray.Length; i++) {
                    posAndColorInputArray [i].gameObject.SetActive (true);
                    posAndColorInputArray [i].color = colorArray [i];
                }
                
                break;
            case StimType.GRID_POSITION:
                for (int i = 0; i < posAndColorInputArray.Length; i++) {
                    posAndColorInputArray [i].gameObject.SetActive (true);
                    posAndColorInputArray [i].color = Color.gray;
                }
                
                break;
            case StimType.IMAGES:
                for (int i = 0; i < imageInputArray.Length; i++) {
                    imageInputArray [i].gameObject.SetActive (true);
                    imageInputArray [i].sprite = chosenSprites [i];
                }
            
                break;
            case StimType.NUMBERS:
                
                for (int i = 0; i < imageInputArray.Length; i++) {
                    numberTileArray[i].gameObject.SetActive(true);
                    numberTextArray [i].text = string.Empty + (i+1);
                }
                break;
        }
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
        // after a press reset the timer.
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

            // Shows one item per threshold period. The else branch calls StartRecall without
            // resetting newStimTimer, so the next level's first item shows on its first MEMORIZE
            // frame.
            if (newStimTimer > newStimTimerThreshold)
            {
                if (currentStimulus < currentLevel)
                {
                    
                    newStimTimer = 0f;
                    int stimNumber = -1;
                    bool foundUnique = false;
                    while (!foundUnique)
                    {
                        // The integer Random.Range excludes its upper bound, so stimBreadth 9
                        // gives 0..7. Skipping previousNumber needs at least two values, so
                        // stimBreadth must be at least 3.
                        stimNumber = Random.Range(0, stimBreadth - 1);
                        if (stimNumber != previousNumber)
                        {
                            foundUnique = true;
                            previousNumber = stimNumber;
                        }
                    }

                    // The index is stored before the type is chosen. Every form displays this same
                    // index, so the answer is the same number whatever form the item took.
                    numberStorage[currentStimulus] = stimNumber;

                    Debug.Log("Number stim: " + numberStorage[currentStimulus]);

                    // Random.Range(1, 5) yields codes 1 to 4, which are cast to StimType. Retrying
                    // until the code differs from previousStimTypeCode means two items in a row
                    // never share a form.
                    int typeNumber = 0;
                    bool foundDifferent = false;
                    while (!foundDifferent)
                    {
                        typeNumber = Random.Range(1, 5);
                        if (typeNumber != previousStimTypeCode) {
                            foundDifferent = true;
                        }
                    }
                    stimTypeArray[currentStimulus] = (StimType)typeNumber;
                    previousStimTypeCode = typeNumber;
                    // Hides every display element before showing the one for this item, since the
                    // previous item may have used another form.
                    colorImage.gameObject.SetActive(false);
                    foreach (Image display in displayPosGridArray)
                    {
                        display.gameObject.SetActive(false);
                    }
                    imageImage.gameObject.SetActive(false);
                    displayNumber.gameObject.SetActive(false);
                    Debug.Log(stimTypeArray[currentStimulus]);
                    switch (stimTypeArray[currentStimulus])
                    {

                        case StimType.COLORS:
                            colorImage.gameObject.SetActive(true);
                            // stimNumber indexes colorArray here, so it must stay below its 9
                            // entries.
                            colorImage.color = colorArray[stimNumber];
                            break;
                        case StimType.GRID_POSITION:
                            foreach (Image display in displayPosGridArray)
                            {
                                display.gameObject.SetActive(true);
                                display.color = Color.gray;
                            }

                            // The grid needs more than stimNumber cells. The chosen cell is black
                            // and the rest are grey.
                            displayPosGridArray[numberStorage[currentStimulus]].color = Color.black;
    
                            break;
                        case StimType.IMAGES:
                            imageImage.gameObject.SetActive(true);
                            // Shows chosenSprites[stimNumber], the same sprite picture tile
                            // stimNumber shows at recall.
                            imageImage.sprite = chosenSprites[stimNumber];
                            break;
                        case StimType.NUMBERS:
                            
                            displayNumber.gameObject.SetActive(true);
                            // Shown one-based, so index 0 appears as 1.
                            displayNumber.text = string.Empty + (numberStorage[currentStimulus] + 1);

                            break;
                    }

                    currentStateText.text = "[Memorize " + (currentStimulus+1) + "/" + currentLevel + "]";
                    
                    currentStimulus++;
                } else
                {
                    StartRecall();
                }
            }
        }
    }
}
