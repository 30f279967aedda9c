/*
 * Kills any vehicle entering this trigger; colliders with no VehicleController on the same object
 * are ignored.
 */
using UnityEngine;

public class InstaKillCollider : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        VehicleController vehicleController = collision.GetComponent<VehicleController>();
        if (vehicleController != null)
        {
            vehicleController.kill();
        }
    }
}
