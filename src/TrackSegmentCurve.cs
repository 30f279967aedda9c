using UnityEngine;

/// <summary>
/// Divides the track into segments that the unit is currently on.
/// Curve allows an acceleration curve for the viewer
/// </summary>
[System.Serializable]
[CreateAssetMenu(fileName = "Data", menuName = "Create Segment Curve", order = 0)]
public class TrackSegmentCurve : ScriptableObject
{
    /// <summary>
    /// Sampled along the track segments to shape acceleration.
    /// </summary>
    public AnimationCurve curve;
}
