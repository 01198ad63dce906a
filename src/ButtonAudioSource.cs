/*
 * Plays the assigned AudioSource with its own clip and settings when a button calls
 * PlayButtonClicked.
 */
using UnityEngine;

public class ButtonAudioSource:MonoBehaviour
{
    public AudioSource audioSource;
    
    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void PlayButtonClicked()
    {
        audioSource.Play();
    }
}
