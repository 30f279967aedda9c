/*
 * Shows the profile's elite characters in a row of child slots and keeps each character's IsElite
 * flag in step with the eliteCharacters array. Awake blanks every slot and makes each one open the
 * character manager. UpdateCharacters clears the flag on all characters, then sets it for each
 * non-null elite entry while rendering slot i.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EliteMapManager : MonoBehaviour
{
    [SerializeField] protected MapManager mapManager;
    [SerializeField] protected FolderPopupManager folderPopupManager;
    [SerializeField] protected GameObject characterViewContainer;

    void Awake()
    {
        List<Transform> children = characterViewContainer.GetChildren();
        for (int i = 0; i < children.Count; i++)
        {
            MapEliteCharacter mapEliteCharacter = children[i].GetComponent<MapEliteCharacter>();
            mapEliteCharacter.Render(null);
            mapEliteCharacter.GetComponent<Button>().onClick.AddListener(() =>
            {
                folderPopupManager.OpenCharacterManager();
            });
        }
    }

    public void UpdateCharacters()
    {
        List<Transform> children = characterViewContainer.GetChildren();
        CharacterInstance[] eliteCharacters = mapManager.playerProfile.eliteCharacters;

        // Clearing every flag first means a character no longer in the elite array loses its flag.
        for (var index = 0; index < mapManager.playerProfile.characters.Count; index++)
        {
            mapManager.playerProfile.characters[index].IsElite = false;
        }

        // Slot i shows eliteCharacters[i], so the container needs at least as many children as the
        // array has entries; a null entry renders an empty slot.
        for (int i = 0; i < eliteCharacters.Length; i++)
        {
            CharacterInstance characterInstance = eliteCharacters[i];
            MapEliteCharacter mapEliteCharacter = children[i].GetComponent<MapEliteCharacter>();

            if (characterInstance != null)
            {
                characterInstance.IsElite = true;
            }
            mapEliteCharacter.Render(characterInstance);

        }
    }
}
