/*
 * Returns to the main menu scene when the back button is pressed or Escape is hit.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TutorialScript : MonoBehaviour
{
    public void BackButtonPress()
    {
        SceneManager.LoadScene("main_menu");
    }

    void Start()
    {

    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BackButtonPress();
        }
    }
}
