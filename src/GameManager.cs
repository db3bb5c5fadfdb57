/*
 * Runs one session of the ball game around the static gameState: 0 on the main menu, 1 in play, 2
 * when a reload should start play at once, and 4 in the tutorial. Other components read
 * score-based values for speed, animation size, difficulty range and spawn delay, so challenge
 * rises as the score grows. Coins, high score, selected sprite and the tutorial flag persist
 * through PlayerPrefs. A death waits one second, then opens a continue panel with a five-second
 * countdown. The player can pay coins or watch a video to respawn; otherwise the countdown ends
 * the run and shows the death menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Singleton reference set in Awake; any later duplicate GameObject is destroyed.
    /// </summary>
    public static GameManager instance;
    /// <summary>
    /// Static, so it keeps its value across SceneManager.LoadScene; Reset and ResetTutorial set it
    /// before reloading so the new scene's Start takes the matching path.
    /// </summary>
    public static int gameState = 0;
    /// <summary>
    /// 0 lets the interstitial show on death; loaded from the "NoAds" pref and set to 1 when the
    /// no-ads product is bought.
    /// </summary>
    public static int adsActivate;

    public Camera mainCamera;

    private bool isConnectedToGoogleServices;

    [Space(10)]
    [Header("Main Menu")]
    public Text scoreTextInGame;
    public GameObject mainMenuTitle;
    public Text mainMenuBestText;

    public Text deathMenuScoreText, deathMenuBestText;
    public GameObject coinTextMenu;
    public Text coinTextMenuText;

    [Space(10)]
    [Header("Tutorial")]
    public Text txtTutorial;

    [Space(10)]
    [Header("Menus")]
    public GameObject panelDeathMenu;
    public GameObject MainMenu;
    public GameObject settingsMenu;
    public GameObject addcoinsMenu;
    public GameObject achievementsMenu;

    [Space(10)]
    [Header("Coins And Score")]
    public int score;
    public int coins;

    public int coinsGained;

    public Text coinsGainedText;

    /// <summary>
    /// Read as an integer Random.Range whose upper bound is exclusive, so (5, 10) awards 5 to 9
    /// coins.
    /// </summary>
    public Vector2 CoinsMax = new Vector2(5, 10);

    private PopupCoinText popupCoinText;
    public ObjectPooler CoinTextPooler;

    [Space(10)]
    [Header("UI")]
    public GameObject panelTutorial;
    public GameObject panelToClickMainMenu;
    public Transform canvas;
    public GameObject spawwnedObjts, shopMenu;
    public int selectedSprite;

    public SpriteRenderer floor;
    public int targetScore = 20;

    /// <summary>
    /// Steps through colorList in order once; after the last entry Update picks floor colors at
    /// random.
    /// </summary>
    private int colorIndex = 0;

    [Space(10)]
    [Header("Game Objects")]
    public BallScript player;

    public GameObject objPowerUpAnim, NewBestHighscore;

    private powerUp currentPowerUp;
    private AchievementManager AM;

    private bool isPlayerOnMenu = false;
    private Coroutine myCouroutine;

    public GameObject panelContinueMenu;
    public Text countdownContinueMenu;
    [Space(10)]
    [Header("Continue Menu")]
    public int timerContinueMenu = 5;
    public Text continue100CoinsText;
    public Button continueAdBtn;
    /// <summary>
    /// Doubles after each paid continue within a scene, for example 100, then 200, then 400.
    /// </summary>
    private int coinsToContinue = 100;

    /// <summary>
    /// When true, the next isOnMenu call is swallowed once and the flag clears.
    /// </summary>
    public bool skipRemoveMenu = false;

    private bool continueMenu = false;

    /* Colors */
    [Space(10)]
    [Header("Colors")]
    public List<Color> colorList = new List<Color>{ new Color32(241, 234, 33, 255), new Color32(246, 90, 92, 255),new Color32(87, 208, 239, 255),
        new Color32(244, 244, 244, 255), new Color32(189, 47, 112, 255), new Color32(98, 49, 134, 255), new Color32(76, 176, 89, 255)};

    private PowerUpManager PM;
    private AudioManager AudioM;

    private bool dead = false;

    /// <summary>
    /// Acts only on the main menu (gameState 0); leaving a submenu also hides the coin counter, and
    /// Update uses isPlayerOnMenu to hide or show the player.
    /// </summary>
    public void isOnMenu(bool onMenu)
    {
        if (gameState != 0)
        {
            return;
        } else
        {
            if (skipRemoveMenu)
            {
                skipRemoveMenu = false;
                return;
            }
            isPlayerOnMenu = onMenu;
            if (onMenu == false)
            {
                ActivateCoinsMenu(false);
            }
        }
    }

    public int getGameState()
    {
        return gameState;
    }

    public int getSelectedSprite()
    {
        return selectedSprite;
    }

    public void setSelectedSprite(int newSprite)
    {
        selectedSprite = newSprite;
        // Persisted so Awake restores the same sprite on the next load.
        PlayerPrefs.SetInt("selectedSprite", newSprite);
    }

    public int getScore()
    {
        return score;
    }

    /// <summary>
    /// Thresholds are tested from highest to lowest, so the first match wins; for example a score
    /// of 70 fails 120, 100 and 80, then passes 60 and returns 6.6.
    /// </summary>
    public float getSpeed()
    {
        if(score >= 120)
        {
            return 7.8f;
        }  
        if (score >= 100)
        {
            return 7.5f;
        } 
        if (score >= 80)
        {
            return 7.2f;
        } 
        if(score >= 60)
        {
            return 6.6f;
        }
        if (score >= 30)
        {
            return 6.3f;
        } 
        if (score >= 14)
        {
            return 6f;
        }
        if(score >= 5)
        {
            return 5.5f;
        } else
        {
            return 5;
        }
    }

    /* animation distance */
    public int getAnimSize()
    {
        // Grows by one for every 20 points up to 7; a score of 45 returns 2.
        if (score >= 140)
        {
            return 7;
        }
        if (score >= 120)
        {
            return 6;
        }
        if (score >= 100)
        {
            return 5;
        }
        if (score >= 80)
        {
            return 4;
        }
        if (score >= 60)
        {
            return 3;
        }
        if (score >= 40)
        {
            return 2;
        }
        if (score >= 20)
        {
            return 1;
        }
        else
        {
            return 0;
        }
    }


    /// <summary>
    /// Returns a min/max pair that rises with score; a score of 10 gives (0, 3).
    /// </summary>
    public Vector2 getTopDifficulty()
    {
        if (score >= 100)
        {
            return new Vector2(3, 5);
        }
        if (score >= 60)
        {
            return new Vector2(2, 4);
        }
        if (score >= 40)
        {
            return new Vector2(1, 4);
        }
        if (score >= 10)
        {
            return new Vector2(0, 3);
        }
        else
        {
            return new Vector2(0, 2);
        }
    }


    /// <summary>
    /// Shrinks from 2 to 1 as score rises; a score of 25 returns 1.6.
    /// </summary>
    public float getDelay()
    {
        if (score >= 100)
        {
            return 1;
        }
        if (score >= 60)
        {
            return 1.2f;
        }
        if (score >= 40)
        {
            return 1.4f;
        }
        if (score >= 20)
        {
            return 1.6f;
        }
        if (score >= 10)
        {
            return 1.8f;
        }
        else
        {
            return 2;
        }
    }

    public int getCoins()
    {
        return coins;
    }

    void Start()
    {
        // Freezes the scene behind the main menu until StartTutorial or StartGame sets timeScale
        // back to 1.
        if (gameState == 0)
        {
            Time.timeScale = 0;
        }
        

        int highscore = PlayerPrefs.GetInt("highscore", 0);
        // Hidden unless a positive high score has been saved.
        mainMenuBestText.gameObject.SetActive(false);

        /* Init variables */

        adsActivate = PlayerPrefs.GetInt("NoAds", 0);

        /* Sets the highscore text */
        if (highscore > 0)
        {
            mainMenuBestText.gameObject.SetActive(true);
            mainMenuBestText.text = "BEST: " + highscore;
        }
        scoreTextInGame.text = "0";
        changeBallSprite(selectedSprite);


        // Set by Reset before the reload, so a replay skips the menu and starts directly.
        if (gameState == 2)
        {
            disableTexts();
            StartGame();
        }

        // Adds one point to a type 4 achievement at every scene start.
        checkIfAchievment(4, 1);

        // Activate the Google Play Games platform
        PlayGamesPlatform.Activate();

        // SignIn attempts authentication only when the user is not yet signed in;
        // OpenLeaderboardMenu checks authentication again before showing the leaderboard.
        SignIn();
    }

    // Sign in to Google
    public void SignIn()
    {
        // The callback ignores the result, so a failed sign-in leaves the game running without the
        // leaderboard.
        if (!Social.localUser.authenticated)
        {
            // Sign in with Play Games Services, showing the consent dialog
            // by passing in a callback
            Social.localUser.Authenticate((bool success) =>
            {
                // nothing
            });
        }
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        // These singletons are cached here and used by later calls such as ResetPowerUps,
        // checkIfAchievment and the menu click sound.
        PM = PowerUpManager.instance;
        AM = AchievementManager.instance;
        AudioM = AudioManager.instance;
        coins = PlayerPrefs.GetInt("coins", 0);
        // Defaults to sprite 1 when nothing has been saved.
        selectedSprite = PlayerPrefs.GetInt("selectedSprite", 1);

    
        if (PlayerPrefs.GetInt("Player1") != 1)
        {
            PlayerPrefs.SetInt("Player1", 1);
        }

        // Power-ups start cleared on every scene load, including replays.
        PM.ResetPowerUps();
    }

    private void Update()
    {
        // On the main menu, an open submenu hides the ball and the click-to-start panel; closing
        // it shows them again.
        if (isPlayerOnMenu == true && gameState == 0)
        {
            player.gameObject.SetActive(false);
            panelToClickMainMenu.SetActive(false);

        } else if(isPlayerOnMenu == false && gameState == 0)
        {
            player.gameObject.SetActive(true);
            panelToClickMainMenu.SetActive(true);
        }

        // LoseTime lowers the timer once a second; at zero the run ends. OnDeathAfterContinue
        // clears continueMenu through onDiscontinue, so this fires once.
        if(continueMenu)
        {
            countdownContinueMenu.text = "CONTINUE? " + timerContinueMenu;
            if(timerContinueMenu <= 0)
            {
                OnDeathAfterContinue();
            }
        }

        // Space jumps the score ahead by 20 through StartAhead.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            StartAhead();
        }

        // With targetScore 20, reaching 21 moves the target to 40 and paints the floor
        // colorList[0]; 41 then gives colorList[1]. Only one step happens per frame.
        if (score > targetScore)
        {
            targetScore += 20;
            if (colorIndex > colorList.Count - 1)
            {
                floor.color = colorList[UnityEngine.Random.Range(0, colorList.Count)];
            }
            else
            {
                floor.color = colorList[colorIndex];
                colorIndex += 1;
            }
        }
    }

    void ClickOnMenuSound()
    {
        AudioM.Play("Click");
    }

    public void disableTexts()
    {
        // These are destroyed rather than hidden, so they return only after a scene reload.
        Destroy(panelToClickMainMenu);
        ActivateCoinsMenu(false);
        Destroy(mainMenuTitle);
        MainMenu.SetActive(false);
    }

    public void AnimatePowerUp(Vector3 position, Sprite img)
    {
        objPowerUpAnim.SetActive(true);
        objPowerUpAnim.GetComponent<SpriteRenderer>().sprite = img;
        objPowerUpAnim.transform.position = position;
    }

    public void CheckifTutorialOrStartGame()
    {
        // The tutorial runs while the saved flag is 0, which is true on first launch or after
        // ResetTutorial.
        if (PlayerPrefs.GetInt("Tutorial", 0) == 0)
        {
            StartTutorial();
            return;
        }
        StartGame();
    }

    public void StartTutorial()
    {
        // State 4 lets the scene run, but incrementScore ignores points.
        gameState = 4;
        Time.timeScale = 1;
        txtTutorial.gameObject.SetActive(true);
        txtTutorial.text = "Collect the coins and Power-ups!";
        panelTutorial.gameObject.SetActive(true);
        disableTexts();
    }

    public void StartGame()
    {
        Time.timeScale = 1;
        scoreTextInGame.gameObject.SetActive(true);
        gameState = 1;
        // Marks the tutorial as done; the hint text is destroyed after 4 seconds.
        PlayerPrefs.SetInt("Tutorial", 1);
        txtTutorial.gameObject.SetActive(true);
        txtTutorial.text = "Now avoid the obstacles!";
        Destroy(txtTutorial, 4);
        Destroy(panelTutorial);
        disableTexts();
    }

    public void changeBallSprite(int num)
    {
        // Loads a sprite from Resources named "Player" plus the number; 3 loads "Player3".
        Sprite icon = Resources.Load<Sprite>("Player" + num);

        player.changeSprite(icon);
    }

    public void OnDeath()
    {
        // The one-second wait uses scaled time, then the continue panel opens.
        StartCoroutine(WaitToDie(1f));
    }

    void onContinue()
    {
        coinTextMenuText.text = coins.ToString();
        timerContinueMenu = 5;
        ActivateCoinsMenu(true);
        panelContinueMenu.SetActive(true);
        continue100CoinsText.text = coinsToContinue.ToString();
        // The coroutine is started by name so onDiscontinue can stop it by the same name.
        StartCoroutine("LoseTime");
        continueMenu = true;
    }

    void onDiscontinue()
    {
        timerContinueMenu = 5;
        StopCoroutine("LoseTime");
        ActivateCoinsMenu(false);
        panelContinueMenu.SetActive(false);
        continueMenu = false;
    }

    /// <summary>
    /// Ends the run. It freezes time, reports the score, saves a new high score and shows the death
    /// menu with the coins gained. It also shows an interstitial one time in eight when ads are
    /// enabled.
    /// </summary>
    public void OnDeathAfterContinue()
    {
        onDiscontinue();

        mainCamera.GetComponent<CameraController>().shakeDuration = 0f;
        Time.timeScale = 0;
        panelDeathMenu.SetActive(true);

        Social.ReportScore(score, "YOUR_LEADERBOARD_ID", (bool success) => {
        });

        // Update the Best score
        if (score > PlayerPrefs.GetInt("highscore"))
        {
            NewBestHighscore.SetActive(true);
            PlayerPrefs.SetInt("highscore", score);
        }

        gameState = 1;
        PM.ResetPowerUps();
        scoreTextInGame.gameObject.SetActive(false);
        deathMenuScoreText.text = score.ToString();
        deathMenuBestText.text = PlayerPrefs.GetInt("highscore").ToString();
        MainMenu.SetActive(true);
        ActivateCoinsMenu(true);
        // A char plus a string concatenates, so 12 coins shows "+12".
        coinsGainedText.text = '+' + coinsGained.ToString();

        // Integer Range excludes 8, giving 0 to 7, so rand == 0 has a one-in-eight chance.
        int rand = UnityEngine.Random.Range(0, 8);
        if (rand == 0 && adsActivate == 0)
        {
            AdManager.instance.showInterstitial();
        }
    }

    IEnumerator WaitToDie(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        onContinue();
    }

    /// <summary>
    /// Refreshes the coin text and plays the click sound even when hiding the counter.
    /// </summary>
    public void ActivateCoinsMenu(bool activate)
    {
        coinTextMenu.SetActive(activate);
        SetCoinsMenuText(coins.ToString());
        ClickOnMenuSound();
    }

    public void SetCoinsMenuText(string text)
    {
        coinTextMenuText.text = text;
    }

    /// <summary>
    /// Counts the timer down by one each second until it reaches 0; Update watches for zero.
    /// </summary>
    IEnumerator LoseTime()
    {
        while(timerContinueMenu > 0)
        {
            yield return new WaitForSeconds(1f);
            timerContinueMenu--;
        }
    }

    public void Reset()
    {
        panelDeathMenu.SetActive(false);
        // State 2 makes the reloaded scene's Start go straight into StartGame.
        gameState = 2;
        SceneManager.LoadScene("MainScene");
    }

    public void ResetTutorial()
    {
        // Clearing the flag makes CheckifTutorialOrStartGame run the tutorial again.
        PlayerPrefs.SetInt("Tutorial", 0);
        gameState = 4;
        SceneManager.LoadScene("MainScene");
    }

   public void RateMe()
    {
        Application.OpenURL("http://play.google.com/store/apps/details?id=com.jalrilor.littleball");
    }

    public void ClearScreen()
    {
        // GetComponentsInChildren includes spawwnedObjts itself; only active objects with
        // SimpleEnemyAI get Death called.
        Transform[] children = spawwnedObjts.GetComponentsInChildren<Transform>();
        for (int i = 0; i < children.Length; i++)
        {
            if (children[i].gameObject.activeInHierarchy)
            {
                SimpleEnemyAI enemy = children[i].GetComponent<SimpleEnemyAI>();
                if (enemy != null)
                {
                    enemy.Death();
                }
            }    
        }
    }

    /* Vector 3 corners have z = 1, if you set it to zero you will see the corner coin on the screen, sometimes */
    public Vector3 getLowerRightCorner()
    {
        // Screen y runs upward, so (Screen.width, 0) is the bottom-right pixel; z sets the world
        // depth from the camera.
        Vector3 screenBottomRight = new Vector3(Screen.width, 0, 1);
        Vector3 point3D = mainCamera.ScreenToWorldPoint(screenBottomRight);

        return point3D;
    }

    public Vector3 getUpperRightCorner()
    {
        Vector3 screenUpperRight = new Vector3(Screen.width, Screen.height, 1);
        Vector3 point3D = mainCamera.ScreenToWorldPoint(screenUpperRight);

        return point3D;
    }

    public Vector3 getUpperLeftCorner()
    {
        Vector3 screenUpperLeft = new Vector3(0, Screen.height, 1);
        Vector3 point3D = mainCamera.ScreenToWorldPoint(screenUpperLeft);

        return point3D;
    }

    public Vector3 getLowerLeftCorner()
    {
        Vector3 screenBotLeft = new Vector3(0, 0, 1);
        Vector3 point3D = mainCamera.ScreenToWorldPoint(screenBotLeft);

        return point3D;
    }

    public void checkIfAchievment(int type, int points)
    {
        // Only the achievement AM currently returns is checked; points count only when its type
        // matches.
        Achievement ach = AM.GetAchievement();

        if (ach == null)
        {
            return;
        }

        if (ach.TypeOfAchievement == type)
        {
            AM.EarnAchievment(ach.Id, points);
        }
    }

    public void checkIfAchievment(int type, int points, int powerup)
    {
        Achievement ach = AM.GetAchievement();

        if (ach == null)
        {
            return;
        }

        // Points also need the given power-up to be active; incrementCoins uses this for type 5
        // with power-up 4.
        if (ach.TypeOfAchievement == type && PM.GetPowerUpActivated(powerup))
        {
            AM.EarnAchievment(ach.Id, points);
        }
    }

    public void incrementScore()
    {
        // The score rises only in active play, not on the menu or in the tutorial.
        if (gameState != 0 && gameState != 4)
        {
            score++;
            scoreTextInGame.text = score.ToString();
            checkIfAchievment(1, 1);
        }
    }

    public int incrementCoins()
    {
        // With CoinsMax (5, 10) this awards 5 to 9 coins, saves the total and feeds two coin
        // achievements; the caller gets the amount to display.
        int coinsToGive = UnityEngine.Random.Range((int) CoinsMax.x, (int) CoinsMax.y);

        coins += coinsToGive;
        coinsGained += coinsToGive;

        PlayerPrefs.SetInt("coins", coins);

        checkIfAchievment(2, coinsToGive);
        checkIfAchievment(5, coinsToGive, 4);

        return coinsToGive;
    }

    public void incrementCoinsReward(int coinsToAdd)
    {
        // Unlike incrementCoins, rewards skip the achievement checks.
        coins += coinsToAdd;
        coinsGained += coinsToAdd;

        PlayerPrefs.SetInt("coins", coins);

    }

    public void removeCoins(int numCoins)
    {
        // Refuses the whole removal when the balance would go below zero; coins are never partly
        // taken.
        if((coins - numCoins) < 0)
        {
            return;
        }

        coins -= numCoins;
        PlayerPrefs.SetInt("coins", coins);
    }

    public void generateCoinsText(int coinAmount, Transform otherTransform)
    {
        GameObject tempObject = CoinTextPooler.GetPooledObject();
        PopupCoinText popupCoinText = tempObject.GetComponentInChildren<PopupCoinText>();
        popupCoinText.SetText(coinAmount.ToString());

        // Amounts 1 to 3 get their own shade; larger amounts leave the text color unchanged.
        switch (coinAmount)
        {
            case 1:
                popupCoinText.SetColor(new Color32(250, 197, 28, 255));
                break;

            case 2:
                popupCoinText.SetColor(new Color32(251, 160, 38, 255));
                break;

            case 3:
                popupCoinText.SetColor(new Color32(243, 121, 52, 255));
                break;

            default:
                break;
        }

        // Parenting with worldPositionStays false; the world position is then copied from the
        // object that triggered the popup.
        tempObject.transform.SetParent(canvas.transform, false);
        tempObject.transform.position = otherTransform.position;
        tempObject.transform.rotation = Quaternion.identity;
        tempObject.SetActive(true);
    }

    public void OpenShopPowerUpMenu()
    {
        ClickOnMenuSound();
        // Each menu is a prefab instantiated under the canvas; isOnMenu(true) then hides the ball
        // while the menu is open.
        Instantiate(shopMenu, canvas.transform);
        ActivateCoinsMenu(true);
        isOnMenu(true);
    }

    public void OpenSettingsMenu()
    {
        ClickOnMenuSound();
        Instantiate(settingsMenu, canvas.transform);
        isOnMenu(true);
    }

    public void OpenLeaderboardMenu()
    {
        ClickOnMenuSound();

        if (Social.localUser.authenticated)
        {
            Social.ShowLeaderboardUI();
        }
    }

    public void OpenAchievementsMenu()
    {
        ClickOnMenuSound();
        isOnMenu(true);
        GameObject ach = Instantiate(achievementsMenu, canvas.transform);
        ach.GetComponent<AchievementMenu>().Refresh();
    }

    public void OpenAddCoinsMenu()
    {
        ClickOnMenuSound();
        ActivateCoinsMenu(true);
        Instantiate(addcoinsMenu, canvas.transform);
        isOnMenu(true);
    }

    public void StartAhead()
    {
        score += 20;
    }
    
    public void GetPowerUp(int i)
    {
        PM.GetPowerUp(i);
        checkIfAchievment(3, 1);

        // Power-up 5 also kills every active enemy on screen.
        if(i == 5)
        {
            ClearScreen();
        }
    }

    public void continueGameAfterVideo()
    {
        onDiscontinue();
        // Disabling the button allows one video continue per scene load.
        continueAdBtn.interactable = false;


        player.onRespawn();

        panelDeathMenu.SetActive(false);

        scoreTextInGame.gameObject.SetActive(true);

        Time.timeScale = 1;
    }

    public void continueGameLosingCoins()
    {
       
        // Paying removes the current price and doubles it for the next continue; with too few
        // coins nothing changes and the countdown keeps running.
        if (coins >= coinsToContinue)
        {
            removeCoins(coinsToContinue);

            coinsToContinue = coinsToContinue * 2;
        } else
        {
            return;
        }

        onDiscontinue();

        player.onRespawn();

        panelDeathMenu.SetActive(false);

        scoreTextInGame.gameObject.SetActive(true);

        Time.timeScale = 1;
    }

}
