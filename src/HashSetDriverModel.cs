/*
 * Closes SerializableHashSet over CharacterInstance as a concrete serializable type.
 */
using System;
using UnityEngine;

[System.Serializable]
public class HashSetDriverModel : SerializableHashSet<CharacterInstance>
{
	public HashSetDriverModel() : base() { }
}
