/*
 * Runs a reverse-order color span drill: during memorize, Update shows currentLevel random colors
 * one at a time in displayImage and stores their colorArray indices, then StartRecall reveals
 * tiles painted from colorArray and StimButtonPress expects the indices from the last shown back
 * to the first. currentStimulus counts up while showing and down while recalling, and a correct
 * answer at index 0 completes the level. Level changes follow autoChangeLevel with a floor of 1
 * and are passed to GameManager outside custom games. ToInitNewLevel hides the tiles and Update
 * runs InitNewLevel after initLevelThreshold seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ReverseColorsScript : MonoBehaviour 
{

	/// <summary>
	/// Stores colorArray indices, not strings, in the order shown.
	/// </summary>
	int[] stringStorage;
	public Color[] colorArray;
	public Image[] tileArray;
	/// <summary>
	/// Last color index shown; the draw loop rerolls until it differs, so no color appears twice in
	/// a row. Reset to -1 between levels.
	/// </summary>
	private int previousNumber;
	public int stimBreadth;
	public Image displayImage;
	public Text levelText;
	public Text currentStateText;
	public GameState currentState;
	public int currentStimulus;
	public int currentLevel;
	public Image correctImage;
	public Image wrongImage;
	public float feedbackTimer;
	public bool toInitNewLevel;
	public float initLevelTimer;
	public AudioSource correctAudio;
	public AudioSource errorAudio;

	bool isCustomGame;

	public GameManager gameManager;

	float newStimTimer = 1.5f;
	float newStimTimerThreshold = 1.5f;

	public float feedbackTimerThreshold = 0.12f;
	public float initLevelThreshold = 0.5f;

	public int highestLevel = 1;
	public int averageLevel = 1;

	bool autoChangeLevel = true;


	public void BackButtonPress(){
		gameManager.RequestInterstitial ();
		if (isCustomGame) {
			SceneManager.LoadScene ("custom_game_scene");
		} else {
			// Normal games return to this menu, custom games to the custom game scene.
			SceneManager.LoadScene ("ReverseTrainingMenu");
		}
	}

	public void StimButtonPress(int s){
		if (currentState == GameState.RECALL) {
			Debug.Log ("Button number: " + s);
			// Example at level 3 with stored [5, 0, 7]: expected taps are 7, then 0, then 5, and
			// the label reads 3/3, 2/3, 1/3.
			if (s == stringStorage[currentStimulus]) {
				Debug.Log ("Correct!");
				correctAudio.Play ();
				correctImage.gameObject.SetActive (true);
				feedbackTimer = 0;
				// Reaching index 0 with a correct tap means the whole sequence was given
				// backwards.
				if(currentStimulus > 0){
					currentStimulus--;
					currentStateText.text = "[Recall " + (currentStimulus+1) + "/" + currentLevel + "]";
				} else {
					if(autoChangeLevel)
						currentLevel++;

					if (!isCustomGame) {
						gameManager.SetCurrentLevelPrefs ("currentReverseColors", currentLevel);
						if (currentLevel > highestLevel) {
							highestLevel = currentLevel;
							gameManager.SetHighestLevelPrefs ("Reversecolors", highestLevel);
							PlayerPrefs.Save ();
						}
					}

					levelText.text = "Level " + currentLevel;
					ToInitNewLevel ();
				}
			} else {
				Debug.Log ("Incorrect!");
				errorAudio.Play ();
				wrongImage.gameObject.SetActive (true);
				feedbackTimer = 0;
				if(currentLevel > 1 && autoChangeLevel){
					currentLevel--;
					levelText.text = "Level " + currentLevel;

				}

				if (!isCustomGame) {
					gameManager.SetCurrentLevelPrefs ("currentReverseColors", currentLevel);
				}

				ToInitNewLevel ();
			}
		}
	}

	void Start () 
	{

		gameManager = GameObject.Find ("GameManager").GetComponent<GameManager> ();

		if (gameManager.currentIsCustomGame) {
			isCustomGame = true;
			currentLevel = gameManager.customLevel;

			newStimTimerThreshold = gameManager.customTimePerItem;

			autoChangeLevel = gameManager.customAutoChangeLevel;
		} else {
			if (PlayerPrefs.HasKey ("Reversecolors")) {
				highestLevel = PlayerPrefs.GetInt ("Reversecolors");
			}
			if (PlayerPrefs.HasKey ("currentReverseColors")) {
				currentLevel = PlayerPrefs.GetInt ("currentReverseColors");
			}
		}

		levelText.text = "Level " + currentLevel;

		// Replaces any colors set in the inspector with these nine, so tile i and stored index i
		// always name the same color.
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

		InitNewLevel ();
	}

	void ToInitNewLevel()
	{
		toInitNewLevel = true;
		initLevelTimer = 0;
		previousNumber = -1;
		for (int i = 0; i < tileArray.Length; i++) {
			tileArray [i].gameObject.SetActive (false);
		}
	}

	void InitNewLevel()
	{
		currentState = GameState.MEMORIZE;
		currentStimulus = 0;
		currentStateText.text = "[Memorize]";

		stringStorage = new int[currentLevel];

		foreach (Image t in tileArray) {
			t.gameObject.SetActive (false);
		}
	}

	public void StartRecall()
	{
		currentState = GameState.RECALL;
		// Starts at the last stored item, since answers run backwards.
		currentStimulus = stringStorage.Length-1;
		currentStateText.text = "[Recall " + (currentStimulus+1) + "/" + currentLevel + "]";
		currentStateText.fontSize = 30;
		for(int i = 0; i < tileArray.Length; i++){
			tileArray [i].gameObject.SetActive (true);
			// tileArray must have no more than nine tiles, as tile i reads colorArray[i]; the
			// value a tile passes to StimButtonPress must be its own index.
			tileArray [i].color = colorArray [i];
		}
		displayImage.gameObject.SetActive (false);
	}

	// Update is called once per frame
	void Update () 
	{

		if (currentStateText.fontSize > 20) {
			currentStateText.fontSize--;
		}

		if (Input.GetKeyDown (KeyCode.Escape)) {
			BackButtonPress ();
		}

		if (toInitNewLevel) {
			initLevelTimer += Time.deltaTime;
			if (initLevelTimer > initLevelThreshold) {
				toInitNewLevel = false;
				InitNewLevel ();
			}
		}
		feedbackTimer += Time.deltaTime;
		if (feedbackTimer > feedbackTimerThreshold) {
			feedbackTimer = 0;
			correctImage.gameObject.SetActive (false);
			wrongImage.gameObject.SetActive (false);
		}

		if (currentState == GameState.MEMORIZE) {

			newStimTimer += Time.deltaTime;

			if (newStimTimer > newStimTimerThreshold) {

				if (currentStimulus < currentLevel) {
					// displayImage is hidden by StartRecall and only turned back on here, so it
					// stays hidden through the pause and reappears with the first color of the
					// next level.
					displayImage.gameObject.SetActive(true);
					newStimTimer = 0;
					int randomNumber = -1;
					bool foundRandomNumber = false;
					while (!foundRandomNumber) {
						randomNumber = Random.Range (0, stimBreadth - 1);
						//ensure that the d12 doesn't reroll the same number
						if (randomNumber != previousNumber) {
							foundRandomNumber = true;
							previousNumber = randomNumber;
						}
					}

					//fill out the input arrays (these are the storages n-back)
					stringStorage[currentStimulus] = randomNumber;
					displayImage.color = colorArray [randomNumber];
					currentStateText.text = "[Memorize " + (currentStimulus+1) + "/" + currentLevel + "]";
					currentStimulus++;
				} else {
					StartRecall ();
				}


			}
		}
	}
}
