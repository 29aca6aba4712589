/*
 * Drives the reverse training menu. On Start it fills each mode's label with the best level saved
 * in PlayerPrefs, marks the scene as the main menu in GameManager and requests a banner. Buttons
 * either load a mode's scene directly or record a custom game mode in GameManager and open the
 * custom game scene. Escape returns to the main menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ReverseMenuScript : MonoBehaviour
{
	public GameManager gameManager;

    public Text positionsV1Text;
	public Text positionsV2Text;
    public Text numbersText;
    public Text colorsText;
    public Text emojisText;
	public Text mixedText;
	public string menuType;

    /// <summary>
    /// Marks GameManager as in a game before the scene loads, using the GameManager looked up in
    /// Start.
    /// </summary>
    public void StartGamePress(string sceneName)
    {
		gameManager.sceneState = SceneState.IN_GAME;
        SceneManager.LoadScene(sceneName);
    }

    public void StatsButtonPress()
    {
        SceneManager.LoadScene("stats_scene");
    }

    void Start()
    {
        // The labels read PlayerPrefs directly, so they can be filled before gameManager is looked
        // up below.
        positionsV1Text.text = GetHighestLevelString("ReversePositionGrid");
		positionsV2Text.text = GetHighestLevelString("organicReverseposition");
        numbersText.text = GetHighestLevelString("ReverseNumbers");  
        colorsText.text = GetHighestLevelString("Reversecolors");
        emojisText.text = GetHighestLevelString("ReverseEmojis");
		mixedText.text = GetHighestLevelString ("ReverseMixed");

		gameManager = GameObject.Find ("GameManager").GetComponent<GameManager> ();
		gameManager.sceneState = SceneState.MAIN_MENU;

        gameManager.RequestBanner();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SceneManager.LoadScene("main_menu");
        }
    }

    public string GetHighestLevelString(string type)
    {
        return ("Best: " + GetHighestLevel(type));
    }

    /// <summary>
    /// Returns the int stored under the given key, or 1 when no level has been saved for that mode
    /// yet.
    /// </summary>
    public int GetHighestLevel(string type)
    {
        if (PlayerPrefs.HasKey(type))
        {
            return PlayerPrefs.GetInt(type);
        } else
        {
            Debug.Log("Could not find prefs: " + type);
            return 1;
        }
    }

    public string GetCurrentLevelString(string type)
    {
        return ("Current level: " + GetHighestLevel(type));
    }

    public int GetCurrentLevel(string type)
    {
        if (PlayerPrefs.HasKey(type))
        {
            return PlayerPrefs.GetInt(type);
        } else
        {
            return 1;
        }
    }

	/// <summary>
	/// Each custom button sets startingCustomGame and its own GameMode on GameManager before
	/// loading custom_game_scene.
	/// </summary>
	public void CustomGridPositionPress()
	{
		gameManager.startingCustomGame = true;
		gameManager.customGameMode = GameMode.ReverseGridPosition;
		SceneManager.LoadScene ("custom_game_scene");
	}

	public void CustomOrganicPositionPress()
	{
		gameManager.startingCustomGame = true;
		gameManager.customGameMode = GameMode.ReverseOrganicPosition;
		SceneManager.LoadScene ("custom_game_scene");
	}

	public void CustomNumbersPress()
	{
		gameManager.startingCustomGame = true;
		gameManager.customGameMode = GameMode.ReverseNumbers;
		SceneManager.LoadScene ("custom_game_scene");
	}

	public void CustomColorsPress()
	{
		gameManager.startingCustomGame = true;
		gameManager.customGameMode = GameMode.ReverseColors;
		SceneManager.LoadScene ("custom_game_scene");
	}

	public void CustomEmojiPress()
	{
		gameManager.startingCustomGame = true;
		gameManager.customGameMode = GameMode.ReverseEmojis;
		SceneManager.LoadScene ("custom_game_scene");
	}

	public void CustomMixedPress()
	{
		gameManager.startingCustomGame = true;
		gameManager.customGameMode = GameMode.ReverseMixed;
		SceneManager.LoadScene ("custom_game_scene");
	}
}
