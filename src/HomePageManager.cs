/*
 * Fills the home page labels from the current player profile on each UpdateHomePage call: cash,
 * infamy, kits, driver and vehicle counts, and the weekly event from the calendar. Every label
 * field must be assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomePageManager : MonoBehaviour
{
    [Header("Managers")]
    [SerializeField] protected MapManager mapManager = default(MapManager);
    [SerializeField] protected FolderPopupManager folderPopupManager = default(FolderPopupManager);

    [Header("Information")]
    [SerializeField] protected Text cashLabel = default(Text);
    [SerializeField] protected Text infamyLabel = default(Text);
    [SerializeField] protected Text medicalKitsValue = default(Text);
    [SerializeField] protected Text repairKitsValue = default(Text);

    [Header("Information")]
    [SerializeField] protected Text storageDrivers = default(Text);
    [SerializeField] protected Text storageCars = default(Text);

    [Header("Weekly details")]
    [SerializeField] protected Text weeklyEventLabel = default(Text);
    [SerializeField] protected Text weeklyEventDescription = default(Text);

    private PlayerProfileModel playerProfile { get { return mapManager.playerProfile; } }

    public void UpdateHomePage()
    {
        cashLabel.text = playerProfile.cash.ToString();
        infamyLabel.text = playerProfile.infamy.ToString();
        // Shown as owned over capacity, e.g. 3 medkits with storage 10 reads "3 / 10".
        medicalKitsValue.text = playerProfile.ownedMedkits + " / " + playerProfile.storageMedkits;
        repairKitsValue.text = playerProfile.ownedRepairKits + " / " + playerProfile.storageRepairKits;

        // The capacity 20 is fixed text, not read from the profile, so 21 drivers would read "21 /
        // 20".
        storageDrivers.text = playerProfile.characters.Count + " / " + "20";
        storageCars.text = playerProfile.vehicles.Count + " / " + "20";

        weeklyEventLabel.text = playerProfile.calendarModel.GetWeeklyEventName();
        weeklyEventDescription.text = playerProfile.calendarModel.GetWeeklyEventDescription();
    }
}
