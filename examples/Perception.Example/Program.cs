using System;
using System.Linq;
using System.Reflection;

namespace Perception.Example
{
	/// <summary>The commands: each is a static method of Commands (one file a command) taking the remaining arguments.</summary>
	static partial class Commands
	{
	}

	static class Program
	{
		static int Main(string[] args)
		{
			MethodInfo[] commands = typeof(Commands).GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			MethodInfo command = args.Length == 0 ? null : commands.FirstOrDefault(m => m.Name.Equals(args[0], StringComparison.OrdinalIgnoreCase));
			if (command == null)
			{
				Console.Error.WriteLine("usage: Perception.Example <command> [arguments]; commands: {0}", string.Join(", ", commands.Select(m => m.Name.ToLowerInvariant())));
				return 2;
			}
			return (int)command.Invoke(null, new object[] { args.Skip(1).ToArray() });
		}
	}
}
