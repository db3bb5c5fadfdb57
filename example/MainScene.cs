// The engine's part: builds "MainScene" in code, as the game's scene would hold it.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class MainScene
{
    /// <summary>
    /// Stores Build as the builder for "MainScene". SceneManager runs it when a LoadScene of that
    /// name is taken up at the start of a frame, after every existing object is destroyed, so each
    /// load builds a fresh set. It must run before that frame, or the dictionary lookup throws
    /// KeyNotFoundException.
    /// </summary>
    public static void Register() => SceneManager.builders["MainScene"] = Build;

    /// <summary>
    /// The parent and active flag are set before the caller adds any behaviour. A behaviour added
    /// afterwards gets Awake at once only if the object is active in the hierarchy; under an
    /// inactive parent, or with active false, Awake waits until the object or a copy of it becomes
    /// active.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var obj = new GameObject(name);
        obj.transform.SetParent(parent, false);
        obj.SetActive(active);
        return obj;
    }

    static Text Label(string name, Transform parent, string text = "", bool active = true)
    {
        var label = Obj(name, parent, active).AddComponent<Text>();
        label.text = text;
        return label;
    }

    public static void Build()
    {
        // The position is set before the first frame, so CameraController's Start, which runs in
        // that frame, records (0, 0, -10) as the rest point it shakes around.
        var camera = Obj("Main Camera").AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);
        camera.gameObject.AddComponent<CameraController>();
        var audio = Obj("AudioManager");
        // AudioSource has to go on first. Adding AudioManager to this active object runs its Awake
        // at once, and Awake fetches the AudioSource and sets its mute flag, which would throw
        // with no AudioSource there yet.
        audio.AddComponent<AudioSource>();
        audio.AddComponent<AudioManager>();
        Obj("PowerUpManager").AddComponent<PowerUpManager>();
        Obj("AchievementManager").AddComponent<AchievementManager>();
        Obj("AdManager").AddComponent<AdManager>();
        Obj("IAPManager").AddComponent<IAPManager>();

        // Templates for Instantiate: active themselves, under a holder that keeps them out of play.
        var prefabs = Obj("Prefabs", null, false).transform;
        // Behaviours on these templates do not wake here, because the holder is inactive, so their
        // fields can be filled first. A copy made by Instantiate gets its btn pointing at its own
        // SoundButton's Button.
        var settings = Obj("SettingsMenu", prefabs);
        var soundButton = Obj("SoundButton", settings.transform);
        soundButton.AddComponent<Image>();
        var noSound = settings.AddComponent<NoSoundBtn>();
        noSound.btn = soundButton.AddComponent<Button>();
        noSound.withSound = Resources.Load<Sprite>("SoundOn");
        noSound.withoutSound = Resources.Load<Sprite>("SoundOff");
        var addCoins = Obj("AddCoinsMenu", prefabs);
        var buttons = addCoins.AddComponent<NewCoinsButtons>();
        buttons.btnNoAds = Obj("NoAds", addCoins.transform).AddComponent<Button>();
        buttons.btnCoins1000 = Obj("1000", addCoins.transform).AddComponent<Button>();
        buttons.btnCoins5000 = Obj("5000", addCoins.transform).AddComponent<Button>();
        buttons.btnCoins10000 = Obj("10000", addCoins.transform).AddComponent<Button>();
        var achievements = Obj("AchievementsMenu", prefabs);
        achievements.AddComponent<AchievementMenu>().list = achievements.AddComponent<Text>();
        var effect = Obj("DeathEffect", prefabs);
        effect.AddComponent<ParticleSystem>();
        effect.AddComponent<KillParticles>();
        var coinText = Obj("CoinText", prefabs);
        coinText.AddComponent<Text>();
        coinText.AddComponent<PopupCoinText>();

        var canvas = Obj("Canvas").transform;
        var ball = Obj("Ball");
        ball.AddComponent<SpriteRenderer>();
        ball.AddComponent<Animator>();
        ball.AddComponent<KillOnCollision>().prefab = effect;
        var pooler = Obj("CoinTextPooler").AddComponent<ObjectPooler>();
        // Set before the first frame, which is when the pooler's Start makes its copies from it;
        // ObjectPooler has no Awake that could read it earlier.
        pooler.pooledObject = coinText;

        // If GameManager has an Awake, it runs as the component is added, before the references
        // below are set; Start and Update run in the first frame, once all of them are filled in.
        var gm = Obj("GameManager").AddComponent<GameManager>();
        gm.mainCamera = camera;
        gm.canvas = canvas;
        gm.player = ball.AddComponent<BallScript>();
        gm.CoinTextPooler = pooler;
        gm.settingsMenu = settings;
        gm.addcoinsMenu = addCoins;
        gm.achievementsMenu = achievements;
        gm.shopMenu = Obj("ShopMenu", prefabs);
        gm.floor = Obj("Floor").AddComponent<SpriteRenderer>();
        gm.spawwnedObjts = Obj("SpawnedObjects");
        gm.objPowerUpAnim = Obj("PowerUpAnim", null, false);
        gm.objPowerUpAnim.AddComponent<SpriteRenderer>();
        gm.scoreTextInGame = Label("Score", canvas, "0", false);
        gm.MainMenu = Obj("MainMenu", canvas);
        gm.mainMenuTitle = Obj("Title", gm.MainMenu.transform);
        gm.mainMenuBestText = Label("Best", gm.MainMenu.transform);
        gm.panelToClickMainMenu = Obj("TapPanel", canvas);
        Label("TapText", gm.panelToClickMainMenu.transform, "TAP TO PLAY");
        gm.panelToClickMainMenu.AddComponent<Button>().onClick.AddListener(gm.CheckifTutorialOrStartGame);
        gm.panelTutorial = Obj("TutorialPanel", canvas, false);
        // The tutorial text hangs from the canvas and not from TutorialPanel, so activating the
        // panel does not make this text show.
        gm.txtTutorial = Label("Tutorial", canvas, "", false);
        gm.coinTextMenu = Obj("CoinCounter", canvas, false);
        gm.coinTextMenuText = Label("Coins", gm.coinTextMenu.transform);
        gm.panelDeathMenu = Obj("DeathMenu", canvas, false);
        gm.deathMenuScoreText = Label("Score", gm.panelDeathMenu.transform);
        gm.deathMenuBestText = Label("Best", gm.panelDeathMenu.transform);
        gm.coinsGainedText = Label("CoinsGained", gm.panelDeathMenu.transform);
        gm.NewBestHighscore = Label("NewBest", gm.panelDeathMenu.transform, "NEW BEST!", false).gameObject;
        gm.panelContinueMenu = Obj("ContinueMenu", canvas, false);
        gm.countdownContinueMenu = Label("Countdown", gm.panelContinueMenu.transform);
        gm.continue100CoinsText = Label("Cost", gm.panelContinueMenu.transform);
        gm.continueAdBtn = Obj("VideoButton", gm.panelContinueMenu.transform).AddComponent<Button>();
        // Program's video action can click this button only while the continue menu is shown,
        // because Click refuses buttons that are hidden.
        gm.continueAdBtn.onClick.AddListener(gm.continueGameAfterVideo);
    }
}
