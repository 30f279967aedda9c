/*
 * Moves one race vehicle, player or AI, by setting its Rigidbody2D velocity. Initialize must run
 * after spawning, because it sets the race manager, the equipment visuals and constantModifier. In
 * each FixedUpdate while IsBeingPowered, acceleration ramps toward maxAcceleration and speed
 * toward maxSpeed. The horizontal velocity is then set directly, and engine audio, wheel spin and
 * the tilt clamp follow. When not powered, velocity is zeroed and the audio stops. Nitro raises
 * both caps and shield ignores obstacle hits; AI vehicles run nitro bursts from a looping
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VehicleController : MonoBehaviour
{
    public Transform centerOfMass;
    private Rigidbody2D rigidBody2d;
    public GameObject wheelLefty;
    public GameObject wheelRight;

    [Range(0, 45)]
    public float MaxTiltAngle = 45f;

    [HideInInspector]
    public bool IsBeingPowered = false;

    private bool _isPlayer = false;
    public bool isPlayer { get { return _isPlayer; } }

    public CharacterAndVehicleInstance driverAndCarInstance;
    private RaceManager raceManager;

    public float currentAcceleration = 0f;
    public float currentSpeed = 0f;
    /// <summary>
    /// Both caps scale with constantModifier. For example, a modifier of 1.5 gives an acceleration
    /// cap of 3 normally and 4.5 with nitro, and a speed cap of 15 or 30.
    /// </summary>
    public float maxAcceleration { get { return (isNitroActivated ? 3 : 2) * constantModifier; } }
    public float maxSpeed { get { return (isNitroActivated ? 20 : 10) * constantModifier; } }
    public bool isNitroActivated = false;
    public bool isShieldActivated = false;
    public bool extraDriveByActivated = false;

    /// <summary>
    /// This stays zero until Initialize runs, so both caps are zero and a powered vehicle can't
    /// speed up before then.
    /// </summary>
    private float constantModifier = 0f;
    private int _laneIndex = -1;

    public int laneIndex {
        // The setter also renames the GameObject, for example "Vehicle on: 2 Player".
        set { 
            _laneIndex = value; 
            name = "Vehicle on: " + _laneIndex + ((isPlayer) ? " Player" : "");
        } 
        get { return _laneIndex; }
    }

    public float testMultiplier = 1f;

    [Header("Sounds")]
    public SoundWithVariations engineSounds;

    void Start()
    {
        rigidBody2d = GetComponent<Rigidbody2D>();
        rigidBody2d.centerOfMass = centerOfMass.localPosition;

        wheelLefty.transform.Rotate(new Vector3(0, 0, Random.Range(0, 360)));
        wheelRight.transform.Rotate(new Vector3(0, 0, Random.Range(0, 360)));
    }

    public void Initialize(RaceManager raceManager, CharacterAndVehicleInstance driverAndCarInstance, bool isPlayer, float constantModifier)
    {
        _isPlayer = isPlayer;
        this.raceManager = raceManager;
        this.driverAndCarInstance = driverAndCarInstance;
        this.constantModifier = constantModifier;

        GetComponent<EquipmentRenderer>().Render(driverAndCarInstance.vehicleInstance);

        if(!isPlayer)
        {
            StartCoroutine(StartAISpeedBoost());
        }
    }

    /// <summary>
    /// Gives 2 s of nitro, waits 10 to 14 s, then starts itself again as a new coroutine, so it
    /// repeats for the vehicle's life.
    /// </summary>
    IEnumerator StartAISpeedBoost()
    {
        ActivateNitro();
        yield return new WaitForSeconds(2f);
        DeactivateNitro();
        yield return new WaitForSeconds(10f + Random.value * 4f);
        StartCoroutine(StartAISpeedBoost());
    }

    public void kill()
    {
        raceManager.kill(this);
    }

    void FixedUpdate()
    {
        if(!IsBeingPowered)
        {
            AudioSource audioSource = GetComponent<AudioSource>();
            audioSource.Stop();
            rigidBody2d.velocity = Vector3.zero;
        }
        else
        {
            // Acceleration grows by its cap per second, so from zero it reaches the cap within one
            // second. With a cap of 2, it is 1 after 0.5 s. Speed then integrates acceleration.
            currentAcceleration += Time.deltaTime * maxAcceleration;
            currentAcceleration = Mathf.Clamp(currentAcceleration, 0, maxAcceleration);

            currentSpeed += Time.deltaTime * currentAcceleration;
            // When nitro ends, maxSpeed drops and this clamp cuts the speed to the lower cap at
            // once.
            currentSpeed = Mathf.Clamp(currentSpeed, 0, maxSpeed);

            // Keeping the current y velocity leaves gravity and slopes to the physics.
            rigidBody2d.velocity = new Vector3(currentSpeed * testMultiplier, rigidBody2d.velocity.y);
            RevEngine();
            RotateWheels();
            LimitRotation();
        }
    }

    private void RevEngine() 
    {
        AudioSource audioSource = GetComponent<AudioSource>();

        if(!audioSource.isPlaying)
        {
            AudioClip newClip = engineSounds.variations.RandomItem();
            audioSource.PlayOneShot(newClip);
        }

        // Sound uses a fixed reference of 10. A velocity.x of 5 gives volume 0.125 and pitch
        // 0.875.
        float currentMaxSpeed = 10;

        audioSource.volume = 0.25f * rigidBody2d.velocity.x / currentMaxSpeed;
        audioSource.pitch = 0.75f + 0.25f * rigidBody2d.velocity.x / currentMaxSpeed;
    }

    public void HitObstacle()
    {
        if(isShieldActivated) return;

        // Takes 20% of the current caps off. The values can go negative here, but the next powered
        // FixedUpdate clamps them back to zero.
        currentAcceleration = currentAcceleration - 0.2f * maxAcceleration;
        currentSpeed = currentSpeed - 0.2f * maxSpeed;
    }

    private void RotateWheels()
    {
        Vector3 rotate = new Vector3(0, 0, rigidBody2d.velocity.x * -Time.deltaTime * 100);
        wheelLefty.transform.Rotate(rotate);
        wheelRight.transform.Rotate(rotate);
    }

    private void LimitRotation()
    {
        float rotationZ = transform.eulerAngles.z;
        // eulerAngles.z runs from 0 to 360. Mapping values above 180 to negatives gives a signed
        // angle, so 350 becomes -10 and the clamp works the same both ways.
        if(rotationZ > 180) rotationZ = rotationZ - 360;
        
        rotationZ = Mathf.Clamp(rotationZ, -MaxTiltAngle, MaxTiltAngle);
        ForceRotationZ(rotationZ);
    }

    private void ForceRotationZ(float toNewZ)
    {
        transform.localRotation = Quaternion.Euler(new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, toNewZ));
    }

    internal void ActivateNitro()
    {
        isNitroActivated = true;
        // Activation jumps straight to the nitro caps instead of ramping up. Deactivation only
        // clears the flag and leaves the slowdown to the clamp.
        currentAcceleration = maxAcceleration;
        currentSpeed = maxSpeed;
    }

    internal void DeactivateNitro()
    {
        isNitroActivated = false;
    }

    internal void ActivateShield()
    {
        isShieldActivated = true;
    }

    internal void DeactivateShield()
    {
        isShieldActivated = false;
    }
}
