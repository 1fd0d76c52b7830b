// Stand-in for NGUI's BetterList<T>: a growable list with a public size and an indexer.
using System.Collections.Generic;

public class BetterList<T>
{
    readonly List<T> items = new List<T>();

    public int size { get { return items.Count; } }

    public T this[int i] { get { return items[i]; } }

    public void Add(T item) { items.Add(item); }

    public void Clear() { items.Clear(); }

    internal bool Remove(T item) { return items.Remove(item); }

    internal void RemoveAt(int index) { items.RemoveAt(index); }
}
