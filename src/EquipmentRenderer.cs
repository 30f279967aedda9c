/*
 * Draws a character's or vehicle's equipped items, or a single item, into fixed slot views by
 * looking up one sprite per slot and showing only the slots that got one. Render walks every
 * equipment slot of a CharacterOrVehicleInstance. RenderItem shows one ItemInstance only in the
 * view matching its type. RenderDummy and RenderDummyCar clear both and switch on placeholder
 * images instead. SetDummies runs first in Render and RenderItem and clears both stored instances,
 * so after any render call only that call's instance is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipmentRenderer : MonoBehaviour
{
    [SerializeField] protected internal GameDataProvider gameDataProvider = default(GameDataProvider);

    [SerializeField] protected Image dummyHead = default(Image);
    [SerializeField] protected Image dummyBody = default(Image);
    [SerializeField] protected Image dummyFrame = default(Image);
    [SerializeField] protected Image dummyTireBack = default(Image);
    [SerializeField] protected Image dummyTireFront = default(Image);

    [Header("Label")]
    [SerializeField] protected Text textLabel = default(Text);

    [Header("Swag views")]
    [SerializeField] protected GameObject hatView = default(GameObject);
    [SerializeField] protected GameObject bodyView = default(GameObject);
    [SerializeField] protected GameObject headView = default(GameObject);
    [SerializeField] protected GameObject torsoView = default(GameObject);
    [SerializeField] protected GameObject handsView = default(GameObject);
    [SerializeField] protected GameObject legsView = default(GameObject);
    [SerializeField] protected GameObject feetView = default(GameObject);

    [Header("Swag containers")]
    [SerializeField] protected GameObject headContainer = default(GameObject);
    [SerializeField] protected GameObject bodyContainer = default(GameObject);
    [SerializeField] protected GameObject hatContainer = default(GameObject);
    [SerializeField] protected GameObject torsoContainer = default(GameObject);
    [SerializeField] protected GameObject handsContainer = default(GameObject);
    [SerializeField] protected GameObject legsContainer = default(GameObject);
    [SerializeField] protected GameObject feetContainer = default(GameObject);

    [Header("Vehicle views")]
    [SerializeField] protected GameObject frameView = default(GameObject);
    [SerializeField] protected GameObject ornamentView = default(GameObject);
    [SerializeField] protected GameObject flairView = default(GameObject);
    [SerializeField] protected GameObject engineView = default(GameObject);
    [SerializeField] protected GameObject wheelBackView = default(GameObject);
    [SerializeField] protected GameObject wheelFrontView = default(GameObject);

    [Header("Vehicle containers")]
    [SerializeField] protected GameObject frameContainer = default(GameObject);
    [SerializeField] protected GameObject ornamentContainer = default(GameObject);
    [SerializeField] protected GameObject flairContainer = default(GameObject);
    [SerializeField] protected GameObject engineContainer = default(GameObject);
    [SerializeField] protected GameObject wheelBackContainer = default(GameObject);
    [SerializeField] protected GameObject wheelFrontContainer = default(GameObject);
    /// <summary>
    /// Holds the instance from the latest Render call; RenderItem and the dummy calls reset it to
    /// null.
    /// </summary>
    public CharacterOrVehicleInstance driverOrCarInstance = null;
    /// <summary>
    /// Likewise holds only the item from the latest RenderItem call.
    /// </summary>
    public ItemInstance itemInstance = null;

    /// <summary>
    /// Replaces the whole color of each Image on this object and its active children with white at
    /// the given alpha, so any tint is lost; SetAlpha(0.5f) gives every image (1, 1, 1, 0.5).
    /// </summary>
    public void SetAlpha(float alpha)
    {
        Color alphaColor = new Color(1f, 1f, 1f, alpha);
        Image[] childrenImages = GetComponentsInChildren<Image>();
        foreach (Image image in childrenImages)
        {
            image.color = alphaColor;
        }
    }

    /// <summary>
    /// A null instance leaves the current label text as it was instead of clearing it.
    /// </summary>
    public void SetLabel(CharacterOrVehicleInstance value)
    {
        if (value != null)
        {
            SetLabel(value.getName());
        }
    }

    public void SetLabel(ItemInstance value)
    {
        if (value != null)
        {
            SetLabel(value.getName());
        }
    }

    public void SetLabel(string value)
    {
        if (textLabel != null)
        {
            textLabel.text = value;
        }
    }

    /// <summary>
    /// Clears every slot, then enables only the driver placeholders (head and body).
    /// </summary>
    public void RenderDummy()
    {
        Render(null);
        RenderItem(null);
        SetDummies(true, false);
    }

    /// <summary>
    /// Clears every slot, then enables only the vehicle placeholders (frame and both tires).
    /// </summary>
    public void RenderDummyCar()
    {
        Render(null);
        RenderItem(null);
        SetDummies(false, true);
    }

    /// <summary>
    /// Both character and vehicle slots are processed for any instance; a slot the instance doesn't
    /// fill, or a null instance, hides that slot's view and container.
    /// </summary>
    public void Render(CharacterOrVehicleInstance data)
    {
        SetDummies(false, false);
        driverOrCarInstance = data;
        RenderItemInSlot(headView, headContainer, data, EquipmentSlot.HEAD);
        RenderItemInSlot(bodyView, bodyContainer, data, EquipmentSlot.BODY);
        RenderItemInSlot(hatView, hatContainer, data, EquipmentSlot.HAT);
        RenderItemInSlot(torsoView, torsoContainer, data, EquipmentSlot.TORSO);
        RenderItemInSlot(handsView, handsContainer, data, EquipmentSlot.HANDS);
        RenderItemInSlot(legsView, legsContainer, data, EquipmentSlot.LEGS);
        RenderItemInSlot(feetView, feetContainer, data, EquipmentSlot.FEET);
        RenderItemInSlot(frameView, frameContainer, data, EquipmentSlot.FRAME);
        RenderItemInSlot(engineView, engineContainer, data, EquipmentSlot.ENGINE);
        RenderItemInSlot(ornamentView, ornamentContainer, data, EquipmentSlot.ORNAMENT);
        RenderItemInSlot(flairView, flairContainer, data, EquipmentSlot.FLAIR);
        RenderItemInSlot(wheelBackView, wheelBackContainer, data, EquipmentSlot.TIRE_BACK);
        RenderItemInSlot(wheelFrontView, wheelFrontContainer, data, EquipmentSlot.TIRE_FRONT);

        SetLabel(data);
    }


    /// <summary>
    /// Finds the item in slot and builds its sprite key: for a CharacterInstance it uses the gender
    /// plus the variation, otherwise the variation alone. It then fetches the sprite from
    /// gameDataProvider. A null data, an empty slot or a lookup with no sprite all hide the view
    /// and container. With no view assigned nothing happens, and the container keeps its state.
    /// </summary>
    private void RenderItemInSlot(GameObject source, GameObject container, CharacterOrVehicleInstance data, EquipmentSlot slot)
    {
        if (source == null) return;

        Image sourceImage = source.GetComponent<Image>();
        SpriteRenderer sourceSprite = source.GetComponent<SpriteRenderer>();
        Sprite menuSprite = null;

        if (data != null)
        {
            ItemInstance item = data.GetItemFromSlot(slot);
            if (item != null)
            {

                string sourceKey = null;
                if (data is CharacterInstance)
                {
                    sourceKey = item.core.GetKeyName((data as CharacterInstance).gender, item.variation);
                }
                else
                {
                    sourceKey = item.core.GetKeyName(item.variation);

                }
                menuSprite = gameDataProvider.GetSprite(sourceKey);
            }
        }

        // A view may carry an Image, a SpriteRenderer or both; each one present gets the sprite
        // and is disabled, with its object deactivated, when there is none.
        if (sourceImage)
        {
            sourceImage.sprite = menuSprite;
            sourceImage.enabled = menuSprite != null;
            sourceImage.gameObject.SetActive(menuSprite != null);
        }
        if (sourceSprite)
        {
            sourceSprite.sprite = menuSprite;
            sourceSprite.enabled = menuSprite != null;
            sourceSprite.gameObject.SetActive(menuSprite != null);
        }
        if (container)
        {
            container.SetActive(menuSprite != null);
        }
    }

    /// <summary>
    /// Shows the item only in the view whose ItemType equals the item's core slot; every other view
    /// it touches is hidden.
    /// </summary>
    public void RenderItem(ItemInstance data)
    {
        SetDummies(false, false);
        itemInstance = data;

        RenderIfHasSlot(headView, headContainer, data, ItemType.HEAD);
        RenderIfHasSlot(bodyView, bodyContainer, data, ItemType.BODY);
        RenderIfHasSlot(torsoView, torsoContainer, data, ItemType.TORSO);
        RenderIfHasSlot(handsView, handsContainer, data, ItemType.HANDS);
        RenderIfHasSlot(legsView, legsContainer, data, ItemType.LEGS);
        RenderIfHasSlot(feetView, feetContainer, data, ItemType.FEET);
        RenderIfHasSlot(hatView, hatContainer, data, ItemType.HAT);
        RenderIfHasSlot(frameView, frameContainer, data, ItemType.FRAME);
        RenderIfHasSlot(ornamentView, ornamentContainer, data, ItemType.ORNAMENT);
        RenderIfHasSlot(flairView, flairContainer, data, ItemType.FLAIR);
        RenderIfHasSlot(engineView, engineContainer, data, ItemType.ENGINE);

        // Tire items have one ItemType but two views; the back wheel is used, and the front one
        // only when no back container is assigned. The other wheel view is not touched by this
        // call.
        GameObject tireContainer = wheelBackContainer;
        GameObject tireView = wheelBackView;
        if (tireContainer == null)
        {
            tireContainer = wheelFrontContainer;
            tireView = wheelFrontView;
        }
        RenderIfHasSlot(tireView, tireContainer, data, ItemType.TIRE);
        SetLabel(data);
    }

    /// <summary>
    /// Always builds the key from the variation alone, with no gender, and fetches a sprite only
    /// when the item's slot equals slot. Unlike RenderItemInSlot, it deactivates source even when
    /// it has neither an Image nor a SpriteRenderer.
    /// </summary>
    private void RenderIfHasSlot(GameObject source, GameObject container, ItemInstance data, ItemType slot)
    {
        if (source == null) return;

        string sourceKey = null;
        Sprite menuSprite = null;

        if (data != null && data.core.slot == slot)
        {
            sourceKey = data.core.GetKeyName(data.variation);
            menuSprite = gameDataProvider.GetSprite(sourceKey);
        }

        Image sourceImage = source.GetComponent<Image>();
        if (sourceImage)
        {
            sourceImage.sprite = menuSprite;
            sourceImage.enabled = menuSprite != null;
        }
        SpriteRenderer sourceSprite = source.GetComponent<SpriteRenderer>();
        if (sourceSprite)
        {
            sourceSprite.sprite = menuSprite;
            sourceSprite.enabled = menuSprite != null;
        }
        if (source)
        {
            source.SetActive(menuSprite != null);
        }
        if (container)
        {
            container.SetActive(menuSprite != null);
        }
    }

    /// <summary>
    /// Each placeholder is optional and skipped when unassigned.
    /// </summary>
    private void SetDummies(bool showDriver, bool showCar)
    {
        driverOrCarInstance = null;
        itemInstance = null;

        if (dummyHead != null) dummyHead.enabled = showDriver;
        if (dummyBody != null) dummyBody.enabled = showDriver;

        if (dummyFrame != null) dummyFrame.enabled = showCar;
        if (dummyTireBack != null) dummyTireBack.enabled = showCar;
        if (dummyTireFront != null) dummyTireFront.enabled = showCar;
    }
}
