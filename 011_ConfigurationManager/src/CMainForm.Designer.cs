using System.Windows.Forms;

namespace ConfigurationManager
{
    partial class CMainForm
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CMainForm));
            this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
            this.menuItemFile = new System.Windows.Forms.MenuItem();
            this.menuItemNew = new System.Windows.Forms.MenuItem();
            this.menuItemOpen = new System.Windows.Forms.MenuItem();
            this.menuItemSave = new System.Windows.Forms.MenuItem();
            this.menuItemSaveAs = new System.Windows.Forms.MenuItem();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItemAddMf = new System.Windows.Forms.MenuItem();
            this.menuItemRemoveMf = new System.Windows.Forms.MenuItem();
            this.menuItemSepAddRemove = new System.Windows.Forms.MenuItem();
            this.menuItemImportMF = new System.Windows.Forms.MenuItem();
            this.menuItemExportMF = new System.Windows.Forms.MenuItem();
            this.menuItemSepImportExport = new System.Windows.Forms.MenuItem();
            this.menuItemRecentOpened = new System.Windows.Forms.MenuItem();
            this.menuItemMRU1 = new System.Windows.Forms.MenuItem();
            this.menuItemMRU2 = new System.Windows.Forms.MenuItem();
            this.menuItemMRU3 = new System.Windows.Forms.MenuItem();
            this.menuItemMRU4 = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.menuItemClose = new System.Windows.Forms.MenuItem();
            this.menuItemView = new System.Windows.Forms.MenuItem();
            this.menuItemModules = new System.Windows.Forms.MenuItem();
            this.menuItemPower = new System.Windows.Forms.MenuItem();
            this.menuItemPowerOnAll = new System.Windows.Forms.MenuItem();
            this.menuItemPowerOffAll = new System.Windows.Forms.MenuItem();
            this.menuItemPowerSeperator = new System.Windows.Forms.MenuItem();
            this.menuItemPowerOn = new System.Windows.Forms.MenuItem();
            this.menuItemPowerOff = new System.Windows.Forms.MenuItem();
            this.menuItemMainframes = new System.Windows.Forms.MenuItem();
            this.menuItemHelp = new System.Windows.Forms.MenuItem();
            this.menuItemAutoStartHelp = new System.Windows.Forms.MenuItem();
            this.menuItemShowHelp = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItemAbout = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemFile,
            this.menuItemView,
            this.menuItemPower,
            this.menuItemMainframes,
            this.menuItemHelp});
            resources.ApplyResources(this.mainMenu1, "mainMenu1");
            // 
            // menuItemFile
            // 
            resources.ApplyResources(this.menuItemFile, "menuItemFile");
            this.menuItemFile.Index = 0;
            this.menuItemFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemNew,
            this.menuItemOpen,
            this.menuItemSave,
            this.menuItemSaveAs,
            this.menuItem1,
            this.menuItemAddMf,
            this.menuItemRemoveMf,
            this.menuItemSepAddRemove,
            this.menuItemImportMF,
            this.menuItemExportMF,
            this.menuItemSepImportExport,
            this.menuItemRecentOpened,
            this.menuItem7,
            this.menuItemClose});
            this.menuItemFile.Popup += new System.EventHandler(this.MenuItemFile_Popup);
            // 
            // menuItemNew
            // 
            resources.ApplyResources(this.menuItemNew, "menuItemNew");
            this.menuItemNew.Index = 0;
            this.menuItemNew.Click += new System.EventHandler(this.MenuItemNew_Click);
            // 
            // menuItemOpen
            // 
            resources.ApplyResources(this.menuItemOpen, "menuItemOpen");
            this.menuItemOpen.Index = 1;
            this.menuItemOpen.Click += new System.EventHandler(this.MenuItemOpen_Click);
            // 
            // menuItemSave
            // 
            resources.ApplyResources(this.menuItemSave, "menuItemSave");
            this.menuItemSave.Index = 2;
            this.menuItemSave.Click += new System.EventHandler(this.MenuItemSave_Click);
            // 
            // menuItemSaveAs
            // 
            resources.ApplyResources(this.menuItemSaveAs, "menuItemSaveAs");
            this.menuItemSaveAs.Index = 3;
            this.menuItemSaveAs.Click += new System.EventHandler(this.MenuItemSaveAs_Click);
            // 
            // menuItem1
            // 
            resources.ApplyResources(this.menuItem1, "menuItem1");
            this.menuItem1.Index = 4;
            // 
            // menuItemAddMf
            // 
            resources.ApplyResources(this.menuItemAddMf, "menuItemAddMf");
            this.menuItemAddMf.Index = 5;
            this.menuItemAddMf.Click += new System.EventHandler(this.menuItemAddMf_Click);
            // 
            // menuItemRemoveMf
            // 
            resources.ApplyResources(this.menuItemRemoveMf, "menuItemRemoveMf");
            this.menuItemRemoveMf.Index = 6;
            this.menuItemRemoveMf.Click += new System.EventHandler(this.MenuItemRemoveMf_Click);
            // 
            // menuItemSepAddRemove
            // 
            resources.ApplyResources(this.menuItemSepAddRemove, "menuItemSepAddRemove");
            this.menuItemSepAddRemove.Index = 7;
            // 
            // menuItemImportMF
            // 
            resources.ApplyResources(this.menuItemImportMF, "menuItemImportMF");
            this.menuItemImportMF.Index = 8;
            this.menuItemImportMF.Click += new System.EventHandler(this.menuItemImportMF_Click);
            // 
            // menuItemExportMF
            // 
            resources.ApplyResources(this.menuItemExportMF, "menuItemExportMF");
            this.menuItemExportMF.Index = 9;
            this.menuItemExportMF.Click += new System.EventHandler(this.menuItemExportMF_Click);
            // 
            // menuItemSepImportExport
            // 
            resources.ApplyResources(this.menuItemSepImportExport, "menuItemSepImportExport");
            this.menuItemSepImportExport.Index = 10;
            // 
            // menuItemRecentOpened
            // 
            resources.ApplyResources(this.menuItemRecentOpened, "menuItemRecentOpened");
            this.menuItemRecentOpened.Index = 11;
            this.menuItemRecentOpened.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemMRU1,
            this.menuItemMRU2,
            this.menuItemMRU3,
            this.menuItemMRU4});
            this.menuItemRecentOpened.Popup += new System.EventHandler(this.menuItemRecentOpened_Popup);
            // 
            // menuItemMRU1
            // 
            resources.ApplyResources(this.menuItemMRU1, "menuItemMRU1");
            this.menuItemMRU1.Index = 0;
            this.menuItemMRU1.Click += new System.EventHandler(this.menuItemRecentOpened_Click);
            // 
            // menuItemMRU2
            // 
            resources.ApplyResources(this.menuItemMRU2, "menuItemMRU2");
            this.menuItemMRU2.Index = 1;
            this.menuItemMRU2.Click += new System.EventHandler(this.menuItemRecentOpened_Click);
            // 
            // menuItemMRU3
            // 
            resources.ApplyResources(this.menuItemMRU3, "menuItemMRU3");
            this.menuItemMRU3.Index = 2;
            this.menuItemMRU3.Click += new System.EventHandler(this.menuItemRecentOpened_Click);
            // 
            // menuItemMRU4
            // 
            resources.ApplyResources(this.menuItemMRU4, "menuItemMRU4");
            this.menuItemMRU4.Index = 3;
            this.menuItemMRU4.Click += new System.EventHandler(this.menuItemRecentOpened_Click);
            // 
            // menuItem7
            // 
            resources.ApplyResources(this.menuItem7, "menuItem7");
            this.menuItem7.Index = 12;
            // 
            // menuItemClose
            // 
            resources.ApplyResources(this.menuItemClose, "menuItemClose");
            this.menuItemClose.Index = 13;
            this.menuItemClose.Click += new System.EventHandler(this.MenuItemClose_Click);
            // 
            // menuItemView
            // 
            resources.ApplyResources(this.menuItemView, "menuItemView");
            this.menuItemView.Index = 1;
            this.menuItemView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemModules});
            // 
            // menuItemModules
            // 
            resources.ApplyResources(this.menuItemModules, "menuItemModules");
            this.menuItemModules.Index = 0;
            this.menuItemModules.Click += new System.EventHandler(this.MenuItemModules_Click);
            // 
            // menuItemPower
            // 
            resources.ApplyResources(this.menuItemPower, "menuItemPower");
            this.menuItemPower.Index = 2;
            this.menuItemPower.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemPowerOnAll,
            this.menuItemPowerOffAll,
            this.menuItemPowerSeperator,
            this.menuItemPowerOn,
            this.menuItemPowerOff});
            this.menuItemPower.Popup += new System.EventHandler(this.menuItemPower_Popup);
            // 
            // menuItemPowerOnAll
            // 
            resources.ApplyResources(this.menuItemPowerOnAll, "menuItemPowerOnAll");
            this.menuItemPowerOnAll.Index = 0;
            this.menuItemPowerOnAll.Click += new System.EventHandler(this.menuItemPowerOnAll_Click);
            // 
            // menuItemPowerOffAll
            // 
            resources.ApplyResources(this.menuItemPowerOffAll, "menuItemPowerOffAll");
            this.menuItemPowerOffAll.Index = 1;
            this.menuItemPowerOffAll.Click += new System.EventHandler(this.menuItemPowerOffAll_Click);
            // 
            // menuItemPowerSeperator
            // 
            resources.ApplyResources(this.menuItemPowerSeperator, "menuItemPowerSeperator");
            this.menuItemPowerSeperator.Index = 2;
            // 
            // menuItemPowerOn
            // 
            resources.ApplyResources(this.menuItemPowerOn, "menuItemPowerOn");
            this.menuItemPowerOn.Index = 3;
            // 
            // menuItemPowerOff
            // 
            resources.ApplyResources(this.menuItemPowerOff, "menuItemPowerOff");
            this.menuItemPowerOff.Index = 4;
            // 
            // menuItemMainframes
            // 
            resources.ApplyResources(this.menuItemMainframes, "menuItemMainframes");
            this.menuItemMainframes.Index = 3;
            this.menuItemMainframes.MdiList = true;
            this.menuItemMainframes.Popup += new System.EventHandler(this.menuItemMainframes_Popup);
            // 
            // menuItemHelp
            // 
            resources.ApplyResources(this.menuItemHelp, "menuItemHelp");
            this.menuItemHelp.Index = 4;
            this.menuItemHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemAutoStartHelp,
            this.menuItemShowHelp,
            this.menuItem3,
            this.menuItemAbout});
            this.menuItemHelp.Popup += new System.EventHandler(this.menuItemHelp_Popup);
            // 
            // menuItemAutoStartHelp
            // 
            this.menuItemAutoStartHelp.Checked = true;
            resources.ApplyResources(this.menuItemAutoStartHelp, "menuItemAutoStartHelp");
            this.menuItemAutoStartHelp.Index = 0;
            this.menuItemAutoStartHelp.Click += new System.EventHandler(this.menuItemAutoStartHelp_Click);
            // 
            // menuItemShowHelp
            // 
            resources.ApplyResources(this.menuItemShowHelp, "menuItemShowHelp");
            this.menuItemShowHelp.Index = 1;
            this.menuItemShowHelp.Click += new System.EventHandler(this.menuItemShowHelp_Click);
            // 
            // menuItem3
            // 
            resources.ApplyResources(this.menuItem3, "menuItem3");
            this.menuItem3.Index = 2;
            // 
            // menuItemAbout
            // 
            resources.ApplyResources(this.menuItemAbout, "menuItemAbout");
            this.menuItemAbout.Index = 3;
            this.menuItemAbout.Click += new System.EventHandler(this.MenuItemAbout_Click);
            // 
            // CMainForm
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            this.AllowDrop = true;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Font = null;
            this.IsMdiContainer = true;
            this.Menu = this.mainMenu1;
            this.Name = "CMainForm";
            this.MdiChildActivate += new System.EventHandler(this.CMainForm_MdiChildActivate);
            this.ResumeLayout(false);

        }
        #endregion

        private MainMenu mainMenu1;
        private MenuItem menuItemFile;
        private MenuItem menuItemHelp;
        private MenuItem menuItemOpen;
        private MenuItem menuItemSave;
        private MenuItem menuItemClose;
        private MenuItem menuItemAbout;
        private MenuItem menuItemView;
        private MenuItem menuItemModules;
        private MenuItem menuItemSepAddRemove;
        private MenuItem menuItemNew;
        private MenuItem menuItemSaveAs;
        private MenuItem menuItemRemoveMf;
        private MenuItem menuItem1;
        private MenuItem menuItemRecentOpened;
        private MenuItem menuItemMRU1;
        private MenuItem menuItemMRU2;
        private MenuItem menuItemMRU3;
        private MenuItem menuItemMRU4;
        private MenuItem menuItem7;
        private MenuItem menuItemMainframes;
        private MenuItem menuItemPower;
        private MenuItem menuItemPowerOnAll;
        private MenuItem menuItemPowerOffAll;
        private MenuItem menuItemAddMf;

        private MenuItem menuItemPowerSeperator;
        private MenuItem menuItemPowerOn;
        private MenuItem menuItemPowerOff;
        private MenuItem menuItemImportMF;
        private MenuItem menuItemExportMF;
        private MenuItem menuItemSepImportExport;
        private MenuItem menuItemAutoStartHelp;
        private MenuItem menuItemShowHelp;
        private MenuItem menuItem3;
    }
}
