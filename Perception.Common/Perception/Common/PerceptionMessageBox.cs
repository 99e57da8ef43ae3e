using System.Windows.Forms;

namespace Perception.Common
{
	/// <summary>
	/// The program's message box: a modal message with a caption, buttons and an icon, answering
	/// with the button the user chose.
	/// </summary>
	public static class PerceptionMessageBox
	{
		/// <summary>
		/// Shows the message without an owner window, the first button being the default.
		/// </summary>
		public static DialogResult Show(string strText, string strCaption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return Show(null, strText, strCaption, buttons, icon, MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// Shows the message with the program's own button and icon sets.
		/// </summary>
		public static DialogResult Show(IWin32Window owner, string strText, string strCaption, PerceptionMessageBoxButtons buttons, PerceptionMessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
		{
			return Show(owner, strText, strCaption, (MessageBoxButtons)buttons, (MessageBoxIcon)icon, defaultButton);
		}

		/// <summary>
		/// Shows the message in front of owner (none when null).
		/// </summary>
		public static DialogResult Show(IWin32Window owner, string strText, string strCaption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
		{
			if (owner == null)
				return MessageBox.Show(strText, strCaption, buttons, icon, defaultButton);
			return MessageBox.Show(owner, strText, strCaption, buttons, icon, defaultButton);
		}
	}
}
