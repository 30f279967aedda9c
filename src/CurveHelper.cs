/*
 * Draws the assigned TrackSegmentCurve's curve through the attached LineRenderer, also in edit
 * mode, with time scaled by xBase and value by yBase. Each Update it rebuilds one shared list from
 * evenly spaced samples plus one point per keyframe, sorts it by x, and OnDrawGizmos marks the
 * same points with spheres.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(LineRenderer))]
public class CurveHelper : MonoBehaviour {
	public TrackSegmentCurve curve;
	public int precision = 20;

	public float xBase = 10;
	public float yBase = 10;

	private List<Vector3> points = new List<Vector3> ();

	void Update () {
		LineRenderer line = GetComponent<LineRenderer> ();

		if (curve == null) {
			return;
		}

		points.Clear ();

		// With precision 20, p runs 1 to 19, giving times 0.05 to 0.95; times 0 and 1 are not
		// sampled here.
		for (float p = 1; p < precision; p++) {
			float time = p / precision;
			float value = curve.curve.Evaluate (time);

			points.Add (new Vector3 (xBase * time, yBase * value));
		}

		foreach (Keyframe k in curve.curve.keys) {
			// Key times are divided by the last key's time, so a key at 2 on a curve whose last
			// key is at 4 lands at x = 0.5 × xBase.
			float time = k.time / curve.curve.keys [curve.curve.keys.Length - 1].time;
			float value = curve.curve.Evaluate (time);

			points.Add (new Vector3 (xBase * time, yBase * value));
		}

		points.Sort (delegate(Vector3 a, Vector3 b) {
			return (a.x < b.x ? -1 : 1);
		});

		line.positionCount = points.Count;
		line.SetPositions (points.ToArray ());
	}

	void OnDrawGizmos() {
		for (int p = 0; p < points.Count; p++) {
			Gizmos.color = Color.white;
			Gizmos.DrawWireSphere (transform.position + points [p], 0.1f);
		}
	}
}
