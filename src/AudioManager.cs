/*
 * Single sound player. Awake takes the AudioSource already on its object and mutes it if the
 * stored "Sound" value is 0; Play loads a clip by resource name and plays it once.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager instance;

    private AudioSource source;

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

        source = GetComponent<AudioSource>();
        // Only a stored 0 means muted.
        NoSound(PlayerPrefs.GetInt("Sound", 1) != 0);
    }

    public void Play(string name)
    {
        source.PlayOneShot(Resources.Load<AudioClip>(name));
    }

    public void NoSound(bool hasSound)
    {
        source.mute = !hasSound;
    }
}
