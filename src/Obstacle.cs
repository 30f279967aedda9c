/*
 * On any 2D trigger contact the box spawns debris at its own pose under the same parent, credits
 * RaceManager when a player vehicle hit it, then destroys itself.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour
{
    public GameObject boxDebris;
    public bool isSpecial = false;

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    void OnTriggerEnter2D(Collider2D collider2D) {
        GameObject instance = Instantiate(boxDebris, transform.parent);

        instance.transform.position = transform.position;
        instance.transform.rotation = transform.rotation;

        VehicleController vehicleController = collider2D.GetComponent<VehicleController>();
        RaceManager raceManager = FindObjectOfType<RaceManager>();
        // Any contact breaks the box; only a player VehicleController with a RaceManager present
        // earns the pickup.
        if (raceManager && vehicleController && vehicleController.isPlayer)
        {
            if (isSpecial)
            {
                raceManager.CollectSpecial();
            } else {
                raceManager.CollectNormalBox();
            }
        }

        Destroy(gameObject);
    }
}
