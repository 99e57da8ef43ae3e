/*
 * Edits the Mainframe object passed to the constructor, in place. On Load the dialog fills the
 * chassis list from Program.m_ConfigOptions.Mainframes and the three fixed interface models, then
 * copies every stored value into the controls. Choosing an interface model rebuilds the interface
 * option list, and choosing an option sets the front-panel overlay image; choosing a chassis moves
 * both overlays and swaps the chassis picture. Part numbers are captured as selections change.
 * When the dialog closes with anything but Cancel, OnFormClosing writes the controls back and
 * keeps the dialog open if the name or serial is empty.
 */
using System;
using System.Windows.Forms;
using Perception.Common;
using System.Drawing;
using System.Collections.Generic;

namespace ConfigurationManager
{
	/// <summary>
	/// Summary description for MainframeSelect.
	/// </summary>
	internal partial class MainframeSelect : System.Windows.Forms.Form
	{
		#region control locations

		/// <summary>
		/// Pixel offsets inside pictureBoxMainframe, since the overlay labels become its children
		/// in the constructor.
		/// </summary>
		private const int WIDTH_BOARD = 30;
		private const int Y_POSITION_BOARDS_TOW = 90;
		private const int X_POSITION_ITF_BOARD_TOW = 35;

		private const int Y_POSITION_BOARDS_19 = 50;
		private const int X_POSITION_ITF_BOARD_19 = 5;

		private const int Y_POSITION_BOARDS_5i = 50;
		private const int X_POSITION_ITF_BOARD_5i = 5;

		private const int Y_POSITION_BOARDS_2i = 50;
		private const int X_POSITION_ITF_BOARD_2i = 5;
		#endregion

		#region mainframeTypes
		/// <summary>
		/// Codes compared with MainframeOptions.MainframeType in
		/// comboBoxMainframes_SelectedIndexChanged; codes 10, 11, 20 and 30 leave the overlay
		/// labels where they already are.
		/// </summary>
		private const int MFTYPE_GENESIS_TOWER = 0;
		private const int MFTYPE_GENESIS_RACK = 1;
		private const int MFTYPE_GENESIS_5i = 2;
		private const int MFTYPE_GENESIS_2i = 3;
		private const int MFTYPE_GENESIS_3i = 4;
		private const int MFTYPE_LIB_SMALL = 10;
		private const int MFTYPE_LIB_LARGE = 11;
		private const int MFTYPE_BE256 = 20;
		private const int MFTYPE_MULTPRO = 30;
		#endregion
				
		/// <summary>
		/// Set only by the selection handlers, so these stay null if no item is ever selected.
		/// </summary>
		private string m_strMainframePartnumber;
		private string m_strInterfacePartnumber;
		private Mainframe m_MainFrame;

        /// <summary>
        /// The order these are added in Load makes the list index equal to m_MainFrame.Revision: 0
        /// is IM1, 1 is IM1_FO and 2 is IM2, the indexes comboBoxInterface_SelectedIndexChanged
        /// tests.
        /// </summary>
        private const String IM1 = "IM 1";
        private const String IM1_FO = "IM 1 with Optical network (1-G050-2)";
        private const String IM2 = "IM 2";


		/// <summary>
		/// When New is false the chassis group is disabled, so the chassis type can't change, but
		/// every other field stays editable.
		/// </summary>
		public MainframeSelect(Mainframe mainframe, bool New)
		{
			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();

			// Lifts the upper limit so that assigning the stored DiskSize1 in Load can't fall
			// above the range, which NumericUpDown rejects with an exception.
			nudDiskSize.Maximum = Decimal.MaxValue;

			// Reparenting draws the overlays on top of the chassis image and makes their Location
			// relative to it; sizing them to panel_blank gives every panel image the same frame.
			lblInterface.Parent = pictureBoxMainframe;
			lblMasterSlave.Parent = pictureBoxMainframe;
			lblInterface.Size = ConfigurationManager.Properties.Resources.panel_blank.Size;
			lblMasterSlave.Size = ConfigurationManager.Properties.Resources.panel_blank.Size;

			

			this.m_MainFrame = mainframe;
            this.grpMainframe.Enabled = New;
		}

