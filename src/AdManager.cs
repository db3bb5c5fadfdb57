/*
 * Single ad helper: in its first frame it shows the banner unless PlayerPrefs "NoAds" holds a
 * nonzero value, and it offers calls to show an interstitial or to hide the banner.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class AdManager : MonoBehaviour
{
    public static AdManager instance;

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
    }

    void Start()
    {
        if (PlayerPrefs.GetInt("NoAds", 0) == 0)
        {
            Advertisement.Banner.Show("banner");
        }
    }

    public void showInterstitial()
    {
        Advertisement.Show("interstitial");
    }

    public void CloseAds()
    {
        Advertisement.Banner.Hide();
    }
}
