using System;
using UnityEngine;

// A DateTime that JsonUtility can save, kept as ticks. Ordering follows the time, so saves sort
// oldest first.
[Serializable]
public class SerializableDateTime : IComparable<SerializableDateTime>
{
    [SerializeField] private long ticks;

    private SerializableDateTime()
    {
    }

    public SerializableDateTime(DateTime dateTime)
    {
        ticks = dateTime.Ticks;
    }

    public int CompareTo(SerializableDateTime other)
    {
        return ticks.CompareTo(other.ticks);
    }

    public string ToString(string format)
    {
        return new DateTime(ticks).ToString(format);
    }
}
