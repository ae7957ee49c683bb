/*
 * Manages a persistent ad singleton. Unity Ads is initialized on every start, while the AdMob
 * bottom banner is initialized and requested only while the AdsRemoved preference is 0. Other
 * screens call ShowBanner and HideBanner, and ShowBanner requests a new banner if none exists.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using UnityEngine.Advertisements;

public class AdsManager : MonoBehaviour {

	public static AdsManager instance;
	public BannerView bannerView;
	private string testDevice01 = "TEST_DEVICE_ID_1";
	private string testDevice02 = "TEST_DEVICE_ID_2";
	private string appId = "ADMOB_APP_ID";
	private string adUnitId = "ADMOB_BANNER_UNIT_ID";

	private void Awake ()
	{
		// The first instance survives scene loads; later copies destroy their object and return
		// before they can replace instance.
		if(instance != null)
		{
			Destroy(this.gameObject);
			return;
		}
		DontDestroyOnLoad(this.gameObject);
		instance = this;
	}
	
	private void Start ()
	{
		Advertisement.Initialize(K.GAMEID);

		if(PlayerPrefs.GetInt(Prefs.AdsRemoved, 0) == 0)
		{
			MobileAds.Initialize(appId);
			RequestBanner();	
		}
	}

	private void RequestBanner()
	{
		bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Bottom);

		AdRequest request = new AdRequest.Builder()
		.AddTestDevice(testDevice01)
		.AddTestDevice(testDevice02)
		.Build();

		bannerView.LoadAd(request);
	}

	public void ShowBanner()
	{
		if(PlayerPrefs.GetInt(Prefs.AdsRemoved, 0) == 1) return;


		// With no banner yet, a new one is requested instead of shown.
		if(bannerView != null)
		{
			bannerView.Show();
			bannerView.SetPosition(AdPosition.Bottom);	
		}
		else RequestBanner();

	}
	
	public void HideBanner()
	{
		if(bannerView != null) bannerView.Hide();
	}

	public void ShowAd()
	{
		// If any condition fails, no ad is shown and Unity Ads is initialized again for a later
		// call.
		if(Advertisement.isInitialized && Advertisement.IsReady() && Application.internetReachability != NetworkReachability.NotReachable)
		{
			Advertisement.Show();
		}
        else Advertisement.Initialize(K.GAMEID);
	}

    public void ShowRewardAd(System.Action<ShowResult> result)
    {
        ShowOptions options = new ShowOptions();
        // The caller's callback receives the ShowResult of the rewardedVideo placement.
        options.resultCallback = result;
        Advertisement.Show("rewardedVideo", options);
    }
}
