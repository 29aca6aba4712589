/*
 * Button handler that loads the named scene, and does nothing when the name is null or empty.
 */
namespace SIS {
    using UnityEngine;
    using UnityEngine.SceneManagement;

    public class UIButtonScene : MonoBehaviour {
        public void LoadScene(string sceneName) {
            if (!string.IsNullOrEmpty(sceneName)) {
                SceneManager.LoadScene(sceneName);
            }
        }
    }
}
