// The engine's part for the two scenes: the objects, components, prefabs and inspector fields that
// Unity's scene files would hold, built in code.
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each scene's build runs inside Host.Load, where Host holds back Awake until the build returns,
/// so every component here gets its inspector fields through Set before any Awake reads them.
/// </summary>
public static class Scenes {
    /// <summary>
    /// Layer numbers for the walls, enemies and player; Mask turns them into the bit masks handed
    /// to the components that raycast, so an object's layer and the masks that look for it must
    /// agree.
    /// </summary>
    private const int BorderLayer = 8, EnemyLayer = 9, PlayerLayer = 10;

    /// <summary>Scene01's texts with the labels the screen shows them by.</summary>
    public static List<(string label, TextMeshProUGUI text)> texts = new List<(string, TextMeshProUGUI)>();
    /// <summary>The popup that Scene01's back buttons hand to ShowBackPopup and HideBackPopup.</summary>
    public static RectTransform backPopup;

    /// <summary>
    /// The order sets the build indices: MainMenu is 0 and Scene01 is 1, which Program relies on to
    /// tell the menu from the board. A second call adds nothing, since AddScene skips names it
    /// already has.
    /// </summary>
    public static void Register () {
        Host.AddScene("MainMenu", MainMenu);
        Host.AddScene("Scene01", Scene01);
    }

