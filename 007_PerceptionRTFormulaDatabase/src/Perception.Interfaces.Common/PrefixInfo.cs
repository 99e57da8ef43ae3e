namespace Perception.Interfaces.Common
{
	/// <summary>
	/// A character after which an editor completes names of one kind (Info tells the provider which).
	/// </summary>
	public class PrefixInfo
	{
		public PrefixInfo(char prefix, char terminator, object info)
		{
			Prefix = prefix;
			Terminator = terminator;
			Info = info;
		}

		public char Prefix { get; private set; }

		public char Terminator { get; private set; }

		public object Info { get; private set; }
	}
}
