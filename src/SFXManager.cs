/*
 * Plays the crunch, death and turn clips through one shared AudioSource, reached through the
 * static instance set in Awake. PlayOneShot lets the clips overlap.
 */
using Mirror;
using UnityEngine;

public class SFXManager : MonoBehaviour
{
    public static SFXManager instance;
    public AudioSource audioSource;
    public AudioClip crunchSfx;
    public AudioClip deathSfx;
    public AudioClip turnSfx;
    void Awake()
    {
        instance = this;
    }

    public void PlayCrunch()
    {
        audioSource.PlayOneShot(crunchSfx);
    }
    public void PlayDeath()
    {
        audioSource.PlayOneShot(deathSfx);
    }
    public void PlayTurn()
    {
        audioSource.PlayOneShot(turnSfx);
    }

}
