/*
 * Holds one process-wide map from string keys to list objects of any type. SetList adds a new key
 * or replaces the value under an existing one.
 */
using System.Collections.Generic;

namespace Atom.Mvp.Wpf.Controls;

public static class DictionarySelection
{
    static DictionarySelection()
    {
        Selections = new Dictionary<string, object>();
    }

    public static Dictionary<string, object> Selections
    {
        get;
        set;
    }

    public static void SetList(string key, object list)
    {
        // Add would throw for a key already present, so a repeated key instead keeps only the
        // latest list.
        if (!Selections.ContainsKey(key))
        {
            Selections.Add(key, list);
        }
        else
        {
            Selections[key] = list;
        }
    }
}
