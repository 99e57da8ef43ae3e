/*
 * Answers auto-completion queries for real-time formulas from two pools: function names from
 * RTFunctionInfos.Instance and source names from the mainframe's RTFSources. The PrefixInfo passed
 * in chooses the pool. An Info value of 1 selects function names, and any other value, including
 * null, falls back to source names. The same split decides whether a typed value counts as exact.
 * GetDescription turns a function's metadata into a signature-and-description tooltip.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Perception.RTFormulaDatabase.Functions;
using Perception.Interfaces.Common;
using Perception.Common;
using Perception.ILO.Engine;
using Perception.Interfaces.RTFormulas;

namespace Perception.RTFormulaDatabase.Controls
{
	/// <summary>
	/// Provides the auto-completion data for real-time formulas.
	/// </summary>
	public class RTFDBDataProvider : IDataProvider
	{
	    private readonly CtrlMainFrame m_Mainframe;
	    private readonly RTFormulas m_Formulas;
	    private readonly RTFSources m_Sources;

		public RTFDBDataProvider(CtrlMainFrame mainframe, RTFormulas formulas)
		{
			m_Mainframe = mainframe;
			// Sources are captured once here; a null mainframe leaves m_Sources null, so source
			// lookups then yield an empty list or false.
			m_Sources = m_Mainframe?.RTFSources;
			m_Formulas = formulas;
		}

		internal IRTFunctionInfo GetFunction(string strName)
		{
			return RTFunctionInfos.Instance[strName];
		}

	    private List<string> GetData(string strQuery)
	    {
            var results = new List<string>();

            if (m_Sources != null)
            {
                List<string> valuesStartingWith;

                // The appended "*" makes this a prefix search across every source type. A null
                // list coming back leaves the result empty instead of failing.
                m_Sources.GetNames(strQuery + "*", RTFSourceType.All, out valuesStartingWith); // All sources
                if (valuesStartingWith != null)
                {
                    results.AddRange(valuesStartingWith);
                }
            }

            return results;
	    }

	    private string GetParamType(RTFunctionInputParameterType parameterType)
		{
            return InputParameterHelper.ConvertToString(parameterType);
		}

		#region IDataProvider Members

		List<string> IDataProvider.GetValuesStartingWith(string strQuery)
		{
            return GetData(strQuery);
		}

		List<string> IDataProvider.GetValuesStartingWith(string strQuery, PrefixInfo Info)
		{
			var results = new List<string>();

			if (Info.Info != null && ((int)Info.Info == 1))
			{
				// Regex.Escape keeps characters such as '.' in the query literal, and IgnoreCase
				// lets "sq" match a function named "Sqrt".
				var regex = new Regex("^" + Regex.Escape(strQuery) + ".*", RegexOptions.IgnoreCase);
				foreach (var info in RTFunctionInfos.Instance)
				{
					if (regex.IsMatch(info.Name))
					{
                        results.Add(info.Name);
					}
				}
			}
			else
			{
                // The implementations are explicit, so the one-argument overload can only be
                // reached through the interface cast.
                results = ((IDataProvider)this).GetValuesStartingWith(strQuery);
			}

			return results;
		}

		bool IDataProvider.IsValueExact(string strName)
		{
			if (m_Sources != null && m_Sources.EntryExists(strName))
			{
				return true;
			}
		    var rtFormulas = m_Formulas;
		    if (rtFormulas != null)
		    {
		        foreach (RTFormula form in rtFormulas)
		        {
		            // A formula counts as exact only under its qualified name, so formula "Power"
		            // matches "Active.RTFormulas.Power" but not "Power". The comparison is
		            // case-sensitive.
		            if (form != null && form.Name != null && string.Compare(string.Format("{0}.{1}", "Active.RTFormulas", form.Name), strName) == 0)
		            {
		                return true;
		            }
		        }
		    }
		    return false;
		}

		bool IDataProvider.IsValueExact(string strName, PrefixInfo Info)
		{
			bool result = false;
			if (Info.Info != null && ((int)Info.Info == 1))
			{
				result = GetFunction(strName) != null;
			}
			else
			{
				result = ((IDataProvider)this).IsValueExact(strName);
			}

			return result;
		}

		List<PrefixInfo> IDataProvider.GetPrefixes()
		{
			return new List<PrefixInfo>
				{
					new PrefixInfo('@', '(', 1),
					new PrefixInfo('(', '(', 2),
					new PrefixInfo(';', '(', 3)
				};
		}

		string IDataProvider.GetDescription(string strName, PrefixInfo Info)
		{
			string result = null;

			IRTFunctionInfo functionInfo = GetFunction(strName);
			if (functionInfo != null)
			{
				result = functionInfo.Name + "(";
				// ParameterTypes and ParameterNames are indexed with this loop's index, so they
				// need at least as many entries as ParameterDescriptions.
				for (int nrParam = 0; nrParam < functionInfo.ParameterDescriptions.Length; nrParam++)
				{
                    if (nrParam != 0)
                    {
                        result += "; ";
                    }
                    // Parameters at or past MinimumParameterCount open a bracket that the next
                    // loop closes, nesting them. With names a, b, c of type T and a minimum of 1,
                    // the result is "F(a: T; [ b: T; [ c: T ] ])".
                    if (nrParam >= functionInfo.MinimumParameterCount)
					{
						result += "[ ";
					}
					string paramType = GetParamType(functionInfo.ParameterTypes[nrParam]);
					result = result + functionInfo.ParameterNames[nrParam] + ": " + paramType;
				}
                for (int nrParam = 0; nrParam < functionInfo.ParameterDescriptions.Length; nrParam++)
                {
                    if (nrParam >= functionInfo.MinimumParameterCount)
                    {
                        result += " ]";
                    }
                }
                // Each ". " in the description becomes a line break, placing one sentence per line
                // under the dashed separator.
                result = result + ")" + "\r\n" + "--------------" + "\r\n" + functionInfo.Description.Replace(". ", ".\r\n");
            }

			return result;
		}
		#endregion
    }
}
