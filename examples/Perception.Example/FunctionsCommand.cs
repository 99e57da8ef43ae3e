/*
 * Command that lists every real-time function, sorted by category and then by name, with the help
 * text the data provider gives for it under the '@' prefix.
 */
using System;
using System.Linq;
using Perception.Interfaces.Common;
using Perception.RTFormulaDatabase.Controls;
using Perception.RTFormulaDatabase.Functions;

namespace Perception.Example
{
	static partial class Commands
	{
		/// <summary>functions: the real-time function catalogue, each function with its help text.</summary>
		static int functions(string[] args)
		{
			IDataProvider help = new RTFDBDataProvider(null, null);
			PrefixInfo functionPrefix = help.GetPrefixes().First(p => p.Prefix == '@');
			foreach (IRTFunctionInfo function in RTFunctionInfos.Instance.OrderBy(f => f.Category).ThenBy(f => f.Name))
			{
				// Each CRLF in the help text is followed by four spaces, so the help lines are
				// indented.
				Console.WriteLine("[{0}] {1}", function.Category, help.GetDescription(function.Name, functionPrefix).Replace("\r\n", Environment.NewLine + "    "));
				Console.WriteLine();
			}
			return 0;
		}
	}
}
