namespace WizardADImport.Panels
{
    partial class ConnectionPage
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectionPage));
            this.gbSaLogon = new System.Windows.Forms.GroupBox();
            this.txtSaPassword = new System.Windows.Forms.TextBox();
            this.lblSaPassword = new System.Windows.Forms.Label();
            this.lblSaPort = new System.Windows.Forms.Label();
            this.txtSaPort = new System.Windows.Forms.TextBox();
            this.lblSaUser = new System.Windows.Forms.Label();
            this.txtSaUser = new System.Windows.Forms.TextBox();
            this.lblSaServer = new System.Windows.Forms.Label();
            this.txtSaServer = new System.Windows.Forms.TextBox();
            this.btnTestConnection = new System.Windows.Forms.Button();
            this.gbAdLogon = new System.Windows.Forms.GroupBox();
            this.txtAdServer = new System.Windows.Forms.TextBox();
            this.lblAdServer = new System.Windows.Forms.Label();
            this.lblAdDomain = new System.Windows.Forms.Label();
            this.txtAdDomain = new System.Windows.Forms.TextBox();
            this.txtAdPassword = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtAdUser = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.LineSeparator = new System.Windows.Forms.PictureBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.gbSaLogon.SuspendLayout();
            this.gbAdLogon.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.LineSeparator)).BeginInit();
            this.SuspendLayout();
            // 
            // gbSaLogon
            // 
            this.gbSaLogon.BackColor = System.Drawing.Color.Transparent;
            this.gbSaLogon.Controls.Add(this.txtSaPassword);
            this.gbSaLogon.Controls.Add(this.lblSaPassword);
            this.gbSaLogon.Controls.Add(this.lblSaPort);
            this.gbSaLogon.Controls.Add(this.txtSaPort);
            this.gbSaLogon.Controls.Add(this.lblSaUser);
            this.gbSaLogon.Controls.Add(this.txtSaUser);
            this.gbSaLogon.Controls.Add(this.lblSaServer);
            this.gbSaLogon.Controls.Add(this.txtSaServer);
            resources.ApplyResources(this.gbSaLogon, "gbSaLogon");
            this.gbSaLogon.Name = "gbSaLogon";
            this.gbSaLogon.TabStop = false;
            // 
            // txtSaPassword
            // 
            resources.ApplyResources(this.txtSaPassword, "txtSaPassword");
            this.txtSaPassword.Name = "txtSaPassword";
            this.txtSaPassword.Leave += new System.EventHandler(this.SavePreferences);
            // 
            // lblSaPassword
            // 
            resources.ApplyResources(this.lblSaPassword, "lblSaPassword");
            this.lblSaPassword.BackColor = System.Drawing.Color.Transparent;
            this.lblSaPassword.Name = "lblSaPassword";
            // 
            // lblSaPort
            // 
            resources.ApplyResources(this.lblSaPort, "lblSaPort");
            this.lblSaPort.BackColor = System.Drawing.Color.Transparent;
            this.lblSaPort.Name = "lblSaPort";
            // 
            // txtSaPort
            // 
            resources.ApplyResources(this.txtSaPort, "txtSaPort");
            this.txtSaPort.Name = "txtSaPort";
            this.txtSaPort.Leave += new System.EventHandler(this.SavePreferences);
            // 
            // lblSaUser
            // 
            resources.ApplyResources(this.lblSaUser, "lblSaUser");
            this.lblSaUser.BackColor = System.Drawing.Color.Transparent;
            this.lblSaUser.Name = "lblSaUser";
            // 
            // txtSaUser
            // 
            resources.ApplyResources(this.txtSaUser, "txtSaUser");
            this.txtSaUser.Name = "txtSaUser";
            this.txtSaUser.Leave += new System.EventHandler(this.SavePreferences);
            // 
            // lblSaServer
            // 
            resources.ApplyResources(this.lblSaServer, "lblSaServer");
            this.lblSaServer.BackColor = System.Drawing.Color.Transparent;
            this.lblSaServer.Name = "lblSaServer";
            // 
            // txtSaServer
            // 
            resources.ApplyResources(this.txtSaServer, "txtSaServer");
            this.txtSaServer.Name = "txtSaServer";
            this.txtSaServer.Leave += new System.EventHandler(this.SavePreferences);
            // 
            // btnTestConnection
            // 
            this.btnTestConnection.BackColor = System.Drawing.SystemColors.ControlDark;
            resources.ApplyResources(this.btnTestConnection, "btnTestConnection");
            this.btnTestConnection.Name = "btnTestConnection";
            this.btnTestConnection.UseVisualStyleBackColor = true;
            this.btnTestConnection.Click += new System.EventHandler(this.btnTestConnection_Click);
            // 
            // gbAdLogon
            // 
            this.gbAdLogon.BackColor = System.Drawing.Color.Transparent;
            this.gbAdLogon.Controls.Add(this.txtAdServer);
            this.gbAdLogon.Controls.Add(this.lblAdServer);
            this.gbAdLogon.Controls.Add(this.lblAdDomain);
            this.gbAdLogon.Controls.Add(this.txtAdDomain);
            this.gbAdLogon.Controls.Add(this.txtAdPassword);
            this.gbAdLogon.Controls.Add(this.label4);
            this.gbAdLogon.Controls.Add(this.txtAdUser);
            this.gbAdLogon.Controls.Add(this.label3);
            resources.ApplyResources(this.gbAdLogon, "gbAdLogon");
            this.gbAdLogon.Name = "gbAdLogon";
            this.gbAdLogon.TabStop = false;
            // 
            // txtAdServer
            // 
            resources.ApplyResources(this.txtAdServer, "txtAdServer");
            this.txtAdServer.Name = "txtAdServer";
            this.txtAdServer.Leave += new System.EventHandler(this.SavePreferences);
            // 
            // lblAdServer
            // 
            resources.ApplyResources(this.lblAdServer, "lblAdServer");
            this.lblAdServer.BackColor = System.Drawing.Color.Transparent;
            this.lblAdServer.Name = "lblAdServer";
            // 
            // lblAdDomain
            // 
            resources.ApplyResources(this.lblAdDomain, "lblAdDomain");
            this.lblAdDomain.BackColor = System.Drawing.Color.Transparent;
            this.lblAdDomain.Name = "lblAdDomain";
            // 
            // txtAdDomain
            // 
            resources.ApplyResources(this.txtAdDomain, "txtAdDomain");
            this.txtAdDomain.Name = "txtAdDomain";
            this.txtAdDomain.Leave += new System.EventHandler(this.SavePreferences);
            // 
            // txtAdPassword
            // 
            resources.ApplyResources(this.txtAdPassword, "txtAdPassword");
            this.txtAdPassword.Name = "txtAdPassword";
            this.txtAdPassword.Leave += new System.EventHandler(this.SavePreferences);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.BackColor = System.Drawing.Color.Transparent;
            this.label4.Name = "label4";
            // 
            // txtAdUser
            // 
            resources.ApplyResources(this.txtAdUser, "txtAdUser");
            this.txtAdUser.Name = "txtAdUser";
            this.txtAdUser.Leave += new System.EventHandler(this.SavePreferences);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Name = "label3";
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // LineSeparator
            // 
            this.LineSeparator.BackColor = System.Drawing.SystemColors.ControlDark;
            resources.ApplyResources(this.LineSeparator, "LineSeparator");
            this.LineSeparator.Name = "LineSeparator";
            this.LineSeparator.TabStop = false;
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label5
            // 
            this.label5.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // ConnectionPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.LineSeparator);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.gbSaLogon);
            this.Controls.Add(this.btnTestConnection);
            this.Controls.Add(this.gbAdLogon);
            this.Name = "ConnectionPage";
            this.NavigateNext = true;
            this.WizardCanClosed = true;
            this.Load += new System.EventHandler(this.ConnectionPage_Load);
            this.gbSaLogon.ResumeLayout(false);
            this.gbSaLogon.PerformLayout();
            this.gbAdLogon.ResumeLayout(false);
            this.gbAdLogon.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.LineSeparator)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox gbSaLogon;
        private System.Windows.Forms.TextBox txtSaPassword;
        private System.Windows.Forms.Label lblSaPassword;
        private System.Windows.Forms.Label lblSaPort;
        private System.Windows.Forms.TextBox txtSaPort;
        private System.Windows.Forms.Label lblSaUser;
        private System.Windows.Forms.TextBox txtSaUser;
        private System.Windows.Forms.Label lblSaServer;
        private System.Windows.Forms.TextBox txtSaServer;
        private System.Windows.Forms.Button btnTestConnection;
        private System.Windows.Forms.GroupBox gbAdLogon;
        private System.Windows.Forms.TextBox txtAdServer;
        private System.Windows.Forms.Label lblAdServer;
        private System.Windows.Forms.Label lblAdDomain;
        private System.Windows.Forms.TextBox txtAdDomain;
        private System.Windows.Forms.TextBox txtAdPassword;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox txtAdUser;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox LineSeparator;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label5;
    }
}
