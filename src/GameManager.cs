/*
 * Persistent manager that exists before the menus. Awake keeps it alive across scene loads, and
 * Start opens main_menu and restores the saved custom-game settings from PlayerPrefs. Other scenes
 * find it by name and use it to share custom-game state, to write levels to PlayerPrefs, and to
 * show interstitial ads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using GoogleMobileAds;
using GoogleMobileAds.Api;

public class GameManager : MonoBehaviour {
	public SceneState sceneState;

	public GameMode customGameMode;
	public bool startingCustomGame;

	/// <summary>
	/// NonSerialized, so these start from their initializers until Start loads saved values.
	/// </summary>
	[System.NonSerialized]
	public int customLevel = 1;
	[System.NonSerialized]
	public float customTimePerItem = 2.0f;
	[System.NonSerialized] 
	public bool customAutoChangeLevel;
	[System.NonSerialized]
	public bool currentIsCustomGame;


	//For Ad Public Functions
	private InterstitialAd interstitial;
	private BannerView bannerView;
	private bool loadNewInterstitial;

	void Awake() {

		DontDestroyOnLoad (this.gameObject);
	}

	/// <summary>
	/// The bool is stored as 1 or 0, and Save writes to disk immediately.
	/// </summary>
	public void SaveCustomGameSettings(int level, float timePer, bool auto){
		PlayerPrefs.SetInt ("customLevel", level);
		PlayerPrefs.SetFloat ("customTimePerItem", timePer);
		int isAuto = 0;
		if (auto) {
			isAuto = 1;
		} else {
			isAuto = 0;
		}
		PlayerPrefs.SetInt ("customAutoChangeLevel", isAuto);
		PlayerPrefs.Save ();
	}

	void Start () {

		// LoadScene completes on a later frame, so the preferences below are read before the main
		// menu's scripts start.
		SceneManager.LoadScene("main_menu");

		if (PlayerPrefs.HasKey ("customTimePerItem")) {
			customTimePerItem = PlayerPrefs.GetFloat ("customTimePerItem");
		}
		if (PlayerPrefs.HasKey ("customAutoChangeLevel")) {
			int customAuto = PlayerPrefs.GetInt ("customAutoChangeLevel");
			if (customAuto == 1) {
				customAutoChangeLevel = true;
			} else {
				customAutoChangeLevel = false;
			}
		}
		if (PlayerPrefs.HasKey ("customLevel")) {
			customLevel = PlayerPrefs.GetInt ("customLevel");
		}
	}


	void Update () {
	}


	/// <summary>
	/// Neither setter calls Save; ColorsScript calls PlayerPrefs.Save itself after a new best.
	/// </summary>
	public void SetHighestLevelPrefs(string type, int level){
		PlayerPrefs.SetInt(type,level);
	}
		
	public void SetCurrentLevelPrefs(string type, int level){
		PlayerPrefs.SetInt(type,level);
	}


	/// <summary>
	/// The first call creates a banner at the bottom of the screen and loads it; later calls keep
	/// that banner.
	/// </summary>
	public void RequestBanner() {
		if (bannerView == null) {
			string adUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX~XXXXXXXXXX";
			bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Bottom);
			bannerView.LoadAd(new AdRequest.Builder().Build());
		}
	}

	/// <summary>
	/// Alternates between loading and showing. The first call loads an ad. The next call shows it
	/// if it has loaded and sets loadNewInterstitial. The call after that creates and loads a fresh
	/// ad. So an ad appears at most on every other call, and a call finding the ad not yet loaded
	/// starts a new load instead.
	/// </summary>
	public void RequestInterstitial() {



		string adUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX~XXXXXXXXXX";
		if (interstitial != null && interstitial.IsLoaded() && loadNewInterstitial==false) {
			interstitial.Show ();
			loadNewInterstitial = true;
		} else{
			// Initialize an InterstitialAd.
			interstitial = new InterstitialAd(adUnitId);
			// Create an empty ad request.
			AdRequest request = new AdRequest.Builder().Build();
			// Load the interstitial with the request.
			interstitial.LoadAd(request);
			loadNewInterstitial = false;
		}
	}
}