    /// <summary>Fills inspector fields as the editor would: pairs of field name and value.</summary>
    public static void Set (object target, params object[] pairs) {
        // The pairs alternate field name and value, so the array must hold an even count; i steps
        // by two to read one pair each time.
        for (int i = 0; i < pairs.Length; i += 2) {
            FieldInfo field = null;
            // Climbs the base types until one declares the field, so a base class's private fields
            // are found too; a name that no class in the chain declares runs past object to a null
            // type and throws NullReferenceException.
            for (Type t = target.GetType(); field == null; t = t.BaseType)
                field = t.GetField((string)pairs[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // The value's runtime type must fit the field: 4f fills a float field, and Mask's
            // result fills a LayerMask field.
            field.SetValue(target, pairs[i + 1]);
        }
    }

    /// <summary>
    /// An object made inactive here keeps its behaviours from getting Awake until it is activated,
    /// since Host awakes only objects that are active in hierarchy.
    /// </summary>
    private static GameObject Make (string name, Transform parent = null, bool active = true, string tag = "Untagged", int layer = 0) {
        var g = new GameObject(name) { tag = tag, layer = layer };
        g.transform.SetParent(parent);
        g.SetActive(active);
        return g;
    }

    private static T Make<T> (string name, Transform parent = null) where T : Component => Make(name, parent).AddComponent<T>();

    /// <summary>
    /// Sets one bit per layer: Mask(8, 9) is 256 | 512 = 768, which converts to a LayerMask on
    /// return.
    /// </summary>
    private static LayerMask Mask (params int[] layers) {
        int mask = 0;
        foreach (int layer in layers)
            mask |= 1 << layer;
        return mask;
    }

    private static void MainMenu () {
        Make<DeviceOrientation>("DeviceOrientation");
        Make<AdsManager>("AdsManager");
        Make<IAPManager>("IAPManager");
        Transform canvas = Make("Canvas").transform;
        Set(Make<MenuManager>("MenuManager"),
            "iconRect", Make("Icon", canvas).GetComponent<RectTransform>(),
            "removeAdsButton", Make("RemoveAdsButton", canvas),
            "restoreButton", Make("RestoreButton", canvas),
            "soundButton", Make<Image>("SoundButton", canvas),
            "soundOn", new Sprite { name = "soundOn" },
            "soundOff", new Sprite { name = "soundOff" },
            "tutorialPrefab", TutorialPrefab());
    }

    private static void Scene01 () {
        // Each load of Scene01 adds its texts again; without the clear, Print would also reach the
        // texts of an earlier, destroyed load, whose gameObject throws MissingReferenceException.
        texts.Clear();
        GameObject cam = Make("Main Camera");
        cam.AddComponent<Camera>();
        cam.AddComponent<CameraControl>();
        Set(cam.AddComponent<CameraSize>(), "horizontalCamSize", 4f, "verticalCamSize", 6.5f);
        Make<DeviceOrientation>("DeviceOrientation");
        Make<GameManager>("GameManager");
        Set(Make<SoundManager>("SoundManager"), "moveClip", new AudioClip { name = "move" }, "dieClip", new AudioClip { name = "die" });
        Make<SwipeCatch>("SwipeCatch");
        Set(Make<GenerateBackground>("GenerateBackground"), "tile", new Sprite { name = "tile" }, "bgPrefab", TilePrefab());
        Set(Make<GenerateBorder>("GenerateBorder"), "borderPrefab", WallPrefab("Border"));
        // One explosion prefab serves both the enemy prefab and the player, so both copy the same
        // original.
        GameObject explode = ExplodePrefab();
        Set(Make<GenerateMainElements>("GenerateMainElements"), "enemyPrefab", EnemyPrefab(explode), "boundPrefab", WallPrefab("Bound"),
            "playerMask", Mask(PlayerLayer), "notPlayerMask", Mask(BorderLayer, EnemyLayer));
        // Its layer must be the one in playerMask; the BoxCollider2D is what the raycasts hit, as
        // Physics2D here tests box colliders only.
        GameObject player = Make("Player", null, true, K.Tag.Player, PlayerLayer);
        player.AddComponent<SpriteRenderer>();
        player.AddComponent<BoxCollider2D>();
        Set(player.AddComponent<Player>(), "borderMask", Mask(BorderLayer), "spriteColor", Color.white, "deathExplodePrefab", explode);
        Make<PositionManager>("PositionManager");

        GameObject canvasObject = Make("Canvas");
        Transform canvas = canvasObject.transform;
        canvasObject.AddComponent<SpriteRenderer>();
        UIManager ui = canvasObject.AddComponent<UIManager>();
        // Each name must match a UIManager field exactly, spelling included, or Set throws.
        Set(ui, "blocksPanel", Make("BlocksPanel", canvas).GetComponent<RectTransform>(),
            "highestBlocksPanel", Make("HighestBlocksPanel", canvas).GetComponent<RectTransform>(),
            "scoreText", Text("score", canvas), "hightScoreText", Text("best", canvas),
            "blocksText", Text("blocks", canvas), "highestBlocksText", Text("best blocks", canvas));
        // Each name fills two fields, for example "scoreAddText" and "scoreAddRect"; the rect is
        // the text's own transform, since every object here gets a RectTransform.
        foreach (string added in new[] { "score", "highScore", "blocks", "highestBlock" }) {
            TextMeshProUGUI text = Make<TextMeshProUGUI>(added + "Add", canvas);
            Set(ui, added + "AddText", text, added + "AddRect", text.GetComponent<RectTransform>());
        }
        // GameOver starts inactive, so the texts and buttons under it are inactive in hierarchy
        // and Print leaves them out until it is shown; winStatus has an empty label, so Print
        // shows only its text.
        Transform gameOver = Make("GameOver", canvas, false).transform;
        Set(ui, "gameOver", gameOver.gameObject, "winStatus", Text("", gameOver),
            "fbButton", Make<Image>("FbButton", gameOver).gameObject,
            "twitterButton", Make<Image>("TwitterButton", gameOver).gameObject,
            "restartButton", Make<Image>("RestartButton", gameOver).gameObject,
            "tutorialPopup", Popup("TutorialPopup", canvas), "tutorialPrefab", TutorialPrefab());
        // Kept in a static field so that Program's popup and unpopup commands can hand this popup
        // to UIManager.
        backPopup = Popup("BackPopup", canvas).GetComponent<RectTransform>();
    }

    private static TextMeshProUGUI Text (string label, Transform parent) {
        TextMeshProUGUI text = Make<TextMeshProUGUI>(label, parent);
        // Registering the text here is what makes Print show it, under this label.
        texts.Add((label, text));
        return text;
    }

    /// <summary>A hidden popup: a dim Image with the body as its first child.</summary>
    private static GameObject Popup (string name, Transform parent) {
        GameObject popup = Make(name, parent, false);
        popup.AddComponent<Image>();
        Make("Body", popup.transform);
        return popup;
    }

    /// <summary>
    /// Each call builds a separate prefab, so the menu and Scene01 each get their own. The three
    /// slides start inactive, and the prefab leaves the scene before any Awake can reach it.
    /// </summary>
    private static GameObject TutorialPrefab () {
        Tutorial tutorial = Make<Tutorial>("Tutorial");
        Set(tutorial, "slides", new[] { Make("Slide1", tutorial.transform, false), Make("Slide2", tutorial.transform, false), Make("Slide3", tutorial.transform, false) });
        return Host.Prefab(tutorial.gameObject);
    }

    private static GameObject TilePrefab () {
        GameObject tile = Make("Tile");
        tile.AddComponent<SpriteRenderer>();
        Transform count = Make("TileCount", tile.transform).transform;
        for (int i = 0; i < 5; i++)
            Make<SpriteRenderer>("Dot" + i, count);
        Set(tile.AddComponent<BGTile>(), "tileCount", count);
        return Host.Prefab(tile);
    }

    private static GameObject WallPrefab (string name) {
        // Walls go on the border layer, so every mask that includes BorderLayer hits them.
        GameObject wall = Make(name, null, true, K.Tag.Border, BorderLayer);
        wall.AddComponent<BoxCollider2D>();
        return Host.Prefab(wall);
    }

    private static GameObject ExplodePrefab () {
        GameObject explode = Make<DeathEffect>("DeathExplode").gameObject;
        Make<ParticleSystem>("Particles1", explode.transform);
        Make<ParticleSystem>("Particles2", explode.transform);
        return Host.Prefab(explode);
    }

    private static GameObject EnemyPrefab (GameObject explode) {
        GameObject enemy = Make("Enemy", null, true, K.Tag.Enemy, EnemyLayer);
        enemy.AddComponent<BoxCollider2D>();
        Set(enemy.AddComponent<_EnemyControl>(), "bgGFX", Make<SpriteRenderer>("BG", enemy.transform), "directionGFX", Make("Directions", enemy.transform).transform,
            "playerMask", Mask(PlayerLayer), "notPlayerMask", Mask(BorderLayer, EnemyLayer), "deathExplodePrefab", explode);
        return Host.Prefab(enemy);
    }
}
