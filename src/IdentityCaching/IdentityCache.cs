/*
 * Keeps thread-safe lookup tables that map texts to integer ids, keys and ids to cached texts, and
 * report entries and native handles to sets of 64-bit ids. A report entry and a handle are linked
 * when they share at least one id, and FindKeyByHandle resolves that link once and remembers it
 * per handle. Most tables are guarded by one ReaderWriterLockSlim: the add methods take the write
 * lock, lookups take a read or upgradeable read lock, and ClearAll empties every table.
 * generatedIds is a ConcurrentDictionary and is used outside the lock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

namespace IdentityCaching
{
        internal class IdentityCache : IHandIdentityService
        {
                /// <summary>
                /// Text-to-id table for texts that are not nonzero hexadecimal numbers; it holds
                /// each text's first generated id, so one text keeps one id until ClearAll.
                /// </summary>
                private ConcurrentDictionary<string, int> generatedIds;
                /// <summary>
                /// Ids recorded for each report entry, keyed by the entry's own equality, so an
                /// equal but distinct entry object finds the same set.
                /// </summary>
                private Dictionary<EntryModels.ReportEntry, HashSet<ulong>> idsByEntry;
                /// <summary>
                /// Ids recorded for each native handle through AddHandleId; this is the other side
                /// that FindKeyByHandle matches against idsByEntry.
                /// </summary>
                private Dictionary<IntPtr, HashSet<ulong>> idsByHandle;
                /// <summary>
                /// Memo of handle-to-entry results found by FindKeyByHandle; it is only emptied by
                /// ClearAll, so a handle keeps its first match even if ids added later would match
                /// another entry.
                /// </summary>
                private Dictionary<IntPtr, EntryModels.ReportEntry> entriesByHandle;
                /// <summary>
                /// Guards every table except generatedIds.
                /// </summary>
                private ReaderWriterLockSlim cacheLock;
                /// <summary>
                /// Texts per key, then per id, filled lazily by GetText.
                /// </summary>
                private readonly Dictionary<string, Dictionary<int, string>> textCache;

                [MethodImpl(MethodImplOptions.NoInlining)]
                public IdentityCache()
                {
                        cacheLock = new ReaderWriterLockSlim();
                        generatedIds = new ConcurrentDictionary<string, int>();
                        textCache = new Dictionary<string, Dictionary<int, string>>();
                        idsByEntry = new Dictionary<EntryModels.ReportEntry, HashSet<ulong>>();
                        idsByHandle = new Dictionary<IntPtr, HashSet<ulong>>();
                        entriesByHandle = new Dictionary<IntPtr, EntryModels.ReportEntry>();
                }

                /// <summary>
                /// Returns an id for a text. Text that parses as a nonzero hex number (after the
                /// string-table fragment is removed) maps to that number; other text gets a random
                /// id, remembered per text.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                public virtual int GetNumericId(string value)
                {
                        long parsed;
                        // Zero, or text that does not parse as hex, falls through to the
                        // generated-id path below.
                        if (
                                long.TryParse(
                                        value.Replace(
                                                Resources.StringTable.GetString(
                                                        2790),
                                                string.Empty
                                        ),
                                        NumberStyles.HexNumber,
                                        CultureInfo.InvariantCulture,
                                        out parsed
                                ) &&
                                parsed != 0
                        )
                        {
                                // Example: "1A" parses to 26, which is below int.MaxValue, so 26
                                // is returned unchanged.
                                if (parsed < int.MaxValue)
                                {
                                        return (int)Math.Abs((int)parsed & uint.MaxValue);
                                }

                                // Larger values keep only their low 28 bits: 0x123456789 is
                                // truncated to 0x23456789 and masked to 0x03456789.
                                return Math.Abs((int)parsed & 0x0fffffff);
                        }

                        if (generatedIds.ContainsKey(value))
                        {
                                return generatedIds[value];
                        }

                        // Seeded per call, so texts that get ids in quick succession get
                        // different ones.
                        var random = new Random(Guid.NewGuid().GetHashCode());
                        // The upper bound of Next is exclusive, so generated ids lie between
                        // 800000000 and 899999998.
                        int generatedId = random.Next(800000000, 899999999);
                        // If another call stored an id for the text meanwhile, that id is kept and
                        // returned.
                        return generatedIds.GetOrAdd(
                                value,
                                generatedId
                        );
                }

                /// <summary>
                /// Returns the cached text for a key and id, or asks the host environment for a
                /// default name for the id, stores it and returns it. Callers hold the upgradeable
                /// lock throughout, so the check and the add below cannot interleave with another
                /// GetText.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                public virtual string GetText(string key, int id)
                {
                        cacheLock.EnterUpgradeableReadLock();
                        try
                        {
                                // First request for a key creates its inner table holding just
                                // this id's text.
                                if (!textCache.ContainsKey(key))
                                {
                                        cacheLock.EnterWriteLock();
                                        try
                                        {
                                                var text = NortaZa.HostEnvironment.GetDefaultPlayerName(id);
                                                var texts = new Dictionary<int, string>();
                                                texts.Add(
                                                        id,
                                                        text
                                                );
                                                textCache.Add(
                                                        key,
                                                        texts
                                                );
                                                return text;
                                        }
                                        finally
                                        {
                                                cacheLock.ExitWriteLock();
                                        }
                                }

                                // The key exists; a known id is answered from the cache without
                                // taking the write lock.
                                var cachedTexts = textCache[key];
                                if (cachedTexts.ContainsKey(id))
                                {
                                        return cachedTexts[id];
                                }

                                // The write lock is needed even though only the inner dictionary
                                // changes, because readers of textCache may be inspecting it.
                                cacheLock.EnterWriteLock();

                                try
                                {
                                        var text = NortaZa.HostEnvironment.GetDefaultPlayerName(id);
                                        cachedTexts.Add(
                                                id,
                                                text
                                        );


                                        return text;
                                }
                                finally
                                {
                                        cacheLock.ExitWriteLock();
                                }
                        }
                        finally
                        {
                                cacheLock.ExitUpgradeableReadLock();
                        }
                }

                /// <summary>
                /// Records that an entry carries an id. A new entry becomes a key with an empty
                /// set; the id is then added, so repeated calls with the same pair change nothing.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                public virtual void AddId(EntryModels.ReportEntry entry, ulong id)
                {
                        cacheLock.EnterWriteLock();

                        try
                        {
                                HashSet<ulong> ids;
                                if (!idsByEntry.ContainsKey(entry))
                                {
                                        ids = new HashSet<ulong>();
                                        idsByEntry.Add(
                                                entry,
                                                ids
                                        );
                                }
                                else
                                {
                                        ids = idsByEntry[entry];
                                        // When an equal entry is already stored and the incoming
                                        // one has a description, the title of the stored key
                                        // object is replaced with the incoming title; the
                                        // dictionary keeps the original object as its key.
                                        if (entry.HasEntryDescription())
                                        {
                                                var existing =
                                                        idsByEntry.Keys.FirstOrDefault(
                                                                x => x.Equals(entry));
                                                if (existing != null)
                                                {
                                                        existing.SetEntryTitle(entry.GetEntryTitle());
                                                }
                                        }
                                }

                                if (!ids.Contains(id))
                                {
                                        ids.Add(id);
                                }
                        }
                        finally
                        {
                                cacheLock.ExitWriteLock();
                        }
                }

                /// <summary>
                /// Records that a handle carries an id, with the same create-or-reuse pattern as
                /// AddId; duplicate pairs leave the set unchanged.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                public virtual void AddHandleId(IntPtr handle, ulong id)
                {
                        cacheLock.EnterWriteLock();
                        try
                        {
                                HashSet<ulong> ids;
                                if (!idsByHandle.ContainsKey(handle))
                                {
                                        ids = new HashSet<ulong>();
                                        idsByHandle.Add(
                                                handle,
                                                ids
                                        );
                                }
                                else
                                {
                                        ids = idsByHandle[handle];
                                }

                                if (!ids.Contains(id))
                                {
                                        ids.Add(id);
                                }
                        }
                        finally
                        {
                                cacheLock.ExitWriteLock();
                        }
                }

                /// <summary>
                /// Finds the report entry linked to a handle: a remembered result is returned
                /// first, an unknown handle gives null, otherwise the first entry sharing any of
                /// the handle's ids is returned and remembered.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                public virtual EntryModels.ReportEntry FindKeyByHandle(IntPtr handle)
                {
                        // Upgradeable, so only one thread at a time can add to entriesByHandle
                        // below.
                        cacheLock.EnterUpgradeableReadLock();
                        try
                        {
                                if (entriesByHandle.ContainsKey(handle))
                                {
                                        return entriesByHandle[handle];
                                }

                                if (!idsByHandle.ContainsKey(handle))
                                {
                                        return null;
                                }

                                // Set and dictionary iteration order is not defined, so if several
                                // entries share ids with the handle, which one is returned is not
                                // fixed.
                                foreach (var id in idsByHandle[handle])
                                {
                                        foreach (var entry in idsByEntry.Keys)
                                        {
                                                if (!idsByEntry[entry].Contains(id))
                                                {
                                                        continue;
                                                }

                                                // A handle with no matching entry is not remembered,
                                                // so a later call retries the search after more ids
                                                // have been added.
                                                if (!entriesByHandle.ContainsKey(handle))
                                                {
                                                        entriesByHandle.Add(
                                                                handle,
                                                                entry
                                                        );
                                                }

                                                return entry;
                                        }
                                }
                        }
                        finally
                        {
                                cacheLock.ExitUpgradeableReadLock();
                        }

                        return null;
                }

                /// <summary>
                /// Returns the stored key equal to the given entry, or null, by a linear scan; the
                /// stored object can carry a title updated by AddId that the argument lacks.
                /// </summary>
                [MethodImpl(MethodImplOptions.NoInlining)]
                public virtual EntryModels.ReportEntry FindKey(EntryModels.ReportEntry entry)
                {
                        cacheLock.EnterReadLock();
                        try
                        {
                                return idsByEntry.Keys.FirstOrDefault(
                                        x =>
                                                x.Equals(entry)
                                );
                        }
                        finally
                        {
                                cacheLock.ExitReadLock();
                        }
                }

                [MethodImpl(MethodImplOptions.NoInlining)]
                public virtual void ClearAll()
                {
                        // The concurrent id table is cleared before the lock is taken; the other
                        // four tables are emptied together under the write lock.
                        generatedIds.Clear();
                        cacheLock.EnterWriteLock();
                        try
                        {
                                textCache.Clear();
                                idsByEntry.Clear();
                                entriesByHandle.Clear();
                                idsByHandle.Clear();
                        }
                        finally
                        {
                                cacheLock.ExitWriteLock();
                        }
                }
        }
}
