/*
 * Drives the game's main scene through its GameManager the way a player would, with one test per
 * behaviour: launching, tapping, scoring, coins, power-ups, achievements, dying and continuing,
 * ads, purchases, menus, skins, sound and the world corners. Every test starts from NewGame, which
 * clears and seeds PlayerPrefs and reloads the scene, so no test depends on another's stored data.
 * Time passes only through Engine.Frame and Engine.Run, which the tests call explicitly. Sounds,
 * ads, stores and social calls are checked through the text they write to the console, which the
 * constructor redirects into the output buffer.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the scene that example/ builds, as the engine and the player would.
public class JobTests
{
    /// <summary>
    /// Holds everything written to Console during one test; tests clear it with
    /// GetStringBuilder().Clear() before a step whose output they check on its own.
    /// </summary>
    readonly StringWriter output = new StringWriter();
    /// <summary>
    /// Read on every use rather than cached, because each scene load makes a new
    /// GameManager.instance (the Play-again test checks this with NotSame).
    /// </summary>
    GameManager gm => GameManager.instance;
    GameObject ball => gm.player.gameObject;

    /// <summary>
    /// xUnit builds a new instance per test, so the console redirect and the unpaid store flag are
    /// set fresh before each test body runs.
    /// </summary>
    public JobTests()
    {
        Console.SetOut(output);
        StandInStore.paid = false;
    }

    /// <summary>
    /// Seeds PlayerPrefs after DeleteAll so only the given keys exist; with no arguments the scene
    /// loads as a first launch, for example with no best score shown.
    /// </summary>
    void NewGame(params (string key, int value)[] prefs)
    {
        PlayerPrefs.DeleteAll();
        foreach (var p in prefs) PlayerPrefs.SetInt(p.key, p.value);
        LoadScene();
    }

    /// <summary>
    /// gameState is static, so it is set back to 0 before loading, or a previous test's state would
    /// leak into the new scene; the one frame lets the scene start before any assertion.
    /// </summary>
    void LoadScene()
    {
        GameManager.gameState = 0;
        MainScene.Register();
        SceneManager.LoadScene("MainScene");
        Engine.Frame();
    }

    static void Click(Button button) => button.onClick.Invoke();
    /// <summary>
    /// Taps the full-screen main-menu panel, which is how a player leaves the frozen main menu.
    /// </summary>
    void Tap() => Click(gm.panelToClickMainMenu.GetComponent<Button>());

    /// <summary>
    /// The contact point (1, 2) is what the effects test expects the kill particles to appear at.
    /// </summary>
    void Hit() => ball.SendMessage("OnCollisionEnter2D",
        new Collision2D { contacts = new[] { new ContactPoint2D { point = new Vector2(1, 2) } } });

    /// <summary>
    /// Waits 1.1 seconds after the hit so the death sequence has time to bring up the continue
    /// menu; tests then check that menu's countdown and cost.
    /// </summary>
    void Die()
    {
        Hit();
        Engine.Run(1.1f);
    }

    /// <summary>
    /// Returns the menu by its index: with 3 children before opening, the new menu is expected at
    /// index 3, so this relies on the menu being added as the canvas's last child.
    /// </summary>
    GameObject Open(Action open)
    {
        int before = gm.canvas.childCount;
        open();
        Engine.Frame();
        return gm.canvas.GetChild(before).gameObject;
    }

    /// <summary>
    /// Calls isOnMenu(false) itself after destroying the menu, then runs a frame so the ball and
    /// tap panel can be checked as shown again.
    /// </summary>
    void Close(GameObject menu)
    {
        UnityEngine.Object.Destroy(menu);
        gm.isOnMenu(false);
        Engine.Frame();
    }

    [Fact]
    public void Launch_loads_the_stored_game_onto_the_frozen_main_menu()
    {
        // Sound is stored as 0 here, so the final check that nothing printed "Sound:" confirms the
        // stored setting silences the menu click.
        NewGame(("highscore", 7), ("coins", 30), ("selectedSprite", 2), ("Sound", 0));
        Assert.Equal(30, gm.coins);
        Assert.Equal("Player2", ball.GetComponent<SpriteRenderer>().sprite.name);
        Assert.True(gm.mainMenuBestText.gameObject.activeSelf);
        Assert.Equal("BEST: 7", gm.mainMenuBestText.text);
        Assert.Equal("0", gm.scoreTextInGame.text);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(4, AchievementManager.instance.GetAchievement().TypeOfAchievement);
        Assert.Equal(1, AchievementManager.instance.GetAchievement().Progress);
        Assert.True(Social.localUser.authenticated);
        IAPManager.instance.Buy1000coins();
        gm.ActivateCoinsMenu(true);
        Assert.Contains("OnPurchaseFailed", output.ToString());
        Assert.DoesNotContain("Sound:", output.ToString());
        // Reloads with no prefs to show that the best-score text stays hidden when no highscore is
        // stored.
        NewGame();
        Assert.False(gm.mainMenuBestText.gameObject.activeSelf);
    }

    [Fact]
    public void A_tap_gives_the_tutorial_the_first_time_then_the_game()
    {
        NewGame();
        Tap();
        // State 4 is the tutorial state on a first launch; after the tutorial has been seen once,
        // a tap goes straight to state 1.
        Assert.Equal(4, GameManager.gameState);
        Assert.Equal("Collect the coins and Power-ups!", gm.txtTutorial.text);
        gm.StartGame();
        Assert.Equal("Now avoid the obstacles!", gm.txtTutorial.text);
        Engine.Run(4.1f);
        // A destroyed Unity object converts to false, so this checks the tutorial text was
        // destroyed within 4.1 seconds.
        Assert.False(gm.txtTutorial);
        LoadScene();
        Tap();
        Assert.Equal(1, GameManager.gameState);
        Assert.Equal("Now avoid the obstacles!", gm.txtTutorial.text);
        gm.ResetTutorial();
        Engine.Frame();
        Tap();
        Assert.Equal("Collect the coins and Power-ups!", gm.txtTutorial.text);
    }

    [Fact]
    public void Points_count_only_in_play_and_each_20_changes_the_floor_colour()
    {
        NewGame();
        // Scoring before the tap and again after it, while still in the tutorial, leaves the score
        // at 0, since points count only once StartGame has run.
        gm.incrementScore();
        Tap();
        gm.incrementScore();
        Assert.Equal(0, gm.score);
        gm.StartGame();
        for (int i = 0; i < 21; i++) gm.incrementScore();
        Engine.Frame();
        Assert.Equal("21", gm.scoreTextInGame.text);
        Assert.Equal(gm.colorList[0], gm.floor.color);
        // The Space press adds to the score in the next frame: from 21 to 41, which moves the
        // floor from colorList[0] to colorList[1].
        Engine.Press(KeyCode.Space);
        Engine.Frame();
        Assert.Equal(41, gm.score);
        Assert.Equal(gm.colorList[1], gm.floor.color);
    }

    [Theory]
    [InlineData(0, 5f, 2f, 0, 2, 0)]
    [InlineData(5, 5.5f, 2f, 0, 2, 0)]
    [InlineData(10, 5.5f, 1.8f, 0, 3, 0)]
    [InlineData(14, 6f, 1.8f, 0, 3, 0)]
    [InlineData(20, 6f, 1.6f, 0, 3, 1)]
    [InlineData(30, 6.3f, 1.6f, 0, 3, 1)]
    [InlineData(40, 6.3f, 1.4f, 1, 4, 2)]
    [InlineData(60, 6.6f, 1.2f, 2, 4, 3)]
    [InlineData(80, 7.2f, 1.2f, 2, 4, 4)]
    [InlineData(100, 7.5f, 1f, 3, 5, 5)]
    [InlineData(120, 7.8f, 1f, 3, 5, 6)]
    [InlineData(140, 7.8f, 1f, 3, 5, 7)]
    public void Difficulty_follows_the_score(int score, float speed, float delay, float topMin, float topMax, int animSize)
    {
        NewGame();
        gm.score = score;
        Assert.Equal(speed, gm.getSpeed());
        Assert.Equal(delay, gm.getDelay());
        Assert.Equal(new Vector2(topMin, topMax), gm.getTopDifficulty());
        Assert.Equal(animSize, gm.getAnimSize());
    }

    [Fact]
    public void Coins_are_stored_popped_up_at_the_pickup_and_never_go_below_zero()
    {
        NewGame(("coins", 10));
        gm.StartGame();
        // With 10 stored coins and a pickup of 5 to 9, the stored total becomes 15 to 19.
        int got = gm.incrementCoins();
        Assert.InRange(got, 5, 9);
        Assert.Equal(10 + got, PlayerPrefs.GetInt("coins"));
        ball.transform.position = new Vector3(1, 2);
        gm.generateCoinsText(got, ball.transform);
        var popup = gm.canvas.GetComponentInChildren<PopupCoinText>();
        Assert.True(popup.gameObject.activeSelf);
        Assert.Equal(got.ToString(), popup.GetComponent<Text>().text);
        Assert.Equal(new Vector3(1, 2), popup.transform.position);
        Engine.Run(1.1f);
        Assert.False(popup.gameObject.activeSelf);
        // After the 100 reward the total is 110 plus the pickup; removing 1000 is more than that
        // and leaves it unchanged, and removing exactly the total stores 0.
        gm.incrementCoinsReward(100);
        gm.removeCoins(1000);
        Assert.Equal(110 + got, gm.coins);
        gm.removeCoins(110 + got);
        Assert.Equal(0, PlayerPrefs.GetInt("coins"));
    }

    [Fact]
    public void A_power_up_turns_on_for_a_while_shows_where_taken_and_5_clears_the_enemies()
    {
        NewGame();
        gm.StartGame();
        var enemy = new GameObject("Enemy");
        enemy.transform.SetParent(gm.spawwnedObjts.transform, false);
        enemy.AddComponent<SimpleEnemyAI>();
        var sprite = new Sprite();
        gm.AnimatePowerUp(new Vector3(3, 4), sprite);
        // Power-up 5 is the one that deactivates the enemy placed under spawwnedObjts; only that
        // id is on, as id 2 stays off.
        gm.GetPowerUp(5);
        Assert.True(PowerUpManager.instance.GetPowerUpActivated(5));
        Assert.False(PowerUpManager.instance.GetPowerUpActivated(2));
        Assert.True(gm.objPowerUpAnim.activeSelf);
        Assert.Same(sprite, gm.objPowerUpAnim.GetComponent<SpriteRenderer>().sprite);
        Assert.Equal(new Vector3(3, 4), gm.objPowerUpAnim.transform.position);
        Assert.False(enemy.activeSelf);
        Engine.Run(PowerUpManager.instance.powerUpDuration + 0.1f);
        Assert.False(PowerUpManager.instance.GetPowerUpActivated(5));
    }

    [Fact]
    public void The_current_achievement_gains_its_type_and_gives_way_when_done()
    {
        NewGame();
        gm.StartGame();
        gm.incrementScore();
        Assert.Equal(1, AchievementManager.instance.GetAchievement().Progress);
        LoadScene();
        // After a reload the current achievement's type is 1; the list then reports the two-game
        // goal as done and the score goal at 1 of 10.
        Assert.Equal(1, AchievementManager.instance.GetAchievement().TypeOfAchievement);
        gm.StartGame();
        gm.incrementScore();
        var list = Open(gm.OpenAchievementsMenu).GetComponent<Text>().text;
        Assert.Contains("Play 2 games 2/2 DONE", list);
        Assert.Contains("Score 10 points 1/10", list);
    }

    [Fact]
    public void Coins_count_for_the_power_up_4_achievement_only_while_it_is_on()
    {
        // Seeds the progress of achievements 1 to 4 so that the current one is type 5, which
        // counts coins only while power-up 4 is active.
        NewGame(("Achievement1", 2), ("Achievement2", 10), ("Achievement3", 50), ("Achievement4", 3));
        gm.StartGame();
        gm.incrementCoins();
        Assert.Equal(0, AchievementManager.instance.GetAchievement().Progress);
        gm.GetPowerUp(4);
        int got = gm.incrementCoins();
        Assert.Equal(5, AchievementManager.instance.GetAchievement().TypeOfAchievement);
        Assert.Equal(got, AchievementManager.instance.GetAchievement().Progress);
    }

    [Fact]
    public void A_hit_leads_through_the_continue_countdown_to_the_death_menu()
    {
        NewGame(("highscore", 2));
        gm.StartGame();
        // With a stored best of 2, scoring once from 998 makes 999 a new best, which the death
        // menu and PlayerPrefs must both show.
        gm.score = 998;
        gm.incrementScore();
        gm.GetPowerUp(1);
        var shake = gm.mainCamera.GetComponent<CameraController>();
        // A long shake is set so the check after death proves the death path resets shakeDuration
        // to 0 and returns the camera to (0, 0, -10).
        shake.shakeDuration = 100;
        Die();
        Assert.False(ball.activeSelf);
        Assert.Equal("CONTINUE? 5", gm.countdownContinueMenu.text);
        Assert.Equal("100", gm.continue100CoinsText.text);
        // The continue countdown starts at 5, so 5.5 seconds lets it run out and hand over to the
        // death menu.
        Engine.Run(5.5f);
        Assert.False(gm.panelContinueMenu.activeSelf);
        Assert.True(gm.panelDeathMenu.activeSelf);
        Assert.Equal("999", gm.deathMenuScoreText.text);
        Assert.Equal("999", gm.deathMenuBestText.text);
        Assert.Equal(999, PlayerPrefs.GetInt("highscore"));
        Assert.True(gm.NewBestHighscore.activeSelf);
        Assert.Equal("+0", gm.coinsGainedText.text);
        Assert.False(PowerUpManager.instance.GetPowerUpActivated(1));
        Assert.Equal(0, shake.shakeDuration);
        Engine.Frame();
        Assert.Equal(new Vector3(0, 0, -10), gm.mainCamera.transform.position);
        gm.OpenLeaderboardMenu();
        Assert.Contains("YOUR_LEADERBOARD_ID 999", output.ToString());
    }

    [Fact]
    public void An_interstitial_shows_one_death_in_eight_unless_ads_were_removed()
    {
        foreach (var noAds in new[] { 0, 1 })
        {
            NewGame(("NoAds", noAds));
            output.GetStringBuilder().Clear();
            // With 200 deaths, one in eight averages 25 interstitials; the range 5 to 60 allows
            // for chance, and with NoAds set to 1 the count must be exactly 0.
            for (int i = 0; i < 200; i++) gm.OnDeathAfterContinue();
            int shown = output.ToString().Split("Ad: interstitial shown").Length - 1;
            Assert.InRange(shown, noAds == 0 ? 5 : 0, noAds == 0 ? 60 : 0);
        }
    }

    [Fact]
    public void Paying_coins_brings_the_ball_back_and_doubles_the_cost_and_too_few_do_nothing()
    {
        NewGame(("coins", 150));
        gm.StartGame();
        Die();
        // 150 coins minus the first continue cost of 100 leaves 50; the second death asks 200,
        // which 50 cannot pay, so the ball stays down and the countdown has reached 4 after one
        // second.
        gm.continueGameLosingCoins();
        Assert.Equal(50, gm.coins);
        Assert.True(ball.activeSelf);
        Assert.False(gm.panelContinueMenu.activeSelf);
        Assert.Equal(1, Time.timeScale);
        Die();
        Assert.Equal("200", gm.continue100CoinsText.text);
        Engine.Run(1f);
        Assert.Equal("CONTINUE? 4", gm.countdownContinueMenu.text);
        gm.continueGameLosingCoins();
        Assert.Equal(50, gm.coins);
        Assert.False(ball.activeSelf);
        Assert.True(gm.panelContinueMenu.activeSelf);
    }

    [Fact]
    public void A_video_brings_the_ball_back_and_turns_its_button_off()
    {
        NewGame();
        gm.StartGame();
        Die();
        Click(gm.continueAdBtn);
        Assert.True(ball.activeSelf);
        Assert.False(gm.panelContinueMenu.activeSelf);
        Assert.False(gm.continueAdBtn.interactable);
    }

    [Fact]
    public void Play_again_loads_the_scene_and_starts_at_once()
    {
        NewGame();
        var old = gm;
        // Reset reloads the scene and starts play at once, skipping the main menu, so the state is
        // 1 and time runs.
        gm.Reset();
        Engine.Frame();
        Assert.NotSame(old, gm);
        Assert.Equal(1, GameManager.gameState);
        Assert.True(gm.scoreTextInGame.gameObject.activeSelf);
        Assert.False(gm.MainMenu.activeSelf);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void Menus_open_on_the_canvas_hide_the_ball_and_close_back_to_the_main_menu()
    {
        NewGame();
        // Each menu must play the click sound, hide the ball and tap panel while open, and restore
        // them, with the coin text hidden, once closed.
        foreach (var open in new Action[] { gm.OpenShopPowerUpMenu, gm.OpenSettingsMenu, gm.OpenAddCoinsMenu, gm.OpenAchievementsMenu })
        {
            output.GetStringBuilder().Clear();
            var menu = Open(open);
            Assert.Contains("Sound: Click", output.ToString());
            Assert.False(ball.activeSelf);
            Assert.False(gm.panelToClickMainMenu.activeSelf);
            Close(menu);
            Assert.True(ball.activeSelf);
            Assert.True(gm.panelToClickMainMenu.activeSelf);
            Assert.False(gm.coinTextMenu.activeSelf);
        }
        gm.OpenLeaderboardMenu();
        Assert.Contains("Leaderboards:", output.ToString());
    }

    [Fact]
    public void A_chosen_skin_is_stored_and_put_on_the_ball()
    {
        NewGame();
        gm.setSelectedSprite(3);
        gm.changeBallSprite(3);
        Assert.Equal(3, PlayerPrefs.GetInt("selectedSprite"));
        Assert.Equal("Player3", ball.GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void Purchases_grant_their_product_only_when_paid()
    {
        NewGame();
        var buttons = Open(gm.OpenAddCoinsMenu).GetComponent<NewCoinsButtons>();
        // With the store still unpaid the purchase fails and no coins are granted; once paid,
        // 10000 + 5000 + 1000 gives 16000.
        Click(buttons.btnCoins1000);
        Assert.Contains("OnPurchaseFailed", output.ToString());
        Assert.Equal(0, gm.coins);
        StandInStore.paid = true;
        Click(buttons.btnCoins10000);
        Assert.Equal(10000, gm.coins);
        Click(buttons.btnCoins5000);
        Click(buttons.btnCoins1000);
        Assert.Equal(16000, gm.coins);
        Click(buttons.btnNoAds);
        // The no-ads product sets adsActivate and the stored NoAds flag to 1 and hides the banner.
        Assert.Equal(1, GameManager.adsActivate);
        Assert.Equal(1, PlayerPrefs.GetInt("NoAds"));
        Assert.Contains("Ad: banner hidden", output.ToString());
        IAPManager.instance.RestorePurchases();
        Assert.Contains("Not supported on this platform", output.ToString());
    }

    [Fact]
    public void The_sound_button_toggles_the_stored_setting_icon_and_sound()
    {
        NewGame();
        var button = Open(gm.OpenSettingsMenu).GetComponent<NoSoundBtn>().btn;
        // The sound setting toggles between 0 (off icon, half-transparent) and 2 (on icon,
        // opaque), and only the on state lets the click sound print.
        Click(button);
        Assert.Equal(0, PlayerPrefs.GetInt("Sound"));
        Assert.Equal("SoundOff", button.image.sprite.name);
        Assert.Equal(0.5f, button.image.color.a);
        output.GetStringBuilder().Clear();
        gm.ActivateCoinsMenu(true);
        Assert.Empty(output.ToString());
        Click(button);
        Assert.Equal(2, PlayerPrefs.GetInt("Sound"));
        Assert.Equal("SoundOn", button.image.sprite.name);
        Assert.Equal(1f, button.image.color.a);
        gm.ActivateCoinsMenu(true);
        Assert.Contains("Sound: Click", output.ToString());
    }

    [Theory]
    [InlineData(0, false)]
    [InlineData(2, true)]
    public void Opening_the_settings_menu_keeps_the_stored_sound(int stored, bool heard)
    {
        NewGame(("Sound", stored));
        var button = Open(gm.OpenSettingsMenu).GetComponent<NoSoundBtn>().btn;
        // Opening the menu must show the stored setting without changing it, whichever value is
        // stored.
        Assert.Equal(heard ? "SoundOn" : "SoundOff", button.image.sprite.name);
        output.GetStringBuilder().Clear();
        gm.ActivateCoinsMenu(true);
        Assert.Equal(heard, output.ToString().Contains("Sound: Click"));
    }

    [Fact]
    public void Rate_me_opens_the_store_page()
    {
        NewGame();
        gm.RateMe();
        Assert.Contains("Open URL: http", output.ToString());
    }

    [Fact]
    public void Effects_spawn_at_the_contact_hide_when_done_and_hide_their_objects()
    {
        NewGame();
        gm.StartGame();
        Hit();
        var effect = UnityEngine.Object.FindObjectsOfType<KillParticles>().Single();
        Assert.Equal(new Vector3(1, 2), effect.transform.position);
        Assert.False(ball.activeSelf);
        Engine.Run(1.1f);
        Assert.False(effect.gameObject.activeSelf);
        ball.SetActive(true);
        // Destroy leaves the ball's isDead animator flag false and the ball inactive.
        ball.GetComponent<KillOnCollision>().Destroy();
        Assert.False(ball.GetComponent<Animator>().GetBool("isDead"));
        Assert.False(ball.activeSelf);
        var sign = new GameObject("WarningSign").AddComponent<KillWarningSign>();
        sign.Deactivate();
        Assert.False(sign.gameObject.activeSelf);
    }

    [Fact]
    public void The_corners_are_the_screen_corners_in_the_world()
    {
        NewGame();
        // Corners lie at z = -9 with half-height 5 and half-width 2.8125, a width-to-height ratio
        // of 5.625 / 10 = 0.5625.
        Assert.Equal(new Vector3(-2.8125f, -5, -9), gm.getLowerLeftCorner());
        Assert.Equal(new Vector3(2.8125f, -5, -9), gm.getLowerRightCorner());
        Assert.Equal(new Vector3(-2.8125f, 5, -9), gm.getUpperLeftCorner());
        Assert.Equal(new Vector3(2.8125f, 5, -9), gm.getUpperRightCorner());
    }
}
