using UnityEngine;
using UnityEngine.UI;

public class MapEliteCharacter : AbstractTooltipComponent
{
	public CharacterInstance characterInstance;

	[SerializeField]
	protected EquipmentRenderer driverRenderer;

	/// <summary>
	/// A null instance draws a placeholder driver, and the tooltip then shows the vacancy.
	/// </summary>
	public void Render(CharacterInstance characterInstance)
	{
		this.characterInstance = characterInstance;
		if (characterInstance != null)
		{
			driverRenderer.Render(characterInstance);
		}
		else
		{
			driverRenderer.RenderDummy();
		}
	}

	protected override object GetTooltipData()
	{
		return (object)characterInstance ?? this;
	}
}