		/// <summary>
		/// Gets the Mainframe part number
		/// </summary>
		public string MainframePartNumber
		{ get { return this.m_strMainframePartnumber; } }

		/// <summary>
		/// Gets the Interface part number
		/// </summary>
		public string InterfacePartNumber
		{ get { return this.m_strInterfacePartnumber; } }

		private void MainframeSelect_Load(object sender, System.EventArgs e)
		{
			foreach (MainframeOptions mfOption in Program.m_ConfigOptions.Mainframes)
			{
				this.comboBoxMainframes.Items.Add(mfOption);
				// Selecting inside the loop fires comboBoxMainframes_SelectedIndexChanged, which
				// sets the picture and part number; with no match, the fallback below picks index
				// 0.
				if (mfOption.MainframeType == m_MainFrame.MainframeType)
				{
					this.comboBoxMainframes.SelectedItem = mfOption;
				}
			}
            
            cmbItfModel.Items.Add(IM1);
            cmbItfModel.Items.Add(IM1_FO);
            cmbItfModel.Items.Add(IM2);
            // Fires cmbItfModel_SelectedIndexChanged, which fills and selects comboBoxInterfaces;
            // Revision must be 0 to 2 or the assignment throws.
            cmbItfModel.SelectedIndex = m_MainFrame.Revision;

			this.chkMasterSlave.Checked = (this.m_MainFrame.MasterSlave != 0);
			// Called directly because setting Checked to its current value (false) raises no
			// CheckedChanged, which would leave the overlay without an image.
			chkMasterSlave_CheckedChanged(chkMasterSlave, EventArgs.Empty);

			if (this.comboBoxMainframes.SelectedItem == null)
				this.comboBoxMainframes.SelectedIndex = 0;

			this.nudDiskSize.Value = Convert.ToDecimal(m_MainFrame.DiskSize1);

			this.textBoxName.Text = m_MainFrame.NetworkName;
			this.textBoxSerial.Text = m_MainFrame.SerialNumber;

			this.textBoxIP.Text = m_MainFrame.IPAddress;
			this.textBoxIP.BorderStyle = this.textBoxIP.BorderStyle;

			this.textBoxDefaultGateway.Text = m_MainFrame.DefaultGateway;
			this.textBoxDefaultGateway.BorderStyle = this.textBoxDefaultGateway.BorderStyle;

			this.textBoxSubnetMask.Text = m_MainFrame.SubnetMask;
			this.textBoxSubnetMask.BorderStyle = this.textBoxSubnetMask.BorderStyle;

			// Nonzero means on; OnFormClosing writes -1 for on and 0 for off, as it does for
			// MasterSlave.
			this.chkDHCP.Checked = (m_MainFrame.DHCP != 0);
		}

		/// <summary>
		/// Picks the overlay from the model index and the option's flags, with IRIG or GPS taking
		/// priority over SCSI; IM 2 has no SCSI image. For example, index 1 with SCSI 1 and IRIG
		/// and GPS 0 gives panel_interface_fo_scsi.
		/// </summary>
		private void comboBoxInterface_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			InterfaceOptions itfOption = this.comboBoxInterfaces.SelectedItem as InterfaceOptions;
			if (itfOption == null)
				return;

			// A null selection, as happens when the list is cleared, returns early above and
			// leaves labels and part number unchanged.
			labelItfModel.Text = itfOption.Model;
			labelItfDescription.Text = itfOption.Description;
            int ItfModel = cmbItfModel.SelectedIndex;
            if (ItfModel == 2)
            {
                if (itfOption.IRIG != 0 || itfOption.GPS != 0)
                    lblInterface.Image = ConfigurationManager.Properties.Resources.panel_IM2_fo1_irig;
                else
                    lblInterface.Image = ConfigurationManager.Properties.Resources.panel_IM2_fo1_blank;
            }
            else if (ItfModel == 1)
            {
                if (itfOption.IRIG != 0 || itfOption.GPS != 0)
                    lblInterface.Image = ConfigurationManager.Properties.Resources.panel_interface_fo_irig;
                else if (itfOption.SCSI != 0)
                    lblInterface.Image = ConfigurationManager.Properties.Resources.panel_interface_fo_scsi;
                else
                    lblInterface.Image = ConfigurationManager.Properties.Resources.panel_interface_fo_blank;
            }
            else if (itfOption.IRIG != 0 || itfOption.GPS != 0)
				lblInterface.Image = ConfigurationManager.Properties.Resources.panel_interface_irig;
			else if (itfOption.SCSI != 0)
				lblInterface.Image = ConfigurationManager.Properties.Resources.panel_interface_scsi;
			else
				lblInterface.Image = ConfigurationManager.Properties.Resources.panel_interface_blank;
			this.m_strInterfacePartnumber = itfOption.PartNumber;

