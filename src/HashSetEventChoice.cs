/*
 * A closed, serializable set type of EventChoice, used for EventEntry.choices.
 */
using System;

[Serializable]
public class HashSetEventChoice : SerializableHashSet<EventChoice> { }
