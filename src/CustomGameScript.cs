/*
 * Drives the custom-game settings screen. Start copies the mode, level, time per item and
 * auto-change setting from the persistent GameManager and shows them. The button handlers change
 * local copies and refresh their labels. StartGame writes the values back to GameManager and
 * PlayerPrefs, marks the next game as custom, and loads the scene for the chosen mode.
 * BackButtonPress saves the same values but clears the custom flag and returns to the main menu.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.SceneManagement;

public class CustomGameScript : MonoBehaviour
{
	public Text titleText;
	public Text levelText;
	public Text timePerItemText;
	public Text autoChangeLevelText;
	/// <summary>
	/// Copied from GameManager in Start; the title switch and StartGame read
	/// gameManager.customGameMode directly.
	/// </summary>
	public GameMode gameMode;
	public int level;
	public float timePerItem = 2.0f;
	public bool autoChangeLevel;

	public GameManager gameManager;

	public void BackButtonPress(){

		// Clearing the flag makes training scenes started from the menu run as normal games.
		gameManager.currentIsCustomGame = false;
		gameManager.SaveCustomGameSettings (level, timePerItem, autoChangeLevel);
		// Both branches load main_menu, so the mode does not change where the player goes.
		if (gameMode == GameMode.OrderedColors || gameMode == GameMode.OrderedEmojis || gameMode == GameMode.OrderedGridPosition || gameMode == GameMode.OrderedMixed || gameMode == GameMode.OrderedNumbers || gameMode == GameMode.OrderedOrganicPosition) {
			SceneManager.LoadScene ("main_menu");
		} else {
			SceneManager.LoadScene ("main_menu");
		}
	}

	void Update () {

		if (Input.GetKeyDown(KeyCode.Escape)){
			BackButtonPress();
		}

	}


	void Start () {

		// Finds the GameManager object that DontDestroyOnLoad keeps alive across scene loads.
		gameManager = GameObject.Find ("GameManager").GetComponent<GameManager> ();
		gameMode = gameManager.customGameMode;
		level = gameManager.customLevel;
		timePerItem = gameManager.customTimePerItem;
		autoChangeLevel = gameManager.customAutoChangeLevel;

		levelText.text = level + "";
		// Rounds to one decimal, so a stored value such as 2.0000002 shows and steps as 2.0.
		timePerItem = Mathf.Round (timePerItem * 10.0f) / 10.0f;
		timePerItemText.text = timePerItem.ToString ("F1");

		if (autoChangeLevel) {
			autoChangeLevelText.text = "True";
		} else {
			autoChangeLevelText.text = "False";
		}

		// For a mode with no case here, the title keeps the text set in the scene.
		switch (gameManager.customGameMode) {
		case GameMode.OrderedGridPosition:
			titleText.text = "Mode: Ordered Grid Positions";
			break;
		case GameMode.OrderedOrganicPosition:
			titleText.text = "Mode: Ordered Random Positions";
			break;
		case GameMode.OrderedNumbers:
			titleText.text = "Mode: Ordered Numbers";
			break;
		case GameMode.OrderedColors:
			titleText.text = "Mode: Ordered Colors";
			break;
		case GameMode.OrderedEmojis:
			titleText.text = "Mode: Ordered Emojis";
			break;
		case GameMode.OrderedMixed:
			titleText.text = "Mode: Ordered Mixed";
			break;
		case GameMode.ReverseGridPosition:
			titleText.text = "Mode: Reverse Grid Position";
			break;
		case GameMode.ReverseOrganicPosition:
			titleText.text = "Mode: Reverse Random Positions";
			break;
		case GameMode.ReverseNumbers:
			titleText.text = "Mode: Reverse Numbers";
			break;
		case GameMode.ReverseColors:
			titleText.text = "Mode: Reverse Colors";
			break;
		case GameMode.ReverseEmojis:
			titleText.text = "Mode: Reverse Emojis";
			break;
		case GameMode.ReverseMixed:
			titleText.text = "Mode: Reverse Mixed";
			break;
		case GameMode.UnorderedGridPosition:
			titleText.text = "Mode: Unordered Grid Position";
			break;
		}
	}


	/// <summary>
	/// Each step is rounded to one decimal, so repeated 0.1 steps don't build up float error; at
	/// the bottom the value equals 0.1f exactly, so the check stops it at 0.1 instead of 0.
	/// </summary>
	public void ChangeTimePerItem(bool increase){
		if (increase) {
			timePerItem += 0.1f;
		} else {
			if (timePerItem > 0.1f) {
				timePerItem -= 0.1f;
			}
		}

		timePerItem = Mathf.Round (timePerItem * 10.0f) / 10.0f;
		timePerItemText.text = timePerItem.ToString ("F1");
	}


	/// <summary>
	/// The level goes no lower than 1 and has no upper limit.
	/// </summary>
	public void ChangeLevel(bool increase){
		if (increase) {
			level += 1;
		} else {
			if (level > 1) {
				level -= 1;
			}
		}

		levelText.text = level + "";
	}

	/// <summary>
	/// Flips the setting and shows the new value as "True" or "False".
	/// </summary>
	public void SetAutoChangeLevel (){
		autoChangeLevel = !autoChangeLevel;
		if (autoChangeLevel) {
			autoChangeLevelText.text = "True";
		} else {
			autoChangeLevelText.text = "False";
		}

	}


	/// <summary>
	/// Writes the settings to PlayerPrefs and to the GameManager fields; the game scene's Start
	/// reads the fields, for example ColorsScript reads customLevel, customTimePerItem and
	/// customAutoChangeLevel.
	/// </summary>
	public void StartGame(){

		gameManager.SaveCustomGameSettings (level, timePerItem, autoChangeLevel);
		gameManager.currentIsCustomGame = true;
		gameManager.customLevel = level;
		gameManager.customTimePerItem = timePerItem;
		gameManager.customAutoChangeLevel = autoChangeLevel;

		// A mode with no case loads no scene, but the custom flag and the settings are already
		// set.
		switch (gameManager.customGameMode) {
		case GameMode.OrderedGridPosition:
			SceneManager.LoadScene ("position_grid_scene");
			break;
		case GameMode.OrderedOrganicPosition:
			SceneManager.LoadScene ("remember_pattern_scene");
			break;
		case GameMode.OrderedNumbers:
			SceneManager.LoadScene ("numbers_scene");
			break;
		case GameMode.OrderedColors:
			SceneManager.LoadScene ("colors_scene");
			break;
		case GameMode.OrderedEmojis:
			SceneManager.LoadScene ("images_scene");
			break;
		case GameMode.OrderedMixed:
			SceneManager.LoadScene ("mixed_scene");
			break;
		case GameMode.ReverseGridPosition:
			SceneManager.LoadScene ("ReverseGridScene");
			break;
		case GameMode.ReverseOrganicPosition:
			SceneManager.LoadScene ("ReverseOrganicPositionScene");
			break;
		case GameMode.ReverseNumbers:
			SceneManager.LoadScene ("ReverseNumbers_scene");
			break;
		case GameMode.ReverseColors:
			SceneManager.LoadScene ("ReverseColors_scene");
			break;
		case GameMode.ReverseEmojis:
			SceneManager.LoadScene ("ReverseImages_scene");
			break;
		case GameMode.ReverseMixed:
			SceneManager.LoadScene ("ReverseMixed_scene");
			break;
		case GameMode.UnorderedGridPosition:
			SceneManager.LoadScene ("UnorderedGridRecall");
			break;
		}
	}
}
