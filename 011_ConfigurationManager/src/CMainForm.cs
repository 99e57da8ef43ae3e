/*
 * Main MDI window of the editor: it holds one Configuration and shows each of its mainframes in
 * its own MainframeWindow child, and Open, New, Add and Import keep the model and the child list
 * in step. File commands call CheckDirty first. New then clears the children, and Open loads the
 * file, builds one child per mainframe and records the path through SaveMRU, which writes the four
 * recent-file slots to application settings. Menus work out their state in their Popup handlers
 * from the current children and configuration, so nothing has to keep them in sync. Child windows
 * call back into the internal methods to save, to remove mainframes and to report hardware
 * problems. Closing the form asks for confirmation and stops every mainframe.
 */
using Perception.Common;
using Perception.Win32;
using System;
using System.IO;
using System.Windows.Forms;

namespace ConfigurationManager
{
    internal partial class CMainForm : Form, IOfflineFileLoader
    {
        /// <summary>
        /// Replaced wholesale by New and Open; the child windows are rebuilt at the same time from
        /// its Mainframes.
        /// </summary>
        private Configuration m_Configuration = new Configuration();
        /// <summary>
        /// Path used by Save. Empty means no file yet, so Save falls through to Save As and the
        /// caption shows the untitled text.
        /// </summary>
        private string m_strFileNameXML = string.Empty;

        /// <summary>
        /// The configuration and mainframe commands share one open and one save dialog, so each
        /// handler resets title, filter and file name before showing them. The initial directory is
        /// set once by CreateDefaultFolder.
        /// </summary>
        private OpenFileDialog openDialog = new OpenFileDialog();
        private SaveFileDialog saveDialog = new SaveFileDialog();

        /// <summary>
        /// Fixed for the form's lifetime: it decides whether the View menu exists at all and
        /// whether New, Save and Add are visible.
        /// </summary>
        private bool m_bAdvanced = false;
        /// <summary>
        /// Only stored here and exposed through AutoPower; this form never reads it otherwise.
        /// </summary>
        private bool m_bAutoPower = false;
        private bool m_bShowHelp = true;
        /// <summary>
        /// Single modeless module window, created on first use and created again once the old one
        /// has been disposed.
        /// </summary>
        private ModuleSelection m_Modules = null;

        // Constructor
        public CMainForm(string arg, bool Advanced, bool PowerOn, bool ShowHelp)
        {
            // Initialize variables
            m_bAdvanced = Advanced;
            m_bAutoPower = PowerOn;
            m_bShowHelp = ShowHelp;

            // Required for Windows Form Designer support
            InitializeComponent();

            // Runs before any Open, so the dialogs start in the default folder and a relative
            // command-line path resolves against it as the current directory.
            CreateDefaultFolder();

            // Advanced mode
            // remove view module menu item
            if (!m_bAdvanced)
            {
                // The View menu is removed rather than hidden, so the module command cannot be
                // reached in simple mode.
                mainMenu1.MenuItems.Remove(menuItemView);
            }

            // Recently opened files
            // -> setup mru tags
            menuItemMRU1.Tag = ConfigurationManager.Properties.Settings.Default.MRU1;
            // The four slots map in order to the four MRU settings; SaveMRU writes them back in
            // the same order.
            menuItemMRU2.Tag = ConfigurationManager.Properties.Settings.Default.MRU2;
            menuItemMRU3.Tag = ConfigurationManager.Properties.Settings.Default.MRU3;
            menuItemMRU4.Tag = ConfigurationManager.Properties.Settings.Default.MRU4;
            // -> fill mru menu items with content
            for (int i = 0; i < menuItemRecentOpened.MenuItems.Count; i++)
            {
                // Tags hold the raw paths, and Text is only the numbered label. An empty setting
                // leaves that item's text untouched.
                string strMru = menuItemRecentOpened.MenuItems[i].Tag as string;
                if (!string.IsNullOrEmpty(strMru))
                {
                    // The number is the one-based slot, e.g. index 0 gives "1"; it is passed to
                    // IDS_MRU first and the path second.
                    menuItemRecentOpened.MenuItems[i].Text = string.Format(ConfigurationManager.Properties.Resources.IDS_MRU, (i + 1).ToString(), menuItemRecentOpened.MenuItems[i].Tag as string);
                }
            }

            // Load the file, if there is any to be loaded
            // -> check if there is a file in the command line, if so try to open it
            if (!string.IsNullOrEmpty(arg))
            {
                // A command-line file takes precedence; the last-used file is reopened only when
                // no argument is given.
                Open(arg);
            }
            // -> otherwise get the last recently opened mru, if there is any to open
            else if (!string.IsNullOrEmpty(ConfigurationManager.Properties.Settings.Default.MRU1))
            {
                Open(ConfigurationManager.Properties.Settings.Default.MRU1);
            }

            // Set caption correctly
            UpdateCaption();
        }

