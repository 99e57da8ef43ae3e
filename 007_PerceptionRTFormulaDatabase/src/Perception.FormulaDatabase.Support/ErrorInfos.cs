/*
 * Keeps a locked list of ErrorInfo values and a change event. Readers get a copy. Writers add only
 * values not already present by ErrorInfo equality. The method chosen decides whether
 * ErrorInfosChanged is raised; the clear methods never raise it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Perception.FormulaDatabase.Support
{
	/// <summary>
	/// The errors of a formula or of a part of it; tells its listeners when they change.
	/// The ...NoEvent methods change the list without telling.
	/// </summary>
	public class ErrorInfos
	{
		public delegate void ErrorInfosChangedEvent();

		public event ErrorInfosChangedEvent ErrorInfosChanged;

		private readonly List<ErrorInfo> m_Errors = new List<ErrorInfo>();

		public ReadOnlyCollection<ErrorInfo> GetErrors()
		{
			lock (m_Errors)
			{
				// The copy lets callers enumerate while other threads add or remove entries.
				return new ReadOnlyCollection<ErrorInfo>(new List<ErrorInfo>(m_Errors));
			}
		}

		public bool ContainsErrorStatus(ErrorStatus status)
		{
			lock (m_Errors)
			{
				return m_Errors.Any(e => e.ErrorStatus == status);
			}
		}

		public bool IsEqual(ReadOnlyCollection<ErrorInfo> errors)
		{
			ReadOnlyCollection<ErrorInfo> current = GetErrors();
			// Order matters and a null list is never equal; [A, B] against [B, A] gives false.
			return errors != null && errors.SequenceEqual(current);
		}

		public void ClearErrors()
		{
			lock (m_Errors)
			{
				m_Errors.Clear();
			}
		}

		public void ClearErrors(ErrorStatus status, ErrorType type)
		{
			lock (m_Errors)
			{
				// Removes only entries matching both status and type; other types of the same
				// status stay.
				m_Errors.RemoveAll(e => e.ErrorStatus == status && e.ErrorType == type);
			}
		}

		public void SetErrorNoEvent(ErrorStatus status, ErrorType type, string message)
		{
			ErrorInfo error = new ErrorInfo(status, type, message);
			lock (m_Errors)
			{
				if (!m_Errors.Contains(error))
					m_Errors.Add(error);
			}
		}

		public void SetError(ErrorStatus status, ErrorType type, string message)
		{
			SetErrorNoEvent(status, type, message);
			FireErrorInfosChanged();
		}

		public void SetErrorsNoEvent(ErrorInfos errors)
		{
			if (errors == null || errors == this)
				return;
			foreach (ErrorInfo error in errors.GetErrors())
				SetErrorNoEvent(error.ErrorStatus, error.ErrorType, error.ErrorMessage);
		}

		public void SetErrors(ErrorInfos errors)
		{
			SetErrorsNoEvent(errors);
			FireErrorInfosChanged();
		}

		public void FireErrorInfosChanged()
		{
			ErrorInfosChanged?.Invoke();
		}

		public override string ToString()
		{
			// Only the messages, without status or type, joined by "; ".
			return string.Join("; ", GetErrors().Select(e => e.ErrorMessage));
		}
	}
}
