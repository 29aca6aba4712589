/*
 * Runs a memory-span drill with text stimuli: Update shows currentLevel random entries of
 * stringArray one at a time in displayNumber and records each in stringStorage, then StartRecall
 * reveals the answer tiles and StimButtonPress checks each tapped string in the same order. A
 * fully correct sequence raises the level by one and a wrong tap lowers it to no less than 1, both
 * only when autoChangeLevel is set, and outside custom games the new level is passed to
 * GameManager. Either outcome calls ToInitNewLevel, which hides the tiles and lets Update run
 * InitNewLevel after initLevelThreshold seconds, restarting the memorize phase.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class NumbersScript : MonoBehaviour {

	/// <summary>
	/// Holds the strings shown this level in display order; InitNewLevel reallocates it to
	/// currentLevel entries, so its length matches the count both phases step through.
	/// </summary>
	private string[] stringStorage;
	public string[] stringArray;
	public Image[] tileArray;
	/// <summary>
	/// Index of the last entry shown; the draw loop rejects it, so the same string never appears
	/// twice in a row. ToInitNewLevel resets it to -1 so a new level may start with any entry.
	/// </summary>
	private int previousNumber;
	public int stimBreadth;
	public Text displayNumber;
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

	private bool isCustomGame;

	public GameManager gameManager;

	/// <summary>
	/// Starts equal to the threshold, so the first stimulus appears on the first frame that adds
	/// any time. It is reset only when a stimulus is shown, so after recall it is already past the
	/// threshold and the next level's first item shows at once.
	/// </summary>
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
			SceneManager.LoadScene ("training_menu");
		}
	}

	public void StimButtonPress(string s){
		if (currentState == GameState.RECALL) {
			Debug.Log ("Button number: " + s);
			// Example at level 3 with stored ["7","2","9"]: taps must be "7", then "2", then "9";
			// currentStimulus moves 0→1→2, and a correct tap at 2 (currentLevel - 1) completes the
			// level.
			if (s == stringStorage [currentStimulus]) {
				Debug.Log ("Correct!");
				correctAudio.Play ();
				correctImage.gameObject.SetActive (true);
				feedbackTimer = 0;
				if (currentStimulus < (currentLevel - 1)) {
					currentStimulus++;
					currentStateText.text = "[Recall " + (currentStimulus + 1) + "/" + currentLevel + "]";
				} else {
					if(autoChangeLevel)
						currentLevel++;

					// Custom games leave stored progress untouched; the highest level is only
					// written when the new level beats it.
					if (!isCustomGame) {
						gameManager.SetCurrentLevelPrefs ("currentNumbers", currentLevel);
						if (currentLevel > highestLevel) {
							highestLevel = currentLevel;
							gameManager.SetHighestLevelPrefs ("numbers", highestLevel);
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
				// A wrong tap ends the round at once; a fresh sequence is drawn rather than the
				// same one retried.
				if (currentLevel > 1 && autoChangeLevel) {
					currentLevel--;
					levelText.text = "Level " + currentLevel;

				}

				if (!isCustomGame) {
					gameManager.SetCurrentLevelPrefs ("currentNumbers", currentLevel);
				}

				ToInitNewLevel ();


			}

		}

	}

	void Start () {

		gameManager = GameObject.Find ("GameManager").GetComponent<GameManager> ();

		if (gameManager.currentIsCustomGame) {
			isCustomGame = true;
			currentLevel = gameManager.customLevel;

			newStimTimerThreshold = gameManager.customTimePerItem;

			autoChangeLevel = gameManager.customAutoChangeLevel;
		} else {
			if (PlayerPrefs.HasKey ("numbers")) {
				highestLevel = PlayerPrefs.GetInt ("numbers");
			}
			if (PlayerPrefs.HasKey ("currentNumbers")) {
				currentLevel = PlayerPrefs.GetInt ("currentNumbers");
			}
		}

		levelText.text = "Level " + currentLevel;

		InitNewLevel ();
	}

	void ToInitNewLevel(){
		toInitNewLevel = true;
		initLevelTimer = 0;
		previousNumber = -1;
		// Hiding the tiles during the pause is what blocks taps, since currentState stays RECALL
		// until InitNewLevel runs.
		for (int i = 0; i < tileArray.Length; i++) {
			tileArray [i].gameObject.SetActive (false);
		}
	}

	void InitNewLevel(){
		currentState = GameState.MEMORIZE;
		currentStimulus = 0;
		currentStateText.text = "[Memorize]";
		displayNumber.gameObject.SetActive (true);

		stringStorage = new string[currentLevel];

		foreach (Image t in tileArray) {
			t.gameObject.SetActive (false);
		}
	}

	public void StartRecall(){
		currentState = GameState.RECALL;
		currentStimulus = 0;
		currentStateText.text = "[Recall 1/" + currentLevel + "]";
		currentStateText.fontSize = 30;
		for(int i = 0; i < tileArray.Length; i++){
			tileArray [i].gameObject.SetActive (true);
		}
		displayNumber.gameObject.SetActive (false);
	}

	// Update is called once per frame
	void Update () {

		// StartRecall sets the label to size 30; shrinking it one point per frame back to 20 gives
		// a short pulse.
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
		// The correct or wrong image stays up for feedbackTimerThreshold seconds after
		// StimButtonPress resets the timer.
		if (feedbackTimer > feedbackTimerThreshold) {
			feedbackTimer = 0;
			correctImage.gameObject.SetActive (false);
			wrongImage.gameObject.SetActive (false);
		}


		if (currentState == GameState.MEMORIZE) {

			newStimTimer += Time.deltaTime;

			if (newStimTimer > newStimTimerThreshold) {

				// After the last item one more full interval passes before recall starts, so the
				// final item stays visible for its whole time.
				if (currentStimulus < currentLevel) {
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
					stringStorage [currentStimulus] = stringArray [randomNumber];
					displayNumber.text = stringStorage [currentStimulus];
					currentStateText.text = "[Memorize " + (currentStimulus + 1) + "/" + currentLevel + "]";
					currentStimulus++;
				} else {
					StartRecall ();
				}


			}
		}
	}
}
