/*
 * Shows slides one at a time while the banner is hidden, then restores the banner and removes
 * itself after the last slide or on skip.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour 
{
	[SerializeField] private GameObject[] slides;
	private int slideIndex = 0;

	private void Start () 
	{
		AdsManager.instance.HideBanner();
		slides[slideIndex].SetActive(true);	
	}
	
	public void NextSlide()
	{
		slides[slideIndex].SetActive(false);
		slideIndex++;
		// With 3 slides, the third NextSlide raises the index to 3 and ends the tutorial.
		if(slideIndex == slides.Length)
		{
			AdsManager.instance.ShowBanner();
			Destroy(this.gameObject);
			return;
		}
		slides[slideIndex].SetActive(true);
	}

	public void SkipSlide()
	{
		AdsManager.instance.ShowBanner();
		Destroy(this.gameObject);
	}
}
