/*
 * Shows the post-race popup. It first adds the race rewards and the collected rewards to the
 * current profile and saves, then fills in the win or loss sign, the winner portrait, the lap
 * time, infamy, cash and the gained items, and finally turns on the blur and the Animator. The
 * Animator is cached in Awake, so ShowEndScreen relies on the object having woken first.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class RaceEndPopupManager : MonoBehaviour
{
    [Header("General Elements")]
    [SerializeField] protected GameObject victorySign;
    [SerializeField] protected GameObject defeatSign;
    [SerializeField] protected EquipmentRenderer winnerPolaroid;
    [SerializeField] protected Text lapTimeDuration;
    [SerializeField] protected Text gainedInfamy;
    [SerializeField] protected GameObject blurBackground;

    [Header("Race Rewards")]
    [SerializeField] protected Text gainedRaceRewardsCash;
    [SerializeField] protected Text gainedRaceRewardsScrap;
    [SerializeField] protected Text gainedRaceRewardsRubber;
    [SerializeField] protected Text gainedRaceRewardsDucttape;

    [Header("Collected Rewards")]
    [SerializeField] protected Text collectedRewardsCash;
    [SerializeField] protected Text collectedRewardsScrap;
    [SerializeField] protected Text collectedRewardsRubber;
    [SerializeField] protected Text collectedRewardsDucttape;

    [Header("Race Items Gained")]
    [SerializeField] protected GameObject itemContainer;
    [SerializeField] protected EquipmentRenderer itemTemplate;

    private Animator animator;

    void Awake()
    {
        animator = GetComponent<Animator>();
    }

    public void ShowEndScreen(CurrencyPackage rewards, CurrencyPackage collectedRewards, CharacterAndVehicleInstance winner, float seconds)
    {
        // A null rewards package counts as a defeat, which picks the sign to show and skips the
        // race cash text.
        bool hasVictory = rewards != null;

        // Collect right currency straight away
        CurrencyPackage gainedCurrency = rewards + collectedRewards;
        // The currency is credited and saved only when a GameManager exists, but the popup is
        // filled in either way.
        GameManager gameManager = FindObjectOfType<GameManager>();
        if (gameManager)
        {
            gameManager.GetCurrentProfile().AddCurrency(gainedCurrency);
            gameManager.Save();
        }

        // Set currency amounts
        winnerPolaroid.Render(winner.driverInstance);
        victorySign.SetActive(hasVictory);
        defeatSign.SetActive(!hasVictory);
        gainedInfamy.text = "+" + gainedCurrency.infamy;
        // For example, 125.4 seconds gives 2 minutes and 5 seconds, shown as "Lap time: 00:02:05".
        lapTimeDuration.text = "Lap time: 00:" + pad((int)(seconds / 60)) + ":" + pad((int)(seconds % 60));

        if (rewards != null)
        {
            gainedRaceRewardsCash.text = "+" + rewards.cash;
        }
        collectedRewardsCash.text = "+" + collectedRewards.cash;

        // Hack to show gained items.
        itemContainer.RemoveChildren();
        // The container was emptied just above, so repeated calls do not stack old views; each
        // gained item gets its own copy of the template.
        foreach (ItemInstance item in gainedCurrency.items)
        {
            EquipmentRenderer itemView = Instantiate(itemTemplate, itemContainer.transform);
            itemView.RenderItem(item);
        }

        // Initialize display.
        blurBackground.SetActive(true);
        if (animator)
        {
            animator.enabled = true;
        }
    }

    /// <summary>
    /// Left-pads single digits with a zero, so 7 becomes "07" and 12 stays "12".
    /// </summary>
    string pad(int value)
    {
        return value < 10 ? "0" + value : value.ToString();
    }
}
