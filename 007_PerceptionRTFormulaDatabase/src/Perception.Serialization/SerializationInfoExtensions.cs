using System;
using System.Runtime.Serialization;

namespace Perception.Serialization
{
	/// <summary>
	/// Reading values that older versions may not have written.
	/// </summary>
	public static class SerializationInfoExtensions
	{
		/// <summary>The value of this name converted to T, or defaultValue if there is none.</summary>
		public static T GetValue<T>(this SerializationInfo info, string name, T defaultValue)
		{
			foreach (SerializationEntry entry in info)
			{
				if (entry.Name == name)
				{
					if (entry.Value is T)
						return (T)entry.Value;
					return (T)info.GetValue(name, typeof(T));
				}
			}
			return defaultValue;
		}
	}
}
