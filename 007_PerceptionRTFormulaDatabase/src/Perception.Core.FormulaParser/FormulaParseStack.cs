/*
 * Parses a tokenized formula by recursive descent into items the factory builds, and collects the
 * errors. SetFormula tokenizes the text and clears the stack. DoParse then restarts at the first
 * token, goes down ParseSum, ParseProduct, ParseUnary and ParseOperand, and requires every token
 * to be used. A syntax error is thrown as SyntaxException and caught once in DoParse. DoParse
 * turns it into one Parser error and leaves only the start item on the stack.
 */
using System.Collections.Generic;
using Perception.FormulaDatabase.Support;
using Perception.FormulaDatabase.Tokenizer;
using Perception.RTFormulaDatabase.Properties;

namespace Perception.Core.FormulaParser
{
	/// <summary>
	/// Parses a formula into items made by the factory, operands before the items that use them:
	///   formula  = sum
	///   sum      = product { ("+" | "-") product }
	///   product  = unary { ("*" | "/") unary }
	///   unary    = "-" unary | "+" unary | operand
	///   operand  = number | name | function "(" [ argument { ";" argument } ] ")" | "(" sum ")"
	///   argument = [ sum ]          (an argument may be empty)
	/// The stack holds the start item and, after DoParse, the formula's item on top. DoParse returns
	/// the syntax errors and the errors of the items built (undefined names, unknown functions, ...).
	/// </summary>
	public class FormulaParseStack
	{
		/// <summary>Values of IParseStackItem.State.</summary>
		public enum ItemState
		{
			Start = 0,
			Token = 1,
			Operand = 2,
			Arguments = 3,
			FunctionName = 4,
		}

		private readonly IParseStackItemFactory m_Factory;
		private readonly List<IParseStackItem> m_Stack = new List<IParseStackItem>();
		private readonly TokenList m_Tokens = new TokenList();
		private int m_Position;
		private ErrorInfos m_Errors;

		public FormulaParseStack(IParseStackItemFactory factory)
		{
			m_Factory = factory;
		}

		public string Formula { get; private set; }

		/// <summary>The formula's item after a DoParse without syntax errors, else null.</summary>
		public IParseStackItem TopOfStack
		{
			get
			{
				if (m_Stack.Count == 0)
					return null;
				IParseStackItem top = m_Stack[m_Stack.Count - 1];
				// Only the formula's item gets state Operand, so this gives null after SetFormula
				// (empty stack) or after a failed parse (the start item is on top).
				return top != null && top.State == (int)ItemState.Operand ? top : null;
			}
		}

		public void SetFormula(string formula)
		{
			Formula = formula ?? string.Empty;
			m_Tokens.SetFormula(Formula);
			m_Stack.Clear();
		}

		public ErrorInfos DoParse()
		{
			m_Errors = new ErrorInfos();
			m_Stack.Clear();
			m_Position = 0;
			Push(m_Factory.CreateStart(), ItemState.Start);
			try
			{
				IParseStackItem formula = ParseSum();
				// Parsing stops at the first token the grammar can't take; for "1 2" ParseSum
				// returns after 1, and the leftover 2 is reported here.
				if (m_Position < m_Tokens.Count)
					throw Unexpected();
				Push(formula, ItemState.Operand);
				// Copies the built item's errors without raising ErrorInfosChanged; ErrorInfo
				// equality drops duplicates.
				m_Errors.SetErrorsNoEvent(formula.ErrorInfos);
			}
			catch (SyntaxException ex)
			{
				m_Errors.SetErrorNoEvent(ErrorStatus.Error, ErrorType.Parser, ex.Message);
			}
			return m_Errors;
		}

		private class SyntaxException : System.Exception
		{
			public SyntaxException(string message)
				: base(message)
			{
			}
		}

		private void Push(IParseStackItem item, ItemState state)
		{
			if (item != null)
				item.State = (int)state;
			m_Stack.Add(item);
		}

		private Token Current
		{
			get { return m_Position < m_Tokens.Count ? m_Tokens[m_Position] : null; }
		}

		private bool IsSymbol(string symbol)
		{
			Token token = Current;
			// The exact type test keeps subclass tokens out: a quoted "+" is a TokenString with
			// text + and must not act as an operator, and a TokenInvalid never matches.
			return token != null && token.GetType() == typeof(Token) && token.TokenText == symbol;
		}

