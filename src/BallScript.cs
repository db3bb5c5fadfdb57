/*
 * The player ball. Its position in the first frame is the respawn point, and onRespawn moves it
 * back there and reactivates it. Any collision sets the Animator's isDead flag and reports the
 * death to GameManager.
 */
using UnityEngine;

public class BallScript : MonoBehaviour
{
    private Vector3 startPosition;

    void Start()
    {
        startPosition = transform.position;
    }

    public void changeSprite(Sprite sprite)
    {
        GetComponent<SpriteRenderer>().sprite = sprite;
    }

    public void onRespawn()
    {
        transform.position = startPosition;
        gameObject.SetActive(true);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        GetComponent<Animator>().SetBool("isDead", true);
        GameManager.instance.OnDeath();
    }
}
