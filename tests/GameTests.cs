/*
 * Drives the game end to end through Program.Start, Program.Do commands and Host frames, then
 * checks the captured console, saved PlayerPrefs, scene objects and board occupancy. xUnit builds
 * a new instance per test, so the constructor resets the console, saved preferences, random seed
 * and store before each one. Play and Spawn set debugger fields on the player and the enemy
 * generator before the first run, so the enemy kind, count and spawn cell are fixed rather than
 * random. Tests run one at a time because they share static game state and the process-wide
 * console.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game as the start does: the scenes that example/ builds, the engine stand-in's frames,
/// and each command as the start turns it into a touch or a button press.
/// </summary>
public class GameTests {
    /// <summary>
    /// Collects everything the game writes to Console; Printed reads it, and tests clear its
    /// builder to check only output after a given point.
    /// </summary>
    private readonly StringWriter screen = new StringWriter();

    public GameTests () {
        // Console output is process-wide, so each test points it at its own writer.
        Console.SetOut(screen);
        PlayerPrefs.DeleteAll();
        // A fixed seed makes every random choice in the game repeat from run to run, so enemy
        // spawns land the same way each time.
        UnityEngine.Random.InitState(1);
        // The store starts unpaid, so purchases fail until a test sets pays.
        TestStore.pays = false;
    }

    private string Printed => screen.ToString();
    /// <summary>
    /// Null once the player has been destroyed, which the death tests assert.
    /// </summary>
    private static Player Player => Object.FindObjectOfType<Player>();
    /// <summary>
    /// Single throws if no enemy or more than one enemy sits on the cell, so
    /// Assert.NotNull(Enemy(x, y)) really fails through that exception when the cell is empty.
    /// </summary>
    private static _EnemyControl Enemy (int x, int y) => Program.Enemies().Single(e => At(e) == new Vector2(x, y));
    /// <summary>
    /// Rounds the world position to whole cells so float drift after a move does not break
    /// equality; for example, 1.9999 becomes 2.
    /// </summary>
    private static Vector2 At (Component c) => new Vector2(Mathf.RoundToInt(c.transform.position.x), Mathf.RoundToInt(c.transform.position.y));
    /// <summary>
    /// The game-over and win message is registered under the empty label, which is why tests call
    /// Text("").
    /// </summary>
    private static string Text (string label) => Scenes.texts.Single(t => t.label == label).text.text;
    /// <summary>
    /// A cell holding the player, an enemy or a block reads as not free.
    /// </summary>
    private static bool Free (int x, int y) => PositionManager.instance.IsPositionAvailable(new Vector2(x, y));
    private static Enemy Kind (string name) => Resources.LoadAll("Enemies", typeof(Enemy)).Cast<Enemy>().Single(e => e.name == name);
    private static bool Shown (string name) => GameObject.Find(name) != null;

    /// <summary>
    /// Starts the program and presses play. A given player cell sets the debugger fields as a designer
    /// would: the player there, and up to count enemies of one kind spawned on one cell; with no kind,
    /// enemies spawn as in play.
    /// </summary>
    private static void Play (Vector2? player = null, int count = 0, string kind = "Walker", Vector2 spawn = default) {
        // StartGame loads the game scene, and one frame must pass before Player can be found and
        // its debug fields set.
        Program.Start();
        Object.FindObjectOfType<MenuManager>().StartGame();
        Host.Frame();
        if (player != null) {
            Scenes.Set(Player, "debug", true, "debugPosition", player.Value);
            // A null kind leaves the generator untouched, so enemies spawn as in normal play.
            if (kind != null)
                Spawn(kind, spawn, count);
        }
        // The first run happens only after the debug fields are set, so generation uses them.
        Host.Run(1);
    }

    /// <summary>
    /// Sets the generator's debug fields. It also works mid-test: the next successful move then
    /// spawns count enemies of this kind on the cell.
    /// </summary>
    private static void Spawn (string kind, Vector2 cell, int count = 2) =>
        Scenes.Set(GenerateMainElements.instance, "debug", true, "generateFirst", true, "generateNumOfEnemies", count,
            "spawnPosition", cell, "debugEnemies", new[] { Kind(kind) });

    /// <summary>
    /// In these tests, 0 degrees moves a Walker up a row and 180 moves a Chaser down a row.
    /// </summary>
    private static void Face (_EnemyControl enemy, float angle) => enemy.transform.localRotation = Quaternion.Euler(0, 0, angle);

    [Fact]
    public void MenuOpensSignedInWithTheBannerAndTheSavedSettings () {
        Program.Start();
        Assert.True(Social.localUser.authenticated);
        Assert.Contains("[banner] shown at the bottom", Printed);
        Assert.Equal("soundOn", GameObject.Find("SoundButton").GetComponent<Image>().sprite.name);
        Assert.True(Shown("RemoveAdsButton") && Shown("RestoreButton"));

        // A second start with saved preferences checks that the settings are read at startup.
        PlayerPrefs.SetInt(Prefs.AdsRemoved, 1);
        PlayerPrefs.SetInt(Prefs.Sound, 0);
        // Clears the output so the banner check sees only the second start.
        screen.GetStringBuilder().Clear();
        Program.Start();
        Assert.Equal("soundOff", GameObject.Find("SoundButton").GetComponent<Image>().sprite.name);
        Assert.False(Shown("RemoveAdsButton") || Shown("RestoreButton"));
        Assert.DoesNotContain("[banner]", Printed);
    }

    [Fact]
    public void PlayBuildsTheBoardWithThePlayerAndTheFirstEnemy () {
        Program.Start();
        Assert.True(Program.Do("play"));
        Assert.Equal(1, Host.activeScene);
        // 25 tiles and a 24-piece border fit a 5 by 5 board with a one-cell ring around it, since
        // 7×7 − 25 = 24.
        Assert.Equal(25, GenerateBackground.instance.bgTiles.Count);
        Assert.Equal(24, Object.FindObjectOfType<GenerateBorder>().transform.childCount);
        Assert.True(GenerateBackground.instance.bgTiles.ContainsKey(At(Player)));
        Assert.Single(Program.Enemies());
    }

    [Fact]
    public void SwipeMovesOneCellUnlessABorderStopsItAndEachMoveBringsAnEnemy () {
        Play(new Vector2(0, 0), kind: null);
        // From (0,0), left runs into the border. The move fails, so no sound plays and no enemy is
        // added.
        Program.Do("left");
        Assert.Equal(new Vector2(0, 0), At(Player));
        Assert.DoesNotContain("[sound] move", Printed);
        Assert.Single(Program.Enemies());

        Program.Do("up");
        Assert.Equal(new Vector2(0, 1), At(Player));
        Assert.Contains("[sound] move", Printed);
        // The successful move added one enemy, taking the count from 1 to 2.
        Assert.Equal(2, Program.Enemies().Count);
        // The player's new cell is taken and the cell it left is freed.
        Assert.False(Free(0, 1));
        Assert.True(Free(0, 0));
    }

    [Fact]
    public void MovingIntoAnEnemyKillsItAndSavesAndReportsTheBest () {
        // One Walker sits directly above the player. Moving up into it kills it, and the player
        // stays on its own cell.
        Play(new Vector2(2, 2), 1, "Walker", new Vector2(2, 3));
        Program.Do("up");
        Assert.Empty(Program.Enemies());
        Assert.Equal(new Vector2(2, 2), At(Player));
        Assert.Equal("10", Text("score"));
        Assert.Equal("10", Text("best"));
        // A fresh tile has a dieCount of 5, as the restart test shows, and one kill lowers it to
        // 4.
        Assert.Equal(4, GenerateBackground.instance.bgTiles[new Vector2(2, 3)].dieCount);
        Assert.True(Free(2, 3));
        Assert.Equal(10, PlayerPrefs.GetInt(Prefs.HighestScore));
        Assert.Contains("[play games] " + K.LeaderboardHighScore + ": 10", Printed);
    }

    [Fact]
    public void TheFifthKillOnACellMakesABlockThatStopsThePlayer () {
        // Five Walkers queue on (2,3), so each up move kills the one that arrived there.
        Play(new Vector2(2, 2), 5, "Walker", new Vector2(2, 3));
        for (int i = 0; i < 5; i++)
            Program.Do("up");
        // Five kills give 150 points, against 10 for one kill, so later kills are worth more.
        Assert.Equal("150", Text("score"));
        Assert.Equal("1", Text("blocks"));
        Assert.Equal("1", Text("best blocks"));
        Assert.Equal(1, PlayerPrefs.GetInt(Prefs.HighestBlocks));
        Assert.Contains("[play games] " + K.LeaderboardHighBlocks + ": 1", Printed);
        Assert.False(Free(2, 3));

        // The block fills (2,3), so the sixth move fails, the player stays put and no enemy
        // spawns.
        Program.Do("up");
        Assert.Equal(new Vector2(2, 2), At(Player));
        Assert.Empty(Program.Enemies());
    }

    [Fact]
    public void AnAttackerNextToThePlayerKillsIt () {
        // The Chaser starts diagonal to the player. After the player moves up to (0,1), the Chaser
        // at (1,1) is beside it.
        Play(new Vector2(0, 0), 1, "Chaser", new Vector2(1, 1));
        Assert.NotNull(Player);
        Program.Do("up");
        Assert.Null(Player);
        Assert.Contains("Player Death", Printed);
        Assert.Equal("GAME OVER!", Text(""));
        Assert.True(Shown("GameOver"));
    }

    [Fact]
    public void ATurnerTurnsTowardThePlayerTiesGoingHorizontal () {
        // The Pusher at (0,0) turns toward the player without moving.
        Play(new Vector2(1, 2), 1, "Pusher", new Vector2(0, 0));
        _EnemyControl pusher = Enemy(0, 0);
        Face(pusher, 0);
        // The player moves to (1,1), one column and one row away. That tie turns the Pusher
        // horizontal, to 270.
        Program.Do("down");
        Assert.Equal(270, Mathf.RoundToInt(pusher.transform.localRotation.eulerAngles.z));
        // The player moves back to (1,2), two rows away against one column, so the Pusher turns
        // vertical, to 0.
        Program.Do("up");
        Assert.Equal(0, Mathf.RoundToInt(pusher.transform.localRotation.eulerAngles.z));
        Assert.Equal(new Vector2(0, 0), At(pusher));
    }

    [Fact]
    public void APusherPushesThePlayerOneCellAndAFreshEnemyHoldsItsAttack () {
        Play(new Vector2(1, 1), 2, "Pusher", new Vector2(2, 0));
        // The engine can report a turn back to 0 as just under 360.
        Face(Enemy(2, 0), -0.0001f);
        // The next move spawns a Chaser at (3,2), beside the cell the player is pushed into.
        Spawn("Chaser", new Vector2(3, 2));
        // The player steps to (2,1), and the Pusher below steps up into it, pushing the player to
        // (2,2). The newly spawned Chaser beside the player does not strike that turn.
        Program.Do("right");
        Assert.Equal(new Vector2(2, 2), At(Player));
        Assert.NotNull(Enemy(2, 1));
        Assert.NotNull(Enemy(3, 2));
        Assert.False(Free(2, 1) || Free(2, 2));
        Assert.True(Free(2, 0));
    }

    [Fact]
    public void APusherCrushesThePlayerAgainstAWallOrAnEnemy () {
        // The player steps right to (2,4) on the top row. The Pusher below pushes it upward, where
        // the border leaves no room, so the player dies.
        Play(new Vector2(1, 4), 1, "Pusher", new Vector2(2, 3));
        Face(Enemy(2, 3), 0);
        Program.Do("right");
        Assert.Null(Player);
        Assert.Equal("GAME OVER!", Text(""));

        // The Walker on the top row cannot move up, so it stays as a wall for the Pusher spawned
        // on the next move.
        Play(new Vector2(0, 3), 2, "Walker", new Vector2(2, 4));
        Face(Enemy(2, 4), 0);
        Spawn("Pusher", new Vector2(2, 2));
        Program.Do("right");
        Face(Enemy(2, 2), 0);
        // The player reaches (2,3) and is pushed into the Walker at (2,4). The player dies and the
        // Walker stays.
        Program.Do("right");
        Assert.Null(Player);
        Assert.NotNull(Enemy(2, 4));
    }

    [Fact]
    public void WalkersWalkByTheirDirectionsIntoFreeCellsOnly () {
        Play(new Vector2(4, 0), 1, "Walker", new Vector2(0, 3));
        Face(Enemy(0, 3), 0);
        Program.Do("up");
        Assert.NotNull(Enemy(0, 4));
        Assert.True(Free(0, 3));
        // At the top row the Walker has nowhere to go and stays on (0,4).
        Program.Do("up");
        Assert.NotNull(Enemy(0, 4));
        Assert.False(Free(0, 4));

        Play(new Vector2(4, 0), 1, "Follower", new Vector2(0, 2));
        Face(Enemy(0, 2), 90);
        Program.Do("up");
        Assert.NotNull(Enemy(1, 2));
        Face(Enemy(1, 2), 0);
        Program.Do("down");
        Assert.NotNull(Enemy(1, 1));
        Face(Enemy(1, 1), 270);
        Program.Do("left");
        Face(Enemy(2, 1), 180);
        Program.Do("right");
        Assert.NotNull(Enemy(2, 0));

        Play(new Vector2(4, 0), 1, "Chaser", new Vector2(0, 4));
        Face(Enemy(0, 4), 180);
        Program.Do("up");
        Assert.NotNull(Enemy(0, 3));
    }

    [Fact]
    public void EveryFifthGameOverShowsTheInterstitialUnlessAdsAreRemoved () {
        // Starting the count at 3: the first death raises it to 4 with no ad, and the second
        // reaches five, shows the interstitial and resets the count to 0.
        PlayerPrefs.SetInt(Prefs.AdsCount, 3);
        Play(new Vector2(2, 2));
        GameManager.instance.PlayerDead();
        Assert.Equal(4, PlayerPrefs.GetInt(Prefs.AdsCount));
        Assert.DoesNotContain("[ads] interstitial shown", Printed);
        GameManager.instance.PlayerDead();
        Assert.Equal(0, PlayerPrefs.GetInt(Prefs.AdsCount));
        Assert.Contains("[ads] interstitial shown", Printed);

        // With ads removed, the count stays at 4 and nothing ad-related is printed.
        PlayerPrefs.SetInt(Prefs.AdsRemoved, 1);
        PlayerPrefs.SetInt(Prefs.AdsCount, 4);
        screen.GetStringBuilder().Clear();
        GameManager.instance.PlayerDead();
        Assert.Equal(4, PlayerPrefs.GetInt(Prefs.AdsCount));
        Assert.DoesNotContain("[ads]", Printed);
    }

    [Fact]
    public void AFullBoardWins () {
        Play(new Vector2(0, 0));
        // Marks all columnCount² cells as taken, so no free cell remains and the next move ends in
        // a win.
        for (int i = 0; i < K.columnCount * K.columnCount; i++)
            PositionManager.instance.RemovePosition(new Vector2(i % K.columnCount, i / K.columnCount));
        Spawn("Walker", new Vector2(0, 0), 1);
        Program.Do("up");
        Assert.Equal("YOU WIN!", Text(""));
    }

    [Fact]
    public void RestartKeepsTheBestAndMenuGoesBack () {
        Play(new Vector2(2, 2), 1, "Walker", new Vector2(2, 3));
        Program.Do("up");
        // Restart reloads scene 1, which zeroes the score and resets each tile's dieCount to 5,
        // while the saved best of 10 stays.
        Program.Do("restart");
        Assert.Equal(1, Host.activeScene);
        Assert.Equal("0", Text("score"));
        Assert.Equal("10", Text("best"));
        Assert.Equal(5, GenerateBackground.instance.bgTiles[new Vector2(2, 3)].dieCount);
        Program.Do("menu");
        Assert.Equal(0, Host.activeScene);
        Assert.NotNull(Object.FindObjectOfType<MenuManager>());
    }

    [Fact]
    public void ShareAndTweetOpenAddressesWithTheBestScore () {
        // The share text uses the saved best of 30 and is form-encoded, so spaces appear as plus
        // signs and the colon appears as %3A.
        PlayerPrefs.SetInt(Prefs.HighestScore, 30);
        Play(new Vector2(2, 2));
        Program.Do("share");
        Assert.Matches(@"\[open\] https://www\.facebook\.com/sharer/sharer\.php\?u=Beat\+my\+score%3A\+30\+", Printed);
        Program.Do("tweet");
        Assert.Matches(@"\[open\] https://twitter\.com/intent/tweet\?text=Beat\+my\+score%3A\+30\+", Printed);
    }

    [Fact]
    public void TheSoundToggleIsSavedAndSilencesTheGame () {
        Program.Start();
        Program.Do("sound");
        // The default of 1 means a missing key would read as sound on, so reading 0 proves the
        // toggle was saved.
        Assert.Equal(0, PlayerPrefs.GetInt(Prefs.Sound, 1));
        Assert.Equal("soundOff", GameObject.Find("SoundButton").GetComponent<Image>().sprite.name);
        Play(new Vector2(2, 2), 1, "Walker", new Vector2(2, 3));
        Program.Do("down");
        Program.Do("up");
        // With sound off, neither the blocked down move nor the up kill prints a sound line.
        Assert.DoesNotContain("[sound]", Printed);
    }

    [Fact]
    public void RemoveAdsFailsOnTheUnpaidStoreAndWorksOnceTheStorePays () {
        Program.Start();
        Program.Do("play");
        Program.Do("menu");
        Program.Do("removeads");
        // The unpaid store reports a failure, so the flag and the buttons stay as they were.
        Assert.Contains("OnPurchaseFailed", Printed);
        Assert.Equal(0, PlayerPrefs.GetInt(Prefs.AdsRemoved));
        Assert.True(Shown("RemoveAdsButton"));

        TestStore.pays = true;
        Program.Do("removeads");
        Assert.Equal(1, PlayerPrefs.GetInt(Prefs.AdsRemoved));
        Assert.Contains("[banner] destroyed", Printed);
        Assert.False(Shown("RemoveAdsButton") || Shown("RestoreButton"));
    }

    [Fact]
    public void LeaderboardsShowTheReportedScores () {
        Play(new Vector2(2, 2), 1, "Walker", new Vector2(2, 3));
        Program.Do("up");
        Program.Do("menu");
        Program.Do("leaderboard");
        // The pattern accepts any digits because the test only checks that the reported board is
        // listed.
        Assert.Matches(@"\[play games\] leaderboards\s+" + K.LeaderboardHighScore + @": \d+", Printed);
    }

    [Fact]
    public void TheTutorialWalksItsSlidesAndThePopupShowsOnTheFirstRunOnly () {
        Program.Start();
        // Opening the tutorial hides the banner, and closing it by the last next or by skip shows
        // the banner again.
        Program.Do("tutorial");
        Assert.Contains("[banner] hidden", Printed);
        Assert.True(Shown("Slide1"));
        Program.Do("next");
        Program.Do("next");
        Assert.True(Shown("Slide3") && !Shown("Slide1"));
        screen.GetStringBuilder().Clear();
        // The third next goes past the last slide and destroys the Tutorial object.
        Program.Do("next");
        Assert.Null(Object.FindObjectOfType<Tutorial>());
        Assert.Contains("[banner] shown", Printed);
        Program.Do("tutorial");
        screen.GetStringBuilder().Clear();
        Program.Do("skip");
        Assert.Null(Object.FindObjectOfType<Tutorial>());
        Assert.Contains("[banner] shown", Printed);

        Program.Do("play");
        // The popup appears on the first play after a fresh start, but not after a restart.
        Assert.True(Shown("TutorialPopup"));
        Program.Do("close");
        Assert.False(Shown("TutorialPopup"));
        Program.Do("howto");
        Assert.NotNull(Object.FindObjectOfType<Tutorial>());
        Program.Do("restart");
        Assert.False(Shown("TutorialPopup"));
    }

    [Fact]
    public void TurningTheScreenMovesTheCameraAndPanelsAndTheBanner () {
        // A 1200 by 1600 screen starts in portrait. Each turn swaps between the two camera and
        // panel layouts.
        Program.Start(1200, 1600);
        Program.Do("play");
        screen.GetStringBuilder().Clear();
        Program.Do("turn");
        Assert.Equal(new Vector2(3.4f, 2.3f), (Vector2)Camera.main.transform.position);
        Assert.Equal(4f, Camera.main.orthographicSize);
        Assert.Equal(new Vector2(-400, -530), GameObject.Find("BlocksPanel").GetComponent<RectTransform>().anchoredPosition);
        Assert.Contains("[banner] hidden", Printed);
        Program.Do("turn");
        // Turning back restores the portrait camera, centred on cell (2,2) of the board, with size
        // 6.5.
        Assert.Equal(new Vector2(2, 2), (Vector2)Camera.main.transform.position);
        Assert.Equal(6.5f, Camera.main.orthographicSize);
        Assert.Contains("[banner] shown", Printed);
    }

    [Fact]
    public void TheBackKeyQuitsAndTheBackPopupOpensAndCloses () {
        Play(new Vector2(2, 2));
        Program.Do("popup");
        Assert.True(Shown("BackPopup"));
        // The popup's first child has grown to full scale once it is open.
        Assert.Equal(new Vector3(1, 1, 1).x, Scenes.backPopup.GetChild(0).localScale.x);
        Program.Do("unpopup");
        Assert.False(Shown("BackPopup"));
        Program.Do("menu");
        // Back on the menu screen quits the program.
        Program.Do("back");
        Assert.True(Host.quit);
    }

    [Fact]
    public void ARewardedAdHandsItsResultToTheCallback () {
        Program.Start();
        // Starting from Failed means the assertion can only pass if the callback ran and received
        // Finished.
        ShowResult result = ShowResult.Failed;
        AdsManager.instance.ShowRewardAd(r => result = r);
        Assert.Equal(ShowResult.Finished, result);
    }
}
