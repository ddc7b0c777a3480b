namespace Zentevik.GALNENIA.SpeechExec.SmartKeyLicenseTool
{
    partial class FrmLicenseHandle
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmLicenseHandle));
            this.grpLicenseInfo = new System.Windows.Forms.GroupBox();
            this.lblLicenseStateValue = new System.Windows.Forms.Label();
            this.lblSerialNumber = new System.Windows.Forms.Label();
            this.lblLicenseState = new System.Windows.Forms.Label();
            this.btnGetSetLicense = new System.Windows.Forms.Button();
            this.lblGetSetLicenseInstruction = new System.Windows.Forms.Label();
            this.lblInformation = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.grpLicenseInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpLicenseInfo
            // 
            resources.ApplyResources(this.grpLicenseInfo, "grpLicenseInfo");
            this.grpLicenseInfo.Controls.Add(this.lblLicenseStateValue);
            this.grpLicenseInfo.Controls.Add(this.lblSerialNumber);
            this.grpLicenseInfo.Controls.Add(this.lblLicenseState);
            this.grpLicenseInfo.Name = "grpLicenseInfo";
            this.grpLicenseInfo.TabStop = false;
            // 
            // lblLicenseStateValue
            // 
            resources.ApplyResources(this.lblLicenseStateValue, "lblLicenseStateValue");
            this.lblLicenseStateValue.Name = "lblLicenseStateValue";
            // 
            // lblSerialNumber
            // 
            resources.ApplyResources(this.lblSerialNumber, "lblSerialNumber");
            this.lblSerialNumber.Name = "lblSerialNumber";
            // 
            // lblLicenseState
            // 
            resources.ApplyResources(this.lblLicenseState, "lblLicenseState");
            this.lblLicenseState.Name = "lblLicenseState";
            this.lblLicenseState.SizeChanged += new System.EventHandler(this.lblLicenseState_SizeChanged);
            // 
            // btnGetSetLicense
            // 
            resources.ApplyResources(this.btnGetSetLicense, "btnGetSetLicense");
            this.btnGetSetLicense.Name = "btnGetSetLicense";
            this.btnGetSetLicense.UseVisualStyleBackColor = true;
            this.btnGetSetLicense.Click += new System.EventHandler(this.btnGetSetLicense_Click);
            // 
            // lblGetSetLicenseInstruction
            // 
            resources.ApplyResources(this.lblGetSetLicenseInstruction, "lblGetSetLicenseInstruction");
            this.lblGetSetLicenseInstruction.Name = "lblGetSetLicenseInstruction";
            // 
            // lblInformation
            // 
            resources.ApplyResources(this.lblInformation, "lblInformation");
            this.lblInformation.Name = "lblInformation";
            // 
            // btnClose
            // 
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Name = "btnClose";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // FrmLicenseHandle
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.lblInformation);
            this.Controls.Add(this.lblGetSetLicenseInstruction);
            this.Controls.Add(this.btnGetSetLicense);
            this.Controls.Add(this.grpLicenseInfo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmLicenseHandle";
            this.grpLicenseInfo.ResumeLayout(false);
            this.grpLicenseInfo.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox grpLicenseInfo;
        private System.Windows.Forms.Label lblSerialNumber;
        private System.Windows.Forms.Label lblLicenseState;
        private System.Windows.Forms.Button btnGetSetLicense;
        private System.Windows.Forms.Label lblGetSetLicenseInstruction;
        private System.Windows.Forms.Label lblInformation;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Label lblLicenseStateValue;
    }
}
