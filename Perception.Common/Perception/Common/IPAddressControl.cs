/*
 * Lays out four three-character text boxes with dot labels between them and presents them as one
 * IPv4 address. Each keystroke is filtered per field, and a dot jumps to the next field. A field
 * whose number exceeds 255 is clamped before the control raises its own TextChanged. Text reads
 * the fields through FieldValue and writes them by splitting on dots.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Perception.Common
{
	/// <summary>
	/// Edit box for a dotted IPv4 address: four fields of 0 to 255 (a larger number becomes 255). Typing
	/// a dot moves to the next field. Text gives and takes the address as "a.b.c.d"; an empty field is 0.
	/// </summary>
	public class IPAddressControl : UserControl
	{
		private const int FIELD_COUNT = 4;
		private const int DOT_WIDTH = 6;
		private const int FIELD_MAX = 255;

		private readonly TextBox[] m_Fields = new TextBox[FIELD_COUNT];
		private readonly Label[] m_Dots = new Label[FIELD_COUNT - 1];
		private bool m_bReadOnly;

		public IPAddressControl()
		{
			SuspendLayout();
			for (int i = 0; i < FIELD_COUNT; i++)
			{
				TextBox textBox = new TextBox();
				textBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
				textBox.MaxLength = 3;
				textBox.TextAlign = HorizontalAlignment.Center;
				textBox.KeyPress += new KeyPressEventHandler(Field_KeyPress);
				textBox.TextChanged += new EventHandler(Field_TextChanged);
				m_Fields[i] = textBox;
				Controls.Add(textBox);
				if (i < FIELD_COUNT - 1)
				{
					Label dot = new Label();
					dot.Text = ".";
					dot.TextAlign = ContentAlignment.BottomCenter;
					m_Dots[i] = dot;
					Controls.Add(dot);
				}
			}
			BackColor = SystemColors.Window;
			Size = new Size(120, 20);
			ResumeLayout(false);
		}

		/// <summary>
		/// The address as "a.b.c.d"; setting it fills the fields from the dotted parts.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		public override string Text
		{
			get { return string.Join(".", Array.ConvertAll(m_Fields, t => FieldValue(t).ToString())); }
			set
			{
				string[] parts = (value ?? string.Empty).Split('.');
				for (int i = 0; i < FIELD_COUNT; i++)
					m_Fields[i].Text = i < parts.Length ? parts[i].Trim() : string.Empty;
				base.Text = Text;
			}
		}

		/// <summary>
		/// Whether the fields refuse typing.
		/// </summary>
		public bool ReadOnly
		{
			get { return m_bReadOnly; }
			set
			{
				m_bReadOnly = value;
				foreach (TextBox textBox in m_Fields)
					textBox.ReadOnly = value;
			}
		}

		protected override void OnBackColorChanged(EventArgs e)
		{
			base.OnBackColorChanged(e);
			// Children take the control's color so the fields and dots blend into its background.
			foreach (TextBox textBox in m_Fields)
				textBox.BackColor = BackColor;
			foreach (Label dot in m_Dots)
				dot.BackColor = BackColor;
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			Rectangle area = ClientRectangle;
			// With a 120-pixel width: (120 - 3 * 6) / 4 = 25 pixels per field, leaving 2 pixels
			// unused at the right; Max keeps at least 1 when very narrow.
			int fieldWidth = Math.Max(1, (area.Width - (FIELD_COUNT - 1) * DOT_WIDTH) / FIELD_COUNT);
			int x = area.Left;
			for (int i = 0; i < FIELD_COUNT; i++)
			{
				int height = m_Fields[i].PreferredHeight;
				m_Fields[i].SetBounds(x, area.Top + Math.Max(0, (area.Height - height) / 2), fieldWidth, height);
				x += fieldWidth;
				if (i < FIELD_COUNT - 1)
				{
					m_Dots[i].SetBounds(x, area.Top, DOT_WIDTH, area.Height);
					x += DOT_WIDTH;
				}
			}
		}

		private void Field_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Control characters such as backspace pass so editing keys still work; any other
			// non-digit is swallowed, and a dot in fields 0 to 2 focuses the next field with its
			// text selected for overtyping.
			if (char.IsControl(e.KeyChar) || char.IsDigit(e.KeyChar))
				return;
			e.Handled = true;
			int index = Array.IndexOf(m_Fields, sender as TextBox);
			if (e.KeyChar == '.' && index >= 0 && index < FIELD_COUNT - 1)
			{
				m_Fields[index + 1].Focus();
				m_Fields[index + 1].SelectAll();
			}
		}

		private static int FieldValue(TextBox textBox)
		{
			int value;
			return int.TryParse(textBox.Text, out value) ? Math.Min(value, FIELD_MAX) : 0;
		}

		private void Field_TextChanged(object sender, EventArgs e)
		{
			TextBox textBox = (TextBox)sender;
			int value;
			if (int.TryParse(textBox.Text, out value) && value > FIELD_MAX)
			{
				// Setting Text re-enters this handler with 255, which raises the control's event,
				// so returning here avoids raising it twice.
				textBox.Text = FIELD_MAX.ToString();
				textBox.SelectionStart = textBox.Text.Length;
				return;
			}
			OnTextChanged(EventArgs.Empty);
		}
	}
}
