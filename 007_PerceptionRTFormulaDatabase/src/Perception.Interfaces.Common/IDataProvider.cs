using System.Collections.Generic;

namespace Perception.Interfaces.Common
{
	/// <summary>
	/// Gives an editor the names it can complete and their descriptions.
	/// </summary>
	public interface IDataProvider
	{
		List<string> GetValuesStartingWith(string strQuery);
		List<string> GetValuesStartingWith(string strQuery, PrefixInfo Info);
		bool IsValueExact(string strName);
		bool IsValueExact(string strName, PrefixInfo Info);
		List<PrefixInfo> GetPrefixes();
		string GetDescription(string strName, PrefixInfo Info);
	}
}
