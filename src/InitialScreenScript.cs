/*
 * Loads one scene per button: the standard, unordered or reverse training menu, or the tutorial;
 * the Start and Update hooks do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class InitialScreenScript : MonoBehaviour {
		public void StartTrainingButtonPress(){
			SceneManager.LoadScene("training_menu");
		}

		public void StartUnorderedTrainingButtonPress(){
			SceneManager.LoadScene("UnorderedTrainingMenu");
		}

		public void StartReverseTrainingButtonPress(){
			SceneManager.LoadScene("ReverseTrainingMenu");
		}

		public void HowToUseButtonPress(){
			SceneManager.LoadScene("tutorial");
		}

		// Use this for initialization
		void Start () {
		
		}
		
		// Update is called once per frame
		void Update () {
		
		}
}