		private SyntaxException Unexpected()
		{
			Token token = Current;
			if (token == null)
				return new SyntaxException(string.Format(Resources.IDS_ERR_UNEXPECTED_SYMBOL, "end of formula"));
			return new SyntaxException(string.Format(Resources.IDS_ERR_UNEXPECTED_SYMBOL, token.TokenText));
		}

		private void Expect(string symbol)
		{
			if (!IsSymbol(symbol))
				throw Unexpected();
			m_Position++;
		}

		private IParseStackItem ParseSum()
		{
			IParseStackItem left = ParseProduct();
			// Each turn of the loop folds into left, so sums are left-associative: "a-b-c" builds
			// Subtract(Subtract(a, b), c).
			while (IsSymbol("+") || IsSymbol("-"))
			{
				bool add = IsSymbol("+");
				m_Position++;
				IParseStackItem right = ParseProduct();
				left = add ? m_Factory.CreateAdd(left, right) : m_Factory.CreateSubtract(left, right);
			}
			return left;
		}

		private IParseStackItem ParseProduct()
		{
			// Taking each factor from ParseUnary makes * and / bind tighter: "a+b*c" gives Add(a,
			// Multiply(b, c)).
			IParseStackItem left = ParseUnary();
			while (IsSymbol("*") || IsSymbol("/"))
			{
				bool multiply = IsSymbol("*");
				m_Position++;
				IParseStackItem right = ParseUnary();
				left = multiply ? m_Factory.CreateMultiply(left, right) : m_Factory.CreateDivide(left, right);
			}
			return left;
		}

		private IParseStackItem ParseUnary()
		{
			if (IsSymbol("-"))
			{
				m_Position++;
				// A minus applies only to the next unary, so "-2*3" is Multiply(UnaryMinus(2), 3)
				// and "--2" nests two UnaryMinus items; a leading "+" builds nothing.
				return m_Factory.CreateUnaryMinus(ParseUnary());
			}
			if (IsSymbol("+"))
			{
				m_Position++;
				return ParseUnary();
			}
			return ParseOperand();
		}

		private IParseStackItem ParseOperand()
		{
			Token token = Current;
			if (token == null)
				throw Unexpected();
			IParseStackItem item;
			if (token is TokenNumericalValue)
			{
				m_Position++;
				item = m_Factory.CreateNumerical(token);
			}
			else if (token is TokenVariableName)
			{
				m_Position++;
				item = m_Factory.CreateVariable(token);
			}
			else if (token is TokenString)
			{
				m_Position++;
				item = m_Factory.CreateString(token);
			}
			else if (token is TokenFunction)
			{
				item = ParseFunction(token);
			}
			else if (IsSymbol("("))
			{
				m_Position++;
				item = ParseSum();
				Expect(")");
			}
			else
			{
				throw Unexpected();
			}
			if (item == null)
				throw new SyntaxException(string.Format(Resources.IDS_ERR_UNEXPECTED_SYMBOL, token.TokenText));
			return item;
		}

		private IParseStackItem ParseFunction(Token token)
		{
			m_Position++;
			IParseStackItem name = m_Factory.CreateFunctionName(token);
			name.State = (int)ItemState.FunctionName;
			Expect("(");
			// "f()" gives a function with null arguments, not one empty argument.
			if (IsSymbol(")"))
			{
				m_Position++;
				return m_Factory.CreateFunction(name, null);
			}
			// The first argument goes to CreateVarlist and the rest are added through
			// IParseStackItemArguments, so the factory's list item has to implement that interface
			// for the cast below.
			IParseStackItem arguments = m_Factory.CreateVarlist(ParseArgument());
			arguments.State = (int)ItemState.Arguments;
			while (IsSymbol(";"))
			{
				m_Position++;
				((IParseStackItemArguments)arguments).Add(ParseArgument());
			}
			Expect(")");
			return m_Factory.CreateFunction(name, arguments);
		}

		private IParseStackItem ParseArgument()
		{
			// A slot with nothing before ";" or ")" becomes an empty-argument item: "f(;2)" gives
			// empty, 2 and "f(1;)" gives 1, empty.
			if (IsSymbol(";") || IsSymbol(")"))
				return m_Factory.CreateEmptyArgument();
			return ParseSum();
		}
	}
}
