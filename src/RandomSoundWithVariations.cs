/*
 * Plays one clip picked at random from sounds.variations, once, when the object wakes, through the
 * required AudioSource.
 */
using UnityEngine;

[RequireComponent (typeof(AudioSource))]
public class RandomSoundWithVariations : MonoBehaviour
{
    public SoundWithVariations sounds;

    void Awake()
    {
        AudioSource audioSource = GetComponent<AudioSource>();
        audioSource.PlayOneShot(sounds.variations.RandomItem());
    }
}
