namespace ConfigurationManager
{
    partial class MainframeSelect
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainframeSelect));
            this.pictureBoxMainframe = new System.Windows.Forms.PictureBox();
            this.grpMainframe = new System.Windows.Forms.GroupBox();
            this.labelMfDescription = new System.Windows.Forms.Label();
            this.labelMfModel = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.comboBoxMainframes = new System.Windows.Forms.ComboBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label11 = new System.Windows.Forms.Label();
            this.cmbItfModel = new System.Windows.Forms.ComboBox();
            this.pnlSCSI = new System.Windows.Forms.Panel();
            this.nudDiskSize = new System.Windows.Forms.NumericUpDown();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.chkMasterSlave = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.labelItfDescription = new System.Windows.Forms.Label();
            this.labelItfModel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxInterfaces = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.lblInterface = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.lblMasterSlave = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.textBoxDefaultGateway = new Perception.Common.IPAddressControl();
            this.chkDHCP = new System.Windows.Forms.CheckBox();
            this.textBoxSubnetMask = new Perception.Common.IPAddressControl();
            this.label14 = new System.Windows.Forms.Label();
            this.textBoxSerial = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.textBoxIP = new Perception.Common.IPAddressControl();
            this.label10 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMainframe)).BeginInit();
            this.grpMainframe.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.pnlSCSI.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudDiskSize)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBoxMainframe
            // 
            resources.ApplyResources(this.pictureBoxMainframe, "pictureBoxMainframe");
            this.pictureBoxMainframe.Name = "pictureBoxMainframe";
            this.pictureBoxMainframe.TabStop = false;
            // 
            // grpMainframe
            // 
            this.grpMainframe.Controls.Add(this.labelMfDescription);
            this.grpMainframe.Controls.Add(this.labelMfModel);
            this.grpMainframe.Controls.Add(this.label4);
            this.grpMainframe.Controls.Add(this.label5);
            this.grpMainframe.Controls.Add(this.label6);
            this.grpMainframe.Controls.Add(this.comboBoxMainframes);
            resources.ApplyResources(this.grpMainframe, "grpMainframe");
            this.grpMainframe.Name = "grpMainframe";
            this.grpMainframe.TabStop = false;
            // 
            // labelMfDescription
            // 
            resources.ApplyResources(this.labelMfDescription, "labelMfDescription");
            this.labelMfDescription.Name = "labelMfDescription";
            // 
            // labelMfModel
            // 
            resources.ApplyResources(this.labelMfModel, "labelMfModel");
            this.labelMfModel.Name = "labelMfModel";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // comboBoxMainframes
            // 
            this.comboBoxMainframes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxMainframes.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxMainframes, "comboBoxMainframes");
            this.comboBoxMainframes.Name = "comboBoxMainframes";
            this.comboBoxMainframes.SelectedIndexChanged += new System.EventHandler(this.comboBoxMainframes_SelectedIndexChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label11);
            this.groupBox2.Controls.Add(this.cmbItfModel);
            this.groupBox2.Controls.Add(this.pnlSCSI);
            this.groupBox2.Controls.Add(this.chkMasterSlave);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.labelItfDescription);
            this.groupBox2.Controls.Add(this.labelItfModel);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.comboBoxInterfaces);
            this.groupBox2.Controls.Add(this.label1);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // cmbItfModel
            // 
            this.cmbItfModel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbItfModel.FormattingEnabled = true;
            resources.ApplyResources(this.cmbItfModel, "cmbItfModel");
            this.cmbItfModel.Name = "cmbItfModel";
            this.cmbItfModel.SelectedIndexChanged += new System.EventHandler(this.cmbItfModel_SelectedIndexChanged);
            // 
            // pnlSCSI
            // 
            resources.ApplyResources(this.pnlSCSI, "pnlSCSI");
            this.pnlSCSI.Controls.Add(this.nudDiskSize);
            this.pnlSCSI.Controls.Add(this.label7);
            this.pnlSCSI.Controls.Add(this.label8);
            this.pnlSCSI.Name = "pnlSCSI";
            // 
            // nudDiskSize
            // 
            resources.ApplyResources(this.nudDiskSize, "nudDiskSize");
            this.nudDiskSize.Name = "nudDiskSize";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // chkMasterSlave
            // 
            resources.ApplyResources(this.chkMasterSlave, "chkMasterSlave");
            this.chkMasterSlave.Name = "chkMasterSlave";
            this.chkMasterSlave.UseVisualStyleBackColor = true;
            this.chkMasterSlave.CheckedChanged += new System.EventHandler(this.chkMasterSlave_CheckedChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // labelItfDescription
            // 
            resources.ApplyResources(this.labelItfDescription, "labelItfDescription");
            this.labelItfDescription.Name = "labelItfDescription";
            // 
            // labelItfModel
            // 
            resources.ApplyResources(this.labelItfModel, "labelItfModel");
            this.labelItfModel.Name = "labelItfModel";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // comboBoxInterfaces
            // 
            this.comboBoxInterfaces.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxInterfaces.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxInterfaces, "comboBoxInterfaces");
            this.comboBoxInterfaces.Name = "comboBoxInterfaces";
            this.comboBoxInterfaces.SelectedIndexChanged += new System.EventHandler(this.comboBoxInterface_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // lblInterface
            // 
            resources.ApplyResources(this.lblInterface, "lblInterface");
            this.lblInterface.Name = "lblInterface";
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // lblMasterSlave
            // 
            resources.ApplyResources(this.lblMasterSlave, "lblMasterSlave");
            this.lblMasterSlave.Name = "lblMasterSlave";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.textBoxDefaultGateway);
            this.groupBox1.Controls.Add(this.chkDHCP);
            this.groupBox1.Controls.Add(this.textBoxSubnetMask);
            this.groupBox1.Controls.Add(this.label14);
            this.groupBox1.Controls.Add(this.textBoxSerial);
            this.groupBox1.Controls.Add(this.label9);
            this.groupBox1.Controls.Add(this.label13);
            this.groupBox1.Controls.Add(this.textBoxName);
            this.groupBox1.Controls.Add(this.textBoxIP);
            this.groupBox1.Controls.Add(this.label10);
            this.groupBox1.Controls.Add(this.label12);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // textBoxDefaultGateway
            // 
            this.textBoxDefaultGateway.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxDefaultGateway.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.textBoxDefaultGateway, "textBoxDefaultGateway");
            this.textBoxDefaultGateway.Name = "textBoxDefaultGateway";
            this.textBoxDefaultGateway.ReadOnly = false;
            // 
            // chkDHCP
            // 
            resources.ApplyResources(this.chkDHCP, "chkDHCP");
            this.chkDHCP.Name = "chkDHCP";
            // 
            // textBoxSubnetMask
            // 
            this.textBoxSubnetMask.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxSubnetMask.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.textBoxSubnetMask, "textBoxSubnetMask");
            this.textBoxSubnetMask.Name = "textBoxSubnetMask";
            this.textBoxSubnetMask.ReadOnly = false;
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // textBoxSerial
            // 
            resources.ApplyResources(this.textBoxSerial, "textBoxSerial");
            this.textBoxSerial.Name = "textBoxSerial";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // textBoxName
            // 
            resources.ApplyResources(this.textBoxName, "textBoxName");
            this.textBoxName.Name = "textBoxName";
            // 
            // textBoxIP
            // 
            this.textBoxIP.AllowDrop = true;
            this.textBoxIP.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxIP.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.textBoxIP, "textBoxIP");
            this.textBoxIP.Name = "textBoxIP";
            this.textBoxIP.ReadOnly = false;
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // MainframeSelect
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.lblMasterSlave);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.lblInterface);
            this.Controls.Add(this.grpMainframe);
            this.Controls.Add(this.pictureBoxMainframe);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "MainframeSelect";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.MainframeSelect_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxMainframe)).EndInit();
            this.grpMainframe.ResumeLayout(false);
            this.grpMainframe.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.pnlSCSI.ResumeLayout(false);
            this.pnlSCSI.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudDiskSize)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.PictureBox pictureBoxMainframe;
        private System.Windows.Forms.GroupBox grpMainframe;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label labelItfDescription;
        private System.Windows.Forms.Label labelItfModel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox comboBoxInterfaces;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblInterface;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox comboBoxMainframes;
        private System.Windows.Forms.Label labelMfModel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label labelMfDescription;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.CheckBox chkMasterSlave;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Panel pnlSCSI;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label lblMasterSlave;
        private System.Windows.Forms.NumericUpDown nudDiskSize;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox textBoxSerial;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox textBoxName;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.CheckBox chkDHCP;
        private Perception.Common.IPAddressControl textBoxDefaultGateway;
        private Perception.Common.IPAddressControl textBoxSubnetMask;
        private Perception.Common.IPAddressControl textBoxIP;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.ComboBox cmbItfModel;
    }
}
