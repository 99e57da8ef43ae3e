// Stand-in for the mainframe's source list of the real-time formula database: the physical input
// channels a run sets up and the formulas' outputs, by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Perception.ILO.Engine
{
	public class RTFSourceEntry
	{
		internal RTFSourceEntry(string name, RTFSourceType type, int recorderIndex, int channelIndex)
		{
			Name = name;
			Type = type;
			RecorderIndex = recorderIndex;
			ChannelIndex = channelIndex;
		}

		public string Name { get; internal set; }
		public RTFSourceType Type { get; internal set; }
		/// <summary>1-based recorder.</summary>
		public int RecorderIndex { get; internal set; }
		/// <summary>Physical input: channel (1-based) in the low word, bit (1-based, 0 for none) in the high word; a formula output: its node.</summary>
		public int ChannelIndex { get; internal set; }
	}

	public delegate void RTFSourceRenamedDelegate(RTFSourceEntry entry, string oldName, string newName);
	public delegate void RTFSourceChangedDelegate(string name);

	public class RTFSources
	{
		private readonly object m_Lock = new object();
		private readonly List<RTFSourceEntry> m_Entries = new List<RTFSourceEntry>();
		private int m_NextID = 1000;

		/// <summary>Raised before an entry's old name stops being valid.</summary>
		public event RTFSourceRenamedDelegate EntryRenamed;
		/// <summary>Raised when an entry of this name appears, disappears or changes.</summary>
		public event RTFSourceChangedDelegate EntryChanged;

		/// <summary>Sets up a physical input channel (what a run's configuration does).</summary>
		public void AddPhysicalChannel(string name, int recorder, int channel, int bit = 0)
		{
			Set(name, RTFSourceType.OutputsSource, recorder, (bit << 16) | (channel & 0xFFFF));
		}

		public RTFSourceEntry this[string name]
		{
			get
			{
				lock (m_Lock)
				{
					return m_Entries.FirstOrDefault(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase));
				}
			}
		}

		public bool EntryExists(string name)
		{
			return this[name] != null;
		}

		public void GetNames(string pattern, RTFSourceType types, out List<string> names)
		{
			Regex regex = new Regex("^" + Regex.Escape(pattern ?? "*").Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
			lock (m_Lock)
			{
				names = m_Entries.Where(e => (e.Type & types) != 0 && regex.IsMatch(e.Name)).Select(e => e.Name).ToList();
			}
		}

		public int GenerateID()
		{
			lock (m_Lock)
			{
				return m_NextID++;
			}
		}

		/// <summary>A name is letters, digits, '_' and '.', not starting with a digit; with TRY_TO_FIX_NAME other characters become '_'.</summary>
		public bool MakeValidName(ref string name, RTFSourcesValidateName flags)
		{
			if (string.IsNullOrEmpty(name))
				return false;
			StringBuilder fixedName = new StringBuilder();
			bool valid = !char.IsDigit(name[0]);
			foreach (char c in name)
			{
				bool ok = char.IsLetterOrDigit(c) || c == '_' || c == '.';
				valid &= ok;
				fixedName.Append(ok ? c : '_');
			}
			if (!valid && flags == RTFSourcesValidateName.TRY_TO_FIX_NAME)
			{
				name = (char.IsDigit(fixedName[0]) ? "_" : "") + fixedName;
				return true;
			}
			return valid;
		}

		internal RTFSourceEntry Set(string name, RTFSourceType type, int recorder, int channelIndex)
		{
			RTFSourceEntry entry;
			lock (m_Lock)
			{
				entry = this[name];
				if (entry != null && entry.Type == type && entry.RecorderIndex == recorder && entry.ChannelIndex == channelIndex)
					return entry;
				if (entry == null)
				{
					entry = new RTFSourceEntry(name, type, recorder, channelIndex);
					m_Entries.Add(entry);
				}
				else
				{
					entry.Type = type;
					entry.RecorderIndex = recorder;
					entry.ChannelIndex = channelIndex;
				}
			}
			EntryChanged?.Invoke(name);
			return entry;
		}

		internal void Rename(RTFSourceEntry entry, string newName)
		{
			string oldName = entry.Name;
			lock (m_Lock)
			{
				entry.Name = newName;
			}
			EntryRenamed?.Invoke(entry, oldName, newName);
			EntryChanged?.Invoke(newName);
		}

		internal void Remove(string name)
		{
			bool removed;
			lock (m_Lock)
			{
				removed = m_Entries.RemoveAll(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase)) > 0;
			}
			if (removed)
				EntryChanged?.Invoke(name);
		}
	}
}
