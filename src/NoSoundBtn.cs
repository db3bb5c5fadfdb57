/*
 * Toggles game sound from a UI button and keeps the choice in PlayerPrefs under "Sound". Start
 * loads it, passes it to AudioManager, styles the button and subscribes changeSound; each click
 * flips the flag, tells AudioManager, saves it and restyles the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoSoundBtn : MonoBehaviour {
    public Button btn;
    public Sprite withSound;
    public Sprite withoutSound;
    private bool sound = true;
    // Use this for initialization
    void Start () {
        sound = checkIfSound();
        AudioManager.instance.NoSound(sound);
        NoSound(sound);
        btn.onClick.AddListener(changeSound);
    }
    private bool checkIfSound() {
        // A missing key defaults to 1, and any stored value other than 0, including the 2 written
        // when sound is turned back on, counts as sound on.
        if(PlayerPrefs.GetInt("Sound", 1) == 0) {
            return false;
        } else {
            return true;
        }
    }
    void NoSound(bool hasSound) {
        if (!hasSound) {
            Color tmpColor = btn.GetComponent<Image>().color;
            btn.image.sprite = withoutSound;
            tmpColor.a = 0.5f;
            btn.GetComponent<Image>().color = tmpColor;
        } else if (hasSound) {
            Color tmpColor = btn.GetComponent<Image>().color;
            tmpColor.a = 1;
            btn.image.sprite = withSound;
            btn.GetComponent<Image>().color = tmpColor;
        }
    }
    private void changeSound() {
        if (sound) {
            sound = false;
            AudioManager.instance.NoSound(sound);
            PlayerPrefs.SetInt("Sound", 0);
        } else {
            sound = true;
            AudioManager.instance.NoSound(sound);
            PlayerPrefs.SetInt("Sound", 2);
        }
        NoSound(sound);
    }
}
