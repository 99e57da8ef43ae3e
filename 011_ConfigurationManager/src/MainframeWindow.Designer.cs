namespace ConfigurationManager
{
    partial class MainframeWindow
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainframeWindow));
            this.pictureBoxMainframe = new System.Windows.Forms.PictureBox();
            this.pictureBoxPower = new System.Windows.Forms.PictureBox();
            this.contextMenuMainframe = new System.Windows.Forms.ContextMenu();
            this.menuItemEditMainframe = new System.Windows.Forms.MenuItem();
            this.menuItemEditModule = new System.Windows.Forms.MenuItem();
            this.menuItemSeparator = new System.Windows.Forms.MenuItem();
            this.menuItemPowerOn = new System.Windows.Forms.MenuItem();
            this.menuItemPowerOff = new System.Windows.Forms.MenuItem();
            this.menuItemSeparator2 = new System.Windows.Forms.MenuItem();
            this.menuItemSave = new System.Windows.Forms.MenuItem();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMainframe)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPower)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBoxMainframe
            // 
            resources.ApplyResources(this.pictureBoxMainframe, "pictureBoxMainframe");
            this.pictureBoxMainframe.Controls.Add(this.pictureBoxPower);
            this.pictureBoxMainframe.ContextMenu = this.contextMenuMainframe;
            this.pictureBoxMainframe.Name = "pictureBoxMainframe";
            this.pictureBoxMainframe.TabStop = false;
            this.pictureBoxMainframe.DoubleClick += new System.EventHandler(this.pictureBoxMainframe_DoubleClick);
            // 
            // pictureBoxPower
            // 
            resources.ApplyResources(this.pictureBoxPower, "pictureBoxPower");
            this.pictureBoxPower.Image = global::ConfigurationManager.Properties.Resources.simulator_rack_switch_off_20x10_ULC10x16;
            this.pictureBoxPower.Name = "pictureBoxPower";
            this.pictureBoxPower.TabStop = false;
            this.pictureBoxPower.Click += new System.EventHandler(this.pictureBoxPower_Click);
            // 
            // contextMenuMainframe
            // 
            this.contextMenuMainframe.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemEditMainframe,
            this.menuItemEditModule,
            this.menuItemSeparator,
            this.menuItemPowerOn,
            this.menuItemPowerOff,
            this.menuItemSeparator2,
            this.menuItemSave});
            this.contextMenuMainframe.Popup += new System.EventHandler(this.contextMenuMainframe_Popup);
            // 
            // menuItemEditMainframe
            // 
            this.menuItemEditMainframe.Index = 0;
            resources.ApplyResources(this.menuItemEditMainframe, "menuItemEditMainframe");
            this.menuItemEditMainframe.Click += new System.EventHandler(this.menuItemEditMainframe_Click);
            // 
            // menuItemEditModule
            // 
            this.menuItemEditModule.Index = 1;
            resources.ApplyResources(this.menuItemEditModule, "menuItemEditModule");
            this.menuItemEditModule.Click += new System.EventHandler(this.menuItemEditModule_Click);
            // 
            // menuItemSeparator
            // 
            this.menuItemSeparator.Index = 2;
            resources.ApplyResources(this.menuItemSeparator, "menuItemSeparator");
            // 
            // menuItemPowerOn
            // 
            this.menuItemPowerOn.Index = 3;
            resources.ApplyResources(this.menuItemPowerOn, "menuItemPowerOn");
            this.menuItemPowerOn.Click += new System.EventHandler(this.menuItemPowerOn_Click);
            // 
            // menuItemPowerOff
            // 
            this.menuItemPowerOff.Index = 4;
            resources.ApplyResources(this.menuItemPowerOff, "menuItemPowerOff");
            this.menuItemPowerOff.Click += new System.EventHandler(this.menuItemPowerOff_Click);
            // 
            // menuItemSeparator2
            // 
            this.menuItemSeparator2.Index = 5;
            resources.ApplyResources(this.menuItemSeparator2, "menuItemSeparator2");
            // 
            // menuItemSave
            // 
            this.menuItemSave.Index = 6;
            resources.ApplyResources(this.menuItemSave, "menuItemSave");
            this.menuItemSave.Click += new System.EventHandler(this.menuItemSave_Click);
            // 
            // MainframeWindow
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.pictureBoxMainframe);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "MainframeWindow";
            this.ShowIcon = false;
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMainframe)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxPower)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.PictureBox pictureBoxMainframe;
        private System.Windows.Forms.PictureBox pictureBoxPower;
        private System.Windows.Forms.ContextMenu contextMenuMainframe;
        private System.Windows.Forms.MenuItem menuItemEditMainframe;
        private System.Windows.Forms.MenuItem menuItemEditModule;
        private System.Windows.Forms.MenuItem menuItemSeparator;
        private System.Windows.Forms.MenuItem menuItemPowerOn;
        private System.Windows.Forms.MenuItem menuItemPowerOff;
        private System.Windows.Forms.MenuItem menuItemSeparator2;
        private System.Windows.Forms.MenuItem menuItemSave;
        private System.Windows.Forms.ToolTip toolTip;
    }
}
