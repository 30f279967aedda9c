/*
 * Closes SerializableDictionary over string keys and Sprite values as a concrete serializable
 * type.
 */
using System;
using UnityEngine;

[System.Serializable]
public class DictionaryStringSprite : SerializableDictionary<string, Sprite>
{
	public DictionaryStringSprite() : base() { }
}
