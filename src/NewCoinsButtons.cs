/*
 * Connects four shop buttons to the matching IAPManager purchase calls and logs each click. The
 * IAPManager singleton is read in Start, so it has to exist before any button is pressed. Results
 * come back asynchronously through IAPManager.
 */
using UnityEngine;
using UnityEngine.UI;


public class NewCoinsButtons : MonoBehaviour {

    public Button btnNoAds;
    public Button btnCoins1000;
    public Button btnCoins5000;
    public Button btnCoins10000;

    private IAPManager IAP;

    void Start()
    {
        IAP = IAPManager.instance;
        btnNoAds.onClick.AddListener(HandleNoads);
        btnCoins1000.onClick.AddListener(HandleCoins1000);
        btnCoins5000.onClick.AddListener(HandleCoins5000);
        btnCoins10000.onClick.AddListener(HandleCoins10000);
    }

    private void HandleNoads()
    {
        IAP.BuyNoAds();
        Debug.Log("No Ads");
    }

    private void HandleCoins1000()
    {
        IAP.Buy1000coins();
        Debug.Log("Buy1000coins");
    }
    private void HandleCoins5000()
    {
        IAP.Buy5000coins();
        Debug.Log("Buy5000coins");
    }
    private void HandleCoins10000()
    {
        IAP.Buy10000coins();
        Debug.Log("Buy10000coins");
    }
}
