/*
 * Runs a pattern-memory drill where a set of buttons is scattered at random for each stimulus and
 * one of them is shown black. Start takes stimBreadth buttons from stimButtons, tags each with its
 * index and wires its click to StimButtonPress. For every stimulus, Update stores the black
 * button's index in numberStorage and the whole layout in vectStorage; in recall the buttons are
 * put back into each stored layout in turn, all gray, and the player must tap the one that was
 * black. A full correct sequence raises currentLevel, a miss lowers it to no less than 1 (both
 * only with autoChangeLevel), and ToInitNewLevel parks the buttons off screen under TRANSITIONING
 * until Update calls InitNewLevel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class RememberPatternScript : MonoBehaviour {

	public int stimBreadth;
	public Transform canvasTransform;
	public Text levelText;
	public Text currentStateText;
	GameState currentState;
	int currentStimulus;
	/// <summary>
	/// One row per stimulus, each holding an anchoredPosition for every button, in the same order
	/// as stimButtonList.
	/// </summary>
	Vector2[][] vectStorage;
	int[] numberStorage;
	public Image correctImage;
	public Image wrongImage;
	public float feedbackTimer;
	public bool toInitNewLevel;
	public float initLevelTimer;
	public AudioSource correctAudio;
	public AudioSource errorAudio;

	bool isCustomGame;

	public GameManager gameManager;

	/// <summary>
	/// Starts above the threshold, so the first layout appears on the first frame of the memorize
	/// phase.
	/// </summary>
	float newStimTimer = 2f;
	float newStimTimerThreshold = 1.5f;

	int currentLevel = 1;

	/// <summary>
	/// Filled in Start from stimButtons; its order sets each button's buttonNumber and the column
	/// order of vectStorage.
	/// </summary>
	public List<GameObject> stimButtonList = new List<GameObject>();
	public GameObject[] stimButtons;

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

	public void StimButtonPress(StimButtonScript s){
		if (currentState == GameState.RECALL) {
			Debug.Log ("Button number: " + s.buttonNumber);
			if (s.buttonNumber == numberStorage [currentStimulus]) {
				Debug.Log ("Correct!");
				correctAudio.Play ();
				correctImage.gameObject.SetActive (true);
				feedbackTimer = 0;
				if(currentStimulus < (currentLevel - 1)){
					currentStimulus++;
					currentStateText.text = "[Recall " + (currentStimulus + 1) + "/" + currentLevel + "]";
                    // Advancing also moves every button to the layout stored for the next
                    // stimulus, so each answer is given against the layout that was shown for it.
                    for (int i = 0; i < stimButtonList.Count; i++){
						stimButtonList[i].GetComponent<RectTransform>().anchoredPosition = vectStorage[currentStimulus][i];
					}
				} else {
					if(autoChangeLevel)
						currentLevel++;

					if (!isCustomGame) {
						gameManager.SetCurrentLevelPrefs ("currentOrganicposition", currentLevel);
						if (currentLevel > highestLevel) {
							highestLevel = currentLevel;
							gameManager.SetHighestLevelPrefs ("organicposition", highestLevel);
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
				if (currentLevel > 1 && autoChangeLevel) {
					currentLevel--;
					levelText.text = "Level " + currentLevel;
                }

				if (!isCustomGame) {
					gameManager.SetCurrentLevelPrefs ("currentOrganicposition", currentLevel);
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
			if (PlayerPrefs.HasKey ("organicposition")) {
				highestLevel = PlayerPrefs.GetInt ("organicposition");
			}
			if (PlayerPrefs.HasKey ("currentOrganicposition")) {
				currentLevel = PlayerPrefs.GetInt ("currentOrganicposition");
			}
		}

		levelText.text = "Level " + currentLevel;

        // stimButtons must hold at least stimBreadth entries, one per button index.
        for (int i = 0; i < stimBreadth; i++) {

			GameObject s = stimButtons[i];

			stimButtonList.Add (s);
			s.transform.SetParent (canvasTransform);
			s.GetComponent<StimButtonScript> ().buttonNumber = i;

			//make all buttons start in an undisplayed position!
			s.GetComponent<RectTransform> ().anchoredPosition = Vector2.one * 1000;

			Button b = s.GetComponent<Button> ();
			// b is declared inside the loop body, so each listener captures its own button.
			b.onClick.AddListener (delegate {StimButtonPress(b.GetComponent<StimButtonScript>());});
		}

		InitNewLevel ();
	}

	void ToInitNewLevel(){
		currentState = GameState.TRANSITIONING;
		toInitNewLevel = true;
		initLevelTimer = 0;
		for (int i = 0; i < stimButtonList.Count; i++){
			stimButtonList[i].GetComponent<RectTransform>().anchoredPosition = Vector2.one * 1000;
		}
	}

	void InitNewLevel(){
		currentState = GameState.MEMORIZE;
		currentStimulus = 0;
		currentStateText.text = "[Memorize]";
		//create new empty blanks in input storage array
		vectStorage = new Vector2[currentLevel][];
		for (int i = 0; i < vectStorage.Length; i++){
			vectStorage[i] = new Vector2[stimBreadth];
		}

		numberStorage = new int[currentLevel];
	}

	void StartRecall(){
		currentState = GameState.RECALL;
		currentStimulus = 0;
		currentStateText.text = "[Recall 1/" + currentLevel + "]";
        currentStateText.fontSize = 30;
		foreach (GameObject s in stimButtonList) {
			// With every button gray, only the position shows which one was black.
			s.GetComponent<Image> ().color = Color.gray;
		}

		for (int j = 0; j < stimButtonList.Count; j++) {
			stimButtonList [j].GetComponent<RectTransform> ().anchoredPosition = vectStorage [currentStimulus] [j];
		}
	}

	// Update is called once per frame
	void Update () {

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
					newStimTimer = 0;

					//turn all buttons gray
					foreach (GameObject s in stimButtonList) {
						s.GetComponent<Image> ().color = Color.gray;
					}
					//randomly turn a button black (n-back number)
					int randomNumber = Random.Range (0, stimBreadth);

					//fill down the input storage array
					numberStorage [currentStimulus] = randomNumber; 

					//display the random button
					stimButtonList [randomNumber].GetComponent<Image> ().color = Color.black;

					// The whole layout search runs inside one frame: up to 1001 rounds of
					// scattering and checking.
					bool validLayout = false;
					int tryNumber = 0;
					while (!validLayout) {
						tryNumber++;
						validLayout = true;

						//set random location to the buttons
						foreach (GameObject s in stimButtonList) {
							// Integer Random.Range excludes its upper bound, so x lies in
							// -140..139 and y in -240..159.
							s.GetComponent<RectTransform>().anchoredPosition = new Vector2 (Random.Range (-140, 140), Random.Range (-240, 160));
						}

						//convert button transforms to rects
						Rect[] rects = new Rect[stimButtonList.Count];
						// Each rect is scaled by the screen size over 350×500 and by 1.5, then
						// shifted left and down by 1.5 times half its new size. Example: on a
						// 700-pixel-wide screen xScale is 2, so a 40-wide button becomes 120 wide
						// and its x moves 90 to the left.
						float xScale = Screen.width/350f;
						float yScale = Screen.height/500f;
						for (int i = 0; i < stimButtonList.Count; i++) {
							rects [i] = GetWorldRect (stimButtonList [i].GetComponent<RectTransform> ());
							rects [i].width = rects [i].width * xScale*1.5f;
							rects [i].x = rects [i].x - (rects [i].width / 2) * 1.5f;
							rects [i].height = rects [i].height * yScale*1.5f;
							rects [i].y = rects [i].y - (rects [i].height / 2) * 1.5f;
						}

						// Every ordered pair is compared, so each pair is checked twice; a single
						// overlap rejects the whole layout.
						for (int i = 0; i < rects.Length; i++) {
							for (int j = 0; j < rects.Length; j++) {
								if (i != j) {
									if (rects [i].Overlaps (rects [j])) {
										validLayout = false;
									}
								}
							}
						}
						// After 1000 tries the last layout is accepted even if buttons overlap, so
						// the loop always ends.
						if (tryNumber > 1000) {
							validLayout = true;
							Debug.Log ("Emergency escape from while!");
						}

						// currentStimulus only advances on an accepted layout, keeping
						// numberStorage and vectStorage rows aligned.
						if (validLayout) {
							//layout is correct, store positions of buttons
							for (int i = 0; i < stimButtonList.Count; i++) {
								vectStorage[currentStimulus][i] = stimButtonList[i].GetComponent<RectTransform>().anchoredPosition;
							}
							currentStateText.text = "[Memorize " + (currentStimulus + 1) + "/" + currentLevel + "]";
							currentStimulus++;
						}
					}
				} else {
					StartRecall ();
				}


			}
		}
	}

	/// <summary>
	/// Builds a rect from the bottom-left world corner and the RectTransform's own rect size; the
	/// size is left in local units, and Update scales it before comparing.
	/// </summary>
	public Rect GetWorldRect(RectTransform rt)
	{
		Vector3[] corners = new Vector3[4];
		rt.GetWorldCorners(corners);
		// Get the bottom left corner.
		Vector3 position = corners[0];

		Vector2 size = new Vector2(rt.rect.size.x, rt.rect.size.y);

		return new Rect(position, size);
	}
}
