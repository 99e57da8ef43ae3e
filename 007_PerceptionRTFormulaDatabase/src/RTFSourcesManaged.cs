/*
 * Hands out one entry per source name and keeps each entry tied to the mainframe's source list
 * under that name. The indexer caches entries in a case-insensitive dictionary. Each entry looks
 * the name up in RTFSources on every property read, so it reports the current source, or 0 and -1
 * while none has that name. The constructor subscribes to the list's rename and change events and
 * Dispose unsubscribes, so entries follow the list only between the two.
 */
using System;
using System.Collections.Generic;
using Perception.ILO.Engine;
using Perception.Interfaces.RTFormulas;

namespace Perception.RTFormulaDatabase
{
	/// <summary>
	/// The managed view of a mainframe's source list for one formula sheet: an entry per name asked
	/// for, which follows the mainframe's entry of that name (renames, appears, disappears).
	/// </summary>
	internal class RTFSourcesManaged : IRTFSourcesManaged, IDisposable
	{
		private class SourceEntry : IRTFSourceEntryManaged, IRTFSourceManaged
		{
			private readonly RTFSources m_Sources;

			public SourceEntry(RTFSources sources, string name)
			{
				m_Sources = sources;
				Name = name;
			}

			public string Name { get; set; }

			public IRTFSourceManaged Source
			{
				// The entry stands in as its own source, so this is the entry while the list has a
				// source of that name and null otherwise.
				get { return m_Sources[Name] != null ? this : null; }
			}

			public RTFSourceType Type
			{
				get { return m_Sources[Name]?.Type ?? 0; }
			}

			public int RecorderIndex
			{
				get { return m_Sources[Name]?.RecorderIndex ?? -1; }
			}

			public int ChannelIndex
			{
				get { return m_Sources[Name]?.ChannelIndex ?? -1; }
			}

			public event EntryRenamedDelegate EntryRenamed;
			public event Perception.Interfaces.RTFormulas.SourceChangedDelegate SourceChanged;

			public void FireEntryRenamed(string newName)
			{
				EntryRenamed?.Invoke(this, newName);
			}

			public void FireSourceChanged()
			{
				SourceChanged?.Invoke(this);
			}
		}

		private readonly RTFSources m_Sources;
		/// <summary>
		/// "Speed" and "SPEED" share one entry.
		/// </summary>
		private readonly Dictionary<string, SourceEntry> m_Entries = new Dictionary<string, SourceEntry>(StringComparer.OrdinalIgnoreCase);

		internal RTFSourcesManaged(RTFSources sources)
		{
			m_Sources = sources;
			m_Sources.EntryRenamed += OnEntryRenamed;
			m_Sources.EntryChanged += OnEntryChanged;
		}

		public IRTFSourceEntryManaged this[string name]
		{
			get
			{
				// A null or empty name gives null and caches nothing.
				if (string.IsNullOrEmpty(name))
					return null;
				lock (m_Entries)
				{
					SourceEntry entry;
					if (!m_Entries.TryGetValue(name, out entry))
					{
						// The key is the name as asked, but Name takes the list's spelling when
						// the source exists: asking for "speed" while the list holds "Speed" gives
						// Name "Speed".
						entry = new SourceEntry(m_Sources, m_Sources[name]?.Name ?? name);
						m_Entries.Add(name, entry);
					}
					return entry;
				}
			}
		}

		public void MakeValidName(ref string name, RTFSourcesValidateName flags)
		{
			m_Sources.MakeValidName(ref name, flags);
		}

		public int GenerateID()
		{
			return m_Sources.GenerateID();
		}

		/// <summary>The users of the old name hear of the rename while the entry still has it.</summary>
		private void OnEntryRenamed(RTFSourceEntry entry, string oldName, string newName)
		{
			SourceEntry managed;
			lock (m_Entries)
			{
				if (!m_Entries.TryGetValue(oldName, out managed))
					return;
				m_Entries.Remove(oldName);
			}
			managed.FireEntryRenamed(newName);
			managed.Name = newName;
			lock (m_Entries)
			{
				// The indexer, unlike Add, replaces an entry already cached under the new name
				// instead of throwing.
				m_Entries[newName] = managed;
			}
		}

		private void OnEntryChanged(string name)
		{
			SourceEntry managed;
			lock (m_Entries)
			{
				// Only names asked for through the indexer get their changes forwarded.
				if (!m_Entries.TryGetValue(name, out managed))
					return;
			}
			managed.FireSourceChanged();
		}

		public void Dispose()
		{
			m_Sources.EntryRenamed -= OnEntryRenamed;
			m_Sources.EntryChanged -= OnEntryChanged;
		}
	}
}
