/*
 * Works the real-time formula sheet the way an editor would. Each test gets a new CtrlMainFrame
 * with a unique name and two physical channels, and takes its RTFormulas sheet from the
 * RTFormulasManager singleton. Setting a line's expression and name parses it, and when it is
 * valid a formula is deployed to the mainframe's RTFormulaDB. Nodes reads the deployed nodes back,
 * and Errors joins the line's error messages. The tests check node trees and their order, aliases
 * between formulas, error texts, sheet editing with the text lines the mainframe keeps, scalar
 * updates, the function catalogue and the tokenizer.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using Perception.FormulaDatabase.Support;
using Perception.FormulaDatabase.Tokenizer;
using Perception.ILO.Engine;
using Perception.RTFormulaDatabase;
using Perception.RTFormulaDatabase.Functions;
using Perception.RTFormulaDatabase.ParseStackItems;
using Perception.RTFormulaDatabase.StandardFunctions;
using Xunit;
using Node = Perception.ILO.Engine.CtrlRTFormulaDB.Node;
using NodeKind = Perception.ILO.Engine.CtrlRTFormulaDB.NodeKind;

namespace RTFormulaDatabase.Tests
{
	/// <summary>The jobs of the formula sheet through RTFormulasManager on the stand-in mainframe, and the rules they rest on.</summary>
	public class FormulaSheetTests
	{
		/// <summary>
		/// The manager is one instance shared by every test, so the counter gives each test's
		/// mainframe its own name (MF1, MF2, …). Interlocked keeps the increment atomic.
		/// </summary>
		private static int s_Mainframes;
		private readonly CtrlMainFrame m_Mainframe;
		private readonly RTFormulas m_Sheet;

		public FormulaSheetTests()
		{
			// Invariant culture makes "5.5" and decimal points parse and print the same on any
			// machine. The tokenizer test switches to de-DE on purpose, and this constructor
			// resets it for the next test.
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
			m_Mainframe = new CtrlMainFrame("MF" + Interlocked.Increment(ref s_Mainframes));
			m_Mainframe.RTFSources.AddPhysicalChannel("Ch1", 1, 1);
			m_Mainframe.RTFSources.AddPhysicalChannel("Ch2", 1, 2);
			m_Sheet = RTFormulasManager.Instance.GetFormulas(m_Mainframe);
		}

		/// <summary>
		/// Lines are indexed from 1. Set returns the line so tests can read its ChannelID,
		/// FormulaID and errors.
		/// </summary>
		private RTFormula Set(int line, string name, string expression)
		{
			RTFormula formula = m_Sheet[line];
			formula.Expression = expression;
			formula.Name = name;
			return formula;
		}

		/// <summary>
		/// The deployed formula is matched by FormulaID. An empty list stands for nothing deployed,
		/// which the error cases assert.
		/// </summary>
		private List<Node> Nodes(RTFormula formula)
		{
			CtrlRTFormulaDB.Formula deployed = m_Mainframe.RTFormulaDB.Formulas.FirstOrDefault(f => f.Id == formula.FormulaID);
			return deployed == null ? new List<Node>() : deployed.Nodes;
		}

		/// <summary>
		/// Checks evaluation order: every argument id other than NoNode must belong to a node
		/// earlier in the list. For example, [const 3, negate(3)] passes, and the reverse fails.
		/// </summary>
		private static void AssertChildrenFirst(List<Node> nodes)
		{
			for (int i = 0; i < nodes.Count; i++)
				foreach (int argument in nodes[i].Arguments.Where(a => a != CtrlRTFormulaDB.NoNode))
					Assert.Contains(argument, nodes.Take(i).Select(n => n.Id));
		}

		/// <summary>
		/// Joining with "|" makes an error-free line compare as "" and a single error compare as
		/// its bare message.
		/// </summary>
		private static string Errors(RTFormula formula)
		{
			return string.Join("|", formula.ErrorInfos.GetErrors().Select(e => e.ErrorMessage));
		}

		[Fact]
		public void Arithmetic_OnInputsAndConstants_DeploysPrecedenceTreeChildrenFirst()
		{
			// Parsed as (Ch1 * 2) + ((-3) / (1 + 1)). The top node's id is the line's ChannelID,
			// and the literal 3 is stored positive under a negate node.
			RTFormula formula = Set(1, "F1", "Ch1 * 2 + -3 / (1 + 1)");

			Assert.Equal("", Errors(formula));
			List<Node> nodes = Nodes(formula);
			AssertChildrenFirst(nodes);
			Node top = nodes.Last();
			Assert.Equal(formula.ChannelID, top.Id);
			Assert.Equal(CtrlRTFormulaDBOperation.Add, top.Operation);
			Node multiply = nodes.Single(n => n.Id == top.Arguments[0]);
			Node divide = nodes.Single(n => n.Id == top.Arguments[1]);
			Assert.Equal(CtrlRTFormulaDBOperation.RTFDB_OP_MULTIPLY, multiply.Operation);
			Assert.Equal(CtrlRTFormulaDBOperation.Divide, divide.Operation);
			Node input = nodes.Single(n => n.Id == multiply.Arguments[0]);
			Assert.Equal(NodeKind.PhysicalInput, input.Kind);
			// Ch1, added with 1, 1 in the constructor, shows up in the deployed input node as
			// recorder 0, channel 0, bit -1.
			Assert.Equal(new[] { 0, 0, -1 }, new[] { input.Recorder, input.Channel, input.Bit });
			Node negate = nodes.Single(n => n.Id == divide.Arguments[0]);
			Assert.Equal(CtrlRTFormulaDBOperation.CTRL_RTFDB_FUNCTIONOP_NEGATE, negate.Operation);
			Assert.Equal(3.0, nodes.Single(n => n.Id == negate.Arguments[0]).Value);
			// The result depends on an input, so it is pushed on every execution rather than being
			// a scalar.
			Assert.Equal(CtrlRTFormulaDBResultType.CtrlRTFormulaDBResult_PushPerExecution, formula.ResultType);
		}

		[Fact]
		public void FormulaOnFormula_AliasesTheOtherOutputAndPi()
		{
			// Both another line's output and the constant Pi become alias nodes. F1 is aliased by
			// its ChannelID and Pi by 900, followed by the subtract node.
			RTFormula f1 = Set(1, "F1", "Ch1 + 1");
			RTFormula f2 = Set(2, "F2", "F1 - Pi");

			Assert.Equal("", Errors(f2));
			List<Node> nodes = Nodes(f2);
			Assert.Equal(new[] { NodeKind.Alias, NodeKind.Alias, NodeKind.Function }, nodes.Select(n => n.Kind).ToArray());
			Assert.Equal(f1.ChannelID, nodes[0].Alias);
			Assert.Equal(900, nodes[1].Alias);
			Assert.Equal(CtrlRTFormulaDBOperation.RTFDB_OP_SUBTRACT, nodes[2].Operation);
		}

		[Fact]
		public void BottomUp_FormulaBeforeTheOneItUses_DeploysOnceItAppearsAndReadsBack()
		{
			RTFormula twice = Set(1, "Twice", "Base * 2");
			Assert.Equal("Argument 'Base' undefined.", Errors(twice));
			RTFormula baseLine = Set(2, "Base", "5");

			double value;
			Assert.Equal("", Errors(twice));
			Assert.Equal(baseLine.ChannelID, Nodes(twice)[0].Alias);
			Assert.True(m_Mainframe.RTFormulaDB.TryGetScalarValue(twice.FormulaID, out value));
			Assert.Equal(10.0, value);

			// RemoveFormulas drops the manager's sheet for this mainframe. GetFormulas then builds
			// a new one from what the mainframe kept, and the forward reference resolves again to
			// the same value.
			RTFormulasManager.Instance.RemoveFormulas(m_Mainframe);
			RTFormulas second = RTFormulasManager.Instance.GetFormulas(m_Mainframe);
			Assert.Equal("", Errors(second[1]));
			Assert.Equal(second[2].ChannelID, m_Mainframe.RTFormulaDB.Formulas.Single(f => f.Id == second[1].FormulaID).Nodes[0].Alias);
			Assert.True(m_Mainframe.RTFormulaDB.TryGetScalarValue(second[1].FormulaID, out value));
			Assert.Equal(10.0, value);
		}

		[Fact]
		public void Functions_AddFilterAndCycleFunctionOnCycleSource_Deploy()
		{
			// Function arguments are separated by ";". CycleRMS takes line C, the cycle source, as
			// an alias at node index 1.
			RTFormula add = Set(1, "A", "add(Ch1; 10)");
			RTFormula filter = Set(2, "L", "FilterButterworthLP(Ch1; 4; 100)");
			RTFormula cycles = Set(3, "C", "CycleDetect(Ch1)");
			RTFormula rms = Set(4, "R", "CycleRMS(Ch2; C)");

			foreach (RTFormula formula in new[] { add, filter, cycles, rms })
			{
				Assert.Equal("", Errors(formula));
				AssertChildrenFirst(Nodes(formula));
			}
			Assert.Equal(CtrlRTFormulaDBOperation.Add, Nodes(add).Last().Operation);
			Assert.Equal(CtrlRTFormulaDBOperation.RT_BUTTERWORTH_FILTERLP, Nodes(filter).Last().Operation);
			Assert.Equal(cycles.ChannelID, Nodes(rms)[1].Alias);
			// A cycle function yields one result per aggregation instead of one per execution.
			Assert.Equal(CtrlRTFormulaDBResultType.CtrlRTFormulaDBResult_PushPerAggregation, rms.ResultType);
		}

		[Fact]
		public void Errors_SyntaxUnknownNamesAndArgumentCount_ShowMessageAndDeployNothing()
		{
			// Messages use the catalogue's spelling of a known function ('Add' for "add") but keep
			// the typed spelling of an unknown one. One argument too few reads "expects 2", while
			// one too many reads "expects at most 2".
			var cases = new Dictionary<string, string>
			{
				{ "Ch1 +", "Unexpected symbol 'end of formula'." },
				{ "(Ch1 * 2", "Unexpected symbol 'end of formula'." },
				{ "Ch1 $ 2", "Unexpected symbol '$'." },
				{ "Nope * 2", "Argument 'Nope' undefined." },
				{ "nofunc(Ch1)", "Function 'nofunc' doesn't exist." },
				{ "add(Ch1)", "Function 'Add' expects 2 argument(s); 1 supplied." },
				{ "add(Ch1; 1; 2)", "Function 'Add' expects at most 2 argument(s); 3 supplied." },
				{ "add()", "Function 'Add' expects 2 argument(s); 0 supplied." },
				{ "FilterChebyshevBP(Ch1; 6; 49; 51; 3)", "Function 'FilterChebyshevBP' expects at most 4 argument(s); 5 supplied." },
				{ "FilterBesselBP(Ch1; 6; 49; 51; 3)", "Function 'FilterBesselBP' expects at most 4 argument(s); 5 supplied." },
			};
			int line = 1;
			foreach (var entry in cases)
			{
				RTFormula formula = Set(line++, "E" + line, entry.Key);
				Assert.Equal(entry.Value, Errors(formula));
				Assert.Empty(Nodes(formula));
			}
		}

		[Fact]
		public void EditSheet_InsertDeleteClearRenameAndReadBack()
		{
			RTFormula f1 = Set(1, "F1", "Ch1 * 2");
			RTFormula f2 = Set(2, "F2", "F1 + 1");
			f2.Units = "V";
			f2.StorageEnabled = true;
			f2.PrimaryColor = Color.FromArgb(255, 1, 2, 3);

			m_Sheet.Insert(1);
			Assert.Equal(2, f1.LineNumber);
			Assert.Equal(new[] { 2, 3 }, m_Mainframe.RTFormulaDB.TextLines.Keys);

			// Renaming a line rewrites the expressions that use it, so "F1 + 1" becomes "G1 + 1",
			// and the user is redeployed against the same channel.
			f1.Name = "G1";
			Assert.Equal("G1 + 1", f2.Expression);
			Assert.Equal("", Errors(f2));
			Assert.Equal(f1.ChannelID, Nodes(f2)[0].Alias);

			Set(4, "F4", "Ch2");
			m_Sheet.Delete(1);
			Assert.Equal(new[] { 1, 2, 3 }, m_Mainframe.RTFormulaDB.TextLines.Keys);
			m_Sheet[3].ClearAndStoreInMF();
			Assert.Equal(new[] { 1, 2 }, m_Mainframe.RTFormulaDB.TextLines.Keys);

			RTFormulasManager.Instance.RemoveFormulas(m_Mainframe);
			RTFormulas second = RTFormulasManager.Instance.GetFormulas(m_Mainframe);
			Assert.NotSame(m_Sheet, second);
			RTFormula g1 = second[1];
			RTFormula g2 = second[2];
			// After the reload, names, expressions, units, the storage flag and the colour all
			// come back from the mainframe's text lines.
			Assert.Equal(new[] { "G1", "Ch1 * 2", "F2", "G1 + 1", "V" }, new[] { g1.Name, g1.Expression, g2.Name, g2.Expression, g2.Units });
			Assert.True(g2.StorageEnabled);
			// ToArgb compares only the 32-bit colour value, leaving out the name and state that
			// Color.Equals also compares.
			Assert.Equal(Color.FromArgb(255, 1, 2, 3).ToArgb(), g2.PrimaryColor.ToArgb());
			Assert.Equal("", Errors(g2));
			Assert.Equal(g1.ChannelID, m_Mainframe.RTFormulaDB.Formulas.Single(f => f.Id == g2.FormulaID).Nodes[0].Alias);
			Assert.True(second[3].IsEmpty());
		}

		[Fact]
		public void SetScalarValue_ChangesScalarFormulaAndItsUsers()
		{
			RTFormula gain = Set(1, "Gain", "2");
			RTFormula twice = Set(2, "Twice", "Gain * 3");
			double value;
			// A constant, and a formula using only a constant, are scalar results: 2 × 3 = 6.
			Assert.Equal(CtrlRTFormulaDBResultType.rtFormulaResult_ScalarResult, twice.ResultType);
			Assert.True(m_Mainframe.RTFormulaDB.TryGetScalarValue(twice.FormulaID, out value));
			Assert.Equal(6.0, value);

			// The new value is written into the expression in invariant culture as "5.5". It
			// reaches the user formula as 5.5 × 3 = 16.5 and the stored text line as
			// <Formula>5.5</Formula>.
			gain.SetScalarValue(5.5);

			Assert.Equal("5.5", gain.Expression);
			Assert.True(m_Mainframe.RTFormulaDB.TryGetScalarValue(twice.FormulaID, out value));
			Assert.Equal(16.5, value);
			Assert.Contains("<Formula>5.5</Formula>", m_Mainframe.RTFormulaDB.TextLines[1]);
		}

		[Fact]
		public void Catalogue_ListsStandardFunctionsWithDescriptions_LicensedOnesRefusedWithoutKey()
		{
			// The catalogue lists at least 40 functions, each with a description. With no key the
			// licensed ones are missing from the indexer, and the parser reports them as
			// nonexistent.
			List<IRTFunctionInfo> functions = RTFunctionInfos.Instance.ToList();

			Assert.True(functions.Count >= 40);
			Assert.All(functions, f => Assert.False(string.IsNullOrEmpty(f.Description)));
			Assert.Contains(functions, f => f.Name == "Add");
			Assert.Null(RTFunctionInfos.Instance["DQ0Transformation"]);
			Assert.Null(RTFunctionInfos.Instance["SpaceVectorTransformation"]);
			RTFormula formula = Set(1, "D", "DQ0Transformation(Ch1; Ch1; Ch2; Ch2; 1)");
			Assert.Equal("Function 'DQ0Transformation' doesn't exist.", Errors(formula));
		}

		[Fact]
		public void LicensedFunction_CreatedDirectlyBehindTheCheck_Deploys()
		{
			// Passes over the catalogue: the operands are built directly as four input variables
			// and the number 50, and handed to the function info's CreateRTFunction.
			var sources = new RTFSourcesManaged(m_Mainframe.RTFSources);
			RTParseStackItem Input(string name) => new RTParseStackItemVariable(m_Mainframe.RTFormulaDB, sources, null, new TokenVariableName(name, 0));
			RTParseStackItem[] operands = { Input("Ch1"), Input("Ch2"), Input("Ch1"), Input("Ch2"), new RTParseStackItemNumerical(m_Mainframe.RTFormulaDB, sources, null, new TokenNumericalValue("50", 0, 50.0)) };
			ErrorInfo error;

			RTFDBChannelBase function = new DQ0TransformationInfo().CreateRTFunction(m_Mainframe.RTFormulaDB, null, 1, "D", operands, out error);

			Assert.Null(error);
			Assert.True(function.CanDeployToMainframe());
			Assert.Equal(CtrlRTFormulaDBResult.Success, function.AddNodesToMainframe(true));
			// The formula deployed this way is found under Id -1, and its top node takes all 5
			// operands.
			Node top = m_Mainframe.RTFormulaDB.Formulas.Single(f => f.Id == -1).Nodes.Last();
			Assert.Equal(CtrlRTFormulaDBOperation.cDQ0Transformation, top.Operation);
			Assert.Equal(5, top.Arguments.Count);
		}

		[Fact]
		public void Parser_UnaryMinusAndLeftAssociativity()
		{
			// Read as ((-Ch1) × 2 − 3) − (−(1)). Unary minus binds tighter than ×, and − groups to
			// the left.
			RTFormula formula = Set(1, "U", "-Ch1 * 2 - 3 - -(1)");

			List<Node> nodes = Nodes(formula);
			Node top = nodes.Last();
			Node Arg(Node node, int i) => nodes.Single(n => n.Id == node.Arguments[i]);
			Assert.Equal(CtrlRTFormulaDBOperation.RTFDB_OP_SUBTRACT, top.Operation);
			Assert.Equal(CtrlRTFormulaDBOperation.CTRL_RTFDB_FUNCTIONOP_NEGATE, Arg(top, 1).Operation);
			Node left = Arg(top, 0);
			Assert.Equal(CtrlRTFormulaDBOperation.RTFDB_OP_SUBTRACT, left.Operation);
			Assert.Equal(3.0, Arg(left, 1).Value);
			Node product = Arg(left, 0);
			Assert.Equal(CtrlRTFormulaDBOperation.RTFDB_OP_MULTIPLY, product.Operation);
			Assert.Equal(CtrlRTFormulaDBOperation.CTRL_RTFDB_FUNCTIONOP_NEGATE, Arg(product, 0).Operation);
		}

		[Fact]
		public void Tokenizer_NumbersFollowTheCurrentCulture()
		{
			// In de-DE the comma is the decimal separator, so "1,5" is the single number 1.5, and
			// ";" still separates arguments. "x.y" becomes a variable name, and "2e3" reads as
			// 2000.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			var tokens = new TokenList();
			tokens.SetFormula("add(1,5; x.y) * 2e3");

			Assert.Equal(new[] { "add", "(", "1,5", ";", "x.y", ")", "*", "2e3" }, tokens.Select(t => t.TokenText));
			Assert.IsType<TokenFunction>(tokens[0]);
			Assert.Equal(1.5, ((TokenNumericalValue)tokens[2]).Value);
			Assert.IsType<TokenVariableName>(tokens[4]);
			Assert.Equal(2000.0, ((TokenNumericalValue)tokens[7]).Value);
		}
	}
}
