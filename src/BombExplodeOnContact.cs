/*
 * Gives a bomb an explosion sequence in SelfDestruct. The coroutine spawns the explosion prefab at
 * the bomb's position under the same parent, then removes the bomb's sprite, rigidbody and
 * collider. It waits for the explosion's current animation state to finish, then destroys the
 * explosion and the bomb.
 */
using System.Collections;
using UnityEngine;

public class BombExplodeOnContact : MonoBehaviour
{
    [SerializeField] protected GameObject explosion;

    private void Start()
    {
    }

    private void Update()
    {
    }

    private void FixedUpdate()
    {
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
    }

    private IEnumerator SelfDestruct()
    {
        GameObject explosiveClone = Instantiate(explosion, transform.parent);
        explosiveClone.transform.position = transform.position;
        Destroy(GetComponent<SpriteRenderer>());
        Destroy(GetComponent<Rigidbody2D>());
        Destroy(GetComponent<CircleCollider2D>());
        Animator animator = explosiveClone.GetComponent<Animator>();
        // The length is read from layer 0 of the state the clone's Animator is in when the
        // coroutine reaches this line.
        yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length);
        Destroy(explosiveClone);
        Destroy(gameObject);
    }
}
