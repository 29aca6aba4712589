/*
 * Runs a spatial-span drill on a grid of tiles: during memorize, Update darkens one random tile
 * per interval and records its index in numberStorage, then StartRecall grays the grid and
 * StimButtonPress expects the tile indices in the same order. Completing the sequence raises
 * currentLevel and a wrong tap lowers it to no less than 1, both gated by autoChangeLevel, with
 * progress passed to GameManager outside custom games. After either outcome, ToInitNewLevel
 * switches to TRANSITIONING and Update calls InitNewLevel after initLevelTheshold seconds. The
 * grid is never hidden; only tile colors change.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class PositionGridScript : MonoBehaviour
{

	public Image[] tileArray;
	public int stimBreadth;
	public Text levelText;
	public Text currentStateText;
	GameState currentState;
	int currentStimulus;
	int[] numberStorage;
	public Image correctImage;
	public Image wrongImage;
	public float feedbackTimer;
	public bool toInitNewLevel;
	public float initLevelTimer;
	public AudioSource correctAudio;
	public AudioSource errorAudio;

	/// <summary>
	/// Loaded from the "positiongrid" pref only in normal games; in custom games it stays 0, but it
	/// is only compared when the game is not custom.
	/// </summary>
	int highestLevel;

	bool isCustomGame;

	public GameManager gameManager;

	float newStimTimer = 1.5f;
	float newStimTimerThreshold = 1.5f;

	int currentLevel = 1;
	/// <summary>
	/// Last tile darkened; the draw loop rerolls until it differs, so no tile lights twice in a
	/// row. Reset to -1 between levels.
	/// </summary>
	int previousTile = -1;

	public float feedBackTimerThreshold = 0.12f;
	public float initLevelTheshold = 0.5f;

	bool autoChangeLevel = true;


	public void BackButtonPress ()
	{
		gameManager.RequestInterstitial ();
		if (isCustomGame) {
			SceneManager.LoadScene ("custom_game_scene");
		} else {
			SceneManager.LoadScene ("training_menu");
		}
	}

	public void StimButtonPress (int buttonNo)
	{
		if (currentState == GameState.RECALL) {
			Debug.Log ("Button number: " + buttonNo);
			// buttonNo must be the tile's index in tileArray, since numberStorage holds those
			// indices.
			if (buttonNo == numberStorage [currentStimulus]) {
				Debug.Log ("Correct!");
				correctAudio.Play ();
				correctImage.gameObject.SetActive (true);
				feedbackTimer = 0;
				if (currentStimulus < (currentLevel - 1)) {
					currentStimulus++;
					currentStateText.text = "[Recall " + (currentStimulus + 1) + "/" + currentLevel + "]";
				} else {
					if (autoChangeLevel)
						currentLevel++;

					if (!isCustomGame) {
						gameManager.SetCurrentLevelPrefs ("currentPositiongrid", currentLevel);
						if (currentLevel > highestLevel) {
							highestLevel = currentLevel;
							gameManager.SetHighestLevelPrefs ("positiongrid", highestLevel);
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
				// Level 1 is the floor; at level 1 a miss only starts a new sequence at the same
				// length.
				if (currentLevel > 1 && autoChangeLevel) {
					currentLevel--;
					levelText.text = "Level " + currentLevel;

				}

				if (!isCustomGame) {
					gameManager.SetCurrentLevelPrefs ("currentPositiongrid", currentLevel);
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
			// Custom settings replace the saved level and the time per item; with autoChangeLevel
			// false the level stays fixed whatever the result.
			currentLevel = gameManager.customLevel;

			newStimTimerThreshold = gameManager.customTimePerItem;

			autoChangeLevel = gameManager.customAutoChangeLevel;
		} else {
			if (PlayerPrefs.HasKey ("positiongrid")) {
				highestLevel = PlayerPrefs.GetInt ("positiongrid");
			}
			if (PlayerPrefs.HasKey ("currentPositiongrid")) {
				currentLevel = PlayerPrefs.GetInt ("currentPositiongrid");
			}
		}

		levelText.text = "Level " + currentLevel;

		InitNewLevel ();
		// Runs after InitNewLevel so the grid opens fully gray before the first tile lights.
		foreach (Image tile in tileArray) {
			tile.color = Color.gray;
		}
	}

	/// <summary>
	/// The grid stays on screen during the pause, so TRANSITIONING ignores its taps until
	/// InitNewLevel runs.
	/// </summary>
	void ToInitNewLevel ()
	{
		currentState = GameState.TRANSITIONING;
		toInitNewLevel = true;
		initLevelTimer = 0;
		previousTile = -1;
	}

	void InitNewLevel ()
	{
		currentState = GameState.MEMORIZE;
		currentStimulus = 0;
		currentStateText.text = "[Memorize]";
		//create new empty blanks in input storage array
		numberStorage = new int[currentLevel];

	}

	void StartRecall ()
	{
		currentState = GameState.RECALL;
		currentStimulus = 0;
		// The label starts at 30 and Update shrinks it back to 20 one point per frame.
		currentStateText.fontSize = 30;
		foreach (Image tile in tileArray) {
			tile.color = Color.gray;
		}
		currentStateText.text = "[Recall 1/" + currentLevel + "]";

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
			if (initLevelTimer > initLevelTheshold) {
				toInitNewLevel = false;
				InitNewLevel ();
			}
		}
		feedbackTimer += Time.deltaTime;
		if (feedbackTimer > feedBackTimerThreshold) {
			feedbackTimer = 0;
			correctImage.gameObject.SetActive (false);
			wrongImage.gameObject.SetActive (false);
		}


		if (currentState == GameState.MEMORIZE) {

			newStimTimer += Time.deltaTime;

			if (newStimTimer > newStimTimerThreshold) {

				if (currentStimulus < currentLevel) {
					newStimTimer = 0;

					//turn all tiles gray
					foreach (Image tile in tileArray) {
						tile.color = Color.gray;
					}

					int randomNumber = -1;

					bool foundRandomTile = false;

					while (!foundRandomTile) {
						randomNumber = Random.Range (0, stimBreadth - 1);
						//ensure that the program doesn't reroll the same number
						if (randomNumber != previousTile) {
							foundRandomTile = true;
							previousTile = randomNumber;
						}
					}

					//fill down the storage array
					numberStorage [currentStimulus] = randomNumber;
					// StartRecall grays this tile again, so the last position shown is not left on
					// screen during recall.
					tileArray [randomNumber].color = Color.black;
					currentStateText.text = "[Memorize " + (currentStimulus + 1) + "/" + currentLevel + "]";
					currentStimulus++;
				} else {
					StartRecall ();
				}
			}
		}

	}
}
