/*
 * Provides two value types that each hold exactly three slots in fields rather than an array. The
 * indexer maps 0, 1 and 2 to the fields and throws IndexOutOfRangeException for any other index,
 * and the other members go through it. Being structs, they are copied on assignment and when
 * passed by value, so changes to a copy leave the original untouched.
 */
using System.Collections;
using System.Collections.Generic;

namespace Poly2Tri
{
/// <summary>
/// With the class constraint, == in Contains, IndexOf and Clear(value) compares references, so
/// Contains(null) is true while any slot is empty.
/// </summary>
public struct FixedArray3<T> : IEnumerable<T> where T : class
{
    public T _0;
    public T _1;
    public T _2;
    public T this[int index]
    {
        get
        {
            switch (index)
            {
                case 0: return _0;
                case 1: return _1;
                case 2: return _2;
                default: throw new System.IndexOutOfRangeException();
            }
        }
        set
        {
            switch (index)
            {
                case 0: _0 = value; return;
                case 1: _1 = value; return;
                case 2: _2 = value; return;
                default:
                    throw new System.IndexOutOfRangeException();
            }
        }
    }
    public bool Contains(T value)
    {
        for (int i = 0; i < 3; i++)
        {
            if (this[i] == value)
            {
                return true;
            }
        }
        return false;
    }
    public int IndexOf(T value)
    {
        for (int i = 0; i < 3; i++)
        {
            if (this[i] == value)
            {
                return i;
            }
        }
        return -1;
    }
    public void Clear()
    {
        _2 = _1 = _0 = null;
    }
    /// <summary>
    /// Empties every slot holding value, not only the first.
    /// </summary>
    public void Clear(T value)
    {
        for (int i = 0; i < 3; i++)
        {
            if (this[i] == value)
            {
                this[i] = null;
            }
        }
    }
    /// <summary>
    /// An iterator in a struct works on a copy of it, so enumeration shows all three slots, nulls
    /// included, as they were when it began.
    /// </summary>
    private IEnumerable<T> Enumerate()
    {
        for (int i = 0; i < 3; i++)
        {
            yield return this[i];
        }
    }
    public IEnumerator<T> GetEnumerator()
    { return Enumerate().GetEnumerator(); }

    IEnumerator IEnumerable.GetEnumerator()
    { return GetEnumerator(); }
}
public struct FixedBitArray3 : IEnumerable<bool>
{
    public bool _0;
    public bool _1;
    public bool _2;
    public bool this[int index]
    {
        get
        {
            switch (index)
            {
                case 0: return _0;
                case 1: return _1;
                case 2: return _2;
                default: throw new System.IndexOutOfRangeException();
            }
        }
        set
        {
            switch (index)
            {
                case 0: _0 = value; return;
                case 1: _1 = value; return;
                case 2: _2 = value; return;
                default:
                    throw new System.IndexOutOfRangeException();
            }
        }
    }
    public bool Contains(bool value)
    {
        for (int i = 0; i < 3; i++)
        {
            if (this[i] == value)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// On a new array IndexOf(false) returns 0 and IndexOf(true) returns -1.
    /// </summary>
    public int IndexOf(bool value)
    {
        for (int i = 0; i < 3; i++)
        {
            if (this[i] == value)
            {
                return i;
            }
        }
        return -1;
    }
    public void Clear()
    {
        _2 = _1 = _0 = false;
    }
    /// <summary>
    /// Clear(true) turns every set slot off; Clear(false) leaves the slots as they are.
    /// </summary>
    public void Clear(bool value)
    {
        for (int i = 0; i < 3; i++)
        {
            if (this[i] == value)
            {
                this[i] = false;
            }
        }
    }
    private IEnumerable<bool> Enumerate()
    {
        for (int i = 0; i < 3; i++)
        {
            yield return this[i];
        }
    }
    public IEnumerator<bool> GetEnumerator()
    { return Enumerate().GetEnumerator(); }

    IEnumerator IEnumerable.GetEnumerator()
    { return GetEnumerator(); }
}
}
