/*
 * Command that builds a mainframe whose physical channels are the arguments before "--" and fills
 * its formula sheet line by line from the arguments after it. For each non-empty line it prints
 * the result type, the errors, the nodes deployed in the mainframe's formula database and the
 * stored text line. It then removes the sheet, gets a new one over the same mainframe and prints
 * what that sheet holds, which shows whether the lines outlive their sheet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Perception.ILO.Engine;
using Perception.RTFormulaDatabase;

namespace Perception.Example
{
	static partial class Commands
	{
		/// <summary>formulas &lt;channel names&gt; -- &lt;Name=Expression | @file&gt; ...: a stand-in mainframe with those input
		/// channels (recorder 1, channels 1..n) and its formula sheet; sets each line and prints its errors, its deployed
		/// node graph and its stored text line; then a second sheet reads the lines back.</summary>
		static int formulas(string[] args)
		{
			int separator = Array.IndexOf(args, "--");
			if (separator < 0)
			{
				Console.Error.WriteLine("usage: formulas <channel names> -- <Name=Expression | @file of such lines> ...");
				return 2;
			}
			CtrlMainFrame mainframe = new CtrlMainFrame("MF1");
			string[] channels = args.Take(separator).ToArray();
			for (int i = 0; i < channels.Length; i++)
				mainframe.RTFSources.AddPhysicalChannel(channels[i], 1, i + 1);
			List<string> lines = new List<string>();
			foreach (string arg in args.Skip(separator + 1))
				lines.AddRange(arg.StartsWith("@") ? File.ReadAllLines(arg.Substring(1)).Where(l => l.Trim().Length > 0) : new[] { arg });

			RTFormulas sheet = RTFormulasManager.Instance.GetFormulas(mainframe);
			for (int i = 0; i < lines.Count; i++)
			{
				// The split is at the first '=' only, so an expression may itself contain '='; a
				// line without '=' gets an empty expression.
				string[] parts = lines[i].Split(new[] { '=' }, 2);
				RTFormula formula = sheet[i + 1];
				formula.Expression = parts.Length > 1 ? parts[1].Trim() : "";
				formula.Name = parts[0].Trim();
			}
			foreach (RTFormula formula in sheet.GetRTFormulas().Where(f => !f.IsEmpty()))
			{
				Console.WriteLine("line {0}: {1} = {2}   result: {3}", formula.LineNumber, formula.Name, formula.Expression, formula.ResultType);
				foreach (var error in formula.ErrorInfos.GetErrors())
					Console.WriteLine("  error: {0}", error.ErrorMessage);
				// A database formula counts as deployed only when it has the same ID and at least
				// one node.
				CtrlRTFormulaDB.Formula deployed = mainframe.RTFormulaDB.Formulas.FirstOrDefault(f => f.Id == formula.FormulaID && f.Nodes.Count > 0);
				if (deployed == null)
					Console.WriteLine("  nodes: none deployed");
				else
					foreach (CtrlRTFormulaDB.Node node in deployed.Nodes)
						Console.WriteLine("  node {0}", node);
				string text;
				Console.WriteLine("  text line: {0}", mainframe.RTFormulaDB.TextLines.TryGetValue(formula.LineNumber, out text) ? text : "(none)");
			}
			RTFormulasManager.Instance.RemoveFormulas(mainframe);
			RTFormulas second = RTFormulasManager.Instance.GetFormulas(mainframe);
			Console.WriteLine("a second sheet over the mainframe read back: {0}", string.Join(", ", second.GetRTFormulas().Where(f => !f.IsEmpty()).Select(f => f.Name + " = " + f.Expression)));
			return 0;
		}
	}
}
