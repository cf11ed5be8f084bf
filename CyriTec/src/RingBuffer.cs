/*
 * Fixed-capacity buffer that overwrites its oldest item once full. _end is the next write slot,
 * _start the oldest item, and _count grows until it reaches capacity. Enumeration walks from
 * oldest to newest, and Reverse walks from newest to oldest.
 */
using System.Collections.Generic;

public class RingBuffer<T> : IEnumerable<T>
{
    private T[] _array;

    private int _size;
    private int _count;
    private int _start;
    private int _end;

    public RingBuffer(int size)
    {
        _size = size;
        _array = new T[size];
    }

    public int Count {
        get { return _count; }
    }

    public int Capacity {
        get { return _size; }
    }
    
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
    public void Add(T item)
    {
        _array[_end] = item;

        _end = (++_end) % _size;

        // Only when already full does the oldest slot get overwritten; size 3 after adds A, B, C,
        // D enumerates B, C, D.
        if (_count >= _size)
        {
            _start = (++_start) % _size;
        }

        if (_count < _size)
        {
            ++_count;
        }
    }

    public IEnumerator<T> GetEnumerator()
    {
        var curr = _start;

        for (int i = 0; i < _count; i++)
        {
            yield return _array[curr];
            curr = ++curr % _size;
        }
    }

    public IEnumerable<T> Reverse()
    {
        // The newest item sits just before _end, wrapping to the last slot when _end is 0.
        var curr = _end - 1 >= 0 ? _end - 1 : _size - 1;

        for (int i = 0; i < _count; i++)
        {
            yield return _array[curr];
            curr = --curr >= 0 ? curr : _size - 1;
        }
    }
}
