/*
 * Lays out a train prop across a requested width. The track spans a quarter of that width, rounded
 * up to whole sprite tiles, with the end mountain at its far end. The prop is shifted by a random
 * part of the width, and the train is placed randomly within the first half of the track.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class EnvironmentTrain : EnvironmentStretcheableProp
{
    [SerializeField] protected GameObject endMountain;

    [SerializeField] protected SpriteRenderer track;

    [SerializeField] protected EnvironmentTrainController train;

    float realWidth;

    public override void SetWidthInUnits(float requiredWidthInUnits)
    {
        realWidth = requiredWidthInUnits;

        float trackWidth = realWidth / 4;

        // The sprite's bounds max x serves as the tile width. Rounding up to whole tiles means a
        // 10-unit track with 3-unit tiles becomes 12 units.
        float tileWidth = track.sprite.bounds.max.x;
        track.size = new Vector2(Mathf.Ceil(trackWidth / tileWidth) * tileWidth, track.size.y);
        endMountain.transform.localPosition = new Vector3(track.size.x, endMountain.transform.localPosition.y);

        // Random.value in [0, 1] gives a shift from -0.2 to 0.6 times the requested width.
        gameObject.transform.position += new Vector3(requiredWidthInUnits * (-0.2f + Random.value * 0.8f), 0);

        // trackWidth * Random.value * 0.5 keeps the train within the first half of the unrounded
        // track.
        train.transform.localPosition = new Vector3(trackWidth * Random.value * 0.5f, train.transform.localPosition.y, train.transform.localPosition.z);
    }

    public override float GetRealWidthInUnits()
    {
        return realWidth;
    }
}
