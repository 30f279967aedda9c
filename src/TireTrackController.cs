/*
 * Reveals a tire-track sprite the first time a vehicle's collider enters this trigger. A player
 * vehicle gets a random sprite from the player set, and any other vehicle gets one from the NPC
 * set. The sprite is flipped with a 50% chance, and the collider is then destroyed so that each
 * mark is set only once.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class TireTrackController : MonoBehaviour
{
    [SerializeField]
    protected TrackTemplate trackTemplate;

    void OnTriggerEnter2D(Collider2D collider2D)
    {
        VehicleController vehicleController = collider2D.GetComponentInParent<VehicleController>();
        if (vehicleController)
        {
            SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
            spriteRenderer.sprite = vehicleController.isPlayer ? trackTemplate.playerTireTracksNormal.RandomItem() : trackTemplate.npcTireTracksNormal.RandomItem();
            spriteRenderer.enabled = true;
            spriteRenderer.flipX = Random.value <= 0.5f;
            Destroy(GetComponent<Collider2D>());
        }
    }
}
