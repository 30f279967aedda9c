/*
 * Drives one ability slot in the race HUD: it shows the assigned trait's category background and
 * icon, times a cooldown, and on Trigger hands the trait to RaceManager. Initiate prepares the
 * slot, SetAbilityTrait or Clear change its contents, and FixedUpdate advances the cooldown and
 * redraws the fills and lightbulb. Colour images are drawn partly filled over grey copies with the
 * same sprites, so the fill shows cooldown progress. One-time slots skip the cooldown and empty
 * themselves after firing.
 */
using UnityEngine;
using UnityEngine.UI;

public class AbilityController : MonoBehaviour
{
    [SerializeField]
    protected GameDataProvider gameDataProvider;

    [SerializeField]
    protected RaceManager raceManager;

    [Header("Lightbulb")]
    [SerializeField]
    protected Image lightbulbOn;

    [SerializeField]
    protected Image lightbulbOff;

    [Header("Icons")]
    [SerializeField]
    protected Sprite iconBackgroundWheels;
    [SerializeField]
    protected Sprite iconBackgroundShotgun;
    [SerializeField]
    protected Sprite iconBackgroundSupport;
    [SerializeField]
    protected Sprite iconBackgroundSpecial;

    [Header("Ability Icons")]
    [SerializeField]
    protected Image progressBar;

    [SerializeField]
    protected Image backgroundGrey;

    [SerializeField]
    protected Image background;

    [SerializeField]
    protected Image iconGrey;

    [SerializeField]
    protected Image icon;

    [SerializeField]
    protected Text triggerKeyLabel;

    [HideInInspector]
    public KeyCode triggerKey;

    /// <summary>
    /// Null marks an empty slot; FixedUpdate does nothing while it is null.
    /// </summary>
    private string abilityTrait = null;

    /// <summary>
    /// Set to 10 seconds by the four-argument Initiate; cooldown progress is divided by it.
    /// </summary>
    private float CooldownDuration = 0;

    /// <summary>
    /// Seconds since the last trigger; it starts equal to the duration, so a newly assigned ability
    /// is ready at once.
    /// </summary>
    private float CooldownProgression = 0;

    private bool isOneTime = false;

    /// <summary>
    /// Used for an unused slot: it empties the slot and blanks the key label, leaving triggerKey
    /// unchanged.
    /// </summary>
    public void Initiate()
    {
        Clear();
        triggerKeyLabel.text = "";
    }

    /// <summary>
    /// Index is only shown as the key label through ToString.
    /// </summary>
    public void Initiate(object index, KeyCode triggerKey, string abilityTrait, bool isOneTime = false)
    {
        CooldownDuration = 10;
        CooldownProgression = CooldownDuration;
        this.isOneTime = isOneTime;

        this.triggerKey = triggerKey;
        triggerKeyLabel.text = index.ToString();

        SetAbilityTrait(abilityTrait);
    }

    /// <summary>
    /// Calls FixedUpdate directly, so the fills and lightbulb show full in this call instead of
    /// waiting for the next physics step.
    /// </summary>
    public void Refresh()
    {
        CooldownProgression = CooldownDuration;
        FixedUpdate();
    }

    public void SetAbilityTrait(string abilityTrait)
    {
        this.abilityTrait = abilityTrait;

        if (string.IsNullOrEmpty(abilityTrait))
        {
            Clear();
        }
        else
        {
            // Names that match no CoreTrait also come back as NONE and get the special background.
            switch (TraitSet.GetCategory(abilityTrait))
            {
                case VehicleSlot.NONE:
                    background.sprite = iconBackgroundSpecial;
                    break;
                case VehicleSlot.WHEELS:
                    background.sprite = iconBackgroundWheels;
                    break;
                case VehicleSlot.SHOTGUN:
                    background.sprite = iconBackgroundShotgun;
                    break;
                case VehicleSlot.SUPPORT:
                    background.sprite = iconBackgroundSupport;
                    break;
            }

            background.enabled = true;
            icon.sprite = gameDataProvider.GetSprite(abilityTrait);
            icon.enabled = true;

            // Fills start full; for cooldown slots the next FixedUpdate redraws them from the
            // progress, while one-time slots keep them full.
            progressBar.fillAmount = 1;
            icon.fillAmount = 1;

            // Grey layers copy the sprites so the unfilled part of each colour image shows its
            // grey twin.
            backgroundGrey.sprite = background.sprite;
            iconGrey.sprite = icon.sprite;

            backgroundGrey.enabled = background.enabled;
            iconGrey.enabled = icon.enabled;

            background.fillAmount = 1;
            icon.fillAmount = 1;

            SetLightbulbOn(true);
        }
    }

