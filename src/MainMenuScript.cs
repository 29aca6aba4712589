/*
 * Fills the menu's best and current level labels from PlayerPrefs and starts games. StartGamePress
 * marks the GameManager as in game before loading a scene, and each Custom press stores a mode on
 * it and opens the custom game scene. A missing key reads as level 1. The keys match those the
 * game scripts write, such as "emojis" and "currentEmojis".
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenuScript : MonoBehaviour{

	public Text currentPositionsV1Text;
	public Text currentPositionsV2Text;
	public Text currentNumbersText;
	public Text currentColorsText;
	public Text currentEmojisText;
	public Text currentMixedText;

	public Text positionsV1Text;
	public Text positionsV2Text;
	public Text numbersText;
	public Text colorsText;
	public Text emojisText;
	public Text mixedText;

	public GameManager gameManager;

	public string menuType;

	/// <summary>
	/// sceneName comes from the button. The state is set before loading, so it already reads
	/// IN_GAME when the new scene starts.
	/// </summary>
	public void StartGamePress(string sceneName){
		gameManager.sceneState = SceneState.IN_GAME;
		SceneManager.LoadScene(sceneName);
	}

	public void StatsButtonPress(){
		SceneManager.LoadScene("stats_scene");
	}

	// Use this for initialization
	void Start () {

		// These labels are filled before the GameManager lookup below, so they depend only on
		// PlayerPrefs.
		positionsV1Text.text = GetHighestLevelString("positiongrid");
		positionsV2Text.text = GetHighestLevelString("organicposition");
		numbersText.text = GetHighestLevelString("numbers");
		colorsText.text = GetHighestLevelString("colors");
		emojisText.text = GetHighestLevelString("emojis");
		mixedText.text = GetHighestLevelString("mixed");

		currentPositionsV1Text.text = GetCurrentLevelString("currentPositiongrid");
		currentPositionsV2Text.text = GetCurrentLevelString("currentOrganicposition");
		currentNumbersText.text = GetCurrentLevelString("currentNumbers");
		currentColorsText.text = GetCurrentLevelString("currentColors");
		currentEmojisText.text = GetCurrentLevelString("currentEmojis");
		currentMixedText.text = GetCurrentLevelString("currentMixed");

		gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();

		// Every menu load resets the scene state to MAIN_MENU and asks the GameManager for a
		// banner.
		gameManager.sceneState = SceneState.MAIN_MENU;
		
		gameManager.RequestBanner();
	}

	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape)){
			SceneManager.LoadScene("main_menu");
		}
	}

	public string GetHighestLevelString(string type){
		return "Best: " + GetHighestLevel(type);
	}

	public int GetHighestLevel(string type){
		if(PlayerPrefs.HasKey(type)){
			return PlayerPrefs.GetInt(type);
		}
		return 1;
	}

	/// <summary>
	/// Reads the given key through GetHighestLevel, which does the same lookup as GetCurrentLevel,
	/// so callers pass the "current" key.
	/// </summary>
	public string GetCurrentLevelString(string type){
		return "Current level: " + GetHighestLevel(type);
	}

	public int GetCurrentLevel(string type){
		if(PlayerPrefs.HasKey(type)){
			return PlayerPrefs.GetInt(type);
		}
		return 1;
	}

	/// <summary>
	/// Each custom button sets startingCustomGame and one Ordered mode on the GameManager before
	/// loading custom_game_scene; the six buttons differ only in the mode.
	/// </summary>
	public void CustomGridPositionPress(){
		gameManager.startingCustomGame = true;
		gameManager.customGameMode = GameMode.OrderedGridPosition;
		SceneManager.LoadScene("custom_game_scene");
	}

	public void CustomOrganicPositionPress(){
		gameManager.startingCustomGame = true;
		gameManager.customGameMode = GameMode.OrderedOrganicPosition;
		SceneManager.LoadScene("custom_game_scene");
	}

	public void CustomNumbersPress(){
		gameManager.startingCustomGame = true;
		gameManager.customGameMode = GameMode.OrderedNumbers;
		SceneManager.LoadScene("custom_game_scene");
	}

	public void CustomColorsPress(){
		gameManager.startingCustomGame = true;
		gameManager.customGameMode = GameMode.OrderedColors;
		SceneManager.LoadScene("custom_game_scene");
	}

	public void CustomEmojiPress(){
		gameManager.startingCustomGame = true;
		gameManager.customGameMode = GameMode.OrderedEmojis;
		SceneManager.LoadScene("custom_game_scene");
	}

	public void CustomMixedPress(){
		gameManager.startingCustomGame = true;
		gameManager.customGameMode = GameMode.OrderedMixed;
		SceneManager.LoadScene("custom_game_scene");
	}
}
