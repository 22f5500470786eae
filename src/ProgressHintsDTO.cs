/*
 * Serializable save data holding a string-to-int dictionary named AskedHints.
 */
using System;

[Serializable]
public class ProgressHintsDTO
{
    public SerializableDictionary<string, int> AskedHints;
}
