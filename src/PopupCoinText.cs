/*
 * A popup that hides itself after showTime seconds of active frames and resets its count, so each
 * reuse lasts the full time; SetText and SetColor change its Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupCoinText : MonoBehaviour
{
    public float showTime = 1f;

    private float shownFor = 0f;

    void Update()
    {
        shownFor += Time.deltaTime;
        if (shownFor >= showTime)
        {
            shownFor = 0f;
            gameObject.SetActive(false);
        }
    }

    public void SetText(string text)
    {
        GetComponent<Text>().text = text;
    }

    public void SetColor(Color color)
    {
        GetComponent<Text>().color = color;
    }
}
