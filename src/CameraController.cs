/*
 * Shakes the camera around the position it had in Start. While shakeDuration is positive, each
 * frame moves x and y by up to shakeAmount and takes the frame time off the duration; after that
 * the camera sits at rest again.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public float shakeDuration = 0f;
    public float shakeAmount = 0.2f;

    private Vector3 startPosition;

    void Start()
    {
        startPosition = transform.position;
    }

    void Update()
    {
        if (shakeDuration > 0)
        {
            transform.position = startPosition + new Vector3(Random.Range(-shakeAmount, shakeAmount), Random.Range(-shakeAmount, shakeAmount), 0);
            shakeDuration -= Time.deltaTime;
        }
        else
        {
            transform.position = startPosition;
        }
    }
}
