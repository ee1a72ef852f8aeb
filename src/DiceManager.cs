/*
 * Keeps up to nine dice values in the order they were added, packed at the front of a fixed array
 * with zeros after them. A 0 always means "no value": it is what the getters return for an empty
 * list or a bad index. Popping shifts later values left so the packing holds. Random rolls and
 * cheat values share one append path.
 */
using UnityEngine;

public class DiceManager
{
    private int[] _values = new int[9];
    private int _count = 0;

    public void Clear()
    {
        for (int i = 0; i < _values.Length; i++)
            _values[i] = 0;
        _count = 0;
    }

    public void AddToList()
    {
        // The upper bound is exclusive, so this rolls 1 to 6.
        AddToCheatList(Random.Range(1, 7));
    }

    public void AddToCheatList(int value)
    {
        // A tenth value and any after it are silently dropped.
        if (_count < _values.Length)
            _values[_count++] = value;
    }

    public int[] GetValues()
    {
        // Returns the backing array itself, trailing zeros included, not a copy.
        return _values;
    }

    public int GetLastValue()
    {
        return _count > 0 ? _values[_count - 1] : 0;
    }

    public bool HasAllSixes()
    {
        // True when the last three values added are all 6.
        return _count >= 3 && _values[_count - 1] == 6 && _values[_count - 2] == 6 && _values[_count - 3] == 6;
    }

    public int PopValueFromIndex(int index)
    {
        if (index < 0 || index >= _count)
            return 0;
        int value = _values[index];
        // E.g. values [3, 6, 2] and index 0: returns 3 and leaves [6, 2, 0] with a count of 2.
        for (int i = index; i < _count - 1; i++)
            _values[i] = _values[i + 1];
        _values[--_count] = 0;
        return value;
    }

    public int PeekValueFromIndex(int index)
    {
        return index >= 0 && index < _count ? _values[index] : 0;
    }

    public int ValuesCount()
    {
        return _count;
    }
}
