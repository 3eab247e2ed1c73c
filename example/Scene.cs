// Unity's part: builds scene 0 of the game from src/'s components, wired as a designer would, with
// blank placeholder art named after what it shows.
using BrataVex.CasualGame;
using Mirror;
using Mirror.SimpleWeb;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scene
{
    /// <summary>
    /// Must run before SceneManager.LoadScene(0), which calls whatever builder is stored under
    /// index 0; Program registers it just before loading.
    /// </summary>
    public static void Register()
    {
        SceneManager.builders[0] = Build;
    }

    /// <summary>
    /// Objects made here during Build get no Awake or OnEnable yet, because SetActive only enables
    /// an object that turns live and nothing is live while the scene loads. With active false, the
    /// object and all its children stay out of finds and frames until something activates it.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.parent = parent?.transform;
        gameObject.SetActive(active);
        return gameObject;
    }

    static TMP_Text Text(string name, GameObject parent, string text = "")
    {
        TMP_Text label = Make(name, parent).AddComponent<TMP_Text>();
        label.text = text;
        return label;
    }

    static Image Picture(string name, GameObject parent)
    {
        Image image = Make(name, parent).AddComponent<Image>();
        image.sprite = Art(name);
        return image;
    }

    /// <summary>
    /// Every call makes a new blank 32 by 32 texture, and the sprite takes the texture's name. So
    /// the show action prints names such as fruit or head_up in place of real art.
    /// </summary>
    static Sprite Art(string name)
    {
        var texture = new Texture2D(32, 32) { name = name };
        return Sprite.Create(texture, new Rect(0, 0, 32, 32), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// Gives one entry per direction, in the order right, left, up, down, each with its own sprite;
    /// Skin("head") gives head_right, head_left, head_up and head_down.
    /// </summary>
    static SkinData[] Skin(string part)
    {
        return new[]
        {
            new SkinData { direction = Vector2.right, sprite = Art(part + "_right") },
            new SkinData { direction = -Vector2.right, sprite = Art(part + "_left") },
            new SkinData { direction = Vector2.up, sprite = Art(part + "_up") },
            new SkinData { direction = -Vector2.up, sprite = Art(part + "_down") },
        };
    }

    static void Build()
    {
        // Prefabs
        GameObject fruit = Make("Fruit");
        // As a prefab the object is never live, so finds, Start and Update skip it.
        // Object.Instantiate does not carry isPrefab over, so only its copies take part in the
        // game.
        fruit.isPrefab = true;
        fruit.AddComponent<Fruit>();
        fruit.AddComponent<Collider2D>();
        fruit.AddComponent<SpriteRenderer>().sprite = Art("fruit");

        GameObject piece = Make("SnakePiece");
        piece.isPrefab = true;
        // The renderer sits on a child named Sprite, not on the piece itself. Instantiate clones
        // children too, so each copy gets its own renderer.
        Make("Sprite", piece).AddComponent<SpriteRenderer>();
        piece.AddComponent<Collider2D>();
        SnakePiece snakePiece = piece.AddComponent<SnakePiece>();
        // Instantiate copies this reference as it stands, so every piece clone shares this one
        // skin object.
        snakePiece.skin = new SnakeSkinScriptable { name = "SnakeSkin", head = Skin("head"), body = Skin("body") };
        snakePiece.myColor = Color.green;
        snakePiece.myBodyColor = new Color(0, 0.6f, 0);
        snakePiece.enemyColor = Color.red;
        snakePiece.enemyBodyColor = new Color(0.6f, 0, 0);

        GameObject player = Make("Player");
        player.isPrefab = true;
        // The player prefab points at the piece prefab. That object lies outside the player's
        // hierarchy, so a player clone keeps pointing at the same prefab rather than at a copy.
        player.AddComponent<SnakeController>().snakePiecePrefab = piece;

        // Network and game
        GameObject network = Make("NetworkManager");
        network.AddComponent<SimpleWebTransport>();
        // Program.Join instantiates this prefab at (15, -4) for the opponent's client.
        network.AddComponent<NetworkManager>().playerPrefab = player;
        Make("ServerKickstarter").AddComponent<ServerKickstarter>();
        Make("JSBridge").AddComponent<JSBridge>();

        GameObject sfx = Make("SFXManager");
        SFXManager sounds = sfx.AddComponent<SFXManager>();
        sounds.audioSource = sfx.AddComponent<AudioSource>();
        sounds.crunchSfx = new AudioClip { name = "crunch" };
        sounds.deathSfx = new AudioClip { name = "death" };
        sounds.turnSfx = new AudioClip { name = "turn" };

        // Canvas: status, players' cards, controls
        GameObject canvas = Make("Canvas");
        TMP_Text status = Text("StatusText", canvas);
        status.gameObject.AddComponent<CanvasGroup>();
        status.gameObject.AddComponent<CanvasGroupBlinker>();
        Text("StartHint", canvas, "Steer with the arrows or the buttons").gameObject.AddComponent<DestroyAfterTime>().timer = 5;

        GameObject controls = Make("Controls", canvas);
        // A size other than zero makes the show action print it. The mobile layout starts inactive
        // and is handed to MobileLayoutChanger as a RectTransform, which every object built here
        // has.
        controls.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 400);
        controls.transform.position = new Vector3(700, -300);
        GameObject mobileControls = Make("ControlsMobileLayout", canvas, false);
        mobileControls.GetComponent<RectTransform>().sizeDelta = new Vector2(900, 600);
        mobileControls.transform.position = new Vector3(0, -700);
        controls.AddComponent<MobileLayoutChanger>().mobileLayout = mobileControls.GetComponent<RectTransform>();
        ButtonSet buttons = controls.AddComponent<ButtonSet>();
        // The names matter: press and release look triggers up as "Button" plus their argument, so
        // press Up reaches ButtonUp.
        buttons.btnUp = Picture("ButtonUp", controls).gameObject.AddComponent<EventTrigger>();
        buttons.btnLeft = Picture("ButtonLeft", controls).gameObject.AddComponent<EventTrigger>();
        buttons.btnRight = Picture("ButtonRight", controls).gameObject.AddComponent<EventTrigger>();
        buttons.btnDown = Picture("ButtonDown", controls).gameObject.AddComponent<EventTrigger>();

        GameObject kickstarterObject = Make("ClientKickstarter", canvas);
        ClientKickstarter kickstarter = kickstarterObject.AddComponent<ClientKickstarter>();
        kickstarter.masterImage = Picture("MasterAvatar", kickstarterObject);
        kickstarter.clientImage = Picture("ClientAvatar", kickstarterObject);
        kickstarter.masterFrame = Picture("MasterFrame", kickstarterObject);
        kickstarter.clientFrame = Picture("ClientFrame", kickstarterObject);
        kickstarter.masterNameTxt = Text("MasterName", kickstarterObject);
        kickstarter.clientNameTxt = Text("ClientName", kickstarterObject);
        kickstarter.loadingScreen = Make("LoadingScreen", canvas);
        kickstarter.txtLoadingStatus = Text("LoadingStatus", kickstarter.loadingScreen);
        GameObject controlsCover = Make("ControlsCover", canvas);
        ObjectMirror cover = canvas.AddComponent<ObjectMirror>();
        cover.source = kickstarter.loadingScreen.transform;
        cover.target = controlsCover.transform;
        kickstarter.helperScreen = Make("HelperScreen", canvas, false);
        Text("HelperText", kickstarter.helperScreen, "Eat the fruit, don't crash into a snake");

        // Game over screen
        GameObject screenObject = Make("GameOverScreen", canvas);
        GameObject panel = Make("GameOverPanel", screenObject, false);
        // The dimmer is a sibling of the panel under the canvas, not its child, so the panel
        // reaches it only through the otherPanels field set below. It starts inactive, half-opaque
        // black.
        GameObject dimmer = Make("Dimmer", canvas, false);
        dimmer.AddComponent<Image>().color = new Color(0, 0, 0, 0.5f);
        panel.AddComponent<PanelCasualGame>();
        // otherPanels is a private [SerializeField], set as the inspector sets it.
        typeof(PanelCasualGame).GetField("otherPanels", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(panel.GetComponent<PanelCasualGame>(), new[] { dimmer });
        GameOverScreen gameOverScreen = screenObject.AddComponent<GameOverScreen>();
        gameOverScreen.gameOverScreen = panel;
        gameOverScreen.winnerTxt = Text("WinnerText", panel);
        gameOverScreen.processingText = Text("ProcessingText", panel, "Processing...").gameObject;
        gameOverScreen.leaveButton = Text("LeaveButton", panel, "Leave").gameObject;
        // The click action invokes onClick on every live Button, so it reaches this one only while
        // the panel is active; while the panel is inactive the button is not found.
        gameOverScreen.leaveButton.AddComponent<Button>();
        Text("ResultText", panel).gameObject.AddComponent<TextMirror>().source = status;
        WaitForGameEnd waiter = Make("ResultWaiter", panel).AddComponent<WaitForGameEnd>();
        waiter.loading = new[] { Text("ResultPending", waiter.gameObject, "Settling the bet...").gameObject };
        waiter.gameEnd = new[] { Text("ResultSettled", waiter.gameObject, "Bet settled").gameObject };
        // Only the pending text shows at first; the settled text starts hidden.
        waiter.gameEnd[0].SetActive(false);

        // Made last, after every object it is given exists. None of these objects wakes until the
        // build ends and LoadScene enables the roots.
        NetGameManager manager = Make("NetGameManager").AddComponent<NetGameManager>();
        manager.statusText = status;
        manager.gameOverScreen = gameOverScreen;
        manager.fruitPrefab = fruit;
    }
}
