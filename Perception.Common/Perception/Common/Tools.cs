using System.Runtime.Serialization;

namespace Perception.Common
{
	/// <summary>
	/// Small helpers shared by the program's parts.
	/// </summary>
	public static class Tools
	{
		/// <summary>
		/// The value stored under this name, or defaultValue when the stream (an older version) has none.
		/// </summary>
		public static T GetValue<T>(SerializationInfo info, string name, T defaultValue)
		{
			foreach (SerializationEntry entry in info)
			{
				if (entry.Name == name)
				{
					return (T)info.GetValue(name, typeof(T));
				}
			}
			return defaultValue;
		}
	}
}