    public void Clear()
    {
        abilityTrait = null;
        icon.enabled = false;
        background.enabled = false;

        // Copying the disabled state hides the grey layers along with the colour ones.
        backgroundGrey.sprite = background.sprite;
        iconGrey.sprite = icon.sprite;

        backgroundGrey.enabled = background.enabled;
        iconGrey.enabled = icon.enabled;

        progressBar.fillAmount = 0;
        background.fillAmount = 1;
        icon.fillAmount = 1;
        SetLightbulbOn(false);
    }

    public void Trigger()
    {
        // One-time slots fire whatever the cooldown, then Clear empties them.
        if (isOneTime)
        {
            CoreTrait coreTrait = abilityTrait.MatchDescription<CoreTrait>();
            TriggerAbility(coreTrait);
            Clear();

            return;
        }
        // Firing resets progress to 0; with a 10-second duration the ability is ready again after
        // 10 seconds of accumulated FixedUpdate time.
        if (CooldownProgression >= CooldownDuration)
        {
            CooldownProgression = 0;

            CoreTrait coreTrait = abilityTrait.MatchDescription<CoreTrait>();
            TriggerAbility(coreTrait);
        }
    }

    /// <summary>
    /// Only cooldown refresh, spring jump, nitro, fix vehicle and shield call into RaceManager;
    /// every other value does nothing here.
    /// </summary>
    void TriggerAbility(CoreTrait coreTrait)
    {
        switch (coreTrait)
        {
            case CoreTrait.CORE_HEALTH:
                break;
            case CoreTrait.CORE_MAX_SPEED:
                break;
            case CoreTrait.CORE_ACCELERATION:
                break;
            case CoreTrait.CORE_LOVES_BEING_A_WHEELS:
                break;
            case CoreTrait.CORE_LOVES_BEING_A_SHOTGUN:
                break;
            case CoreTrait.CORE_LOVES_BEING_A_SUPPORT:
                break;
            case CoreTrait.CORE_HATES_BEING_A_WHEELS:
                break;
            case CoreTrait.CORE_HATES_BEING_A_SHOTGUN:
                break;
            case CoreTrait.CORE_HATES_BEING_A_SUPPORT:
                break;
            case CoreTrait.CORE_COOLDOWN_REFRESH:
                raceManager.AbilityRefreshAbilities();
                break;
            case CoreTrait.CORE_ABILITY_SPRING_JUMP:
                raceManager.AbilityLooseSprings();
                break;
            case CoreTrait.CORE_ABILITY_NITRO:
                raceManager.AbilityNitro();
                break;
            case CoreTrait.CORE_ABILITY_FIX_VEHICLE:
                raceManager.AbilityFixVehicle();
                break;
            case CoreTrait.CORE_ABILITY_SHIELD:
                raceManager.AbilityShield();
                break;
            case CoreTrait.CORE_ABILITY_WHEELIE:
                break;
            case CoreTrait.CORE_ABILITY_SLOW_MO:
                break;
            case CoreTrait.CORE_ABILITY_DRIVE_BY:
                break;
            case CoreTrait.CORE_ABILITY_HORN_BLOW:
                break;
            case CoreTrait.CORE_ABILITY_SHOWTIME:
                break;
            case CoreTrait.CORE_ABILITY_BUMP:
                break;
            case CoreTrait.CORE_ABILITY_HIGH_OCTANE:
                break;
            case CoreTrait.CORE_ABILITY_BRICOLAGE:
                break;
            case CoreTrait.CORE_ABILITY_BULLETPROOF:
                break;
            case CoreTrait.CORE_ABILITY_PEDAL_TO_THE_METAL:
                break;
            case CoreTrait.CORE_ABILITY_ALMOST_THERE:
                break;
            case CoreTrait.CORE_ABILITY_WELL_BUILT:
                break;
            case CoreTrait.CORE_ABILITY_SABOTAGE:
                break;
            case CoreTrait.CORE_ABILITY_AERODYNAMIC:
                break;
            default:
                break;
        }
    }

    void FixedUpdate()
    {
        if (isOneTime)
        {
            return;
        }
        
        if (abilityTrait == null)
        {
            return;
        }

        CooldownProgression += Time.deltaTime;
        // For example, 2.5 seconds into a 10-second cooldown gives 0.25; anything past the
        // duration clamps to 1.
        float fillAmount = Mathf.Clamp(CooldownProgression / CooldownDuration, 0, 1);

        // Update cooldown fillers
        progressBar.fillAmount = fillAmount;
        background.fillAmount = fillAmount;
        icon.fillAmount = fillAmount;

        // The clamp makes the value exactly 1 once progress reaches the duration, so the equality
        // test holds.
        SetLightbulbOn(fillAmount == 1);
    }

    /// <summary>
    /// The two images are toggled in opposition, so exactly one shows.
    /// </summary>
    void SetLightbulbOn(bool state)
    {
        lightbulbOn.enabled = state;
        lightbulbOff.enabled = !state;
    }
}
