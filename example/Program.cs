// The start: does the engine's part for the game in src/. It builds the two scenes, turns each
// typed command into the touch or button press it stands for, runs one simulated second of frames
// and prints the screen.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Program {
    private static readonly string[] commands = { "play", "sound", "removeads", "leaderboard", "tutorial", "back", "up", "down", "left", "right",
        "restart", "menu", "share", "tweet", "howto", "close", "popup", "unpopup", "next", "skip", "turn" };

    public static void Main () {
        Start();
        Print();
        string line;
        while (!Host.quit && (line = Console.ReadLine()) != null)
            if (Do(line.Trim()) && !Host.quit)
                Print();
    }

    /// <summary>Starts the program on a portrait screen in the menu and runs its first second.</summary>
    public static void Start (int width = 1080, int height = 1920) {
        Screen.width = width;
        Screen.height = height;
        Scenes.Register();
        Host.Start("MainMenu");
        Host.Run(1);
    }

    /// <summary>Does what the command's touch or button would, then runs one second.</summary>
    public static bool Do (string command) {
        bool menu = Host.activeScene == 0;
        MenuManager mainMenu = UnityEngine.Object.FindObjectOfType<MenuManager>();
        UIManager ui = UIManager.instance;
        Tutorial tutorial = UnityEngine.Object.FindObjectOfType<Tutorial>();
        Action act = command switch {
            "play" when menu => mainMenu.StartGame,
            "sound" when menu => mainMenu.SoundToggle,
            "removeads" when menu => mainMenu.RemoveAds,
            "leaderboard" when menu => mainMenu.Leaderboards,
            "tutorial" when menu => mainMenu.Tutorial,
            "back" when menu => () => Input.keyDown = KeyCode.Escape,
            "up" when !menu => () => Swipe(0, 1),
            "down" when !menu => () => Swipe(0, -1),
            "left" when !menu => () => Swipe(-1, 0),
            "right" when !menu => () => Swipe(1, 0),
            "restart" when !menu => ui.Restart,
            "menu" when !menu => ui.Back,
            "share" when !menu => ui.ShareOnFB,
            "tweet" when !menu => ui.Tweet,
            "howto" when !menu => ui.ShowTutorial,
            "close" when !menu => ui.HideTutorialPopup,
            "popup" when !menu => () => ui.ShowBackPopup(Scenes.backPopup),
            "unpopup" when !menu => () => ui.HideBackPopup(Scenes.backPopup),
            "next" when tutorial != null => tutorial.NextSlide,
            "skip" when tutorial != null => tutorial.SkipSlide,
            "turn" => () => (Screen.width, Screen.height) = (Screen.height, Screen.width),
            _ => null
        };
        if (act == null) {
            Console.WriteLine(commands.Contains(command) ? "not on this screen: " + command : "unknown command: " + command);
            return false;
        }
        act();
        Host.Run(1);
        return true;
    }

    /// <summary>A finger drag from the screen's centre: pressed in one frame, released 300 pixels away in the next.</summary>
    private static void Swipe (float x, float y) {
        var centre = new Vector3(Screen.width / 2f, Screen.height / 2f);
        Input.mousePosition = centre;
        Input.mouseDown = true;
        Host.Frame();
        Input.mousePosition = centre + new Vector3(x, y) * 300;
        Input.mouseUp = true;
    }

    public static void Print () {
        Console.WriteLine("== " + Host.activeSceneName + " ==");
        if (Host.activeScene != 1)
            return;
        Console.WriteLine(string.Join(" | ", Scenes.texts.Where(t => t.text.gameObject.activeInHierarchy && t.text.text != string.Empty)
            .Select(t => (t.label + " " + t.text.text).Trim())));
        Player player = UnityEngine.Object.FindObjectOfType<Player>();
        List<_EnemyControl> enemies = Enemies();
        for (int y = K.columnCount - 1; y >= 0; y--)
            Console.WriteLine(string.Join(" ", Enumerable.Range(0, K.columnCount).Select(x => Cell(player, enemies, x, y))));
    }

    /// <summary>The enemies on the board: the children of GenerateMainElements that are enemies.</summary>
    public static List<_EnemyControl> Enemies () {
        Transform elements = GenerateMainElements.instance.transform;
        return Enumerable.Range(0, elements.childCount).Select(i => elements.GetChild(i).GetComponent<_EnemyControl>()).Where(e => e != null).ToList();
    }

    /// <summary>P the player, E an enemy, # a block, else the dots left on the cell.</summary>
    private static char Cell (Player player, List<_EnemyControl> enemies, int x, int y) {
        bool At (Component c) => Mathf.RoundToInt(c.transform.position.x) == x && Mathf.RoundToInt(c.transform.position.y) == y;
        if (player != null && At(player))
            return 'P';
        if (enemies.Any(At))
            return 'E';
        int dots = GenerateBackground.instance.bgTiles[new Vector2(x, y)].dieCount;
        return dots == 0 ? '#' : (char)('0' + dots);
    }
}
