/*
 * Drivers manager page: lists the player's characters in a grid, either all of them or only HOBO
 * units. It also shows the elite slots, filled or marked "Vacant". Clicking an elite toggle
 * records its index; the next driver click moves that driver into the slot. With no slot chosen, a
 * click opens the driver's profile instead. Each change clears the selection and rebuilds the
 * grid.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DriversManagerPage : MonoBehaviour
{
    [SerializeField] protected GameDataProvider gameDataProvider;
    [SerializeField] protected MapManager mapManager;
    [SerializeField] protected FolderPopupManager folderPopupManager;

    [SerializeField] protected GridLayoutGroup driversContainer;
    [SerializeField] protected EquipmentRenderer driverViewRenderer;

    [SerializeField] protected EliteMapManager eliteMapManager;
    [SerializeField] protected List<Toggle> elites;

    private PlayerProfileModel playerProfile { get { return mapManager.playerProfile; } }

    [Header("Filter buttons")]
    [SerializeField] protected Toggle allFilter;
    [SerializeField] protected Toggle hoboFilter;

    /// <summary>
    /// -1 means no elite slot is chosen, so a driver click opens the profile instead of assigning.
    /// </summary>
    public int selectedEliteIndx = -1;
    protected bool useFilter = false;
    protected UnitType filterType;

    public void Awake()
    {
        // Acts only when a toggle turns on, so the toggle being switched off does not trigger a
        // second rebuild.
        allFilter.onValueChanged.AddListener((bool isOn) =>
        {
            if (isOn)
            {
                useFilter = false;
                ClearSelections();
                UpdateDrivers();
            }
        });
        hoboFilter.onValueChanged.AddListener((bool isOn) =>
        {
            if (isOn)
            {
                useFilter = true;
                filterType = UnitType.HOBO;
                ClearSelections();
                UpdateDrivers();
            }
        });
    }

    public void UpdateDrivers()
    {
        List<CharacterInstance> characters = playerProfile.characters.GetValues();
        List<CharacterInstance> finalCharacters = new List<CharacterInstance>();
        if (useFilter)
        {
            finalCharacters.AddRange(characters.FindAll(character => character.unitType == filterType));
        }
        else
        {
            finalCharacters.AddRange(characters);
        }
        // Removes old driver views before new ones are created, so the grid never shows stale
        // drivers.
        driversContainer.gameObject.RemoveChildren();
        foreach (CharacterInstance driverData in finalCharacters)
        {
            EquipmentRenderer driverView = Instantiate(driverViewRenderer, driversContainer.transform);
            SetDriverViewRenderer(driverView, driverData);
        }
        RectTransform driversContainerRect = driversContainer.GetComponent<RectTransform>();
        // The container's height fits whole rows: 7 drivers with 3 columns gives ceil(7 / 3) = 3
        // rows of cellSize.y.
        driversContainerRect.sizeDelta = new Vector2(
            driversContainerRect.sizeDelta.x,
            driversContainer.cellSize.y * Mathf.Ceil((float)finalCharacters.Count / (float)driversContainer.constraintCount)
        );
        // Indexes elites with the same index as eliteCharacters, so the toggle list must be at
        // least as long as the slot array.
        for (int i = 0; i < playerProfile.eliteCharacters.Length; i++)
        {
            CharacterInstance eliteCharacter = playerProfile.eliteCharacters[i];
            EquipmentRenderer eliteView = elites[i].GetComponent<EquipmentRenderer>();
            if (eliteCharacter != null)
            {
                eliteView.Render(eliteCharacter);
            }
            else
            {
                eliteView.RenderDummy();
                eliteView.SetLabel("Vacant");
            }
        }
        ClearSelections();
    }

    private void SetDriverViewRenderer(EquipmentRenderer driverView, CharacterInstance driverData)
    {
        driverView.Render(driverData);
        Button button = driverView.GetComponent<Button>();
        // The handler captures driverData and reads selectedEliteIndx when clicked, not when the
        // view is built.
        button.onClick.AddListener(() =>
        {
            if (selectedEliteIndx == -1)
            {
                folderPopupManager.OpenDriverProfile(driverData);
            }
            else
            {
                // First removes the driver from any slot it already holds, so a driver occupies at
                // most one elite slot.
                for (int i = 0; i < playerProfile.eliteCharacters.Length; i++)
                {
                    CharacterInstance eliteCharacter = playerProfile.eliteCharacters[i];
                    if (eliteCharacter == driverData)
                    {
                        playerProfile.eliteCharacters[i] = null;
                    }
                }
                playerProfile.eliteCharacters[selectedEliteIndx] = driverData;
                eliteMapManager.UpdateCharacters();
                UpdateDrivers();
            }
        });
    }

    /// <summary>
    /// Records the chosen elite slot; the next driver click assigns that driver into it.
    /// </summary>
    public void ClickOnEliteButton(int index)
    {
        selectedEliteIndx = index;
    }

    public void ClearSelections()
    {
        // Turns off every toggle in the first elite toggle's group and drops the recorded slot.
        elites[0].group.SetAllTogglesOff();
        selectedEliteIndx = -1;
    }
}
