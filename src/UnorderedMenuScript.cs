using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Unordered menu: shows the saved best level of the any-order grid game and starts it as a normal
/// or custom game through the shared GameManager.
/// </summary>
public class UnorderedMenuScript : MonoBehaviour
{
    public GameManager gameManager;

    public Text positionsText;

    public void StartGamePress(string sceneName)
    {
        gameManager.sceneState = SceneState.IN_GAME;
        SceneManager.LoadScene(sceneName);
    }

    void Start()
    {
        // The key must match the one UnorderedGridRecall saves its best under; 1 when unsaved.
        positionsText.text = "Best: " + (PlayerPrefs.HasKey("unorderedPositiongrid") ? PlayerPrefs.GetInt("unorderedPositiongrid") : 1);

        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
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

    public void CustomGridPositionPress()
    {
        gameManager.startingCustomGame = true;
        gameManager.customGameMode = GameMode.UnorderedGridPosition;
        SceneManager.LoadScene("custom_game_scene");
    }
}