			// The disk size panel is enabled only for options with SCSI.
			this.pnlSCSI.Enabled = (itfOption.SCSI != 0);
		}

		private void comboBoxMainframes_SelectedIndexChanged(object sender, System.EventArgs e)
		{

			MainframeOptions mfOption = this.comboBoxMainframes.SelectedItem as MainframeOptions;
			if (mfOption == null)
				return;
			
			labelMfModel.Text = mfOption.Model;
			labelMfDescription.Text = mfOption.Description;

			// 3i reuses the 2i positions.
			switch (mfOption.MainframeType)
			{
				case MFTYPE_GENESIS_TOWER:
					// Tower puts the master/slave overlay at x 5 and the interface at 35; the
					// other chassis swap these, with the interface at 5 and master/slave at 35.
					this.lblInterface.Location = new System.Drawing.Point(X_POSITION_ITF_BOARD_TOW, Y_POSITION_BOARDS_TOW);
					this.lblMasterSlave.Location = new System.Drawing.Point(5, Y_POSITION_BOARDS_TOW);
					break;
				case MFTYPE_GENESIS_RACK:
					this.lblInterface.Location = new System.Drawing.Point(X_POSITION_ITF_BOARD_19, Y_POSITION_BOARDS_19);
					this.lblMasterSlave.Location = new System.Drawing.Point(X_POSITION_ITF_BOARD_TOW, Y_POSITION_BOARDS_19);
					break;
				case MFTYPE_GENESIS_5i:
					this.lblInterface.Location = new System.Drawing.Point(X_POSITION_ITF_BOARD_5i, Y_POSITION_BOARDS_5i);
					this.lblMasterSlave.Location = new System.Drawing.Point(X_POSITION_ITF_BOARD_TOW, Y_POSITION_BOARDS_5i);
					break;
				case MFTYPE_GENESIS_2i:
					this.lblInterface.Location = new System.Drawing.Point(X_POSITION_ITF_BOARD_2i, Y_POSITION_BOARDS_2i);
					this.lblMasterSlave.Location = new System.Drawing.Point(X_POSITION_ITF_BOARD_TOW, Y_POSITION_BOARDS_2i);
					break;
				case MFTYPE_GENESIS_3i:
					this.lblInterface.Location = new System.Drawing.Point(X_POSITION_ITF_BOARD_2i, Y_POSITION_BOARDS_2i);
					this.lblMasterSlave.Location = new System.Drawing.Point(X_POSITION_ITF_BOARD_TOW, Y_POSITION_BOARDS_2i);
					break;
				case MFTYPE_LIB_SMALL:
					break;
				case MFTYPE_LIB_LARGE:
					break;
				case MFTYPE_BE256:
					break;
				case MFTYPE_MULTPRO:
					break;
			}

			// Wraps the resource image in a new Bitmap looked up by the option's ImageName.
			Image image;
			using (Image resImage = ConfigurationManager.Properties.Resources.ResourceManager.GetObject(mfOption.ImageName) as Image)
				image = new Bitmap(resImage);
			Image oldImage = this.pictureBoxMainframe.Image;
			this.pictureBoxMainframe.Image = image;
			if (oldImage != null)
				oldImage.Dispose();

			this.m_strMainframePartnumber = mfOption.PartNumber;
		}

