using UnityEngine;

/// <summary>
/// Plays the game's sounds through its AudioSource.
/// </summary>
public class MainAudio : MonoBehaviour
{
    public static MainAudio Main;
    public AudioSource audioSource;
    public AudioClip[] clips;

    private void Awake()
    {
        Main = this;
    }

    public void PlaySound(TypeAudio type)
    {
        audioSource.PlayOneShot(clips[(int)type]);
    }
}
