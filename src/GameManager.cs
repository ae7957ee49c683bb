/*
 * Keeps the run's score and block counts and pushes every change to UIManager. New highs are saved
 * to PlayerPrefs and, when a user is signed in, reported to the Social leaderboards. Enemies call
 * EnemyDeath, background tiles call BlockCreated, and both game-ending paths go through ShowAd.
 * The banner is shown in portrait and hidden in landscape.
 */
using UnityEngine;

public class GameManager : MonoBehaviour {
    public static GameManager instance;

    [HideInInspector]
    public int score;
    [HideInInspector]
    public int highScore;
    [HideInInspector]
    public int blocksCreated;
    [HideInInspector]
    public int highestBlocksCreated;

    private void Awake () {
        instance = this;
        // Caps rendering at 60 frames per second.
        Application.targetFrameRate = 60;
    }

    private void Start () {
        FindObjectOfType<DeviceOrientation>().AddOnOrienationChange((DeviceOrientation.Orientation orientation) => {
            if (orientation == DeviceOrientation.Orientation.Vertical) {
                if (AdsManager.instance != null)
                    AdsManager.instance.ShowBanner();
            } else if (orientation == DeviceOrientation.Orientation.Horizontal) {
                if (AdsManager.instance != null)
                    AdsManager.instance.HideBanner();
            }
        });
        // High values are read from PlayerPrefs while the run's counters start at zero. The second
        // UI argument is the amount just awarded (10, 100 or 1), and 0 for this first display.
        highScore = PlayerPrefs.GetInt(Prefs.HighestScore, 0);
        highestBlocksCreated = PlayerPrefs.GetInt(Prefs.HighestBlocks, 0);

        UIManager.instance.Score(score, 0);
        UIManager.instance.HighScore(highScore, 0);

        UIManager.instance.Blocks(blocksCreated, 0);
        UIManager.instance.HighBlocks(highestBlocksCreated, 0);
    }

    public void EnemyDeath () {
        score += 10;
        UIManager.instance.Score(score, 10);
        if (score > highScore) {
            highScore = score;
            UIManager.instance.HighScore(highScore, 10);
            PlayerPrefs.SetInt(Prefs.HighestScore, highScore);
            if (Social.localUser.authenticated) {
                Social.ReportScore(highScore, K.LeaderboardHighScore, (bool status) => {
                });
            }
        }
    }

    public void BlockCreated () {
        blocksCreated += 1;
        // A block also adds 100 points, so one block can raise both the block high and the score
        // high.
        score += 100;

        UIManager.instance.Score(score, 100);
        UIManager.instance.Blocks(blocksCreated, 1);

        if (blocksCreated > highestBlocksCreated) {
            highestBlocksCreated = blocksCreated;
            UIManager.instance.HighBlocks(highestBlocksCreated, 1);
            PlayerPrefs.SetInt(Prefs.HighestBlocks, highestBlocksCreated);
            if (Social.localUser.authenticated) {
                Social.ReportScore(highestBlocksCreated, K.LeaderboardHighBlocks, (bool status) => {
                });
            }
        }
        // The score high is checked after the block record, and each new high is saved and
        // reported as soon as it happens.
        if (score > highScore) {
            highScore = score;
            UIManager.instance.HighScore(highScore, 100);
            PlayerPrefs.SetInt(Prefs.HighestScore, highScore);
            if (Social.localUser.authenticated) {
                Social.ReportScore(highScore, K.LeaderboardHighScore, (bool status) => {
                });
            }
        }
    }

    public void PlayerDead () {
        UIManager.instance.GameOver("GAME OVER!");
        ShowAd();
    }

    public void GameWon () {
        UIManager.instance.GameOver("YOU WIN!");
        ShowAd();
    }

    private void ShowAd () {
        if (PlayerPrefs.GetInt(Prefs.AdsRemoved, 0) == 1)
            return;
        
        // The ending counter persists across sessions: endings 1 to 4 just store 1 to 4, and the
        // fifth wraps to 0 and shows an ad. When ads are removed, the counter is not touched.
        int count = PlayerPrefs.GetInt(Prefs.AdsCount, 0);
        count += 1;
        if (count % 5 == 0) {
            count = 0;
            if (AdsManager.instance != null)
                AdsManager.instance.ShowAd();
        }
        PlayerPrefs.SetInt(Prefs.AdsCount, count);
    }
}
