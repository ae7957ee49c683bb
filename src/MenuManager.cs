/*
 * Drives the main menu. It restores the sound and purchase-button state from PlayerPrefs, moves
 * the logo and toggles the banner when the orientation changes, and activates Play Games sign-in.
 * Its buttons load the game scene, open leaderboards, start the remove-ads purchase and open a
 * tutorial overlay. Prefs gathers the PlayerPrefs key strings that the other managers share.
 */
using UnityEngine;
using UnityEngine.UI;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;
using UnityEngine.SceneManagement;


public class Prefs 
{
	public static string HighestScore = "HighScore";
	public static string HighestBlocks = "HighBlocks";
	public static string AdsCount = "AdsCount";
	public static string AdsRemoved = "AdsRemoved";
	public static string Sound = "Sound";
	public static string TutorialFirst = "TutorialFirst";
}


public class MenuManager : MonoBehaviour {

	[SerializeField] private RectTransform iconRect;
	[SerializeField] private GameObject removeAdsButton;
	[SerializeField] private GameObject restoreButton;
	[SerializeField] private Image soundButton;
	[SerializeField] private Sprite soundOn;
	[SerializeField] private Sprite soundOff;

	[SerializeField] private GameObject tutorialPrefab;
	
	private void Awake ()
	{
	    Application.targetFrameRate = 60;
	}

	private void Start () 
	{	
		// Sound defaults to 1 (on) when the key has never been set.
		int sound = PlayerPrefs.GetInt(Prefs.Sound, 1);
		soundButton.sprite = sound == 1 ? soundOn : soundOff;

		if(PlayerPrefs.GetInt(Prefs.AdsRemoved, 0) == 1)
		{
			removeAdsButton.SetActive(false);
			restoreButton.SetActive(false);
		}
		// Vertical shows the banner and places the icon at y 380; horizontal hides the banner and
		// lowers the icon to y 250. Any other orientation changes nothing.
		FindObjectOfType<DeviceOrientation>().AddOnOrienationChange((orientation)=>
		{
			if(orientation == DeviceOrientation.Orientation.Vertical)
			{
				AdsManager.instance.ShowBanner();
				iconRect.anchoredPosition = new Vector2(0f, 380f);
			}
			else if(orientation == DeviceOrientation.Orientation.Horizontal)
			{
				iconRect.anchoredPosition = new Vector2(0f, 250f);
				AdsManager.instance.HideBanner();
			}
		});
		
		// Play Games is activated before Authenticate so that Social calls go through it.
		EnablePlayServices();
		Social.localUser.Authenticate ((bool success) => {
        });
	}
	
	private void Update ()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}
	}
	
	private void EnablePlayServices()
	{
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.DebugLogEnabled = true;

		PlayGamesPlatform.Activate();
	}

	public void StartGame()
	{
		SceneManager.LoadScene("Scene01");
	}

	public void RemoveAds()
	{
		// Product index 0 is the remove-ads ID in IAPManager.products. On success the flag is
		// stored, the existing banner destroyed and both purchase buttons hidden; on failure
		// nothing changes.
		IAPManager.instance.BuyProduct(0, (status)=>
		{
			if(status)
			{
				PlayerPrefs.SetInt(Prefs.AdsRemoved, 1);
				AdsManager.instance.bannerView.Destroy();
				removeAdsButton.SetActive(false);
				restoreButton.SetActive(false);
			}	
		});
	}

	public void Leaderboards()
	{
		Social.ShowLeaderboardUI();
	}

	public void SoundToggle()
	{
		int sound = PlayerPrefs.GetInt(Prefs.Sound, 1);
		// Flips 1 to 0 and 0 to 1. SoundManager reads this key only in its Start, so the change
		// takes effect when it next starts.
		sound = sound == 1 ? 0 : 1;

		soundButton.sprite = sound == 1 ? soundOn : soundOff;
		PlayerPrefs.SetInt(Prefs.Sound, sound);
	}

	public void Tutorial()
	{
		GameObject tut = Instantiate(tutorialPrefab);
		// The overlay is parented under the object named Canvas, then anchored from (0,0) to (1,1)
		// with zero offsets so it fills the canvas.
		tut.transform.SetParent(GameObject.Find("Canvas").transform);
		tut.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
		tut.GetComponent<RectTransform>().anchorMin = Vector2.zero;
		tut.GetComponent<RectTransform>().anchorMax = new Vector2(1f, 1f);
		tut.GetComponent<RectTransform>().offsetMin = Vector2.zero;
		tut.GetComponent<RectTransform>().offsetMax = Vector2.zero;
		tut.transform.localScale = new Vector3(1f, 1f, 1f);
	}
}
