/*
 * Keeps the list of player profile slots, loads it from one binary file in the persistent data
 * folder and writes it back. Loading reads the file if present. Otherwise it builds three slots,
 * the first a generated profile and the others null, and saves them at once. SelectProfile loads
 * on first use and sets the slot index that GetCurrentProfile reads, so it must run before any
 * current-profile lookup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.UI;


public class GameManager : MonoBehaviour
{
    [SerializeField] protected LoadingScreenManager loadingScreenManager;

    public GameDataProvider gameDataProvider;

    /// <summary>
    /// One entry per slot, where a null entry is an empty slot. The list stays null until Load
    /// runs.
    /// </summary>
    protected List<PlayerProfileModel> savedProfiles;
    /// <summary>
    /// Starts at -1, so GetCurrentProfile throws an out-of-range error until SelectProfile sets a
    /// real slot.
    /// </summary>
    int profileSlotId = -1;

    void Awake()
    {
    }

    private string GetSaveFilePath()
    {
        return Application.persistentDataPath + "/Saves.save";
    }

    public void Save()
    {
        BinaryFormatter bf = new BinaryFormatter();
        // File.Create truncates any existing save, and the whole list is written, null slots
        // included. Every type reachable from PlayerProfileModel must therefore be serializable
        // for BinaryFormatter.
        FileStream file = File.Create(GetSaveFilePath());
        bf.Serialize(file, savedProfiles);
        file.Close();
    }

    public void Load()
    {
        Debug.Log("Loading from: " + GetSaveFilePath());
        
        // Reads the save file when there is one; only without it are three slots built (one
        // sample profile, two empty) and saved.
        if (File.Exists(GetSaveFilePath()))
        {
            FileStream file = File.OpenRead(GetSaveFilePath());
            savedProfiles = (List<PlayerProfileModel>)new BinaryFormatter().Deserialize(file);
            file.Close();
            return;
        }
        savedProfiles = new List<PlayerProfileModel>();
        savedProfiles.Add(CreateFakeProfile());
        savedProfiles.Add(null);
        savedProfiles.Add(null);

        // Writing at once means the next Load takes the file branch and gets back this same
        // generated profile instead of a new random one.
        Save();
    } 

    PlayerProfileModel CreateFakeProfile()
    {
        var playerProfile = new PlayerProfileModel(0);
        // Kit counts are copied from the storage values. The lists are then filled from the data
        // provider, which must be assigned before this runs: 100 items, 10 characters and 10
        // vehicles, plus shop, event and race counts from the provider's defaults.
        playerProfile.ownedMedkits = playerProfile.storageMedkits;
        playerProfile.ownedRepairKits = playerProfile.storageRepairKits;

        for (int i = 0; i < 100; i++)
        {
            playerProfile.items.Add(gameDataProvider.GetRandomItemInstance());
        }

        for (int i =0; i < 10; i++)
        {
            playerProfile.characters.Add(gameDataProvider.GetRandomCharacter(0.5f));
        }

        for (int i = 0; i < 10; i++)
        {
            playerProfile.vehicles.Add(gameDataProvider.GetRandomVehicle(0.5f));
        }

        for (int i = 0; i < GameDataProvider.DEFAULT_NR_OF_SHOP_DRIVERS; i++)
        {
            playerProfile.shopCharacters.Add(gameDataProvider.GetRandomCharacter(0.5f));
        }

        for (int i = 0; i < GameDataProvider.DEFAULT_NR_OF_SHOP_VEHICLES; i++)
        {
            playerProfile.shopVehicles.Add(gameDataProvider.GetRandomVehicle(0.5f));
        }


        for (int i = 0; i < GameDataProvider.DEFAULT_NR_OF_EVENTS; i++)
        {
            playerProfile.events.Add(gameDataProvider.GetRandomEvent());
        }

        for (int i = 0; i < GameDataProvider.DEFAULT_NR_OF_RACES; i++)
        {
            playerProfile.races.Add(gameDataProvider.GetRandomRace());
        }

        return playerProfile;
    }

    public PlayerProfileModel GetCurrentProfile()
    {
        return savedProfiles[profileSlotId];
    }

    public List<PlayerProfileModel> GetAllProfiles()
    {
        return savedProfiles;
    }

    public PlayerProfileModel SelectProfile(int profileSlotId)
    {
        // Loads lazily, so a caller can select a slot without calling Load first. An index beyond
        // the list throws from GetCurrentProfile, and an empty slot returns null.
        if (savedProfiles == null)
            Load();

        this.profileSlotId = profileSlotId;
        return GetCurrentProfile();
    }
}
