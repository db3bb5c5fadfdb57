// Starts the game on the engine stand-in and plays it from actions typed one a line.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Printed whenever an input line is not understood or its action cannot be carried out.
    /// </summary>
    const string Actions = "actions: tap go point coin powerup N enemy hit wait S pay video again tutorial shop settings addcoins achievements leaderboard close sound buy 1000|5000|10000|noads restore skin N rate space level corners quit";

    /// <summary>
    /// The menu last opened through Open, which close, sound and buy act on. After close it still
    /// refers to the destroyed object, which converts to false, so those actions then fail.
    /// </summary>
    static GameObject menu;

    public static void Main()
    {
        // Register must come first. LoadScene only records the name; the first Engine.Frame builds
        // the scene and runs Start and Update once, so Show then prints the built screen.
        MainScene.Register();
        SceneManager.LoadScene("MainScene");
        Engine.Frame();
        Show();
        string line;
        // The loop ends at end of input or at a line reading quit; a blank or unknown line prints
        // the action list.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (Act(line.Trim().Split(' ')))
            {
                Engine.Frame();
                Show();
            }
            else
            {
                Console.WriteLine(Actions);
            }
        }
    }

    /// <summary>
    /// Collects the text of every Text on an object active in the hierarchy, in creation order, so
    /// hidden labels are left out while empty labels still appear as empty fields.
    /// </summary>
    static void Show() =>
        Console.WriteLine("screen: " + string.Join(" | ", UnityEngine.Object.FindObjectsOfType<Text>().Select(t => t.text)));

    static bool Click(Button button)
    {
        // A null, destroyed, non-interactable or hidden button is refused with false, and the
        // caller then prints the action list.
        if (!button || !button.interactable || !button.gameObject.activeInHierarchy) return false;
        button.onClick.Invoke();
        return true;
    }

    /// <summary>
    /// The opened menu is taken to be the child appended at the canvas's old child count. With only
    /// the 8 children Build gives the canvas, that child is GetChild(8); if open adds no child,
    /// GetChild throws ArgumentOutOfRangeException.
    /// </summary>
    static void Open(Action open)
    {
        Transform canvas = GameManager.instance.canvas;
        int before = canvas.childCount;
        open();
        menu = canvas.GetChild(before).gameObject;
    }

    static bool Act(string[] a)
    {
        GameManager gm = GameManager.instance;
        Transform ball = gm.player.transform;
        int n = 0;
        float seconds = 0;
        // True only for exactly two words whose second one parses as an int, as in "skin 3";
        // otherwise n stays 0.
        bool number = a.Length == 2 && int.TryParse(a[1], out n);
        NewCoinsButtons buttons = menu ? menu.GetComponent<NewCoinsButtons>() : null;
        switch (a[0])
        {
            case "tap": Click(gm.panelToClickMainMenu ? gm.panelToClickMainMenu.GetComponent<Button>() : null); return true;
            case "go": gm.StartGame(); return true;
            case "point": gm.incrementScore(); return true;
            case "coin": gm.generateCoinsText(gm.incrementCoins(), ball); return true;
            // 0 to 5 are the six slots that PowerUpManager times; any other number falls through
            // to the action list.
            case "powerup" when number && n >= 0 && n <= 5:
                gm.AnimatePowerUp(ball.position, Resources.Load<Sprite>("PowerUp" + n));
                gm.GetPowerUp(n);
                return true;
            case "enemy":
                new GameObject("Enemy").AddComponent<SimpleEnemyAI>().transform.SetParent(gm.spawwnedObjts.transform, false);
                return true;
            case "hit":
                // No physics runs, so the collision is made up here: a contact half a unit below
                // the ball, sent by name so that each behaviour's private OnCollisionEnter2D on
                // the ball runs.
                var contact = new ContactPoint2D { point = new Vector2(ball.position.x, ball.position.y - 0.5f) };
                ball.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { contacts = new[] { contact } });
                return true;
            // Runs whole frames of 1/30 s until the seconds are used up, about 30 frames for "wait
            // 1"; the loop then runs one more frame after this.
            case "wait" when a.Length == 2 && float.TryParse(a[1], out seconds):
                Engine.Run(seconds);
                return true;
            case "pay" when gm.panelContinueMenu.activeInHierarchy: gm.continueGameLosingCoins(); return true;
            case "video": return Click(gm.continueAdBtn);
            case "again": gm.Reset(); return true;
            case "tutorial": gm.ResetTutorial(); return true;
            case "shop": Open(gm.OpenShopPowerUpMenu); return true;
            case "settings": Open(gm.OpenSettingsMenu); return true;
            case "addcoins": Open(gm.OpenAddCoinsMenu); return true;
            case "achievements": Open(gm.OpenAchievementsMenu); return true;
            case "leaderboard": gm.OpenLeaderboardMenu(); return true;
            case "close" when menu:
                UnityEngine.Object.Destroy(menu);
                gm.isOnMenu(false);
                return true;
            case "sound": return menu && Click(menu.GetComponent<NoSoundBtn>()?.btn);
            case "buy" when buttons && a.Length == 2:
                return Click(a[1] == "1000" ? buttons.btnCoins1000 : a[1] == "5000" ? buttons.btnCoins5000 : a[1] == "10000" ? buttons.btnCoins10000 : a[1] == "noads" ? buttons.btnNoAds : null);
            case "restore": IAPManager.instance.RestorePurchases(); return true;
            case "skin" when number:
                gm.setSelectedSprite(n);
                gm.changeBallSprite(n);
                return true;
            case "rate": gm.RateMe(); return true;
            // The key counts as down only during the next frame, the one the loop runs after this
            // action, and is cleared after that frame.
            case "space": Engine.Press(KeyCode.Space); return true;
            case "level":
                Console.WriteLine("speed " + gm.getSpeed() + ", delay " + gm.getDelay() + ", top difficulty " + gm.getTopDifficulty() + ", anim size " + gm.getAnimSize());
                return true;
            case "corners":
                Console.WriteLine("corners: lower left " + gm.getLowerLeftCorner() + ", lower right " + gm.getLowerRightCorner()
                    + ", upper left " + gm.getUpperLeftCorner() + ", upper right " + gm.getUpperRightCorner());
                return true;
        }
        return false;
    }
}
