/*
 * Runs a sprite sequence memory game: each level draws stimBreadth distinct sprites and flashes
 * currentLevel of them one at a time, then the player taps tiles in the same order. Update drives
 * the timed MEMORIZE phase and the delayed level start. StartRecall swaps the single display for
 * the tile grid, and StimButtonPress scores each tap against stringStorage. A fully correct
 * sequence raises currentLevel by one and an error lowers it, then ToInitNewLevel schedules the
 * next InitNewLevel. Outside custom games the levels persist under "emojis" and "currentEmojis".
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

public enum StimType {COLORS = 1, GRID_POSITION = 2, IMAGES = 3, NUMBERS =4};
public enum GameMode{OrderedGridPosition = 0, OrderedOrganicPosition = 1, OrderedNumbers =2, OrderedColors = 3, OrderedEmojis =4, OrderedMixed =5, ReverseGridPosition = 6, ReverseOrganicPosition = 7, ReverseNumbers = 8, ReverseColors = 9, ReverseEmojis = 10, ReverseMixed = 11, UnorderedGridPosition = 12}; 
public enum GameState{MEMORIZE, RECALL, TRANSITIONING};
public enum SceneState{MAIN_MENU, IN_GAME};

public class ImagesScript : MonoBehaviour {
	[SerializeField] private int[] stringStorage;

	/// <summary>
	/// Starts at the threshold and is not reset when recall begins, so at the default pace the
	/// first stimulus of each level appears on the first MEMORIZE frame.
	/// </summary>
	[SerializeField] private float newStimTimer = 1.5f;

	private float newStimTimerThreshold = 1.5f;
	public float feedbackTimerThreshold = 0.12f;
	public float initLevelThreshold = 0.5f;

	public Texture2D texture;
	public Sprite[] sprites;
	public Sprite[] chosenSprites;

	public Image[] tileArray;

	private List<int> chosenSpriteNumbers;

	private int previousNumber;

	public int stimBreadth;

	public Image displayImage;
	public Text levelText;
	public Text currentStateText;
	public GameState currentState;
	public int currentStimulus;
	public int currentLevel;
	public int highestLevel = 1;
	public int averageLevel = 1;

	public Image correctImage;
	public Image wrongImage;
	public float feedbackTimer;

	public bool toInitNewLevel;
	public float initLevelTimer;

	public AudioSource correctAudio;
	public AudioSource errorAudio;

	private bool isCustomGame;

	public GameManager gameManager;
	private bool autoChangeLevel = true;

	public void BackButtonPress(){
			gameManager.RequestInterstitial();
		if(isCustomGame){
			SceneManager.LoadScene("custom_game_scene");
		} else {
			SceneManager.LoadScene("training_menu");
		}
	}

	/// <summary>
	/// Taps outside RECALL are ignored. s is a tile index, and StartRecall gives tile i the sprite
	/// chosenSprites[i], so s matches the indices Update stored in stringStorage.
	/// </summary>
	public void StimButtonPress(int s){//sayWhatIsee=> recall only
		if(currentState == GameState.RECALL){
			Debug.Log("Button number: "+s);
			if(s==stringStorage[currentStimulus]){
				Debug.Log("Correct!");
				correctAudio.Play();
				correctImage.gameObject.SetActive(true);
				feedbackTimer = 0;
				// Example: at level 4, correct taps at steps 0 to 2 only advance, and the correct
				// tap at step 3 ends the round.
				if(currentStimulus < currentLevel-1){
					currentStimulus++;
					currentStateText.text = "[Recall "+(currentStimulus+1)+"/"+currentLevel+"]";
				} else {
					if(autoChangeLevel){
						currentLevel = currentLevel + 1;
					}

					// Custom games never touch saved progress.
					if(!isCustomGame){
						gameManager.SetCurrentLevelPrefs("currentEmojis",currentLevel);
						// PlayerPrefs.Save runs only on a new best, while the current level goes
						// to the GameManager on every completed round.
						if(currentLevel > highestLevel){
							highestLevel = currentLevel;
							gameManager.SetHighestLevelPrefs("emojis",highestLevel);
							PlayerPrefs.Save();
						}
					}
					levelText.text = "Level "+currentLevel;
					ToInitNewLevel();
				}
			} else{
				Debug.Log("Incorrect!");
				errorAudio.Play();
				wrongImage.gameObject.SetActive(true);
				feedbackTimer = 0;
				// The level floor is 1, and an error leaves the best level untouched.
				if(currentLevel > 1 && autoChangeLevel){
					currentLevel = currentLevel - 1;
					levelText.text = "Level "+currentLevel;
				} 

				if(!isCustomGame){
					gameManager.SetCurrentLevelPrefs("currentEmojis",currentLevel);
				}

				ToInitNewLevel();
			}
		}
		
	}

	// Use this for initialization
	void Start () {
		gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
		// Custom games take level, pace and auto change from the GameManager; otherwise the best
		// and the current level are loaded, and an unsaved currentLevel keeps its serialized value.
		if(gameManager.currentIsCustomGame){
			isCustomGame = true;
			currentLevel = gameManager.customLevel;
			newStimTimerThreshold = gameManager.customTimePerItem;
			autoChangeLevel = gameManager.customAutoChangeLevel;
		} else {
			if(PlayerPrefs.HasKey("emojis")){
				highestLevel = PlayerPrefs.GetInt("emojis");
			}
			if(PlayerPrefs.HasKey("currentEmojis")){
				currentLevel = PlayerPrefs.GetInt("currentEmojis");
			}
		}
		levelText.text = "Level "+currentLevel;

		sprites = Resources.LoadAll<Sprite> (texture.name);
		chosenSprites = new Sprite[stimBreadth];
		chosenSpriteNumbers = new List<int>();
		
		InitNewLevel();
	}

	/// <summary>
	/// Only schedules the next level: Update calls InitNewLevel once initLevelTimer passes
	/// initLevelThreshold. Setting previousNumber to -1 lets the next level's first stimulus take
	/// any index.
	/// </summary>
	void ToInitNewLevel(){
		toInitNewLevel = true;
		initLevelTimer = 0;
		previousNumber = -1;
		foreach (Image t in tileArray)
        {
				t.gameObject.SetActive(false);

        }
	}

	/// <summary>
	/// Draws stimBreadth distinct sprite indices by retrying any index already chosen, so sprites
	/// needs at least stimBreadth entries. It then returns to MEMORIZE at step 0 with stringStorage
	/// sized to currentLevel.
	/// </summary>
	void InitNewLevel(){
		chosenSpriteNumbers.Clear();

		for(int i = 0; i < chosenSprites.Length; i++){
			bool unchosen = false;
			int randomNum = 0;
			while(!unchosen){
				bool repeated = false;
				randomNum = UnityEngine.Random.Range(0,sprites.Length);
				foreach(int currentNumber in chosenSpriteNumbers){
					if(randomNum == currentNumber){
						repeated = true;
					}
				}
				if(!repeated){
					unchosen = true;
				}
			}

			chosenSprites[i] = sprites[randomNum];
			chosenSpriteNumbers.Add(randomNum);
		}

		currentState = GameState.MEMORIZE; 
		currentStimulus = 0;
		currentStateText.text = "[Memorize]";

		stringStorage = new int[currentLevel];
		foreach (Image t in tileArray){
			t.gameObject.SetActive(false);
        }
	}

	/// <summary>
	/// Tile i shows chosenSprites[i], so tileArray must not be longer than chosenSprites. The 30 pt
	/// heading shrinks back to 20 in Update, one point per frame.
	/// </summary>
	public void StartRecall(){
		currentState = GameState.RECALL;
		currentStimulus = 0;
		currentStateText.text = "[Recall 1/"+currentLevel+"]";
		currentStateText.fontSize = 30;
		
		for(int i = 0; i < tileArray.Length; i++){
			tileArray[i].gameObject.SetActive(true);
			tileArray[i].sprite = chosenSprites[i];
		}
		displayImage.gameObject.SetActive(false);
	}

	// Update is called once per frame
	void Update () {
		if(currentStateText.fontSize > 20)
			{
				currentStateText.fontSize--;
			}
		
		if(Input.GetKeyDown(KeyCode.Escape)){
			BackButtonPress();
		}

		if(toInitNewLevel){
			initLevelTimer += Time.deltaTime;
			if(initLevelTimer > initLevelThreshold){
				toInitNewLevel = false;
				InitNewLevel();
			}
		}
		// Each tap resets feedbackTimer, so its feedback image stays up for about
		// feedbackTimerThreshold seconds.
		feedbackTimer += Time.deltaTime;
		if(feedbackTimer > feedbackTimerThreshold){
			feedbackTimer = 0;
			correctImage.gameObject.SetActive(false);
			wrongImage.gameObject.SetActive(false);
		}


		if(currentState == GameState.MEMORIZE){
			newStimTimer += Time.deltaTime;
			if(newStimTimer > newStimTimerThreshold){
				// After currentLevel stimuli, the next timer expiry starts recall, so the last
				// stimulus is also shown for a full interval.
				if(currentStimulus < currentLevel){
					displayImage.gameObject.SetActive(true);
					

					newStimTimer = 0;

					int stimNumber = -1;
					bool unchosen = false;

					while(!unchosen){
						// Integer Random.Range excludes its upper bound, so stimBreadth 9 gives 0
						// to 7. The index is redrawn until it differs from the previous one, so no
						// sprite repeats back to back.
						stimNumber = UnityEngine.Random.Range(0,stimBreadth-1);

						if(stimNumber != previousNumber){
							unchosen = true;
							previousNumber = stimNumber;
						}
					}

					stringStorage[currentStimulus] = stimNumber;
					displayImage.sprite = chosenSprites[stimNumber];

					currentStateText.text = "[Memorize "+ (currentStimulus+1) + "/" + currentLevel +"]";

					currentStimulus++;
				}else{
					StartRecall();
				}
			}
		}
	}
}