        /// <summary>
        /// Recomputes enabled and visible state every time the File menu opens.
        /// </summary>
        private void MenuItemFile_Popup(object sender, EventArgs e)
        {
            int MaineframeCount = 0;
            if (m_Configuration != null)
            {
                MaineframeCount = m_Configuration.Mainframes.Length;
            }

            // Enable/disable state of menu items
            menuItemAddMf.Enabled = (MaineframeCount < 10);
            // At most ten mainframes can be added from the menu: with 9 loaded Add stays enabled,
            // with 10 it is disabled. Import is not gated here.
            menuItemNew.Enabled = (MaineframeCount > 0);
            // New, Remove, Export, Save and Save As need at least one mainframe, so an empty
            // configuration cannot be saved from the menu.
            menuItemRemoveMf.Enabled = (MaineframeCount > 0);
            menuItemExportMF.Enabled = (MaineframeCount > 0);
            menuItemSave.Enabled = (MaineframeCount > 0);
            menuItemSaveAs.Enabled = (MaineframeCount > 0);
            // Uses the first slot's label as the signal. SaveMRU always fills slot 0, so any
            // successful open or save enables the menu.
            menuItemRecentOpened.Enabled = !string.IsNullOrEmpty(menuItemMRU1.Text);


            // Simple or Advanced mode, default simple mode
            // - simple mode (not advanced): menuItemNew, menuItemSave, menuItemAddMf hidden
            menuItemNew.Visible = this.m_bAdvanced;
            // Visibility is reapplied on every popup; the enabled state above is still computed
            // for the hidden items.
            menuItemSave.Visible = this.m_bAdvanced;
            menuItemAddMf.Visible = this.m_bAdvanced;
        }

        /// <summary>
        /// A Cancel in the unsaved-changes prompt leaves the current configuration and windows
        /// untouched.
        /// </summary>
        private void MenuItemNew_Click(object sender, EventArgs e)
        {
            // New
            // -> nothing yet opened or chackDirty OK, do: 1. create new configuration
            if (!this.CheckDirty())
            {
                return;
            }
            New();
            UpdateCaption();
        }

        /// <summary>
        /// Open runs CheckDirty itself, so the unsaved-changes prompt appears only after the file
        /// has been chosen.
        /// </summary>
        private void MenuItemOpen_Click(object sender, EventArgs e)
        {
            // Open configuration file
            openDialog.AddExtension = true;
            openDialog.Title = ConfigurationManager.Properties.Resources.IDS_OPEN_CONFIG_FILE_CAPTION;
            openDialog.Filter = ConfigurationManager.Properties.Resources.IDS_OFFLINE_LOAD_FILE_FILTER;
            openDialog.FileName = string.Empty;
            if (openDialog.ShowDialog() != DialogResult.OK)
                return;
            Open(openDialog.FileName);

            UpdateCaption();
        }

        /// <summary>
        /// Also reached from CheckDirty and SaveConfiguration, with this form as sender.
        /// </summary>
        private void MenuItemSave_Click(object sender, EventArgs e)
        {
            // does current file name is empty (new configuration loaded)
            // -> call SaveAs dialog instead
            if (string.IsNullOrEmpty(m_strFileNameXML))
            {
                // Save As asks for a path and, on OK, stores it, so later saves go straight to
                // that file.
                MenuItemSaveAs_Click(sender, e);
                return;
            }

            // do not call savedialog for this cases !
            m_Configuration.Save(m_strFileNameXML);
            // Saving also moves the path to the top of the recent list.
            SaveMRU(m_strFileNameXML);
        }

