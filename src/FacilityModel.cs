/*
 * Holds a facility slot's id, type and upgrade level; demolishing resets both the type and the
 * level.
 */
using System;
using UnityEngine;

[System.Serializable]
public class FacilityModel : ISerializableData
{
	public string uid;

	protected uint _level = 0;
	public uint level
	{
		get
		{
			return _level;
		}
	}

	[SerializeField]
	protected FacilityType _type = FacilityType.DEMOLISHED;
	public FacilityType type
	{
		get
		{
			return _type;
		}
	}

	public bool IsDemolished
	{
		get
		{
			return _type == FacilityType.DEMOLISHED;
		}
	}

	public bool IsAvailableForConstruction
	{
		get
		{
			return _type == FacilityType.AVAILABLE;
		}
	}

	public FacilityModel(string uid, FacilityType type)
	{
		this.uid = uid;
		this._type = type;
	}

	public void Demolish()
	{
		_level = 0;
		_type = FacilityType.DEMOLISHED;
	}

	/// <summary>
	/// The type is not checked here, so a demolished or available slot can still gain levels.
	/// </summary>
	public void Upgrade()
	{
		_level += 1;
	}
}
