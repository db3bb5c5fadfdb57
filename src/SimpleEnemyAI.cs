using UnityEngine;

public class SimpleEnemyAI : MonoBehaviour
{
    /* Enemies are pooled: hidden, not destroyed */
    public void Death()
    {
        gameObject.SetActive(false);
    }
}
