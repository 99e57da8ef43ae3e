/*
 * A value object for one formula error; equality over status, type and message lets ErrorInfos
 * skip repeats.
 */
namespace Perception.FormulaDatabase.Support
{
	/// <summary>
	/// One error of a formula: its severity, its kind and the message shown to the user.
	/// </summary>
	public class ErrorInfo
	{
		public ErrorInfo(ErrorStatus errorStatus, ErrorType errorType, string errorMessage)
		{
			ErrorStatus = errorStatus;
			ErrorType = errorType;
			// A null message becomes empty, so Equals and GetHashCode never meet null.
			ErrorMessage = errorMessage ?? string.Empty;
		}

		public ErrorStatus ErrorStatus { get; private set; }

		public ErrorType ErrorType { get; private set; }

		public string ErrorMessage { get; private set; }

		public override bool Equals(object obj)
		{
			ErrorInfo other = obj as ErrorInfo;
			return other != null && other.ErrorStatus == ErrorStatus && other.ErrorType == ErrorType && other.ErrorMessage == ErrorMessage;
		}

		public override int GetHashCode()
		{
			// Example: Error (2) and Parser (1) give 2 ^ (1 << 8) = 258, which is then combined
			// with the message's hash.
			return ErrorMessage.GetHashCode() ^ (int)ErrorStatus ^ ((int)ErrorType << 8);
		}

		public override string ToString()
		{
			return string.Format("{0} ({1}): {2}", ErrorStatus, ErrorType, ErrorMessage);
		}
	}
}
