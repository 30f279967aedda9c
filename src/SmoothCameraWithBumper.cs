using UnityEngine;

/// <summary>
/// Follows the target in FixedUpdate, moving faster the farther away it is, while keeping a fixed
/// z.
/// </summary>
public class SmoothCameraWithBumper : MonoBehaviour
{
    public Transform _target;
	public Vector3 offset;
	public float speed = 0.25f;
	public float zDistance = -100;

	public Transform target
	{
		get { return _target; }
		set
		{
			_target = value;
			// Setting a target snaps the camera onto it, at the fixed z, so the first frames do not
			// sweep across the map; a null value throws here.
			transform.position = new Vector3(value.position.x, value.position.y, zDistance);
		}
	}

	private Camera camera
	{
		get{ return GetComponent<Camera> (); }
	}

	private void FixedUpdate()
	{
		if (target)
		{
			Vector3 toTarget = target.position - transform.position;

			float distance = toTarget.magnitude;

			// The step grows with distance: five times the gap per second. For example, a gap of 2
			// units at a 0.02 s step moves 0.2 units ahead.
			float followSpeed = distance * 5f;

			Vector3 direction = toTarget.normalized;
			Vector3 lookAhead = transform.position + (direction * followSpeed * Time.deltaTime);
			Vector3 newPosition = Vector3.Lerp (transform.position, lookAhead + offset, speed);
			
			// Z is forced to zDistance after the lerp so the camera stays at one depth in front of
			// the 2D scene.
			newPosition.z = zDistance;
			
			transform.position = newPosition;
		}
	}
}
