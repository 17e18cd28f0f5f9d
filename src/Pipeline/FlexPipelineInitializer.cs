/*
 * Serves stored key/content pairs in insertion order, while letting a caller take a later entry by
 * key out of turn. Add fills the list. Next consumes either the entry at the cursor or the first
 * unconsumed later match, and records that match so the cursor steps over it later. Refresh
 * rewinds both the cursor and that record for another pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lycoris.Pipeline;

internal class FlexPipelineInitializer : PipelineInitializer
{
    /// <summary>
    /// Cursor into entries; IncrementIndex moves it past any index held in skipIndex.
    /// </summary>
    private int entryIndex;
    /// <summary>
    /// Positions after the cursor that were already returned out of turn.
    /// </summary>
    private readonly HashSet<int> skipIndex = new();

    private readonly List<FlexEntry> entries = new();

    private record FlexEntry(string Key, PipelineContent Content);

    public override object Next(string key)
    {
        var entry = entries[entryIndex];
        // A null key takes whatever entry is at the cursor.
        if (key == null || entry.Key == key)
        {
            IncrementIndex();
            return entry.Content.GetValue()!;
        }

        // Example: with keys [a, b, c], Next("c") returns c and records 2 while the cursor stays
        // at 0; Next("a") then moves the cursor to 1, and Next("b") moves it to 3, stepping over
        // 2.
        for (var i = entryIndex + 1; i < entries.Count; i++)
        {
            // loop if it needs skipping (e.g. it was searched for already)
            if (skipIndex.Contains(i)) continue;

            var next = entries[i];
            // find the next matching key in the queue
            if (next.Key != key) continue;
            skipIndex.Add(i);
            return next.Content.GetValue()!;
        }

        // No unconsumed match lies after the cursor.
        throw new ArgumentOutOfRangeException(key);
    }

    public override T Next<T>(string key)
    {
        var entry = entries[entryIndex];
        if (key == null || entry.Key == key)
        {
            IncrementIndex();
            // return the correct type of object from pipeline
            return entry.Content.GetValue<T>()!;
        }

        for (var i = entryIndex + 1; i < entries.Count; i++)
        {
            // loop if it needs skipping (e.g. it was searched for already)
            if (skipIndex.Contains(i)) continue;

            var next = entries[i];
            // find the next matching key in the queue
            if (next.Key != key) continue;
            skipIndex.Add(i);
            return next.Content.GetValue<T>()!;
        }

        throw new ArgumentOutOfRangeException(key);
    }

    public override bool NextKey(out string? key)
    {
        key = null;
        if (entryIndex >= entries.Count)
        {
            return false;
        }

        key = entries[entryIndex].Key;
        return true;
    }

    public override bool HasMore(string key)
    {
        if (entryIndex >= entries.Count) return false;
        if (key == null) return true;
        return entries.Slice(entryIndex, entries.Count - entryIndex)
            .Any(e => e.Key == key);
    }

    internal void Add(string key, PipelineContent content)
    {
        entries.Add(new FlexEntry(key, content));
    }

    public override void Skip()
    {
        ++entryIndex;
    }

    internal override void Refresh()
    {
        // Clearing skipIndex as well lets every entry be read again.
        entryIndex = 0;
        skipIndex.Clear();
    }

    private int IncrementIndex()
    {
        do
        {
            ++entryIndex;
        } while (skipIndex.Contains(entryIndex));

        return entryIndex;
    }
}
