/*
 * Turns a formula's text into a flat token list in one left-to-right pass, each token keeping its
 * start offset. SetFormula replaces the previous tokens and reads the current culture's decimal
 * separator once. It then picks a branch by the first character of each token. Text it can't read
 * becomes TokenInvalid instead of stopping the scan, so the parser reports it as an unexpected
 * symbol.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Perception.FormulaDatabase.Tokenizer
{
	/// <summary>
	/// Splits a formula's text into tokens: numbers (in the current culture: its decimal separator,
	/// an optional exponent), names (a letter or '_', then letters, digits, '_' and '.'), function
	/// names (a name followed by '('), strings in double quotes, and the one-character tokens
	/// + - * / ( ) ;. White space separates tokens.
	/// </summary>
	public class TokenList : IEnumerable<Token>
	{
		public const string Operators = "+-*/();";

		private readonly List<Token> m_Tokens = new List<Token>();

		public string Formula { get; private set; }

		public int Count
		{
			get { return m_Tokens.Count; }
		}

		public Token this[int index]
		{
			get { return m_Tokens[index]; }
		}

		public void SetFormula(string formula)
		{
			Formula = formula ?? string.Empty;
			m_Tokens.Clear();
			string text = Formula;
			string decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
			int pos = 0;
			while (pos < text.Length)
			{
				char c = text[pos];
				int start = pos;
				if (char.IsWhiteSpace(c))
				{
					pos++;
				}
				else if (char.IsDigit(c) || (string.CompareOrdinal(text, pos, decimalSeparator, 0, decimalSeparator.Length) == 0 && pos + decimalSeparator.Length < text.Length && char.IsDigit(text[pos + decimalSeparator.Length])))
				{
					// A number may start with the separator if a digit follows: with "." as
					// separator ".5" is a number, while a lone "." becomes TokenInvalid.
					pos = ReadNumber(text, pos, decimalSeparator);
				}
				else if (char.IsLetter(c) || c == '_')
				{
					// '.' is kept inside a name, so "a.b" is one name.
					while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '_' || text[pos] == '.'))
						pos++;
					string name = text.Substring(start, pos - start);
					int next = pos;
					// Spaces between the name and "(" are skipped, so "sin (x)" still yields a
					// function name.
					while (next < text.Length && char.IsWhiteSpace(text[next]))
						next++;
					if (next < text.Length && text[next] == '(')
						m_Tokens.Add(new TokenFunction(name, start));
					else
						m_Tokens.Add(new TokenVariableName(name, start));
				}
				else if (c == '"')
				{
					// There is no escape: the string ends at the next quote, and without one the
					// rest of the text becomes a single TokenInvalid.
					int end = text.IndexOf('"', pos + 1);
					if (end < 0)
					{
						m_Tokens.Add(new TokenInvalid(text.Substring(start), start));
						pos = text.Length;
					}
					else
					{
						m_Tokens.Add(new TokenString(text.Substring(start + 1, end - start - 1), start));
						pos = end + 1;
					}
				}
				else if (Operators.IndexOf(c) >= 0)
				{
					// '-' is always its own token; "-5" is "-" then 5, and the parser builds the
					// unary minus.
					m_Tokens.Add(new Token(c.ToString(), start));
					pos++;
				}
				else
				{
					m_Tokens.Add(new TokenInvalid(c.ToString(), start));
					pos++;
				}
			}
		}

		private int ReadNumber(string text, int pos, string decimalSeparator)
		{
			int start = pos;
			while (pos < text.Length && char.IsDigit(text[pos]))
				pos++;
			// Only one separator is read: with "." as separator, "1.2.3" gives 1.2 and then .3 as
			// a second number.
			if (string.CompareOrdinal(text, pos, decimalSeparator, 0, decimalSeparator.Length) == 0)
			{
				pos += decimalSeparator.Length;
				while (pos < text.Length && char.IsDigit(text[pos]))
					pos++;
			}
			if (pos < text.Length && (text[pos] == 'e' || text[pos] == 'E'))
			{
				int exponent = pos + 1;
				if (exponent < text.Length && (text[exponent] == '+' || text[exponent] == '-'))
					exponent++;
				// The exponent is taken only if a digit follows e and its optional sign; in "2e"
				// the number is 2 and "e" becomes a name.
				if (exponent < text.Length && char.IsDigit(text[exponent]))
				{
					pos = exponent;
					while (pos < text.Length && char.IsDigit(text[pos]))
						pos++;
				}
			}
			string number = text.Substring(start, pos - start);
			double value;
			if (double.TryParse(number, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
				m_Tokens.Add(new TokenNumericalValue(number, start, value));
			else
				m_Tokens.Add(new TokenInvalid(number, start));
			return pos;
		}

		public IEnumerator<Token> GetEnumerator()
		{
			return m_Tokens.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