		private void chkMasterSlave_CheckedChanged(object sender, System.EventArgs e)
		{
			if (this.chkMasterSlave.Checked)
				this.lblMasterSlave.Image = ConfigurationManager.Properties.Resources.panel_master_slave;
			else
				this.lblMasterSlave.Image = ConfigurationManager.Properties.Resources.panel_blank;
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// The base call runs FormClosing handlers first; the Cancel button sets DialogResult
			// to Cancel, so nothing is written back.
			base.OnFormClosing (e);
			if (this.DialogResult == DialogResult.Cancel)
				return;

			MainframeOptions mfOption = this.comboBoxMainframes.SelectedItem as MainframeOptions;
			if (mfOption != null)
				this.m_MainFrame.MainframeType = mfOption.MainframeType;

			InterfaceOptions itfOption = this.comboBoxInterfaces.SelectedItem as InterfaceOptions;
			if (itfOption != null)
			{
				this.m_MainFrame.GPS = itfOption.GPS;
				this.m_MainFrame.IRIG = itfOption.IRIG;
				this.m_MainFrame.SCSI = itfOption.SCSI;
			}
            // Stored as the combo index, matching how Load reads Revision back.
            this.m_MainFrame.Revision = this.cmbItfModel.SelectedIndex;
            
			if (this.chkMasterSlave.Checked)
				this.m_MainFrame.MasterSlave = -1;
			else
				this.m_MainFrame.MasterSlave = 0;

			// These values are written before the name and serial checks, so a close refused below
			// still leaves them changed on the mainframe.
			this.m_MainFrame.DiskSize1 = Convert.ToDouble(nudDiskSize.Value);

			//validate that network name was provided
			if (this.textBoxName.Text.Length <= 0)
			{
				PerceptionMessageBox.Show(ConfigurationManager.Properties.Resources.IDS_NO_MAINFRAME_NAME, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				// Cancelling the close keeps the dialog open for correction.
				e.Cancel = true;
				return;
			}
			this.m_MainFrame.NetworkName = this.textBoxName.Text;

			//validate that a serial number was provided
			if (this.textBoxSerial.Text.Length <= 0)
			{
				PerceptionMessageBox.Show(ConfigurationManager.Properties.Resources.IDS_INVALID_SERIAL, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				e.Cancel = true;
				return;
			}
			this.m_MainFrame.SerialNumber = this.textBoxSerial.Text;

			this.m_MainFrame.IPAddress = this.textBoxIP.Text;
			this.m_MainFrame.DefaultGateway = this.textBoxDefaultGateway.Text;
			this.m_MainFrame.SubnetMask = this.textBoxSubnetMask.Text;
			if (this.chkDHCP.Checked)
				this.m_MainFrame.DHCP = -1;
			else
				this.m_MainFrame.DHCP = 0;
		}

        /// <summary>
        /// Rebuilds the option list from InterfaceOptions2 for IM 2, otherwise from
        /// InterfaceOptions, offering only options with MasterSlave 0. It selects the option whose
        /// GPS, IRIG and SCSI match the mainframe's saved flags, and the last match wins. Those
        /// flags change only on close, so switching models reselects by the saved values.
        /// </summary>
        private void cmbItfModel_SelectedIndexChanged(object sender, EventArgs e)
        {
            String Item = this.cmbItfModel.SelectedItem as String;
            this.comboBoxInterfaces.Items.Clear();
            List<InterfaceOptions> listITF;
            if (String.Compare(Item, IM2) == 0)
                listITF = new List<InterfaceOptions>(Program.m_ConfigOptions.InterfaceOptions2);
            else
                listITF = new List<InterfaceOptions>(Program.m_ConfigOptions.InterfaceOptions);

            foreach (InterfaceOptions itfOption in listITF)
            {
                if (itfOption.MasterSlave == 0)
                {
                    this.comboBoxInterfaces.Items.Add(itfOption);
                    if ((itfOption.GPS == m_MainFrame.GPS) && (itfOption.IRIG == m_MainFrame.IRIG) && (itfOption.SCSI == m_MainFrame.SCSI))
                        this.comboBoxInterfaces.SelectedItem = itfOption;
                }
            }
            // The chosen list must hold at least one option with MasterSlave 0, since setting
            // index 0 on an empty combo throws.
            if (this.comboBoxInterfaces.SelectedItem == null)
                this.comboBoxInterfaces.SelectedIndex = 0;
        }

	}
}
