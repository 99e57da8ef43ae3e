using Perception.ILO.Engine;

namespace Perception.Interfaces.RTFormulas
{
	/// <summary>
	/// The sources a formula can refer to by name: input channels, other formulas, constants.
	/// </summary>
	public interface IRTFSourcesManaged
	{
		/// <summary>The entry of this name, with no Source until a source of that name appears; null for no name.</summary>
		IRTFSourceEntryManaged this[string name] { get; }

		void MakeValidName(ref string name, RTFSourcesValidateName flags);

		/// <summary>A new node id, unique on the mainframe.</summary>
		int GenerateID();
	}
}
