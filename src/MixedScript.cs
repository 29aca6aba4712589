/*
 * Runs the mixed memory game: each step of a sequence gets a random index and a random stimulus
 * type (color, grid position, sprite or number), and recall asks for the same index using inputs
 * built for that step's type. Start loads saved or custom levels and sets up the colors and
 * sprites. Update shows one stimulus every newStimTimerThreshold seconds and then calls
 * StartRecall, and StimButtonPress checks the taps against numberStorage in order. Results raise
 * or lower currentLevel and go through ToInitNewLevel, which delays the next InitNewLevel by
 * initLevelThreshold seconds. Outside custom games the levels persist under "mixed" and
 * "currentMixed".
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

public class MixedScript : MonoBehaviour {
	/// <summary>
	/// Holds the type shown at each step, parallel to numberStorage. StimButtonPress reads it to
	/// decide which inputs to show for the next step.
	/// </summary>
	[SerializeField] private StimType[] stimTypeArray;
	[SerializeField] private int[] numberStorage;

	/// <summary>
	/// The type code of the last shown stimulus. It starts at -1 so the first step may take any
	/// type, and it is not reset between levels.
	/// </summary>
	[SerializeField] private int previousStimTypeCode = -1;

	[SerializeField] private float newStimTimer = 1.5f;
	[SerializeField] private float newStimTimerThreshold = 1.5f;
	public float feedbackTimerThreshold = 0.12f;
	public float initLevelThreshold = 0.5f;

	public Texture2D texture;
	public Sprite[] sprites;
	public Sprite[] chosenSprites;
	private List<int> chosenSpriteNumbers;
	public Image[] posAndColorInputArray;
	public Image[] imageInputArray;
	public Image[] numberTileArray;
	public Text[] numberTextArray;

	/// <summary>
	/// Nine colors set in Start. Color stimulus n is shown as colorArray[n] and color input i is
	/// painted colorArray[i], so indices must stay below 9.
	/// </summary>
	private Color[] colorArray;

	private int previousNumber;

	public int stimBreadth;

	public Text displayNumber;
	public Image imageImage;
	public Image colorImage;
	public Image[] displayPosGridArray;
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
	/// Scores one tap during RECALL. For every type the answer is an index: color button i, grid
	/// cell i, sprite tile i (showing chosenSprites[i]) and number tile i (labelled i+1) all send
	/// i, which matches how Update rendered numberStorage. All three input arrays are looped over
	/// with posAndColorInputArray's length, so each must be at least that long.
	/// </summary>
	public void StimButtonPress(int s){//Recall for variable stim type
		if(currentState == GameState.RECALL){
			Debug.Log("Button number: "+s);
			if(s==numberStorage[currentStimulus]){
				Debug.Log("Correct!");
				correctAudio.Play();
				correctImage.gameObject.SetActive(true);
				feedbackTimer = 0;
				// All inputs are hidden before the next step's set is shown, because consecutive
				// steps may use different types.
				for(int i = 0; i < posAndColorInputArray.Length; i++){
					posAndColorInputArray[i].gameObject.SetActive(false);
					imageInputArray[i].gameObject.SetActive(false);
					numberTileArray[i].gameObject.SetActive(false);
				}
				if(currentStimulus < currentLevel-1){
					currentStimulus++;
					
					currentStateText.text = "[Recall "+(currentStimulus+1)+"/"+currentLevel+"]";

					// Rebuilds the inputs for the new step's type. Colors and grid positions share
					// posAndColorInputArray and differ only in tint.
					switch(stimTypeArray[currentStimulus]){
						case StimType.COLORS:
							for(int i = 0; i < posAndColorInputArray.Length; i++){
								posAndColorInputArray[i].gameObject.SetActive(true);
								posAndColorInputArray[i].color = colorArray[i];
							}
							break;
						case StimType.GRID_POSITION:
							for(int i = 0; i < posAndColorInputArray.Length; i++){
								posAndColorInputArray[i].gameObject.SetActive(true);
								posAndColorInputArray[i].color = Color.gray;
							}
							break;
						case StimType.IMAGES:
							for(int i = 0; i < imageInputArray.Length; i++){
								imageInputArray[i].gameObject.SetActive(true);
								imageInputArray[i].sprite = chosenSprites[i];
							}
							break;
						case StimType.NUMBERS:
							for(int i = 0; i < imageInputArray.Length; i++){
								numberTileArray[i].gameObject.SetActive(true);
								numberTextArray[i].text = string.Empty+(i+1);
							}
							break;
					}

				} else {
					for(int i = 0; i < posAndColorInputArray.Length; i++){
						posAndColorInputArray[i].gameObject.SetActive(false);
						imageInputArray[i].gameObject.SetActive(false);
						numberTileArray[i].gameObject.SetActive(false);
					}
					// Example: finishing level 5 with auto change on stores current level 6, and
					// if the best was 5 it also stores best 6 with an immediate PlayerPrefs.Save.
					if(autoChangeLevel){
						currentLevel = currentLevel + 1;
					}

					if(!isCustomGame){
						gameManager.SetCurrentLevelPrefs("currentMixed",currentLevel);
						if(currentLevel > highestLevel){
							highestLevel = currentLevel;
							gameManager.SetHighestLevelPrefs("mixed",highestLevel);
							PlayerPrefs.Save();
						}
					}
						levelText.text = "Level "+currentLevel;
					ToInitNewLevel();

				}
			} else{

				for(int i = 0; i < posAndColorInputArray.Length; i++){
					posAndColorInputArray[i].gameObject.SetActive(false);
					imageInputArray[i].gameObject.SetActive(false);
					numberTileArray[i].gameObject.SetActive(false);
				}

				Debug.Log("Incorrect!");
				errorAudio.Play();
				wrongImage.gameObject.SetActive(true);
				feedbackTimer = 0;
				// The level floor is 1, and an error stores only the current level.
				if(currentLevel > 1 && autoChangeLevel){
					currentLevel = currentLevel - 1;
					levelText.text = "Level "+currentLevel;
				} 

				if(!isCustomGame){
					gameManager.SetCurrentLevelPrefs("currentMixed",currentLevel);
				}
				ToInitNewLevel();
			}
		}
	}

	// Use this for initialization
	void Start () {
		gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();

		if(gameManager.currentIsCustomGame){
			isCustomGame = true;
			currentLevel = gameManager.customLevel;
			newStimTimerThreshold = gameManager.customTimePerItem;
			autoChangeLevel = gameManager.customAutoChangeLevel;
		} else{
			if(PlayerPrefs.HasKey("mixed")){
				highestLevel = PlayerPrefs.GetInt("mixed");
			}
			if(PlayerPrefs.HasKey("currentMixed")){
				currentLevel = PlayerPrefs.GetInt("currentMixed");
			}
		}
		levelText.text = "Level "+currentLevel;

		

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

		sprites = Resources.LoadAll<Sprite> (texture.name);
		chosenSprites = new Sprite[stimBreadth];
		chosenSpriteNumbers = new List<int>();

		// Picks stimBreadth distinct sprites by retrying repeats. InitNewLevel repeats the same
		// draw before each level, so sprites needs at least stimBreadth entries.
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

		for(int i = 0; i < posAndColorInputArray.Length; i++){
			posAndColorInputArray[i].gameObject.SetActive(false);
			imageInputArray[i].gameObject.SetActive(false);
			numberTileArray[i].gameObject.SetActive(false);
		}
		
		InitNewLevel();
	}

	/// <summary>
	/// Sets the flag that Update turns into an InitNewLevel call after initLevelThreshold seconds.
	/// Setting previousNumber to -1 frees the first index of the next level.
	/// </summary>
	void ToInitNewLevel(){
		toInitNewLevel = true;
		initLevelTimer = 0;
		previousNumber = -1;

		for(int i = 0; i < posAndColorInputArray.Length; i++){
			posAndColorInputArray[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Redraws the sprite set, returns to MEMORIZE at step 0, and sizes numberStorage and
	/// stimTypeArray to currentLevel, one entry per step.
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
		displayNumber.gameObject.SetActive(true);
		this.numberStorage = new int[currentLevel];
		this.stimTypeArray = new StimType[currentLevel];
		
		foreach (Image input in posAndColorInputArray){
			input.gameObject.SetActive(false);
		}
		foreach (Image display in this.displayPosGridArray){
			display.gameObject.SetActive(false);
		}
		
	}

	/// <summary>
	/// Hides every display and input, then shows the inputs for step 0's type. Later steps are
	/// switched in StimButtonPress after each correct tap.
	/// </summary>
	public void StartRecall(){
		currentState = GameState.RECALL;
		currentStimulus = 0;
		currentStateText.text = "[Recall 1/" + currentLevel + "]";
		currentStateText.fontSize = 30;
		
		displayNumber.gameObject.SetActive(false);
		imageImage.gameObject.SetActive(false);
		colorImage.gameObject.SetActive(false);
		foreach (Image display in this.displayPosGridArray){
			display.gameObject.SetActive(false);
		}
		for(int i = 0; i < posAndColorInputArray.Length; i++){
			posAndColorInputArray[i].gameObject.SetActive(false);
			imageInputArray[i].gameObject.SetActive(false);
			numberTileArray[i].gameObject.SetActive(false);
		}

		Debug.Log("recall:" + stimTypeArray[currentStimulus]);
		switch(stimTypeArray[currentStimulus]){
						case StimType.COLORS:
							for(int i = 0; i < posAndColorInputArray.Length; i++){
								posAndColorInputArray[i].gameObject.SetActive(true);
								posAndColorInputArray[i].color = colorArray[i];
							}
							break;
						case StimType.GRID_POSITION:
							for(int i = 0; i < posAndColorInputArray.Length; i++){
								posAndColorInputArray[i].gameObject.SetActive(true);
								posAndColorInputArray[i].color = Color.gray;
							}
							break;
						case StimType.IMAGES:
							for(int i = 0; i < imageInputArray.Length; i++){
								imageInputArray[i].gameObject.SetActive(true);
								imageInputArray[i].sprite = chosenSprites[i];
							}
							break;
						case StimType.NUMBERS:
							for(int i = 0; i < imageInputArray.Length; i++){
								numberTileArray[i].gameObject.SetActive(true);
								numberTextArray[i].text = string.Empty+(i+1);
							}
							break;
					}
	}

	// Update is called once per frame
	void Update () {
		// Shrinks the 30 pt recall heading back to 20, one point per frame.
		if(currentStateText.fontSize > 20){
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
		// Each tap resets feedbackTimer, so the correct and wrong images stay up for about
		// feedbackTimerThreshold seconds.
		feedbackTimer += Time.deltaTime;
		if(feedbackTimer > feedbackTimerThreshold){
			feedbackTimer = 0;
			correctImage.gameObject.SetActive(false);
			wrongImage.gameObject.SetActive(false);
		}


		if(currentState == GameState.MEMORIZE){
			newStimTimer += Time.deltaTime;

			if(this.newStimTimer > this.newStimTimerThreshold){
				if(this.currentStimulus < this.currentLevel){
					this.newStimTimer = 0;
					int stimNumber = -1;
					bool unchosen = false;
					while(!unchosen){
						// Integer Random.Range excludes the upper bound, so stimBreadth 9 gives 0
						// to 7. The index is redrawn until it differs from the previous step's.
						stimNumber = UnityEngine.Random.Range(0,this.stimBreadth-1);
						
						if(stimNumber != this.previousNumber){
							unchosen = true;
							previousNumber = stimNumber;
						}
					}
					this.numberStorage[this.currentStimulus] = stimNumber;
					Debug.Log("Number stim: "+ numberStorage[currentStimulus]);

					int typeNumber = 0;
					bool untypeChosen = false;
					while(!untypeChosen){
						// Range(1,5) yields 1 to 4, the StimType codes. The code is redrawn until
						// it differs from the previous one, so no two steps in a row share a type,
						// even across levels.
						typeNumber = UnityEngine.Random.Range(1,5);
						if(typeNumber != this.previousStimTypeCode){
							untypeChosen = true;
						}
					}
					this.stimTypeArray[this.currentStimulus] = (StimType) typeNumber;
					this.previousStimTypeCode = typeNumber;

					// Every display is hidden first, so only the chosen type's view is visible for
					// this step.
					colorImage.gameObject.SetActive(false);
					foreach (Image display in this.displayPosGridArray){
						display.gameObject.SetActive(false);
					}
					imageImage.gameObject.SetActive(false);
					displayNumber.gameObject.SetActive(false);

					Debug.Log(this.stimTypeArray[this.currentStimulus]);
					switch(this.stimTypeArray[this.currentStimulus]){
						case StimType.COLORS:
							colorImage.gameObject.SetActive(true);
							colorImage.color = colorArray[stimNumber];
							break;
						// All cells turn gray, then the cell at the stored index is painted black.
						case StimType.GRID_POSITION:
							foreach (Image display in this.displayPosGridArray){
								display.gameObject.SetActive(true);
								display.color = Color.gray;
							}
							this.displayPosGridArray[this.numberStorage[this.currentStimulus]].color = Color.black;
							break;
						case StimType.IMAGES:
							imageImage.gameObject.SetActive(true);
							imageImage.sprite = chosenSprites[stimNumber];
							break;
						case StimType.NUMBERS:
							displayNumber.gameObject.SetActive(true);
							// Shown as the index plus one, matching number tile i, which is
							// labelled i+1.
							displayNumber.text = string.Empty+(this.numberStorage[currentStimulus]+1);
							break;
					}
					this.currentStateText.text = "[Memorize "+ (this.currentStimulus+1) + "/" + this.currentLevel +"]";
					this.currentStimulus++;
				}else{
					this.StartRecall();
				}
			}
		}
	}
}
