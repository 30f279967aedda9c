/*
 * Plays a random clip with a random pitch and volume when the pointer enters the button (over) or
 * is released on it (click). It uses the AudioSource cached in Awake. SoundWithVariations holds
 * the clip list and the min/max ranges for volume and pitch. A null pack, a null clip list or an
 * empty one plays nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(UnityEngine.UI.Button))]
[RequireComponent(typeof(UnityEngine.AudioSource))]
public class ButtonSounds : MonoBehaviour, IPointerEnterHandler, IPointerUpHandler
{
    public SoundWithVariations over;
    public SoundWithVariations click;

    AudioSource audioSource;

    public void OnPointerEnter(PointerEventData eventData) => PlaySound(over);

    public void OnPointerUp(PointerEventData eventData) => PlaySound(click);

    private void Awake() => audioSource = this.GetComponent<AudioSource>();

    void PlaySound(SoundWithVariations pack)
    {
        if (pack == null || pack.variations is null || pack.variations.Count <= 0) return;
        AudioClip random = pack.variations.RandomItem();
        // Random.Range with floats can return either bound, so equal min and max (both 1 by
        // default) give a fixed pitch.
        audioSource.pitch = UnityEngine.Random.Range(pack.pitchMin, pack.pitchmax);
        // The drawn volume is PlayOneShot's volume scale, between volumeMin and volumeMax.
        audioSource.PlayOneShot(random, UnityEngine.Random.Range(pack.volumeMin, pack.volumeMax));
    }
}

[Serializable]
public class SoundWithVariations
{
    public List<AudioClip> variations;

    [Header("Volume")]
    [Range(0.0f, 1f)]
    public float volumeMin = 1f;
    [Range(0.0f, 1f)]
    public float volumeMax = 1f;

    [Header("Pitch Interval")]
    [Range(-3.0f, 3f)]
    public float pitchMin = 1f;
    [Range(-3.0f, 3f)]
    public float pitchmax = 1f;
}
