/*
 * Drives the in-game HUD and its overlays through a static instance set in Awake. Callers push
 * counter values through Score, HighScore, Blocks and HighBlocks, and each can also play a
 * floating "+n" label. Start shows a tutorial popup on the first run only and registers a handler
 * that moves the two block panels when the orientation changes. Popups share one pattern:
 * activate, snap the Image alpha to zero, then fade in and scale the first child. Hiding tweens
 * back and deactivates only in the OnComplete callback.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIManager : MonoBehaviour {

    /// <summary>
    /// Each Awake overwrites this, so it refers to the most recently woken UIManager.
    /// </summary>
    public static UIManager instance;

    [SerializeField] private RectTransform blocksPanel = null;
    [SerializeField] private RectTransform highestBlocksPanel = null;

    [Header ("Texts")]
    [SerializeField] private TextMeshProUGUI scoreText = null;
    [SerializeField] private TextMeshProUGUI hightScoreText = null;
    [SerializeField] private TextMeshProUGUI blocksText = null;
    [SerializeField] private TextMeshProUGUI highestBlocksText = null;

    [Header("Game Over")]
    [SerializeField] private GameObject gameOver = null;
    [SerializeField] private TextMeshProUGUI winStatus = null;
    [SerializeField] private GameObject fbButton = null;
    [SerializeField] private GameObject twitterButton = null;
    [SerializeField] private GameObject restartButton = null;

    /// <summary>
    /// Duration in seconds of both the rise and the fade of every "+n" label. It is not serialized,
    /// so it cannot be changed from the Inspector.
    /// </summary>
    private float addAnimSpeed = 0.5f;
    [SerializeField] private TextMeshProUGUI scoreAddText = null;
    [SerializeField] private TextMeshProUGUI highScoreAddText = null;
    [SerializeField] private TextMeshProUGUI blocksAddText = null;
    [SerializeField] private TextMeshProUGUI highestBlockAddText = null;
    [SerializeField] private RectTransform scoreAddRect = null;
    [SerializeField] private RectTransform highScoreAddRect = null;
    [SerializeField] private RectTransform blocksAddRect = null;
    [SerializeField] private RectTransform highestBlockAddRect = null;

    [Header("Tutorial")]
    [SerializeField] private GameObject tutorialPopup = null;
    [SerializeField] private GameObject tutorialPrefab = null;

    /// <summary>
    /// When added is positive, the "+n" label is made opaque at once, reset to y = -125, then moved
    /// up to y = -62 while fading to alpha 0. For example, Score(40, 10) shows "40" and a rising
    /// "+10". With added at 0 or below, only the counter changes. The other three counter methods
    /// repeat this on their own fields.
    /// </summary>
    public void Score (int value, int added) {
        scoreText.text = string.Empty + value;

        if (added > 0) {
            scoreAddText.text = "+" + added;
            // The zero-length fade sets full alpha immediately, so the fade that follows has a
            // visible label to fade from.
            scoreAddText.DOFade(1f, 0f);
            scoreAddRect.anchoredPosition = new Vector2(0f, -125f);
            scoreAddRect.DOAnchorPosY(-62f, addAnimSpeed);
            scoreAddText.DOFade(0f, addAnimSpeed);
        }
    }

    public void HighScore (int value, int added) {
        hightScoreText.text = string.Empty + value;

        if (added > 0) {
            highScoreAddText.text = "+" + added;
            highScoreAddText.DOFade(1f, 0f);
            highScoreAddRect.anchoredPosition = new Vector2(0f, -125f);
            highScoreAddRect.DOAnchorPosY(-62f, addAnimSpeed);
            highScoreAddText.DOFade(0f, addAnimSpeed);
        }
    }

    public void Blocks (int value, int added) {
        blocksText.text = string.Empty + value;

        if (added > 0) {
            blocksAddText.text = "+" + added;
            blocksAddText.DOFade(1f, 0f);
            blocksAddRect.anchoredPosition = new Vector2(0f, -125f);
            blocksAddRect.DOAnchorPosY(-62f, addAnimSpeed);
            blocksAddText.DOFade(0f, addAnimSpeed);
        }
    }

    public void HighBlocks (int value, int added) {
        highestBlocksText.text = string.Empty + value;
        if (added > 0) {
            highestBlockAddText.text = "+" + added;
            highestBlockAddText.DOFade(1f, 0f);
            highestBlockAddRect.anchoredPosition = new Vector2(0f, -125f);
            highestBlockAddRect.DOAnchorPosY(-62f, addAnimSpeed);
            highestBlockAddText.DOFade(0f, addAnimSpeed);
        }
    }

    void Awake () {
        instance = this;
    }

    void Start () {
        // A missing key reads as 0. Setting the flag before showing the popup means it never
        // appears again, even if the player quits without closing it.
        if (PlayerPrefs.GetInt(Prefs.TutorialFirst, 0) == 0) {
            PlayerPrefs.SetInt(Prefs.TutorialFirst, 1);

            tutorialPopup.SetActive(true);
            // The popup needs an Image and at least one child. The backdrop goes from alpha 0 to
            // 0.7 while the child panel grows from zero to full scale, both over 0.3 s.
            tutorialPopup.GetComponent<Image>().DOFade(0f, 0f);
            tutorialPopup.GetComponent<Image>().DOFade(0.7f, 0.3f);
            tutorialPopup.transform.GetChild(0).GetComponent<RectTransform>().localScale = Vector2.zero;
            tutorialPopup.transform.GetChild(0).GetComponent<RectTransform>().DOScale(new Vector3(1f, 1f, 1f), 0.3f);
        }

        // This expects a DeviceOrientation in the scene. Orientation values other than the two
        // handled leave the panels where they are.
        FindObjectOfType<DeviceOrientation>().AddOnOrienationChange ((DeviceOrientation.Orientation orientation) => {
            if (orientation == DeviceOrientation.Orientation.Vertical) {
                blocksPanel.anchoredPosition = new Vector2 (-685f, -306f);
                highestBlocksPanel.anchoredPosition = new Vector2 (-896f, -306f);
            } else if (orientation == DeviceOrientation.Orientation.Horizontal) {
                blocksPanel.anchoredPosition = new Vector2 (-400f, -530f);
                highestBlocksPanel.anchoredPosition = new Vector2 (-186f, -530f);
            }
        });
    }

    /// <summary>
    /// Reloading by build index recreates the whole scene, including this manager. PlayerPrefs
    /// values carry over.
    /// </summary>
    public void Restart () {
        SceneManager.LoadScene (SceneManager.GetActiveScene ().buildIndex);
    }

    /// <summary>
    /// The backdrop fades from 0 to 0.4. The first child starts 600 units below centre at zero
    /// scale, then slides to centre at full size over 0.3 s. HideBackPopup returns to these same
    /// start values.
    /// </summary>
    public void ShowBackPopup (RectTransform backPopup) {
        backPopup.gameObject.SetActive (true);
        backPopup.GetComponent<Image>().DOFade(0f, 0f);
        backPopup.GetComponent<Image>().DOFade(0.4f, 0.3f);

        RectTransform popupRect = backPopup.GetChild(0).GetComponent<RectTransform>();
        popupRect.anchoredPosition = new Vector2(0f, -600f);
        popupRect.localScale = Vector2.zero;
        popupRect.DOAnchorPos(Vector2.zero, 0.3f);
        popupRect.DOScale(new Vector3(1f, 1f, 1f), 0.3f);
    }

    public void HideBackPopup (RectTransform backPopup) {
        backPopup.GetComponent<Image>().DOFade(0f, 0.3f);

        RectTransform popupRect = backPopup.GetChild(0).GetComponent<RectTransform>();
        popupRect.DOAnchorPos(new Vector2(0f, -600f), 0.3f);
        // The popup is deactivated only after the shrink finishes, so the closing animation stays
        // visible.
        popupRect.DOScale(Vector2.zero, 0.3f).OnComplete (() => {
            backPopup.gameObject.SetActive (false);
        });
    }

    public void Back () {
        SceneManager.LoadScene ("MainMenu");
    }

    /// <summary>
    /// The shared text carries the best score, as Tweet's does.
    /// </summary>
    public void ShareOnFB () {
        // The whole message is escaped before being added to the query string. Spaces are removed
        // from the product name to form a hashtag, so "Block Game" becomes "#BlockGame".
        string url = "https://www.facebook.com/sharer/sharer.php?u=" + WWW.EscapeURL("Beat my score: " + GameManager.instance.highScore + " in #" + Application.productName.Replace(" ", string.Empty) + " by @examplestudio. http://examplestudio.example");
        Application.OpenURL (url);
    }

    public void Tweet () {
        string url = "https://twitter.com/intent/tweet?text=" + WWW.EscapeURL("Beat my score: " + GameManager.instance.highScore + " in #" + Application.productName.Replace(" ", string.Empty) + " by @examplestudio. http://examplestudio.example/itsatrap");
        Application.OpenURL (url);
    }


    /// <summary>
    /// This needs a SpriteRenderer on this same GameObject, which is faded to 0.42 alpha as a
    /// dimming layer.
    /// </summary>
    public void GameOver (string text) {
        gameOver.SetActive (true);
        gameObject.GetComponent<SpriteRenderer>().DOFade(0f, 0f);
        gameObject.GetComponent<SpriteRenderer>().DOFade(0.42f, 0.3f);

        winStatus.text = text;
        winStatus.DOFade(0f, 0f);
        // The status text fades in over 0.5 s. Only when that completes do the text move up and
        // the three buttons fade in and slide into place, so the buttons always appear after the
        // message.
        winStatus.DOFade(1f, 0.5f).OnComplete (() => {
            winStatus.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0f, 1.2f), 0.5f);
            fbButton.GetComponent<Image>().DOFade(1f, 0.5f);
            twitterButton.GetComponent<Image>().DOFade(1f, 0.5f);
            restartButton.GetComponent<Image>().DOFade(1f, 0.5f);
            fbButton.GetComponent<RectTransform>().DOAnchorPos (new Vector2 (-1f, 0.1f), 0.5f);
            twitterButton.GetComponent<RectTransform>().DOAnchorPos(new Vector2(1f, 0.1f), 0.5f);
            restartButton.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0f, -1f), 0.5f);
        });
    }

    /// <summary>
    /// Instantiates the prefab under the object named "Canvas". Anchors of 0 to 1 with zero offsets
    /// stretch it over the whole canvas.
    /// </summary>
    public void ShowTutorial () {
        HideTutorialPopup();

        GameObject tutorial = Instantiate(tutorialPrefab);
        tutorial.transform.SetParent (GameObject.Find ("Canvas").transform);
        tutorial.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
        tutorial.GetComponent<RectTransform>().anchorMin = Vector2.zero;
        tutorial.GetComponent<RectTransform>().anchorMax = new Vector2 (1f, 1f);
        tutorial.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        tutorial.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        // SetParent keeps world position and scale by default, which can change localScale, so it
        // is reset to 1 here.
        tutorial.GetComponent<RectTransform>().localScale = new Vector3 (1f, 1f, 1f);
    }

    /// <summary>
    /// This runs whether or not the popup is showing. It fades the backdrop, shrinks the panel over
    /// 0.3 s, then deactivates the popup.
    /// </summary>
    public void HideTutorialPopup () {
        tutorialPopup.GetComponent<Image>().DOFade(0f, 0.3f);
        tutorialPopup.transform.GetChild(0).GetComponent<RectTransform>().DOScale(Vector3.zero, 0.3f).OnComplete (() => {
            tutorialPopup.SetActive (false);
        });
    }
}
