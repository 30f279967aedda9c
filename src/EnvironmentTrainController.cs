/*
 * Moves a train rightward at 5 units per second until its trigger has been entered twice: the
 * first hit stops its child particle system, the second halts movement, and later hits change
 * nothing.
 */
using UnityEngine;
public class EnvironmentTrainController : MonoBehaviour
{
    private const float speed = 5.0f;
    private uint nrOfColliderHits = 0;
    private bool isMoving = true;
    void FixedUpdate()
    {
        if (isMoving)
        {
            transform.position += new Vector3(speed * Time.deltaTime, 0);
        }
    }

    private void OnTriggerEnter2D(Collider2D collider2D)
    {
        switch (nrOfColliderHits)
        {
            case 0:
                gameObject.GetComponentInChildren<ParticleSystem>().Stop(false);
                break;
            case 1:
                isMoving = false;
                break;
        }
        nrOfColliderHits++;
    }
}
