namespace Perception.Interfaces.RTFormulas
{
	public delegate void EntryRenamedDelegate(object sender, string newName);

	public delegate void SourceChangedDelegate(object sender);

	/// <summary>
	/// A name of the source list; Source is null while nothing of that name exists.
	/// </summary>
	public interface IRTFSourceEntryManaged
	{
		string Name { get; }

		IRTFSourceManaged Source { get; }

		/// <summary>Raised while Name is still the old name.</summary>
		event EntryRenamedDelegate EntryRenamed;

		event SourceChangedDelegate SourceChanged;
	}
}
