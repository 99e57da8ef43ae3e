/*
 * Dialog for choosing a recorder module from the configured options, used in two ways. Shown
 * modally, it edits or creates the Recorder passed to the constructor: OnLoad fills the
 * part-number list and preselects that recorder's options. On OK, OnFormClosing copies the chosen
 * options and the trimmed serial number into it. Shown modelessly, it hides the settings and the
 * OK/Cancel buttons and instead lets the user drag the selected options off the picture.
 * RecorderList is a list of labels indexed from an adjustable starting number.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Perception.Common;

namespace ConfigurationManager
{
	internal partial class ModuleSelection : Form
	{
        /// <summary>
        /// Recorder being edited. When the dialog was opened without a recorder, this stays null
        /// until OK is pressed, and OnFormClosing then creates one.
        /// </summary>
        Recorder m_RecorderConfig;

        public ModuleSelection() : this( null )
        {
        }

		public ModuleSelection( Recorder RecorderConfig )
		{
            m_RecorderConfig = RecorderConfig;
			InitializeComponent();
		}

        protected override void OnVisibleChanged( EventArgs e )
        {
            base.OnVisibleChanged( e );

            // Modal reflects how the form was shown, so the mode-dependent controls are switched
            // here each time the form becomes visible.
            if ( Visible )
            {
                groupBoxSettings.Visible = this.Modal;
                buttonOK.Visible = this.Modal;
                buttonCancel.Visible = this.Modal;
                buttonClose.Visible = !this.Modal;
            }
        }

        protected override void OnFormClosing( FormClosingEventArgs e )
        {
            base.OnFormClosing( e );

            // Cancel, Close and the window's close box all skip the update and leave the recorder
            // untouched.
            if ( DialogResult != DialogResult.OK )
            {
                return;
            }

            RecorderOptions options = comboBoxPartNumber.SelectedItem as RecorderOptions;

            if ( m_RecorderConfig == null )
            {
                m_RecorderConfig = new Recorder( comboBoxPartNumber.SelectedItem as RecorderOptions );
            }
            else
            {
                m_RecorderConfig.CopyFromOptions( options );
            }

            if ( m_RecorderConfig == null )
            {
                throw new Exception( "m_RecorderConfig is null.\nThis should not happen" );
            }

            string strSerialNumber = textBoxSerial.Text.Trim();

            // An empty or whitespace-only serial keeps the dialog open and returns focus to the
            // serial box.
            if ( string.IsNullOrEmpty( strSerialNumber ) )
            {
                PerceptionMessageBox.Show( Properties.Resources.IDS_INVALID_SERIAL,
                    "Module Configuration",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk );
                textBoxSerial.Select();
                e.Cancel = true;
            }

            m_RecorderConfig.SerialNumber = strSerialNumber;
        }

        protected override void OnLoad( EventArgs e )
        {
            base.OnLoad( e );

            comboBoxPartNumber.Items.Clear();

            foreach ( RecorderOptions recorder in Program.m_ConfigOptions.Recorders )
            {
                comboBoxPartNumber.Items.Add( recorder );
            }

            // Sorted is set after filling, so the entries are ordered by their text before the
            // selection below is made.
            comboBoxPartNumber.Sorted = true;

            if ( m_RecorderConfig != null )
            {
                labelSlot.Visible = true;
                // Slot numbers map to letters by character code: slot 2 gives 2 - 1 + 64 = 65,
                // which is 'A'.
                labelSlot.Text = Convert.ToChar( m_RecorderConfig.Slot - 1 + 64 ).ToString();
                textBoxSerial.Text = m_RecorderConfig.SerialNumber;
            }
            else
            {
                labelSlot.Visible = false;
            }

            RecorderOptions options = null;

            if ( m_RecorderConfig != null )
            {
                // Looks up the option entry that matches the recorder being edited.
                options = Program.m_ConfigOptions.RecorderOptionsFromRecorder( m_RecorderConfig );
            }

            if ( options == null )
            {
                // Used when there is no recorder or no matching entry; it selects the first sorted
                // entry and needs at least one configured option.
                comboBoxPartNumber.SelectedIndex = 0;
            }
            else
            {
                comboBoxPartNumber.SelectedItem = options;
            }
        }

        #region GUI_callbacks
        private void modulePicture_MouseDown( object sender, MouseEventArgs e )
        {
            // Dragging is offered only in the modeless palette mode.
            if ( this.Modal )
            {
                return;
            }

            if ( e.Button == MouseButtons.Left )
            {
                RecorderOptions options = comboBoxPartNumber.SelectedItem as RecorderOptions;

                if ( options != null )
                {
                    // The RecorderOptions object itself is the drag data, so a drop target
                    // receives the selected option entry.
                    modulePicture.DoDragDrop( options, DragDropEffects.Copy | DragDropEffects.Move );
                }
            }
        }

        private void OnSelectedIndexChanged( object sender, EventArgs e )
        {
            RecorderOptions options = comboBoxPartNumber.SelectedItem as RecorderOptions;

            if ( options == null )
            {
                return;
            }

            labelModel.Text = options.Model;
            labelDescription.Text = options.Description;

			// The stored picture named by ImageName is rescaled to the label's size before
			// display.
			Image image = new Bitmap( Properties.Resources.ResourceManager.GetObject( options.ImageName ) as Image, modulePicture.Size );

			modulePicture.Image = image;
        }

        private void buttonClose_Click( object sender, EventArgs e )
        {
            this.Close();
        }
        #endregion
	}

    /// <summary>
    /// List of labels whose indexer is offset by StartIndex, so callers can index it by their own
    /// numbering.
    /// </summary>
    internal class RecorderList : List<Label>
    {
        int m_nStartIndex = 0;
        public RecorderList()
            : base()
        {

        }

        /// <summary>
        /// Hides the base indexer only when accessed through a RecorderList reference. With
        /// StartIndex 3, this[5] returns base[2], and any index outside StartIndex to StartIndex +
        /// Count - 1 yields null instead of throwing.
        /// </summary>
        internal Label this[ int Index ]
        {
            get
            {
                int nIndex = Index - m_nStartIndex;

                if ( nIndex < 0 || nIndex >= Count )
                {
                    return null;
                }

                return base[nIndex];
            }
        }

        internal Int32 StartIndex
        {
            get
            {
                return m_nStartIndex;
            }

            set
            {
                m_nStartIndex = value;
            }
        }
    }
}
