/*
 * MDI child that shows one mainframe of the configuration: the chassis picture of its type, one
 * panel picture per recorder slot (named by the module options' Image) and the power switch. In
 * advanced mode a module dragged from the Modules palette into a free slot becomes a recorder of the
 * mainframe, a double-click on a recorder edits it and a double-click on the chassis edits the
 * mainframe. Edits are refused while the mainframe is powered on. Closing the window by the user
 * removes its mainframe from the configuration; closing the main form does not.
 */
using Perception.Common;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ConfigurationManager
{
    internal partial class MainframeWindow : Form
    {
        #region slot locations
        /// <summary>
        /// Pixel offsets inside pictureBoxMainframe, which holds the slot labels and the switch.
        /// </summary>
        private const int WIDTH_SLOT = 30;
        private const int X_POSITION_FIRST_SLOT = 10;
        private const int Y_POSITION_SLOTS = 40;
        #endregion

        /// <summary>
        /// Slot numbers become letters as in ModuleSelection: slot 2 gives 'A'.
        /// </summary>
        private const int nPositionToStringShift = (64 - 1);

        private Mainframe m_Mainframe;
        private CMainForm m_MainForm;
        private MainframeOptions m_Options;
        private bool m_bRunning = false;
        /// <summary>
        /// Set when the mainframe has no options; the window then closes and removes the
        /// mainframe without asking.
        /// </summary>
        private bool m_bProblem = false;
        /// <summary>
        /// One label per recorder slot, indexed by slot number.
        /// </summary>
        private RecorderList m_Slots = new RecorderList();

        public MainframeWindow(Mainframe mainframe, CMainForm mainForm)
        {
            m_Mainframe = mainframe;
            m_MainForm = mainForm;

            // Required for Windows Form Designer support
            InitializeComponent();

            Text = m_Mainframe.NetworkName;

            // A mainframe without options is reported once the window loads.
            m_Options = Program.m_ConfigOptions.MainframeOptionsFromMainframe(m_Mainframe);
            if (m_Options != null)
                ShowMainframe(m_Options);
        }

        /// <summary>
        /// Gets the mainframe shown
        /// </summary>
        internal Mainframe Mainframe
        {
            get { return m_Mainframe; }
        }

        /// <summary>
        /// Gets whether the mainframe is powered on
        /// </summary>
        internal bool IsRunning
        {
            get { return m_bRunning; }
        }

        public override string ToString()
        {
            return m_Mainframe.NetworkName;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (m_Options == null)
            {
                // The main form reports it and closes this window.
                m_bProblem = true;
                m_MainForm.MainframeProblem(m_Mainframe, this);
                return;
            }

            // Checked once the windows loaded before have had their turn, so that a window
            // closed for a problem closes before this one reports its own.
            BeginInvoke(new MethodInvoker(CheckRecorders));
            ShowRecorders();

            if (m_MainForm.AutoPower)
                StartMainframe();
        }

        /// <summary>
        /// A recorder outside the chassis' slots can't be shown; the main form takes it out.
        /// </summary>
        private void CheckRecorders()
        {
            foreach (Recorder recorder in m_Mainframe.Recorders)
            {
                if (m_Slots[recorder.Slot] == null)
                    m_MainForm.RecorderProblem(m_Mainframe, recorder);
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            // Closing the main form closes the children with MdiFormClosing and keeps the mainframes.
            if (e.Cancel || e.CloseReason != CloseReason.UserClosing)
                return;

            if (!m_bProblem)
            {
                if (!CheckNotRunning())
                {
                    e.Cancel = true;
                    return;
                }
                string strMessage = string.Format(ConfigurationManager.Properties.Resources.IDS_MAINFRAME_QUESTION_REMOVE, m_Mainframe.NetworkName, Environment.NewLine);
                if (PerceptionMessageBox.Show(strMessage, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) != DialogResult.Yes)
                {
                    e.Cancel = true;
                    return;
                }
            }
            m_MainForm.RemoveMainframe(m_Mainframe);
        }

        #region Power

        internal void StartMainframe()
        {
            if (m_bRunning)
                return;
            m_bRunning = true;
            pictureBoxPower.Image = ConfigurationManager.Properties.Resources.simulator_rack_switch_on_20x10_ULC10x16;
        }

        /// <summary>
        /// Powers the mainframe off; with Ask the user confirms first.
        /// </summary>
        internal void StopMainframe(bool Ask)
        {
            if (!m_bRunning)
                return;
            if (Ask)
            {
                string strMessage = string.Format(ConfigurationManager.Properties.Resources.IDS_MAINFRAME_QUESTION_POWEROFF, m_Mainframe.NetworkName, Environment.NewLine);
                if (PerceptionMessageBox.Show(strMessage, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) != DialogResult.Yes)
                    return;
            }
            m_bRunning = false;
            pictureBoxPower.Image = ConfigurationManager.Properties.Resources.simulator_rack_switch_off_20x10_ULC10x16;
        }

        #endregion

        /// <summary>
        /// Exports the mainframe to a file of its own.
        /// </summary>
        internal void SaveMainframe(string FileName)
        {
            m_Mainframe.Save(FileName);
        }

        #region Showing

        /// <summary>
        /// Sizes the window to the chassis picture and lays one label per recorder slot over it.
        /// </summary>
        private void ShowMainframe(MainframeOptions options)
        {
            Bitmap chassis = new Bitmap(ChassisPicture(options));
            pictureBoxMainframe.Image = chassis;
            pictureBoxMainframe.Size = chassis.Size;
            ClientSize = chassis.Size;

            // The slots run from the first slot (the interface) to the last recorder slot.
            int nSlotCount = Math.Max(1, options.FirstRecorderSlot + options.RecorderSlots - options.FirstSlot);
            int nStep = Math.Min(WIDTH_SLOT, (chassis.Width - 2 * X_POSITION_FIRST_SLOT) / nSlotCount);
            int nHeight = chassis.Height - 2 * Y_POSITION_SLOTS;

            m_Slots.StartIndex = options.FirstRecorderSlot;
            for (int i = 0; i < options.RecorderSlots; i++)
            {
                int nSlot = options.FirstRecorderSlot + i;
                Label slot = new Label();
                slot.Location = new Point(X_POSITION_FIRST_SLOT + (nSlot - options.FirstSlot) * nStep, Y_POSITION_SLOTS);
                slot.Size = new Size(nStep - 2, nHeight);
                slot.Tag = nSlot;
                slot.AllowDrop = true;
                slot.ContextMenu = contextMenuMainframe;
                slot.DragEnter += new DragEventHandler(Slot_DragEnter);
                slot.DragDrop += new DragEventHandler(Slot_DragDrop);
                slot.DoubleClick += new EventHandler(Slot_DoubleClick);
                pictureBoxMainframe.Controls.Add(slot);
                m_Slots.Add(slot);
            }
        }

        /// <summary>
        /// The simulator picture of the mainframe type; other types show the options' picture.
        /// </summary>
        private Bitmap ChassisPicture(MainframeOptions options)
        {
            switch (m_Mainframe.MainframeType)
            {
                case 0:
                    return ConfigurationManager.Properties.Resources.simulator_tower_281x393;
                case 1:
                    return ConfigurationManager.Properties.Resources.simulator_rack_521x334;
                case 2:
                    return ConfigurationManager.Properties.Resources.simulator_5i_204x334;
                case 3:
                    return ConfigurationManager.Properties.Resources.simulator_2i_204x334;
                case 4:
                    return ConfigurationManager.Properties.Resources.Simulator_3i_ManufactoringTests_326x384;
            }
            return new Bitmap(ConfigurationManager.Properties.Resources.ResourceManager.GetObject(options.ImageName) as Image);
        }

        /// <summary>
        /// Puts each recorder's panel picture into its slot, the blank panel into free slots.
        /// </summary>
        private void ShowRecorders()
        {
            foreach (Label slot in m_Slots)
            {
                slot.Image = new Bitmap(ConfigurationManager.Properties.Resources.panel_blank, slot.Size);
                toolTip.SetToolTip(slot, string.Empty);
            }

            foreach (Recorder recorder in m_Mainframe.Recorders)
            {
                Label slot = m_Slots[recorder.Slot];
                if (slot == null)
                    continue;

                RecorderOptions options = Program.m_ConfigOptions.RecorderOptionsFromRecorder(recorder);
                Image panel = null;
                if (options != null)
                    panel = ConfigurationManager.Properties.Resources.ResourceManager.GetObject(options.ImageName) as Image;
                if (panel == null)
                    panel = ConfigurationManager.Properties.Resources.panel_blank;
                slot.Image = new Bitmap(panel, slot.Size);

                string strSlot = Convert.ToChar(recorder.Slot + nPositionToStringShift).ToString();
                toolTip.SetToolTip(slot, string.Format(ConfigurationManager.Properties.Resources.IDS_TOOLTIP, strSlot, options == null ? recorder.PartNumber : options.ToString(), recorder.SerialNumber));
            }
        }

        #endregion

        #region Editing

        /// <summary>
        /// The recorder that covers a slot, or null when the slot is free.
        /// </summary>
        private Recorder RecorderAt(int nSlot)
        {
            foreach (Recorder recorder in m_Mainframe.Recorders)
            {
                if (nSlot >= recorder.Slot && nSlot < recorder.Slot + Math.Max(1, recorder.NumSlots))
                    return recorder;
            }
            return null;
        }

        /// <summary>
        /// Whether a module of NumSlots slots fits from nSlot on.
        /// </summary>
        private bool SlotsFree(int nSlot, int NumSlots)
        {
            for (int i = nSlot; i < nSlot + Math.Max(1, NumSlots); i++)
            {
                if (m_Slots[i] == null || RecorderAt(i) != null)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Tells the user and gives false while the mainframe is powered on.
        /// </summary>
        private bool CheckNotRunning()
        {
            if (!m_bRunning)
                return true;
            string strMessage = string.Format(ConfigurationManager.Properties.Resources.IDS_NOT_ALLOWED_WHILE_RUNNING, m_Mainframe.NetworkName);
            PerceptionMessageBox.Show(strMessage, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return false;
        }

        /// <summary>
        /// Adds a recorder made from the options into a free slot.
        /// </summary>
        internal bool AddModule(RecorderOptions options, int nSlot)
        {
            if (!CheckNotRunning())
                return false;
            if (!SlotsFree(nSlot, options.NumSlots))
                return false;

            Recorder recorder = new Recorder(options);
            recorder.Slot = nSlot;
            m_Mainframe.AddRecorder(recorder);
            ShowRecorders();
            return true;
        }

        /// <summary>
        /// Edits the recorder in ModuleSelection.
        /// </summary>
        internal void EditRecorder(Recorder recorder)
        {
            if (!CheckNotRunning())
                return;
            using (ModuleSelection dlg = new ModuleSelection(recorder))
            {
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
            }
            m_Mainframe.Dirty = true;
            ShowRecorders();
        }

        /// <summary>
        /// Edits the mainframe in MainframeSelect; its type stays. A name or serial number that
        /// another mainframe already holds is refused as Configuration.MainframeExists refuses it,
        /// and so is an IP address that another mainframe already uses; the previous ones are kept.
        /// </summary>
        internal void EditMainframe()
        {
            if (!CheckNotRunning())
                return;
            string strIPAddress = m_Mainframe.IPAddress;
            string strName = m_Mainframe.NetworkName;
            string strSerialNumber = m_Mainframe.SerialNumber;
            using (MainframeSelect dlg = new MainframeSelect(m_Mainframe, false))
            {
                if (dlg.ShowDialog(this) == DialogResult.Cancel)
                    return;
            }

            Configuration others = new Configuration();
            foreach (Form form in m_MainForm.MdiChildren)
            {
                MainframeWindow other = form as MainframeWindow;
                if (other != null && other != this)
                    others.AddMainframe(other.m_Mainframe);
            }
            if (others.MainframeExists(m_Mainframe))
            {
                m_Mainframe.NetworkName = strName;
                m_Mainframe.SerialNumber = strSerialNumber;
            }

            foreach (Mainframe other in others.Mainframes)
            {
                if (m_Mainframe.DHCP == 0 && other.DHCP == 0 && m_Mainframe.IPAddress == other.IPAddress)
                {
                    string strMessage = string.Format(ConfigurationManager.Properties.Resources.IDS_MESSAGE_DUPLICATED_IP, m_Mainframe.IPAddress, other.NetworkName, Environment.NewLine);
                    PerceptionMessageBox.Show(strMessage, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    m_Mainframe.IPAddress = strIPAddress;
                    break;
                }
            }
            Text = m_Mainframe.NetworkName;
        }

        #endregion

        #region GUI_callbacks

        private void Slot_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.None;
            RecorderOptions options = e.Data.GetData(typeof(RecorderOptions)) as RecorderOptions;
            Label slot = sender as Label;
            if (options != null && slot != null && m_MainForm.AdvancedMode && SlotsFree((int)slot.Tag, options.NumSlots))
                e.Effect = DragDropEffects.Copy;
        }

        private void Slot_DragDrop(object sender, DragEventArgs e)
        {
            RecorderOptions options = e.Data.GetData(typeof(RecorderOptions)) as RecorderOptions;
            Label slot = sender as Label;
            if (options == null || slot == null || !m_MainForm.AdvancedMode)
                return;
            AddModule(options, (int)slot.Tag);
        }

        private void Slot_DoubleClick(object sender, EventArgs e)
        {
            Label slot = sender as Label;
            if (slot == null || !m_MainForm.AdvancedMode)
                return;
            Recorder recorder = RecorderAt((int)slot.Tag);
            if (recorder != null)
                EditRecorder(recorder);
        }

        private void pictureBoxMainframe_DoubleClick(object sender, EventArgs e)
        {
            if (m_MainForm.AdvancedMode)
                EditMainframe();
        }

        private void pictureBoxPower_Click(object sender, EventArgs e)
        {
            if (m_bRunning)
                StopMainframe(true);
            else
                StartMainframe();
        }

        /// <summary>
        /// Works out the menu state from the slot it was opened on.
        /// </summary>
        private void contextMenuMainframe_Popup(object sender, EventArgs e)
        {
            Label slot = contextMenuMainframe.SourceControl as Label;
            menuItemEditModule.Enabled = m_MainForm.AdvancedMode && slot != null && RecorderAt((int)slot.Tag) != null;
            menuItemEditMainframe.Enabled = m_MainForm.AdvancedMode;
            menuItemPowerOn.Enabled = !m_bRunning;
            menuItemPowerOff.Enabled = m_bRunning;
        }

        private void menuItemEditModule_Click(object sender, EventArgs e)
        {
            Label slot = contextMenuMainframe.SourceControl as Label;
            if (slot == null)
                return;
            Recorder recorder = RecorderAt((int)slot.Tag);
            if (recorder != null)
                EditRecorder(recorder);
        }

        private void menuItemEditMainframe_Click(object sender, EventArgs e)
        {
            EditMainframe();
        }

        private void menuItemPowerOn_Click(object sender, EventArgs e)
        {
            StartMainframe();
        }

        private void menuItemPowerOff_Click(object sender, EventArgs e)
        {
            StopMainframe(true);
        }

        private void menuItemSave_Click(object sender, EventArgs e)
        {
            m_MainForm.SaveConfiguration();
        }

        #endregion
    }
}
