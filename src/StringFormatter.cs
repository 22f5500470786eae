/*
 * Turns underscore- or space-separated text into title case, so "photo_mode on" becomes "Photo
 * Mode On". Empty words from doubled separators are kept, so spacing is preserved.
 */
using UnityEngine;
using System;

public class StringFormatter
{
    public static string FormatString(string input)
    {
        string[] words = input.Replace('_', ' ').Split(' ');
        for (int i = 0; i < words.Length; i++)
        {
            if (!string.IsNullOrEmpty(words[i]))
            {
                words[i] = char.ToUpper(words[i][0]) + words[i].Substring(1);
            }
        }
        return string.Join(" ", words);
    }
} 