        private void MenuItemSaveAs_Click(object sender, EventArgs e)
        {
            // Save file
            saveDialog.AddExtension = true;
            saveDialog.Title = ConfigurationManager.Properties.Resources.IDS_SAVE_CONFIG_FILE_CAPTION;
            saveDialog.Filter = ConfigurationManager.Properties.Resources.IDS_OFFLINE_SAVE_FILE_FILTER;
            // Seeds the dialog with the current path, which is empty for an untitled
            // configuration.
            saveDialog.FileName = m_strFileNameXML;
            if (saveDialog.ShowDialog() == DialogResult.OK)
            {
                this.Cursor = Cursors.WaitCursor;

                // The chosen path replaces the current one before saving, so Save and the caption
                // use it from now on.
                m_strFileNameXML = saveDialog.FileName;
                m_Configuration.Save(m_strFileNameXML);
                SaveMRU(m_strFileNameXML);
                UpdateCaption();

                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Builds a mainframe through its selection dialog, adds it to the configuration and only
        /// then opens its editor window.
        /// </summary>
        private void menuItemAddMf_Click(object sender, EventArgs e)
        {
            // Show select dialog and allow change the setup
            Mainframe objMainframe = new Mainframe();
            MainframeSelect objMfDlg
                = new MainframeSelect(objMainframe, true);
            objMfDlg.ShowDialog();

            // Did the user cancel it ?
            // -> Abort and discard this newly configured mainframe
            if (objMfDlg.DialogResult == DialogResult.Cancel)
                return;

            // Only Cancel aborts; any other dialog result carries on. If the configuration rejects
            // the mainframe, no window is created, so model and children stay in step.
            if (!m_Configuration.AddMainframe(objMainframe))
                return;

            // Create and show the actual mainframe editor
            MainframeWindow objMainframeWnd = new MainframeWindow(objMainframe, this);
            // As an MDI child it appears in the Windows list and the power submenus and is reached
            // by StopAllMainframes, which all enumerate MdiChildren.
            objMainframeWnd.MdiParent = this;
            objMainframeWnd.Show();
        }

        /// <summary>
        /// Acts only on the active child; with no active child nothing happens. The configuration
        /// itself is not touched here.
        /// </summary>
        private void MenuItemRemoveMf_Click(object sender, EventArgs e)
        {
            // Current showing mainframe
            if (ActiveMdiChild != null)
                ActiveMdiChild.Close();
        }

        /// <summary>
        /// Imports a single mainframe file into the current configuration through OpenMainframe.
        /// </summary>
        private void menuItemImportMF_Click(object sender, EventArgs e)
        {
            // Open mainframe file
            openDialog.AddExtension = true;
            openDialog.Title = ConfigurationManager.Properties.Resources.IDS_OPEN_MAINFRAME_FILE_CAPTION;
            openDialog.Filter = ConfigurationManager.Properties.Resources.IDS_OFFLINE_MAINFRAME_FILE_FILTER_LOAD;
            openDialog.FileName = string.Empty;

            if (openDialog.ShowDialog() == DialogResult.OK)
                OpenMainframe(openDialog.FileName);
        }

        /// <summary>
        /// Exports only the active mainframe. If the active child is not a MainframeWindow, the
        /// command does nothing.
        /// </summary>
        private void menuItemExportMF_Click(object sender, EventArgs e)
        {
            MainframeWindow activeMdiChild = this.ActiveMdiChild as MainframeWindow;
            if (activeMdiChild == null)
            {
                return;
            }

            // Save mainframe file
            saveDialog.AddExtension = true;
            saveDialog.Title = ConfigurationManager.Properties.Resources.IDS_SAVE_MAINFRAME_FILE_CAPTION;
            saveDialog.Filter = ConfigurationManager.Properties.Resources.IDS_OFFLINE_MAINFRAME_FILE_FILTER_SAVE;
            // The default file name is the window text.
            saveDialog.FileName = activeMdiChild.Text;

            if (saveDialog.ShowDialog() != DialogResult.OK)
                return;


            // change cursor to wait cursor because jobs make take a while
            this.Cursor = Cursors.WaitCursor;
            activeMdiChild.SaveMainframe(saveDialog.FileName);
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Hides the slots whose label is empty.
        /// </summary>
        private void menuItemRecentOpened_Popup(object sender, EventArgs e)
        {
            foreach (MenuItem currentItem in menuItemRecentOpened.MenuItems)
            {
                currentItem.Visible = !string.IsNullOrEmpty(currentItem.Text);
            }
        }

        /// <summary>
        /// Shared click handler of all four MRU items. The path comes from Tag, not Text, because
        /// Text carries the number prefix.
        /// </summary>
        private void menuItemRecentOpened_Click(object sender, EventArgs e)
        {
            MenuItem _item = sender as MenuItem;
            if (_item == null)
            {
                return;
            }
            if (_item.Tag == null)
            {
                return;
            }

            // Open runs CheckDirty first and moves this path to slot 0 through SaveMRU.
            Open(_item.Tag.ToString());
        }


        private void MenuItemClose_Click(object sender, EventArgs e)
        {
            // Goes through OnFormClosing as a user close, so this command shows the same prompts
            // as the title bar close button.
            this.Close();
        }


        #region Module menu

        private void MenuItemModules_Click(object sender, EventArgs e)
        {
            // Open module dialog
            if (m_Modules == null || m_Modules.IsDisposed)
            {
                // A closed modeless form is disposed, so IsDisposed tells that a new instance is
                // needed.
                m_Modules = new ModuleSelection();
            }
            if (!m_Modules.Visible)
            {
                // Shown owned by this form when hidden; otherwise it is only brought to the front.
                m_Modules.Show(this);
            }
            else
            {
                m_Modules.Activate();
            }
        }

        #endregion


        #region Power

        /// <summary>
        /// Rebuilds both per-mainframe submenus from the current children every time the Power menu
        /// opens, so windows added or closed since the last popup are reflected.
        /// </summary>
        private void menuItemPower_Popup(object sender, EventArgs e)
        {
            // Clear all existing menu items
            while (menuItemPowerOn.MenuItems.Count > 0)
            {
                // Removes the entries of the previous popup; without this, every popup would
                // append duplicates.
                menuItemPowerOn.MenuItems.RemoveAt(0);
            }
            while (menuItemPowerOff.MenuItems.Count > 0)
            {
                menuItemPowerOff.MenuItems.RemoveAt(0);
            }


            // Fill with menu items, the mainframes in the MDI children
            foreach (Form form in MdiChildren)
            {
                MainframeWindow mainframeWindow = form as MainframeWindow;
                if (mainframeWindow == null)
                {
                    continue;
                }

                // Tag carries the window itself, so the click handlers act on it directly, and two
                // windows with equal text still map correctly.
                MenuItem menuOn = menuItemPowerOn.MenuItems.Add(mainframeWindow.Text, new EventHandler(this.MenuItemPowerOn_Click));
                menuOn.Tag = mainframeWindow;
                // Exactly one of the two entries for a window is enabled, based on its running
                // state when the menu opened.
                menuOn.Enabled = !mainframeWindow.IsRunning;

                MenuItem menuOff = menuItemPowerOff.MenuItems.Add(mainframeWindow.Text, new EventHandler(this.MenuItemPowerOff_Click));
                menuOff.Tag = mainframeWindow;
                menuOff.Enabled = mainframeWindow.IsRunning;
            }

            // Enable/disable
            menuItemPowerOn.Enabled = (menuItemPowerOn.MenuItems.Count > 0);
            // Submenus and the All commands are enabled whenever any mainframe window exists, even
            // if all are already running or all are stopped.
            menuItemPowerOff.Enabled = (menuItemPowerOff.MenuItems.Count > 0);
            menuItemPowerOnAll.Enabled = (menuItemPowerOn.MenuItems.Count > 0);
            menuItemPowerOffAll.Enabled = (menuItemPowerOff.MenuItems.Count > 0);
        }

        /// <summary>
        /// Powers on the window stored in the clicked item's Tag by the Power popup.
        /// </summary>
        private void MenuItemPowerOn_Click(object sender, EventArgs e)
        {
            // Power on
            MenuItem _item = sender as MenuItem;
            if (_item == null || _item.Tag == null)
            {
                return;
            }

            MainframeWindow objMainframe = _item.Tag as MainframeWindow;
            if (objMainframe == null)
            {
                return;
            }

            objMainframe.StartMainframe();
        }

        /// <summary>
        /// Stops the window from the clicked item's Tag and passes true, whereas Power Off All and
        /// closing the form pass false.
        /// </summary>
        private void MenuItemPowerOff_Click(object sender, EventArgs e)
        {
            // Power off
            MenuItem _item = sender as MenuItem;
            if (_item == null || _item.Tag == null)
            {
                return;
            }

            MainframeWindow objMainframe = _item.Tag as MainframeWindow;
            if (objMainframe == null)
            {
                return;
            }

            objMainframe.StopMainframe(true);
        }

        /// <summary>
        /// Calls StartMainframe on every mainframe window without asking, whatever its running
        /// state.
        /// </summary>
        private void menuItemPowerOnAll_Click(object sender, EventArgs e)
        {
            foreach (Form form in MdiChildren)
            {
                MainframeWindow mainframeWindow = form as MainframeWindow;
                if (mainframeWindow == null)
                {
                    continue;
                }

                mainframeWindow.StartMainframe();
            }
        }

        /// <summary>
        /// Only the No answer aborts; Yes stops every mainframe through StopAllMainframes.
        /// </summary>
        private void menuItemPowerOffAll_Click(object sender, EventArgs e)
        {
            DialogResult answer = PerceptionMessageBox.Show(ConfigurationManager.Properties.Resources.IDS_MAINFRAME_QUESTION_POWEROFF_ALL, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
            if (answer == DialogResult.No)
            {
                return;
            }

            StopAllMainframes();
        }

        #endregion


        #region Windows

        private void menuItemMainframes_Popup(object sender, EventArgs e)
        {
            foreach (Form frmChild in MdiChildren)
            {
                menuItemMainframes.MdiList = true;
            }
        }

        #endregion


        #region Help

        /// <summary>
        /// Shown modally and disposed explicitly, since a form closed after ShowDialog is hidden,
        /// not disposed.
        /// </summary>
        private void menuItemShowHelp_Click(object sender, EventArgs e)
        {
            // Show help
            HelpDialog help = new HelpDialog(false);
            help.ShowDialog(this);
            help.Dispose();
        }

        /// <summary>
        /// Shows the help page with its "don't show" checkbox once the form is up, unless /NoHelp
        /// was given or the user turned it off.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (m_bShowHelp && ConfigurationManager.Properties.Settings.Default.ShowHelp)
            {
                HelpDialog help = new HelpDialog(true);
                help.ShowDialog(this);
                help.Dispose();
            }
        }

        private void MenuItemAbout_Click(object sender, EventArgs e)
        {
            // Show about
            // -> use TorterioUI to open About box
            string strUiGuid = @"{77D72379-3232-0013-BBAA-2B6F0E8172EA}";
            var x = TorterioUI.TorterioUIPtr;
            // Passes this form's window handle and a fixed identifier string to the native about
            // dialog.
            TorterioUI.torterioAboutDlg(this.Handle, strUiGuid);
        }

        /// <summary>
        /// Toggles the setting and saves it at once, so the choice is kept even if the form is not
        /// closed normally.
        /// </summary>
        private void menuItemAutoStartHelp_Click(object sender, EventArgs e)
        {
            // Show help automatically con startup of the application
            menuItemAutoStartHelp.Checked = !menuItemAutoStartHelp.Checked;
            ConfigurationManager.Properties.Settings.Default.ShowHelp = menuItemAutoStartHelp.Checked;
            ConfigurationManager.Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Reads the check from settings on each popup, so the designer's checked default is
        /// replaced before the user sees it.
        /// </summary>
        private void menuItemHelp_Popup(object sender, EventArgs e)
        {
            // read ini status
            menuItemAutoStartHelp.Checked = ConfigurationManager.Properties.Settings.Default.ShowHelp;
        }

        #endregion


        /////////////////////////////////////////////////////////////////////////////////
        // Application state of form
        /////////////////////////////////////////////////////////////////////////////////
        protected override void OnFormClosing(System.Windows.Forms.FormClosingEventArgs e)
        {
            // User is closing the form
            if (e.CloseReason == CloseReason.UserClosing)
            {
                // If any mainframe running, ask the user before terminating the app
                string strMsgStopTest
                    = string.Format(ConfigurationManager.Properties.Resources.IDS_SHUTDOWN_QUESTION_POWEROFF, Application.ProductName);
                // Prompts only when the user closes the form. Other close reasons skip both
                // questions and go straight to stopping the mainframes.
                if (IsRunning)
                {
                    // The extra warning is appended only while at least one mainframe window
                    // reports running.
                    strMsgStopTest += string.Format(ConfigurationManager.Properties.Resources.IDS_SHUTDOWN_MAINFRAME, Environment.NewLine);
                }
                DialogResult shuttDown = PerceptionMessageBox.Show(strMsgStopTest, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
                if (shuttDown == DialogResult.No)
                {
                    // Cancelling here keeps the form open with nothing stopped.
                    e.Cancel = true;
                    return;
                }

                // Checked after the shutdown question, so a user who confirms can still cancel at
                // the save prompt.
                if (!this.CheckDirty())
                {
                    e.Cancel = true;
                    return;
                }
            }

            // Terminating app
            StopAllMainframes();
            // Every path that does not cancel stops all mainframes before the base handler raises
            // FormClosing.
            base.OnFormClosing(e);
        }

        // Active mdi child (mainframe) changed => set correct caption
        private void CMainForm_MdiChildActivate(object sender, EventArgs e)
        {
            // Keeps the active mainframe's name in the title bar current.
            this.UpdateCaption();
        }

        // Create Default folder for saving and loading configurations
        private void CreateDefaultFolder()
        {
            // Personal is the user's Documents folder; the default folder is a subfolder named by
            // a resource string.
            string strMyDocPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string strDef = Path.Combine(strMyDocPath, ConfigurationManager.Properties.Resources.IDS_DEFAULT_LOCATION);
            if (!Directory.Exists(strDef))
                Directory.CreateDirectory(strDef);
            // Changes the process-wide current directory, so relative paths resolve against this
            // folder afterwards.
            Directory.SetCurrentDirectory(strDef);
            this.openDialog.InitialDirectory = strDef;
            this.saveDialog.InitialDirectory = strDef;
        }

        // Creates a new configuration
        private void New()
        {
            // The new empty model replaces the old one before the windows that showed the old one
            // are disposed.
            this.m_Configuration = new Configuration();
            if (this.m_Configuration == null)
            {
                return;
            }

            // MdiChildren returns an array, so disposing the children does not disturb this loop.
            Form[] frms = this.MdiChildren;
            foreach (Form frm in frms)
            {
                frm.Dispose();
            }

            // Switching the MDI container off and on again drops the MDI client area and creates a
            // fresh one.
            this.IsMdiContainer = false;
            this.IsMdiContainer = true;
            // An empty path makes the next Save open the Save As dialog and the caption show the
            // untitled text.
            m_strFileNameXML = string.Empty;
        }

        // Checks if any mainframe option has been changed
        // and asks the user whether heed he wants to save it or not
        // Returns whether the user cancelled or not
        // - true if no cancel
        // - false if cancel
        private bool CheckDirty()
        {
            // Returns true when there is nothing to save, when the user answers No (changes are
            // dropped), or after Yes has run the save. Cancel, or a Save As left without a file,
            // returns false.
            if (this.m_Configuration != null && this.m_Configuration.IsDirty)
            {
                string strMsgSave = string.Format(ConfigurationManager.Properties.Resources.IDS_SHUTDOWN_QUESTION_SAVE, Environment.NewLine);
                DialogResult saveConfig = PerceptionMessageBox.Show(strMsgSave, Application.ProductName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation);
                if (saveConfig == DialogResult.Yes)
                {
                    // Goes through the Save handler, so an untitled configuration opens the Save
                    // As dialog here.
                    MenuItemSave_Click(this, EventArgs.Empty);
                    if (string.IsNullOrEmpty(m_strFileNameXML))
                        return false;
                }
                else if (saveConfig == DialogResult.Cancel)
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Opens a Mainframe App configuration file.
        /// </summary>
        /// <param name="FileName">XML Configuration file path</param>
        private void Open(string FileName)
        {
            // A Cancel in the unsaved-changes prompt leaves the current file and windows as they
            // are.
            if (!this.CheckDirty())
                return;

            // Create empty configuration
            this.New();

            // Then parse data
            this.m_Configuration = Configuration.Load(FileName);

            // Validate
            if (this.m_Configuration == null)
                return;
            m_Configuration.IsDirty = false;

            // Ready, get the base filename 
            this.m_strFileNameXML = Path.ChangeExtension(FileName, ConfigurationManager.Properties.Resources.IDS_EXTENSION);

            // Open mainframes
            foreach (Mainframe model in m_Configuration.Mainframes)
            {
                // Creates one child per loaded mainframe, in the configuration's order.
                MainframeWindow mf = new MainframeWindow(model, this);
                mf.MdiParent = this;
                mf.Show();
            }

            // Save this list as MRU
            SaveMRU(FileName);
        }


        // Opens a Mainframe file
        private void OpenMainframe(string fileName)
        {
            // Parse data
            Mainframe objMainframe = Mainframe.Load(fileName);
            // If Load yields null, nothing is added and no window opens.
            if (objMainframe == null)
                return;

            // Add mainframe (parameter setting) into configuration
            if (!m_Configuration.AddMainframe(objMainframe))
                return;

            // Create mainframe (show actual data) into workspace
            MainframeWindow objMainframeWnd = new MainframeWindow(objMainframe, this);
            // Same order as Add: model first, then window, so a rejected mainframe never gets a
            // window.
            objMainframeWnd.MdiParent = this;
            objMainframeWnd.Show();
        }

        // Saves MRU
        private void SaveMRU(string FileName)
        {
            // Get newest FileName
            string strNewestMru = MakeValidString(FileName);

            // Save MRU pathes
            // -> exists the file in the last four mrus, if then set index to position last opened +1
            int nLastIndex = menuItemRecentOpened.MenuItems.Count - 1;
            // Looks for the path in the four slots, ignoring case. If it is absent, nLastIndex
            // stays at the last slot, whose entry is pushed out.
            foreach (MenuItem item in menuItemRecentOpened.MenuItems)
            {
                if (String.Compare(item.Tag as string, strNewestMru, true) == 0)
                {
                    // e.g. a path already in slot 2 gives 2, so only slots 0 and 1 move down one
                    // and slot 3 keeps its entry.
                    nLastIndex = menuItemRecentOpened.MenuItems.IndexOf(item);
                    break;
                }
            }

            // -> shift filepath their position +1, e.g. pos 0 -> 1, 1 -> 2 etc.
            for (int nPos = nLastIndex; nPos > 0; --nPos)
            {
                // Copies bottom up from the slot above, so nothing is overwritten before it is
                // copied: with nLastIndex 3, slot 2 goes to 3, then 1 to 2, then 0 to 1.
                MenuItem source = menuItemRecentOpened.MenuItems[nPos];
                MenuItem dest = menuItemRecentOpened.MenuItems[nPos - 1];
                // A slot above with no tag is not copied, so the lower slot keeps its own entry.
                if (!string.IsNullOrEmpty(dest.Tag as string))
                {
                    source.Tag = dest.Tag;
                    // The label is rebuilt with the new one-based number, nPos + 1.
                    string strMenu = string.Format(ConfigurationManager.Properties.Resources.IDS_MRU, (nPos + 1).ToString(), dest.Tag as string);
                    source.Text = strMenu;
                }
            }

            // -> set pos 0 to newest filepath
            menuItemRecentOpened.MenuItems[0].Text = string.Format(ConfigurationManager.Properties.Resources.IDS_MRU, "1", strNewestMru);
            // Slot 0 always takes the new path; when the path was already first, nLastIndex is 0
            // and the loop above does nothing.
            menuItemRecentOpened.MenuItems[0].Tag = strNewestMru;

            // -> save mru pathes into registry/application config file
            ConfigurationManager.Properties.Settings.Default.MRU1 = menuItemRecentOpened.MenuItems[0].Tag as string;
            // Indexes 0 to 3 are fixed, so the menu must keep exactly four MRU items. The settings
            // are saved right away.
            ConfigurationManager.Properties.Settings.Default.MRU2 = menuItemRecentOpened.MenuItems[1].Tag as string;
            ConfigurationManager.Properties.Settings.Default.MRU3 = menuItemRecentOpened.MenuItems[2].Tag as string;
            ConfigurationManager.Properties.Settings.Default.MRU4 = menuItemRecentOpened.MenuItems[3].Tag as string;
            ConfigurationManager.Properties.Settings.Default.Save();
        }

        // Caption
        private void UpdateCaption()
        {
            // Get title of file
            string strFileName = ConfigurationManager.Properties.Resources.IDS_UNTITLED;
            if (!string.IsNullOrEmpty(m_strFileNameXML))
            {
                strFileName = Path.GetFileName(m_strFileNameXML);
            }

            // Get caption format
            string strMainframe = ConfigurationManager.Properties.Resources.IDS_CAPTION_BASIC;
            // Advanced mode has its own caption format; both formats receive the file name, the
            // product name and the active mainframe text, in that order.
            if (m_bAdvanced)
            {
                strMainframe = ConfigurationManager.Properties.Resources.IDS_CAPTION_ADVANCED;
            }

            // Get active mainframe title
            string strMainframeActive = ConfigurationManager.Properties.Resources.IDS_NO_ACTIVE_MF;
            // Falls back to a resource text when no child is active.
            if (ActiveMdiChild != null)
            {
                strMainframeActive = ActiveMdiChild.ToString();
            }

            // Set whole window caption
            Text = string.Format(strMainframe, strFileName, Application.ProductName, strMainframeActive);
        }

        /// <summary>
        /// Turns null into an empty string, so the slot 0 tag and the MRU1 setting are never null.
        /// </summary>
        private string MakeValidString(string String)
        {
            if (string.IsNullOrEmpty(String))
            {
                return string.Empty;
            }
            return String;
        }



        #region Callbacks from mainframe windows

        // Saves the configuration to the last saved file or
        // if there hasn't yet been saved then asks the user for the file
        internal void SaveConfiguration()
        {
            // Called by mainframe windows; behaves like File Save, including Save As for an
            // untitled configuration.
            this.MenuItemSave_Click(this, EventArgs.Empty);
        }

        // Removes the Mainframe from the global configuration
        internal void RemoveMainframe(Mainframe mainframe)
        {
            // Only the model changes here; no window is closed.
            m_Configuration.RemoveMainframe(mainframe);
        }

        // Found another device (TORTERIO) that is connected to
        // the mainframe but its host software is not running
        internal void FoundNewHardware(Mainframe objMainframe, Recorder objRecorder)
        {
            // Ignored unless both objects are given.
            if (objMainframe == null || objRecorder == null)
            {
                return;
            }

            string strCaption = ConfigurationManager.Properties.Resources.IDS_HW_CONFIG_CAPTION;
            // The slot becomes a single character by adding 63 and taking that character code,
            // e.g. slot 2 gives code 65. A sum below 0 or above 65535 makes Convert.ToChar throw.
            const int nPositionToStringShift = (64 - 1);
            string strSlot = Convert.ToChar(objRecorder.Slot + nPositionToStringShift).ToString();
            string strMessage = string.Format(ConfigurationManager.Properties.Resources.IDS_RECORDER_NEWER, Environment.NewLine, strSlot, objMainframe.NetworkName);
            // Modal message with no owner window; the call waits until the user confirms.
            PerceptionMessageBox.Show(null, strMessage, strCaption, PerceptionMessageBoxButtons.OK, PerceptionMessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
        }

        // Mainframe host software has a problem
        internal void MainframeProblem(Mainframe mainframe, MainframeWindow mainframeWindow)
        {
            // A missing window is allowed; only a missing mainframe skips the message.
            if (mainframe == null)
            {
                return;
            }

            string strCaption = ConfigurationManager.Properties.Resources.IDS_HW_CONFIG_CAPTION;
            string strMessage = string.Format(ConfigurationManager.Properties.Resources.IDS_MAINFRAME_PROBLEM, Environment.NewLine, mainframe.NetworkName);
            PerceptionMessageBox.Show(null, strMessage, strCaption, PerceptionMessageBoxButtons.OK, PerceptionMessageBoxIcon.Error, MessageBoxDefaultButton.Button1);

            if (mainframeWindow != null)
            {
                // BeginInvoke posts Close to the window's message queue, so the window closes on
                // its own thread after this call and its caller have returned.
                mainframeWindow.BeginInvoke(new MethodInvoker(mainframeWindow.Close));
            }
        }

        // Recorder host software has a problem,
        // recover by taking it out of the mainframe configuration
        internal void RecorderProblem(Mainframe objMainframe, Recorder objRecorder)
        {
            if (objMainframe == null || objRecorder == null)
            {
                return;
            }

            string strCaption = ConfigurationManager.Properties.Resources.IDS_HW_CONFIG_CAPTION;
            // Same slot-to-character step as in FoundNewHardware.
            const int nPositionToStringShift = (64 - 1);
            string strSlot = Convert.ToChar(objRecorder.Slot + nPositionToStringShift).ToString();
            string strMessage = string.Format(ConfigurationManager.Properties.Resources.IDS_RECORDER_PROBLEM, Environment.NewLine, strSlot, objMainframe.NetworkName);
            PerceptionMessageBox.Show(null, strMessage, strCaption, PerceptionMessageBoxButtons.OK, PerceptionMessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            // The recorder is removed only after the user has dismissed the message.
            objMainframe.RemoveRecorder(objRecorder);
        }

        #endregion


        /// <summary>
        /// Stops all Mainframes from running.
        /// </summary>
        private void StopAllMainframes()
        {
            // Skips any child that is not a MainframeWindow and passes false, unlike the single
            // Power Off command.
            foreach (Form form in this.MdiChildren)
            {
                MainframeWindow mainframeWindow = form as MainframeWindow;
                if (mainframeWindow == null)
                {
                    continue;
                }

                mainframeWindow.StopMainframe(false);
            }
        }

        /// <summary>
        /// Gets whether the Main form is running in Advanced mode
        /// </summary>
        internal bool AdvancedMode
        {
            get
            {
                return this.m_bAdvanced;
            }
        }
        /// <summary>
        /// Gets whether the Main form should automatically start
        /// the mainframe power on sequence after loading the configuration
        /// </summary>
        internal bool AutoPower
        {
            get
            {
                return this.m_bAutoPower;
            }
        }


        /// <summary>
        /// Checks if any mainframe is currently running.
        /// </summary>
        private bool IsRunning
        {
            get
            {
                // Without a configuration nothing counts as running; otherwise this returns true
                // as soon as one window reports running.
                if (this.m_Configuration == null)
                {
                    return false;
                }

                foreach (Form form in this.MdiChildren)
                {
                    MainframeWindow mainframeWindow = form as MainframeWindow;
                    if (mainframeWindow == null)
                    {
                        continue;
                    }

                    if (mainframeWindow.IsRunning)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// IOfflineFileLoader entry point. It goes through Open, so the unsaved-changes prompt and
        /// the MRU update apply here too.
        /// </summary>
        public void LoadFile(string FileName)
        {
            Open(FileName);
        }
    }
}
