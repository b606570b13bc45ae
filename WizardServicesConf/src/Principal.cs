/*
 * Edits the settings of a mail-notification Windows service in two places: a local XML config file
 * that holds the appliance connection and the template paths, and named variables on a remote
 * appliance reached through RemoteServer and its msnp plugin. The constructor picks the UI culture
 * and builds the controls. The Shown event then runs InitialConfiguration, which finds the install
 * folder and the service, loads the XML, and, when the credentials are filled in, calls
 * LoadEMSASettings to pull the remote variables and unlock the tabs. Edits to the SMTP and event
 * fields enable Apply through EventToMailChanged, and Apply runs SetEventToMailConfig, which
 * writes the XML and then pushes every variable in one transaction. The start and stop buttons
 * drive the ServiceController found at startup, and isConnected decides whether tabs can be
 * switched.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using System.ServiceProcess;
using SocksArmor;
using SocksArmor.Plugins.Msnp;
using System.Threading;
using WizardServicesConf.Properties;
using System.Globalization;

namespace WizardServicesConf
{
    /// <summary>
    /// Every handler runs on the UI thread, so the network and service calls block the window while
    /// they run. For that reason each step calls ssStatus.Refresh() by hand, which repaints the
    /// status bar at once so the progress bar moves during a long call.
    /// </summary>
    public class Principal : Form
    {
        #region Declaração Campos
        private IContainer components;
        private OpenFileDialog ofDialog;
        private Panel panel1;
        private GroupBox gbEMEvents;
        private CheckBox cbEMDatacastNudge;
        private CheckBox cbEMDatacastWink;
        private CheckBox cbEMFotoShow;
        private CheckBox cbEMAppSharing;
        private CheckBox cbEMRemoteDesktop;
        private CheckBox cbEMVoice;
        private CheckBox cbEMWitheBoard;
        private CheckBox cbEMFileTransfer;
        private CheckBox cbEMBlockEvent;
        private GroupBox gbEMEmailSettings;
        private MaskedTextBox txtEMSmtpPort;
        private TextBox txtEMSubject;
        private Label lblEMSubject;
        private RadioButton rbEMHtml;
        private RadioButton rbEMPlainText;
        private Button btnEMAddRecipient;
        private TextBox txtEMAddRecipient;
        private ListBox lbEMRecipients;
        private Label lblEMRecipients;
        private TextBox txtEMSmtpServer;
        private Label lblEMSender;
        private Label lblEMSmtpPort;
        private TextBox txtEMSender;
        private Label lblEMSmtpServer;
        private Button btnApply;
        private Button btnStoptEventToMail;
        private Button btnStartEventToMail;
        private GroupBox gbEMTE;
        private Button btnEMTextFile;
        private Button btnEMHtmlFile;
        private Label lblEMTextPath;
        private TextBox txtEMTextFile;
        private TextBox txtEMHtmlFile;
        private Label lblEMHtmlPath;
        private GroupBox gbEMSA;
        private Button btnEMLoadSettings;
        private TextBox txtEMPassword;
        private Label lblEMPassword;
        private Label lblEMUser;
        private TextBox txtEMUser;
        private Label lblEMServer;
        private TextBox txtEMServer;
        /// <summary>
        /// Created in InitialConfiguration only when the registry key exists. It is read back and
        /// saved by SetEventToMailConfig, and its BaseURI gives the file path used for saving.
        /// </summary>
        private XmlDocument trevioEventToMailConfig;
        /// <summary>
        /// Set only when InitialConfiguration finds a service with the exact name; otherwise it
        /// stays null. The start and stop handlers and LoadEMSASettings all read its Status to
        /// decide which buttons to enable.
        /// </summary>
        private ServiceController trevioEventToMailService;
        private Button btnCancel;
        protected Label ItemHeader;
        private Panel panel2;
        private Button btnRemover;
        private TabControl tcTabs;
        private TabPage tpSA;
        private TabPage tpSmtp;
        private TabPage tpBlocks;
        private TabPage tpTemplate;
        private Label lblMsg;
        /// <summary>
        /// Becomes true only at the end of a LoadEMSASettings call that succeeds, and goes back to
        /// false on any failure in that method. tcTabs_Selecting reads it to allow or cancel tab
        /// changes.
        /// </summary>
        private bool isConnected = false;
        private StatusStrip ssStatus;
        private ToolStripStatusLabel tsslMsgStatus;
        private ToolStripProgressBar tspbStatus;
        private MaskedTextBox txtEMPort;
        private Label lblEMPort;
        private Label label2;
        private Label lblEMDefaultPort;
        private Label lblEMFormat;
        private CheckBox cbEMNetmeeting;
        private CheckBox cbEMFolderSharing;
        private CheckBox cbEMWebCam;
        private CheckBox cbEMAlertEvent;
        private GroupBox groupBox1;

        #endregion

        #region Métodos internos e auxiliares
        /// <summary>
        /// Método de dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            // base.Dispose releases the form and the child controls added to it in
            // InitializeComponent.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Método de inicialização
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Principal));
            this.ofDialog = new System.Windows.Forms.OpenFileDialog();
            this.btnCancel = new System.Windows.Forms.Button();
            this.ItemHeader = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tcTabs = new System.Windows.Forms.TabControl();
            this.tpSA = new System.Windows.Forms.TabPage();
            this.lblMsg = new System.Windows.Forms.Label();
            this.gbEMSA = new System.Windows.Forms.GroupBox();
            this.lblEMDefaultPort = new System.Windows.Forms.Label();
            this.txtEMPort = new System.Windows.Forms.MaskedTextBox();
            this.lblEMPort = new System.Windows.Forms.Label();
            this.btnEMLoadSettings = new System.Windows.Forms.Button();
            this.txtEMPassword = new System.Windows.Forms.TextBox();
            this.lblEMPassword = new System.Windows.Forms.Label();
            this.lblEMUser = new System.Windows.Forms.Label();
            this.txtEMUser = new System.Windows.Forms.TextBox();
            this.lblEMServer = new System.Windows.Forms.Label();
            this.txtEMServer = new System.Windows.Forms.TextBox();
            this.tpSmtp = new System.Windows.Forms.TabPage();
            this.gbEMEmailSettings = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.btnRemover = new System.Windows.Forms.Button();
            this.lbEMRecipients = new System.Windows.Forms.ListBox();
            this.txtEMSmtpPort = new System.Windows.Forms.MaskedTextBox();
            this.txtEMSubject = new System.Windows.Forms.TextBox();
            this.lblEMSubject = new System.Windows.Forms.Label();
            this.lblEMFormat = new System.Windows.Forms.Label();
            this.rbEMHtml = new System.Windows.Forms.RadioButton();
            this.rbEMPlainText = new System.Windows.Forms.RadioButton();
            this.btnEMAddRecipient = new System.Windows.Forms.Button();
            this.txtEMAddRecipient = new System.Windows.Forms.TextBox();
            this.lblEMRecipients = new System.Windows.Forms.Label();
            this.txtEMSmtpServer = new System.Windows.Forms.TextBox();
            this.lblEMSender = new System.Windows.Forms.Label();
            this.lblEMSmtpPort = new System.Windows.Forms.Label();
            this.txtEMSender = new System.Windows.Forms.TextBox();
            this.lblEMSmtpServer = new System.Windows.Forms.Label();
            this.tpBlocks = new System.Windows.Forms.TabPage();
            this.gbEMEvents = new System.Windows.Forms.GroupBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cbEMAlertEvent = new System.Windows.Forms.CheckBox();
            this.cbEMWebCam = new System.Windows.Forms.CheckBox();
            this.cbEMNetmeeting = new System.Windows.Forms.CheckBox();
            this.cbEMFolderSharing = new System.Windows.Forms.CheckBox();
            this.cbEMDatacastNudge = new System.Windows.Forms.CheckBox();
            this.cbEMDatacastWink = new System.Windows.Forms.CheckBox();
            this.cbEMFotoShow = new System.Windows.Forms.CheckBox();
            this.cbEMAppSharing = new System.Windows.Forms.CheckBox();
            this.cbEMRemoteDesktop = new System.Windows.Forms.CheckBox();
            this.cbEMVoice = new System.Windows.Forms.CheckBox();
            this.cbEMWitheBoard = new System.Windows.Forms.CheckBox();
            this.cbEMFileTransfer = new System.Windows.Forms.CheckBox();
            this.cbEMBlockEvent = new System.Windows.Forms.CheckBox();
            this.tpTemplate = new System.Windows.Forms.TabPage();
            this.gbEMTE = new System.Windows.Forms.GroupBox();
            this.btnEMTextFile = new System.Windows.Forms.Button();
            this.btnEMHtmlFile = new System.Windows.Forms.Button();
            this.lblEMTextPath = new System.Windows.Forms.Label();
            this.txtEMTextFile = new System.Windows.Forms.TextBox();
            this.txtEMHtmlFile = new System.Windows.Forms.TextBox();
            this.lblEMHtmlPath = new System.Windows.Forms.Label();
            this.btnApply = new System.Windows.Forms.Button();
            this.btnStoptEventToMail = new System.Windows.Forms.Button();
            this.btnStartEventToMail = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.ssStatus = new System.Windows.Forms.StatusStrip();
            this.tsslMsgStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.tspbStatus = new System.Windows.Forms.ToolStripProgressBar();
            this.panel1.SuspendLayout();
            this.tcTabs.SuspendLayout();
            this.tpSA.SuspendLayout();
            this.gbEMSA.SuspendLayout();
            this.tpSmtp.SuspendLayout();
            this.gbEMEmailSettings.SuspendLayout();
            this.tpBlocks.SuspendLayout();
            this.gbEMEvents.SuspendLayout();
            this.tpTemplate.SuspendLayout();
            this.gbEMTE.SuspendLayout();
            this.panel2.SuspendLayout();
            this.ssStatus.SuspendLayout();
            this.SuspendLayout();
            // 
            // ofDialog
            // 
            this.ofDialog.FileName = "Procurar Template";
            resources.ApplyResources(this.ofDialog, "ofDialog");
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.tcTabs);
            this.panel1.Controls.Add(this.ItemHeader);
            this.panel1.Name = "panel1";
            // 
            // tcTabs
            // 
            resources.ApplyResources(this.tcTabs, "tcTabs");
            this.tcTabs.Controls.Add(this.tpSA);
            this.tcTabs.Controls.Add(this.tpSmtp);
            this.tcTabs.Controls.Add(this.tpBlocks);
            this.tcTabs.Controls.Add(this.tpTemplate);
            this.tcTabs.Name = "tcTabs";
            this.tcTabs.SelectedIndex = 0;
            this.tcTabs.Selecting += new System.Windows.Forms.TabControlCancelEventHandler(this.tcTabs_Selecting);
            // 
            // tpSA
            // 
            resources.ApplyResources(this.tpSA, "tpSA");
            this.tpSA.Controls.Add(this.lblMsg);
            this.tpSA.Controls.Add(this.gbEMSA);
            this.tpSA.Name = "tpSA";
            this.tpSA.UseVisualStyleBackColor = true;
            // 
            // lblMsg
            // 
            resources.ApplyResources(this.lblMsg, "lblMsg");
            this.lblMsg.Name = "lblMsg";
            // 
            // gbEMSA
            // 
            resources.ApplyResources(this.gbEMSA, "gbEMSA");
            this.gbEMSA.Controls.Add(this.lblEMDefaultPort);
            this.gbEMSA.Controls.Add(this.txtEMPort);
            this.gbEMSA.Controls.Add(this.lblEMPort);
            this.gbEMSA.Controls.Add(this.btnEMLoadSettings);
            this.gbEMSA.Controls.Add(this.txtEMPassword);
            this.gbEMSA.Controls.Add(this.lblEMPassword);
            this.gbEMSA.Controls.Add(this.lblEMUser);
            this.gbEMSA.Controls.Add(this.txtEMUser);
            this.gbEMSA.Controls.Add(this.lblEMServer);
            this.gbEMSA.Controls.Add(this.txtEMServer);
            this.gbEMSA.Name = "gbEMSA";
            this.gbEMSA.TabStop = false;
            // 
            // lblEMDefaultPort
            // 
            resources.ApplyResources(this.lblEMDefaultPort, "lblEMDefaultPort");
            this.lblEMDefaultPort.Name = "lblEMDefaultPort";
            // 
            // txtEMPort
            // 
            resources.ApplyResources(this.txtEMPort, "txtEMPort");
            this.txtEMPort.Name = "txtEMPort";
            this.txtEMPort.ValidatingType = typeof(int);
            // 
            // lblEMPort
            // 
            resources.ApplyResources(this.lblEMPort, "lblEMPort");
            this.lblEMPort.Name = "lblEMPort";
            // 
            // btnEMLoadSettings
            // 
            resources.ApplyResources(this.btnEMLoadSettings, "btnEMLoadSettings");
            this.btnEMLoadSettings.Name = "btnEMLoadSettings";
            this.btnEMLoadSettings.UseVisualStyleBackColor = true;
            this.btnEMLoadSettings.Click += new System.EventHandler(this.btnEMLoadSettings_Click);
            // 
            // txtEMPassword
            // 
            resources.ApplyResources(this.txtEMPassword, "txtEMPassword");
            this.txtEMPassword.Name = "txtEMPassword";
            // 
            // lblEMPassword
            // 
            resources.ApplyResources(this.lblEMPassword, "lblEMPassword");
            this.lblEMPassword.Name = "lblEMPassword";
            // 
            // lblEMUser
            // 
            resources.ApplyResources(this.lblEMUser, "lblEMUser");
            this.lblEMUser.Name = "lblEMUser";
            // 
            // txtEMUser
            // 
            resources.ApplyResources(this.txtEMUser, "txtEMUser");
            this.txtEMUser.Name = "txtEMUser";
            // 
            // lblEMServer
            // 
            resources.ApplyResources(this.lblEMServer, "lblEMServer");
            this.lblEMServer.Name = "lblEMServer";
            // 
            // txtEMServer
            // 
            resources.ApplyResources(this.txtEMServer, "txtEMServer");
            this.txtEMServer.Name = "txtEMServer";
            // 
            // tpSmtp
            // 
            resources.ApplyResources(this.tpSmtp, "tpSmtp");
            this.tpSmtp.Controls.Add(this.gbEMEmailSettings);
            this.tpSmtp.Name = "tpSmtp";
            this.tpSmtp.UseVisualStyleBackColor = true;
            // 
            // gbEMEmailSettings
            // 
            resources.ApplyResources(this.gbEMEmailSettings, "gbEMEmailSettings");
            this.gbEMEmailSettings.Controls.Add(this.label2);
            this.gbEMEmailSettings.Controls.Add(this.btnRemover);
            this.gbEMEmailSettings.Controls.Add(this.lbEMRecipients);
            this.gbEMEmailSettings.Controls.Add(this.txtEMSmtpPort);
            this.gbEMEmailSettings.Controls.Add(this.txtEMSubject);
            this.gbEMEmailSettings.Controls.Add(this.lblEMSubject);
            this.gbEMEmailSettings.Controls.Add(this.lblEMFormat);
            this.gbEMEmailSettings.Controls.Add(this.rbEMHtml);
            this.gbEMEmailSettings.Controls.Add(this.rbEMPlainText);
            this.gbEMEmailSettings.Controls.Add(this.btnEMAddRecipient);
            this.gbEMEmailSettings.Controls.Add(this.txtEMAddRecipient);
            this.gbEMEmailSettings.Controls.Add(this.lblEMRecipients);
            this.gbEMEmailSettings.Controls.Add(this.txtEMSmtpServer);
            this.gbEMEmailSettings.Controls.Add(this.lblEMSender);
            this.gbEMEmailSettings.Controls.Add(this.lblEMSmtpPort);
            this.gbEMEmailSettings.Controls.Add(this.txtEMSender);
            this.gbEMEmailSettings.Controls.Add(this.lblEMSmtpServer);
            this.gbEMEmailSettings.Name = "gbEMEmailSettings";
            this.gbEMEmailSettings.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // btnRemover
            // 
            resources.ApplyResources(this.btnRemover, "btnRemover");
            this.btnRemover.Name = "btnRemover";
            this.btnRemover.UseVisualStyleBackColor = true;
            this.btnRemover.Click += new System.EventHandler(this.btnRemover_Click);
            // 
            // lbEMRecipients
            // 
            resources.ApplyResources(this.lbEMRecipients, "lbEMRecipients");
            this.lbEMRecipients.FormattingEnabled = true;
            this.lbEMRecipients.Name = "lbEMRecipients";
            this.lbEMRecipients.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.lbEMRecipients_PreviewKeyDown);
            // 
            // txtEMSmtpPort
            // 
            resources.ApplyResources(this.txtEMSmtpPort, "txtEMSmtpPort");
            this.txtEMSmtpPort.Name = "txtEMSmtpPort";
            this.txtEMSmtpPort.ValidatingType = typeof(int);
            this.txtEMSmtpPort.TextChanged += new System.EventHandler(this.EventToMailChanged);
            // 
            // txtEMSubject
            // 
            resources.ApplyResources(this.txtEMSubject, "txtEMSubject");
            this.txtEMSubject.Name = "txtEMSubject";
            this.txtEMSubject.TextChanged += new System.EventHandler(this.EventToMailChanged);
            // 
            // lblEMSubject
            // 
            resources.ApplyResources(this.lblEMSubject, "lblEMSubject");
            this.lblEMSubject.Name = "lblEMSubject";
            // 
            // lblEMFormat
            // 
            resources.ApplyResources(this.lblEMFormat, "lblEMFormat");
            this.lblEMFormat.Name = "lblEMFormat";
            // 
            // rbEMHtml
            // 
            resources.ApplyResources(this.rbEMHtml, "rbEMHtml");
            this.rbEMHtml.Name = "rbEMHtml";
            this.rbEMHtml.TabStop = true;
            this.rbEMHtml.UseVisualStyleBackColor = true;
            this.rbEMHtml.CheckedChanged += new System.EventHandler(this.EventToMailChanged);
            // 
            // rbEMPlainText
            // 
            resources.ApplyResources(this.rbEMPlainText, "rbEMPlainText");
            this.rbEMPlainText.Name = "rbEMPlainText";
            this.rbEMPlainText.TabStop = true;
            this.rbEMPlainText.UseVisualStyleBackColor = true;
            this.rbEMPlainText.CheckedChanged += new System.EventHandler(this.EventToMailChanged);
            // 
            // btnEMAddRecipient
            // 
            resources.ApplyResources(this.btnEMAddRecipient, "btnEMAddRecipient");
            this.btnEMAddRecipient.Name = "btnEMAddRecipient";
            this.btnEMAddRecipient.UseVisualStyleBackColor = true;
            this.btnEMAddRecipient.Click += new System.EventHandler(this.btnEMAddRecipient_Click);
            // 
            // txtEMAddRecipient
            // 
            resources.ApplyResources(this.txtEMAddRecipient, "txtEMAddRecipient");
            this.txtEMAddRecipient.Name = "txtEMAddRecipient";
            // 
            // lblEMRecipients
            // 
            resources.ApplyResources(this.lblEMRecipients, "lblEMRecipients");
            this.lblEMRecipients.Name = "lblEMRecipients";
            // 
            // txtEMSmtpServer
            // 
            resources.ApplyResources(this.txtEMSmtpServer, "txtEMSmtpServer");
            this.txtEMSmtpServer.Name = "txtEMSmtpServer";
            this.txtEMSmtpServer.TextChanged += new System.EventHandler(this.EventToMailChanged);
            // 
            // lblEMSender
            // 
            resources.ApplyResources(this.lblEMSender, "lblEMSender");
            this.lblEMSender.Name = "lblEMSender";
            // 
            // lblEMSmtpPort
            // 
            resources.ApplyResources(this.lblEMSmtpPort, "lblEMSmtpPort");
            this.lblEMSmtpPort.Name = "lblEMSmtpPort";
            // 
            // txtEMSender
            // 
            resources.ApplyResources(this.txtEMSender, "txtEMSender");
            this.txtEMSender.Name = "txtEMSender";
            this.txtEMSender.TextChanged += new System.EventHandler(this.EventToMailChanged);
            this.txtEMSender.Leave += new System.EventHandler(this.txtEMSender_Leave);
            // 
            // lblEMSmtpServer
            // 
            resources.ApplyResources(this.lblEMSmtpServer, "lblEMSmtpServer");
            this.lblEMSmtpServer.Name = "lblEMSmtpServer";
            // 
            // tpBlocks
            // 
            resources.ApplyResources(this.tpBlocks, "tpBlocks");
            this.tpBlocks.Controls.Add(this.gbEMEvents);
            this.tpBlocks.Name = "tpBlocks";
            this.tpBlocks.UseVisualStyleBackColor = true;
            // 
            // gbEMEvents
            // 
            resources.ApplyResources(this.gbEMEvents, "gbEMEvents");
            this.gbEMEvents.Controls.Add(this.groupBox1);
            this.gbEMEvents.Controls.Add(this.cbEMAlertEvent);
            this.gbEMEvents.Controls.Add(this.cbEMWebCam);
            this.gbEMEvents.Controls.Add(this.cbEMNetmeeting);
            this.gbEMEvents.Controls.Add(this.cbEMFolderSharing);
            this.gbEMEvents.Controls.Add(this.cbEMDatacastNudge);
            this.gbEMEvents.Controls.Add(this.cbEMDatacastWink);
            this.gbEMEvents.Controls.Add(this.cbEMFotoShow);
            this.gbEMEvents.Controls.Add(this.cbEMAppSharing);
            this.gbEMEvents.Controls.Add(this.cbEMRemoteDesktop);
            this.gbEMEvents.Controls.Add(this.cbEMVoice);
            this.gbEMEvents.Controls.Add(this.cbEMWitheBoard);
            this.gbEMEvents.Controls.Add(this.cbEMFileTransfer);
            this.gbEMEvents.Controls.Add(this.cbEMBlockEvent);
            this.gbEMEvents.Name = "gbEMEvents";
            this.gbEMEvents.TabStop = false;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // cbEMAlertEvent
            // 
            resources.ApplyResources(this.cbEMAlertEvent, "cbEMAlertEvent");
            this.cbEMAlertEvent.Name = "cbEMAlertEvent";
            this.cbEMAlertEvent.UseVisualStyleBackColor = true;
            this.cbEMAlertEvent.CheckedChanged += new System.EventHandler(this.EventToMailChanged);
            // 
            // cbEMWebCam
            // 
            resources.ApplyResources(this.cbEMWebCam, "cbEMWebCam");
            this.cbEMWebCam.Name = "cbEMWebCam";
            this.cbEMWebCam.UseVisualStyleBackColor = true;
            this.cbEMWebCam.CheckedChanged += new System.EventHandler(this.EventToMailChanged);
            // 
            // cbEMNetmeeting
            // 
            resources.ApplyResources(this.cbEMNetmeeting, "cbEMNetmeeting");
            this.cbEMNetmeeting.Name = "cbEMNetmeeting";
            this.cbEMNetmeeting.UseVisualStyleBackColor = true;
            this.cbEMNetmeeting.CheckedChanged += new System.EventHandler(this.EventToMailChanged);
            // 
            // cbEMFolderSharing
            // 
            resources.ApplyResources(this.cbEMFolderSharing, "cbEMFolderSharing");
            this.cbEMFolderSharing.Name = "cbEMFolderSharing";
            this.cbEMFolderSharing.UseVisualStyleBackColor = true;
            this.cbEMFolderSharing.CheckedChanged += new System.EventHandler(this.EventToMailChanged);
            // 
            // cbEMDatacastNudge
            // 
            resources.ApplyResources(this.cbEMDatacastNudge, "cbEMDatacastNudge");
            this.cbEMDatacastNudge.Name = "cbEMDatacastNudge";
            this.cbEMDatacastNudge.UseVisualStyleBackColor = true;
            this.cbEMDatacastNudge.CheckedChanged += new System.EventHandler(this.EventToMailChanged);
            // 
            // cbEMDatacastWink
            // 
            resources.ApplyResources(this.cbEMDatacastWink, "cbEMDatacastWink");
            this.cbEMDatacastWink.Name = "cbEMDatacastWink";
            this.cbEMDatacastWink.UseVisualStyleBackColor = true;
            this.cbEMDatacastWink.CheckedChanged += new System.EventHandler(this.EventToMailChanged);
            // 
            // cbEMFotoShow
            // 
            resources.ApplyResources(this.cbEMFotoShow, "cbEMFotoShow");
            this.cbEMFotoShow.Name = "cbEMFotoShow";
            this.cbEMFotoShow.UseVisualStyleBackColor = true;
            this.cbEMFotoShow.CheckedChanged += new System.EventHandler(this.EventToMailChanged);
            // 
            // cbEMAppSharing
            // 
            resources.ApplyResources(this.cbEMAppSharing, "cbEMAppSharing");
            this.cbEMAppSharing.Name = "cbEMAppSharing";
            this.cbEMAppSharing.UseVisualStyleBackColor = true;
            this.cbEMAppSharing.CheckedChanged += new System.EventHandler(this.EventToMailChanged);
            // 
            // cbEMRemoteDesktop
            // 
            resources.ApplyResources(this.cbEMRemoteDesktop, "cbEMRemoteDesktop");
            this.cbEMRemoteDesktop.Name = "cbEMRemoteDesktop";
            this.cbEMRemoteDesktop.UseVisualStyleBackColor = true;
            this.cbEMRemoteDesktop.CheckedChanged += new System.EventHandler(this.EventToMailChanged);
            // 
            // cbEMVoice
            // 
            resources.ApplyResources(this.cbEMVoice, "cbEMVoice");
            this.cbEMVoice.Name = "cbEMVoice";
            this.cbEMVoice.UseVisualStyleBackColor = true;
            this.cbEMVoice.CheckedChanged += new System.EventHandler(this.EventToMailChanged);
            // 
            // cbEMWitheBoard
            // 
            resources.ApplyResources(this.cbEMWitheBoard, "cbEMWitheBoard");
            this.cbEMWitheBoard.Name = "cbEMWitheBoard";
            this.cbEMWitheBoard.UseVisualStyleBackColor = true;
            this.cbEMWitheBoard.CheckedChanged += new System.EventHandler(this.EventToMailChanged);
            // 
            // cbEMFileTransfer
            // 
            resources.ApplyResources(this.cbEMFileTransfer, "cbEMFileTransfer");
            this.cbEMFileTransfer.Name = "cbEMFileTransfer";
            this.cbEMFileTransfer.UseVisualStyleBackColor = true;
            this.cbEMFileTransfer.CheckedChanged += new System.EventHandler(this.EventToMailChanged);
            // 
            // cbEMBlockEvent
            // 
            resources.ApplyResources(this.cbEMBlockEvent, "cbEMBlockEvent");
            this.cbEMBlockEvent.Name = "cbEMBlockEvent";
            this.cbEMBlockEvent.UseVisualStyleBackColor = true;
            this.cbEMBlockEvent.CheckedChanged += new System.EventHandler(this.EventToMailChanged);
            // 
            // tpTemplate
            // 
            resources.ApplyResources(this.tpTemplate, "tpTemplate");
            this.tpTemplate.Controls.Add(this.gbEMTE);
            this.tpTemplate.Name = "tpTemplate";
            this.tpTemplate.UseVisualStyleBackColor = true;
            // 
            // gbEMTE
            // 
            resources.ApplyResources(this.gbEMTE, "gbEMTE");
            this.gbEMTE.Controls.Add(this.btnEMTextFile);
            this.gbEMTE.Controls.Add(this.btnEMHtmlFile);
            this.gbEMTE.Controls.Add(this.lblEMTextPath);
            this.gbEMTE.Controls.Add(this.txtEMTextFile);
            this.gbEMTE.Controls.Add(this.txtEMHtmlFile);
            this.gbEMTE.Controls.Add(this.lblEMHtmlPath);
            this.gbEMTE.Name = "gbEMTE";
            this.gbEMTE.TabStop = false;
            // 
            // btnEMTextFile
            // 
            resources.ApplyResources(this.btnEMTextFile, "btnEMTextFile");
            this.btnEMTextFile.Name = "btnEMTextFile";
            this.btnEMTextFile.UseVisualStyleBackColor = true;
            this.btnEMTextFile.Click += new System.EventHandler(this.btnTextFile_Click);
            // 
            // btnEMHtmlFile
            // 
            resources.ApplyResources(this.btnEMHtmlFile, "btnEMHtmlFile");
            this.btnEMHtmlFile.Name = "btnEMHtmlFile";
            this.btnEMHtmlFile.UseVisualStyleBackColor = true;
            this.btnEMHtmlFile.Click += new System.EventHandler(this.btnHtmlFile_Click);
            // 
            // lblEMTextPath
            // 
            resources.ApplyResources(this.lblEMTextPath, "lblEMTextPath");
            this.lblEMTextPath.Name = "lblEMTextPath";
            // 
            // txtEMTextFile
            // 
            resources.ApplyResources(this.txtEMTextFile, "txtEMTextFile");
            this.txtEMTextFile.Name = "txtEMTextFile";
            // 
            // txtEMHtmlFile
            // 
            resources.ApplyResources(this.txtEMHtmlFile, "txtEMHtmlFile");
            this.txtEMHtmlFile.Name = "txtEMHtmlFile";
            // 
            // lblEMHtmlPath
            // 
            resources.ApplyResources(this.lblEMHtmlPath, "lblEMHtmlPath");
            this.lblEMHtmlPath.Name = "lblEMHtmlPath";
            // 
            // ItemHeader
            // 
            resources.ApplyResources(this.ItemHeader, "ItemHeader");
            this.ItemHeader.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.ItemHeader.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.ItemHeader.Name = "ItemHeader";
            // 
            // btnApply
            // 
            resources.ApplyResources(this.btnApply, "btnApply");
            this.btnApply.BackColor = System.Drawing.Color.Transparent;
            this.btnApply.Name = "btnApply";
            this.btnApply.UseVisualStyleBackColor = false;
            this.btnApply.Click += new System.EventHandler(this.Action_Click);
            // 
            // btnStoptEventToMail
            // 
            resources.ApplyResources(this.btnStoptEventToMail, "btnStoptEventToMail");
            this.btnStoptEventToMail.BackColor = System.Drawing.Color.Transparent;
            this.btnStoptEventToMail.Name = "btnStoptEventToMail";
            this.btnStoptEventToMail.UseVisualStyleBackColor = false;
            this.btnStoptEventToMail.Click += new System.EventHandler(this.btnStoptEventToMail_Click);
            // 
            // btnStartEventToMail
            // 
            resources.ApplyResources(this.btnStartEventToMail, "btnStartEventToMail");
            this.btnStartEventToMail.BackColor = System.Drawing.Color.Transparent;
            this.btnStartEventToMail.Name = "btnStartEventToMail";
            this.btnStartEventToMail.UseVisualStyleBackColor = false;
            this.btnStartEventToMail.Click += new System.EventHandler(this.btnStartEventToMail_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.BackColor = System.Drawing.Color.Transparent;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabStop = false;
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // panel2
            // 
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.BackColor = System.Drawing.Color.White;
            this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.btnStartEventToMail);
            this.panel2.Controls.Add(this.btnCancel);
            this.panel2.Controls.Add(this.btnApply);
            this.panel2.Controls.Add(this.btnStoptEventToMail);
            this.panel2.Name = "panel2";
            // 
            // ssStatus
            // 
            resources.ApplyResources(this.ssStatus, "ssStatus");
            this.ssStatus.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsslMsgStatus,
            this.tspbStatus});
            this.ssStatus.Name = "ssStatus";
            // 
            // tsslMsgStatus
            // 
            resources.ApplyResources(this.tsslMsgStatus, "tsslMsgStatus");
            this.tsslMsgStatus.Name = "tsslMsgStatus";
            // 
            // tspbStatus
            // 
            resources.ApplyResources(this.tspbStatus, "tspbStatus");
            this.tspbStatus.Name = "tspbStatus";
            // 
            // Principal
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.ssStatus);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "Principal";
            this.Shown += new System.EventHandler(this.Principal_Shown);
            this.panel1.ResumeLayout(false);
            this.tcTabs.ResumeLayout(false);
            this.tpSA.ResumeLayout(false);
            this.gbEMSA.ResumeLayout(false);
            this.gbEMSA.PerformLayout();
            this.tpSmtp.ResumeLayout(false);
            this.gbEMEmailSettings.ResumeLayout(false);
            this.gbEMEmailSettings.PerformLayout();
            this.tpBlocks.ResumeLayout(false);
            this.gbEMEvents.ResumeLayout(false);
            this.gbEMEvents.PerformLayout();
            this.tpTemplate.ResumeLayout(false);
            this.gbEMTE.ResumeLayout(false);
            this.gbEMTE.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.ssStatus.ResumeLayout(false);
            this.ssStatus.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Construtor
        /// </summary>
        public Principal()
        {
            //Define o idioma do programa
            RegistryKey trevioUtilsKey = Registry.LocalMachine.OpenSubKey(@"Software\Fenvenex\TrevioUtils");
            // With no key at all, or no "Lang" value in it, pt-BR is used.
            String lang = trevioUtilsKey != null ? trevioUtilsKey.GetValue("Lang", "").ToString() : "";
            // The key is closed as soon as the value has been read, so the handle is not held for
            // the form's lifetime.
            if (trevioUtilsKey != null)
                trevioUtilsKey.Close();
            // The comparison is exact and case-sensitive, so "en-us" or "en" falls through to
            // pt-BR.
            if (lang == "en-US")
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            }
            else
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("pt-BR");
            }

            // This must come after the culture is set, because ApplyResources in
            // InitializeComponent looks up the localized texts and layout for CurrentUICulture.
            InitializeComponent();
        }

        /// <summary>
        /// Método responsavel por carregar as configurações default do programa e do serviço
        /// </summary>
        private void InitialConfiguration()
        {
            // Any exception from here on, such as a missing config file or a setting node that is
            // not present, is shown with its own message by the catch below. The cursor is always
            // reset in finally.
            try
            {
                // The other tabs stay disabled until a connection to the appliance succeeds.
                this.EnableControls(tcTabs.TabPages["tpSmtp"].Controls, false);
                this.EnableControls(tcTabs.TabPages["tpBlocks"].Controls, false);
                this.EnableControls(tcTabs.TabPages["tpTemplate"].Controls, false);
                this.lblMsg.Text = Resources.strMsgCaption10;
                // The wait cursor covers the service lookup, the file load and the optional
                // connection to the appliance.
                Cursor.Current = Cursors.WaitCursor;

                // The key is opened again for reading because the constructor has already closed
                // its own copy.
                RegistryKey trevioUtilsKey = Registry.LocalMachine.OpenSubKey(@"Software\Fenvenex\TrevioUtils");

                if (trevioUtilsKey != null)
                {
                    trevioEventToMailConfig = new XmlDocument();
                    DirectoryInfo DirAccDirectory;
                    // The key's default value (the empty name) holds the install folder.
                    string strAccDirectory = trevioUtilsKey.GetValue("").ToString();
                    trevioUtilsKey.Close();
                    // The service's files are expected in a subfolder of the install folder, and
                    // the config file is read from that subfolder.
                    DirAccDirectory = new DirectoryInfo(strAccDirectory + @"\TrevioEvent2Mail");

                    // If the subfolder is missing, the same error and lock-out apply as when the
                    // registry key is missing.
                    if (DirAccDirectory.Exists)
                    {
                        // The service is found by its exact name. If it is not installed, the
                        // field stays null.
                        ServiceController[] services = ServiceController.GetServices();
                        // GetServices lists every service on the machine, and the loop stops at
                        // the first exact name match.
                        foreach (ServiceController service in services)
                        {
                            if (service.ServiceName == "TrevioEvent2MailService")
                            {
                                this.trevioEventToMailService = service;
                                break;
                            }
                        }

                        // Load throws if the file does not exist or is not well-formed XML, which
                        // ends in the catch below with the exception's message.
                        trevioEventToMailConfig.Load(DirAccDirectory.FullName + @"\TrevioEvent2MailService.exe.config");
                        //Substitui o caminho padrão pelo atual nas configurações
                        if (trevioEventToMailConfig.InnerXml.IndexOf(@"[InstallDir]") > 0)
                        {
                            // Each template path setting keeps its text two levels down (setting,
                            // then value, then text node), so FirstChild.FirstChild is that text
                            // node. The placeholder becomes the install folder with a trailing
                            // backslash, so a value like "[InstallDir]mail.html" turns into a full
                            // path.
                            trevioEventToMailConfig.SelectSingleNode("configuration/applicationSettings/TrevioEventToMail.Properties.Settings/setting[@name='PathFileMailFormatHTML']").FirstChild.FirstChild.Value =
                                            trevioEventToMailConfig.SelectNodes("configuration/applicationSettings/TrevioEventToMail.Properties.Settings/setting[@name='PathFileMailFormatHTML']")[0].FirstChild.FirstChild.Value.Replace(@"[InstallDir]", DirAccDirectory.FullName + @"\");

                            trevioEventToMailConfig.SelectSingleNode("configuration/applicationSettings/TrevioEventToMail.Properties.Settings/setting[@name='PathFileMailFormatText']").FirstChild.FirstChild.Value =
                                trevioEventToMailConfig.SelectNodes("configuration/applicationSettings/TrevioEventToMail.Properties.Settings/setting[@name='PathFileMailFormatText']")[0].FirstChild.FirstChild.Value.Replace(@"[InstallDir]", DirAccDirectory.FullName + @"\");

                            // The placeholder is rewritten only once: after this save the file no
                            // longer contains it, so later loads skip this block. BaseURI is a
                            // file URI, and stripping the scheme gives a path that Save accepts.
                            trevioEventToMailConfig.Save(trevioEventToMailConfig.BaseURI.Replace("file:///", ""));
                        }

                        // This reads the values back after the placeholder step, so the template
                        // boxes show full paths. Each setting's first child is its value element.
                        // Names outside the six handled here are ignored, and if a name appears
                        // twice the later node wins.
                        foreach (XmlNode node in trevioEventToMailConfig.SelectNodes("configuration/applicationSettings/TrevioEventToMail.Properties.Settings/setting"))
                        {
                            // A setting without a name attribute makes this lookup throw, which
                            // ends the whole load in the catch below.
                            switch (node.Attributes["name"].Value)
                            {
                                case "SAServer":
                                    txtEMServer.Text = node.FirstChild.InnerText;
                                    break;
                                case "SAPort":
                                    txtEMPort.Text = node.FirstChild.InnerText;
                                    break;
                                case "SAUser":
                                    txtEMUser.Text = node.FirstChild.InnerText;
                                    break;
                                case "SAPassword":
                                    txtEMPassword.Text = node.FirstChild.InnerText;
                                    break;
                                case "PathFileMailFormatHTML":
                                    this.txtEMHtmlFile.Text = node.FirstChild.InnerText;
                                    break;
                                case "PathFileMailFormatText":
                                    this.txtEMTextFile.Text = node.FirstChild.InnerText;
                                    break;
                            }
                        }

                        // The appliance is contacted automatically only when server, user and
                        // password all have values. Failures are not reported here.
                        if (txtEMServer.Text.Length > 0 && txtEMUser.Text.Length > 0 && txtEMPassword.Text.Length > 0)
                        {
                            // false keeps a failed automatic connection silent, so the window
                            // opens without an error box. The tabs stay locked, because
                            // isConnected remains false.
                            LoadEMSASettings(false);
                        }
                    }
                    else
                    {
                        // Reached when the install folder exists but the service subfolder does
                        // not.
                        MessageBox.Show(Resources.strErrorMsg6, Resources.strMsgCaption7, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        // The connection tab is disabled too, so the window is left with nothing
                        // editable apart from the bottom buttons.
                        this.EnableControls(tcTabs.TabPages["tpSA"].Controls, false);
                        this.lblMsg.Text = Resources.strMsgConnection4;
                    }

                    // Filling the fields above fires the change handlers, so Apply is reset here.
                    btnApply.Enabled = false;
                }
                else
                {
                    MessageBox.Show(Resources.strErrorMsg6, Resources.strMsgCaption7, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.EnableControls(tcTabs.TabPages["tpSA"].Controls, false);
                    this.lblMsg.Text = Resources.strMsgConnection4;
                }
            }
            catch (Exception ex)
            {
                // Only the exception text is shown. Controls disabled before the failure stay
                // disabled.
                MessageBox.Show(ex.Message, Resources.strMsgCaption7, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }
        #endregion

        #region Métodos de eventos
        /// <summary>
        /// Método que fecha a aplicação
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // The application exits right away, and unsaved edits are not mentioned.
            Application.Exit();
        }

        /// <summary>
        /// Método chamado quando para selecionar o arquivo Html
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnHtmlFile_Click(object sender, EventArgs e)
        {
            // Example: "C:\tpl\mail.html" has its last backslash at index 6, so the dialog opens
            // in "C:\tpl".
            int lastSlash = this.txtEMHtmlFile.Text.LastIndexOf('\\');
            // With no backslash in the current path, the dialog opens in its default folder.
            ofDialog.InitialDirectory = lastSlash >= 0 ? this.txtEMHtmlFile.Text.Substring(0, lastSlash) : "";
            ofDialog.FileName = this.txtEMHtmlFile.Text;
            ofDialog.Filter = Resources.strFilterHtmlFiles;
            // The dialog result is ignored, and the existing comment below explains why cancelling
            // still leaves the path unchanged.
            ofDialog.ShowDialog();
            // FileName keeps its earlier value when the dialog is cancelled, so cancelling leaves
            // the path unchanged.
            this.txtEMHtmlFile.Text = ofDialog.FileName;
        }

        /// <summary>
        /// Método chamado quando para selecionar o arquivo Text
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnTextFile_Click(object sender, EventArgs e)
        {
            int lastSlash = this.txtEMTextFile.Text.LastIndexOf('\\');
            ofDialog.InitialDirectory = lastSlash >= 0 ? this.txtEMTextFile.Text.Substring(0, lastSlash) : "";
            ofDialog.FileName = this.txtEMTextFile.Text;
            ofDialog.Filter = Resources.strFilterTextFiles;
            ofDialog.ShowDialog();
            // This box has no TextChanged handler wired, so choosing a template does not enable
            // Apply by itself. Only the SMTP and event fields are wired to EventToMailChanged.
            this.txtEMTextFile.Text = ofDialog.FileName;
        }

        /// <summary>
        /// Ação para aplicar as configurações.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Action_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // SetEventToMailConfig catches failures inside its own try, so this catch sees
                // only exceptions thrown outside it, such as from building the RemoteServer.
                this.SetEventToMailConfig();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Resources.strMsgCaption7, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Método responsável por enfileirar as definições do serviço no blackboard
        /// </summary>
        private void SetEventToMailConfig()
        {
            // Created before the try, so a failing constructor is reported by Action_Click, not by
            // the catch here.
            SocksArmor.RemoteServer saServer = new RemoteServer();

            try
            {
                tspbStatus.Visible = true;
                tspbStatus.Value = 0;
                ssStatus.Refresh();
                tsslMsgStatus.Text = Resources.strMsgStatus3;

                // Writes the form values back into the same setting nodes that
                // InitialConfiguration read. Setting InnerText replaces the value element's
                // content with a single text node.
                foreach (XmlNode node in trevioEventToMailConfig.SelectNodes("configuration/applicationSettings/TrevioEventToMail.Properties.Settings/setting"))
                {
                    switch (node.Attributes["name"].Value)
                    {
                        case "SAServer":
                            node.FirstChild.InnerText = this.txtEMServer.Text;
                            // The bar moves by 2 for each of the six known settings (12 at most),
                            // 8 for the save, and 10 for each of the seven groups that follow, 90
                            // in all.
                            tspbStatus.Increment(2);
                            ssStatus.Refresh();
                            break;
                        case "SAPort":
                            node.FirstChild.InnerText = this.txtEMPort.Text;
                            tspbStatus.Increment(2);
                            ssStatus.Refresh();
                            break;
                        case "SAUser":
                            node.FirstChild.InnerText = this.txtEMUser.Text;
                            tspbStatus.Increment(2);
                            ssStatus.Refresh();
                            break;
                        case "SAPassword":
                            node.FirstChild.InnerText = this.txtEMPassword.Text;
                            tspbStatus.Increment(2);
                            ssStatus.Refresh();
                            break;
                        case "PathFileMailFormatHTML":
                            node.FirstChild.InnerText = this.txtEMHtmlFile.Text;
                            tspbStatus.Increment(2);
                            ssStatus.Refresh();
                            break;
                        case "PathFileMailFormatText":
                            node.FirstChild.InnerText = this.txtEMTextFile.Text;
                            tspbStatus.Increment(2);
                            ssStatus.Refresh();
                            break;
                    }
                }

                // The local file is saved before any contact with the appliance, so a later
                // connection failure still leaves the new connection details and template paths on
                // disk.
                trevioEventToMailConfig.Save(trevioEventToMailConfig.BaseURI.Replace("file:///", ""));
                tspbStatus.Increment(8);
                ssStatus.Refresh();

                // int.Parse throws on an empty or non-numeric port. The catch below handles it,
                // but only after the local config file has been written.
                saServer.Connect(this.txtEMServer.Text, int.Parse(this.txtEMPort.Text), this.txtEMUser.Text, this.txtEMPassword.Text);

                StringBuilder mailTo = new StringBuilder();
                //MSNP
                MsnpPlugin msnp = saServer.Plugins["msnp"].Interface as MsnpPlugin;
                // Every SetValue between here and CommitTransaction belongs to one transaction on
                // the plugin's variables.
                msnp.Variables.BeginTransaction();

                //SMTP
                msnp.Variables.SetValue<string>("utils-smtp-server", this.txtEMSmtpServer.Text);
                // The SMTP port is sent as the raw text of the box and is not parsed, unlike the
                // appliance port above.
                msnp.Variables.SetValue<string>("utils-smtp-port", this.txtEMSmtpPort.Text);
                tspbStatus.Increment(10);
                ssStatus.Refresh();

                //ADVANCED
                msnp.Variables.SetValue<string>("utils-mail-html", this.rbEMPlainText.Checked ? "0" : "1");
                // Only rbEMPlainText decides the flag: "0" when plain text is checked, "1"
                // otherwise.
                msnp.Variables.SetValue<string>("utils-mail-from", this.txtEMSender.Text);
                tspbStatus.Increment(10);
                ssStatus.Refresh();

                //EVENTOS
                msnp.Variables.SetValue<string>("utils-mail-subject", @"""" + this.txtEMSubject.Text + @"""");
                // Each event checkbox becomes "1" when checked and "0" when not, which is the same
                // encoding LoadEMSASettings compares against when it reads the values.
                msnp.Variables.SetValue<string>("utils-notify-event-block", this.cbEMBlockEvent.Checked ? "1" : "0");
                msnp.Variables.SetValue<string>("utils-notify-event-alert", this.cbEMAlertEvent.Checked ? "1" : "0");
                tspbStatus.Increment(10);
                ssStatus.Refresh();

                msnp.Variables.SetValue<string>("utils-notify-event-file-transfer", this.cbEMFileTransfer.Checked ? "1" : "0");
                msnp.Variables.SetValue<string>("utils-notify-event-withe-board", this.cbEMWitheBoard.Checked ? "1" : "0");
                tspbStatus.Increment(10);
                ssStatus.Refresh();

                msnp.Variables.SetValue<string>("utils-notify-event-remote-desktop", this.cbEMRemoteDesktop.Checked ? "1" : "0");
                msnp.Variables.SetValue<string>("utils-notify-event-app-sharing", this.cbEMAppSharing.Checked ? "1" : "0");
                msnp.Variables.SetValue<string>("utils-notify-event-voice", this.cbEMVoice.Checked ? "1" : "0");
                tspbStatus.Increment(10);
                ssStatus.Refresh();

                msnp.Variables.SetValue<string>("utils-notify-event-foto-show", this.cbEMFotoShow.Checked ? "1" : "0");
                msnp.Variables.SetValue<string>("utils-notify-event-datacast-nudge", this.cbEMDatacastNudge.Checked ? "1" : "0");
                msnp.Variables.SetValue<string>("utils-notify-event-datacast-wink", this.cbEMDatacastWink.Checked ? "1" : "0");
                tspbStatus.Increment(10);
                ssStatus.Refresh();

                msnp.Variables.SetValue<string>("utils-notify-event-folder-sharing", this.cbEMFolderSharing.Checked ? "1" : "0");
                msnp.Variables.SetValue<string>("utils-notify-event-netmeeting", this.cbEMNetmeeting.Checked ? "1" : "0");
                msnp.Variables.SetValue<string>("utils-notify-event-webcam", this.cbEMWebCam.Checked ? "1" : "0");
                tspbStatus.Increment(10);
                ssStatus.Refresh();

                // Email Destino
                ssStatus.Refresh();
                // The list holds only strings, added either by the add button or by
                // LoadEMSASettings.
                foreach (string mail in this.lbEMRecipients.Items)
                {
                    mailTo.Append(mail + ";");
                }
                msnp.Variables.SetValue<string>("utils-mail-to", mailTo.ToString().TrimEnd(';'));

                // The plugin transaction is committed first and then the blackboard, so every
                // variable goes out together. If anything above throws, neither commit runs.
                msnp.Variables.CommitTransaction();
                saServer.Blackboard.Commit();

                tspbStatus.Increment(10);
                ssStatus.Refresh();
            }
            catch
            {
                // Every failure, including a bad port, a failed connection or a missing plugin,
                // shows the same message, and the exception's own text is not displayed.
                MessageBox.Show(Resources.strErrorMsg5, Resources.strMsgCaption7, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Disconnect always runs, even when Connect failed. Apply is disabled whether the
                // save worked or not.
                saServer.Disconnect();
                btnApply.Enabled = false;
                tsslMsgStatus.Text = "";
                tspbStatus.Visible = false;
                ssStatus.Refresh();
            }

        }

        /// <summary>
        /// Ação para iniciar o serviço
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnStartEventToMail_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                bool ok = true;
                // Apply is enabled only when there are unsaved edits. The user is asked to confirm
                // before the service starts with the old settings, and the default answer is No.
                if (btnApply.Enabled)
                {
                    ok = MessageBox.Show(Resources.strMsgCaption3, Resources.strMsgCaption2,
                                                 MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes;
                }

                if (ok)
                {
                    tsslMsgStatus.Text = Resources.strMsgCaption8;
                    tspbStatus.Visible = true;
                    tspbStatus.Value = 0;
                    ssStatus.Refresh();

                    // With no service found at startup this field is null, and the resulting
                    // exception is reported by the catch below with strErrorMsg1 in front of its
                    // text.
                    trevioEventToMailService.Start();

                    // The bar moves 50 after the start request and 40 after the wait, 90 in all.
                    tspbStatus.Increment(50);
                    ssStatus.Refresh();

                    // This blocks the UI thread for up to 30 seconds. When the time runs out,
                    // WaitForStatus throws and the catch reports it.
                    trevioEventToMailService.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 30));

                    tspbStatus.Increment(40);
                    ssStatus.Refresh();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(Resources.strErrorMsg1 + ex.Message, Resources.strMsgCaption7, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                tsslMsgStatus.Text = "";
                tspbStatus.Visible = false;
                ssStatus.Refresh();

                // The buttons follow whatever state the service is in after the wait, which may
                // still be pending when the 30-second wait times out. With no service installed
                // they stay as they are.
                if (this.trevioEventToMailService != null)
                {
                    this.btnStoptEventToMail.Enabled = !(this.trevioEventToMailService.Status == ServiceControllerStatus.Stopped);
                    this.btnStartEventToMail.Enabled = !(this.trevioEventToMailService.Status == ServiceControllerStatus.Running);
                }
            }
        }

        /// <summary>
        /// Ação para parar o serviço
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnStoptEventToMail_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                tsslMsgStatus.Text = Resources.strMsgCaption9;
                tspbStatus.Visible = true;
                tspbStatus.Value = 0;
                ssStatus.Refresh();

                // Stop returns once the request is sent. The wait below is what holds the window
                // until the service has actually stopped.
                trevioEventToMailService.Stop();

                tspbStatus.Increment(50);
                ssStatus.Refresh();

                // Stopping waits 15 seconds, while starting waits 30. WaitForStatus throws
                // System.ServiceProcess.TimeoutException when time runs out, and the catch reports
                // it.
                trevioEventToMailService.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 15));

                tspbStatus.Increment(40);
                ssStatus.Refresh();
            }
            catch (Exception ex)
            {
                MessageBox.Show(Resources.strErrorMsg2 + ex.Message, Resources.strMsgCaption7, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                tsslMsgStatus.Text = "";
                tspbStatus.Visible = false;
                ssStatus.Refresh();
                if (this.trevioEventToMailService != null)
                {
                    this.btnStoptEventToMail.Enabled = !(this.trevioEventToMailService.Status == ServiceControllerStatus.Stopped);
                    this.btnStartEventToMail.Enabled = !(this.trevioEventToMailService.Status == ServiceControllerStatus.Running);
                }
            }
        }

        /// <summary>
        /// Ação para add um recipient em SMTP
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnEMAddRecipient_Click(object sender, EventArgs e)
        {
            // The regular expression in isValidEmail decides whether the text is accepted.
            if (isValidEmail(this.txtEMAddRecipient.Text))
            {
                // New recipients go to the top of the list. Duplicates are not checked.
                this.lbEMRecipients.Items.Insert(0, this.txtEMAddRecipient.Text);
                btnApply.Enabled = true;
            }
            else
            {
                MessageBox.Show(Resources.strMsgCaption4, "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            // The input box is cleared in both cases, so an invalid address has to be typed again.
            this.txtEMAddRecipient.Text = "";
        }

        /// <summary>
        /// Método para validar e-mail
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        private bool isValidEmail(string email)
        {
            Regex validEmail = new Regex(@"^[a-zA-Z][\w\.-]*[a-zA-Z0-9]@[a-zA-Z0-9][\w\.-]*[a-zA-Z0-9]\.[a-zA-Z][a-zA-Z\.]*[a-zA-Z]$");
            return validEmail.IsMatch(email);
        }

        /// <summary>
        /// Ação para remover recipient em SMTP
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lbEMRecipients_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            //Remove itens da listbox com o keyDel
            if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
            {
                // Delete and Backspace both remove an item, but only when one is selected and the
                // user answers Yes, which is the default button.
                if ((this.lbEMRecipients.SelectedItem != null) && (MessageBox.Show(Resources.strMsgCaption5, "", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes))
                {
                    // Remove takes out the first item equal to the selection. With duplicate
                    // addresses that is an entry with the same text, which may not be the
                    // highlighted row.
                    this.lbEMRecipients.Items.Remove(this.lbEMRecipients.SelectedItem);
                    btnApply.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Ação para recarregar as configurações da Security Appliance
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnEMLoadSettings_Click(object sender, EventArgs e)
        {
            // LoadEMSASettings catches its own failures inside its try, so the cursor reset below
            // is reached in those cases.
            Cursor.Current = Cursors.WaitCursor;
            LoadEMSASettings(true);
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Método responsavel por carregar as configurações default da Security Appliance
        /// </summary>
        private void LoadEMSASettings(bool errorReport)
        {
            // A new connection is opened for each load and closed in finally, so no connection is
            // kept between calls.
            SocksArmor.RemoteServer saServer = new RemoteServer();
            try
            {
                tsslMsgStatus.Text = Resources.strMsgStatus1;
                tspbStatus.Visible = true;
                tspbStatus.Value = 0;
                ssStatus.Refresh();
                // int.Parse throws on an empty or non-numeric port before any network call, and
                // the failure is handled like a failed connection.
                saServer.Connect(this.txtEMServer.Text, int.Parse(this.txtEMPort.Text), this.txtEMUser.Text, this.txtEMPassword.Text);

                // The as cast gives null if the plugin's interface is not an MsnpPlugin. The next
                // use of msnp then throws inside the try, and the load counts as failed.
                MsnpPlugin msnp = saServer.Plugins["msnp"].Interface as MsnpPlugin;
                tsslMsgStatus.Text = Resources.strMsgStatus2;
                tspbStatus.Increment(10);
                ssStatus.Refresh();

                //SMTP
                this.txtEMSmtpServer.Text = msnp.Variables.GetValue<string>("utils-smtp-server");
                this.txtEMSmtpPort.Text = msnp.Variables.GetValue<string>("utils-smtp-port");

                //ADVANCED
                this.rbEMHtml.Checked = msnp.Variables.GetValue<string>("utils-mail-html") != "0";
                // A missing value (null) checks HTML above and leaves plain text unchecked here,
                // so HTML is the default.
                this.rbEMPlainText.Checked = msnp.Variables.GetValue<string>("utils-mail-html") == "0";
                tspbStatus.Increment(10);
                ssStatus.Refresh();

                this.txtEMSender.Text = msnp.Variables.GetValue<string>("utils-mail-from");
                this.txtEMSubject.Text = msnp.Variables.GetValue<string>("utils-mail-subject");
                // SetEventToMailConfig stores the subject wrapped in double quotes, and removing
                // every double quote undoes that. It also drops any quotes the user typed inside
                // the subject, so "Alert "x"" comes back as Alert x.
                this.txtEMSubject.Text = this.txtEMSubject.Text.Replace(@"""", "");

                //EVENTOS
                this.cbEMBlockEvent.Checked = msnp.Variables.GetValue<string>("utils-notify-event-block") == "1";
                // Only the exact string "1" checks a box. A missing variable or any other value
                // leaves it unchecked.
                this.cbEMAlertEvent.Checked = msnp.Variables.GetValue<string>("utils-notify-event-alert") == "1";
                tspbStatus.Increment(10);
                ssStatus.Refresh();

                this.cbEMFileTransfer.Checked = msnp.Variables.GetValue<string>("utils-notify-event-file-transfer") == "1";
                this.cbEMWitheBoard.Checked = msnp.Variables.GetValue<string>("utils-notify-event-withe-board") == "1";
                this.cbEMRemoteDesktop.Checked = msnp.Variables.GetValue<string>("utils-notify-event-remote-desktop") == "1";
                this.cbEMAppSharing.Checked = msnp.Variables.GetValue<string>("utils-notify-event-app-sharing") == "1";
                tspbStatus.Increment(10);
                ssStatus.Refresh();

                this.cbEMVoice.Checked = msnp.Variables.GetValue<string>("utils-notify-event-voice") == "1";
                this.cbEMFotoShow.Checked = msnp.Variables.GetValue<string>("utils-notify-event-foto-show") == "1";
                this.cbEMDatacastNudge.Checked = msnp.Variables.GetValue<string>("utils-notify-event-datacast-nudge") == "1";
                this.cbEMDatacastWink.Checked = msnp.Variables.GetValue<string>("utils-notify-event-datacast-wink") == "1";
                tspbStatus.Increment(10);
                ssStatus.Refresh();

                this.cbEMFolderSharing.Checked = msnp.Variables.GetValue<string>("utils-notify-event-folder-sharing") == "1";
                this.cbEMNetmeeting.Checked = msnp.Variables.GetValue<string>("utils-notify-event-netmeeting") == "1";
                this.cbEMWebCam.Checked = msnp.Variables.GetValue<string>("utils-notify-event-webcam") == "1";
                tspbStatus.Increment(10);
                ssStatus.Refresh();

                // The list is cleared first, so pressing the load button again replaces the
                // recipients instead of adding to them.
                this.lbEMRecipients.Items.Clear();
                string mailTo = msnp.Variables.GetValue<string>("utils-mail-to");
                // A missing or empty variable leaves the list empty.
                if (!String.IsNullOrEmpty(mailTo))
                {
                    // This splits on ';', the same separator SetEventToMailConfig writes. Empty
                    // entries such as "a;;b" are added to the list as they are.
                    foreach (string mail in mailTo.Split(';'))
                    {
                        this.lbEMRecipients.Items.Add(mail);
                    }
                }

                tspbStatus.Increment(10);
                ssStatus.Refresh();

                // trevioEventToMailService is set only if InitialConfiguration found the service.
                // If it is null, this line throws inside the try and the load counts as failed.
                btnStoptEventToMail.Enabled = !(this.trevioEventToMailService.Status == ServiceControllerStatus.Stopped);
                btnStartEventToMail.Enabled = !(this.trevioEventToMailService.Status == ServiceControllerStatus.Running);

                // If all three variables are unset, the appliance counts as never configured, and
                // a different status text is shown.
                if ((msnp.Variables.GetValue<string>("utils-smtp-server") == null) &&
                    (msnp.Variables.GetValue<string>("utils-mail-html") == null) &&
                    (msnp.Variables.GetValue<string>("utils-mail-subject") == null))
                {
                    // Shown when the appliance has none of the three variables, meaning no
                    // settings have been saved to it yet.
                    this.lblMsg.Text = Resources.strMsgConnection2;
                }
                else
                {
                    this.lblMsg.Text = Resources.strMsgConnection1;
                }
                tspbStatus.Increment(10);
                ssStatus.Refresh();

                // Both the group boxes and the tab pages are enabled, which undoes any earlier
                // disabling, since EnableControls recurses through child controls.
                EnableControls(this.gbEMEmailSettings.Controls, true);
                EnableControls(this.gbEMEvents.Controls, true);
                EnableControls(this.tcTabs.TabPages["tpSmtp"].Controls, true);
                EnableControls(this.tcTabs.TabPages["tpBlocks"].Controls, true);
                EnableControls(this.tcTabs.TabPages["tpTemplate"].Controls, true);
                // Once this is true, tcTabs_Selecting lets the user change tabs.
                isConnected = true;

                // The increments in this method add up to 100: eight steps of 10 and this final
                // 20.
                tspbStatus.Increment(20);
                ssStatus.Refresh();
            }
            catch
            {
                // errorReport is true only when the load button is used. At startup the failure
                // stays silent, and the tabs stay locked because isConnected becomes false.
                if (errorReport)
                {
                    MessageBox.Show(Resources.strMsgCaption6, Resources.strMsgCaption7, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.lblMsg.Text = Resources.strMsgConnection3;
                    this.EnableControls(tcTabs.TabPages["tpSmtp"].Controls, false);
                    this.EnableControls(tcTabs.TabPages["tpBlocks"].Controls, false);
                    this.EnableControls(tcTabs.TabPages["tpTemplate"].Controls, false);
                    this.btnStartEventToMail.Enabled = false;
                    this.btnStoptEventToMail.Enabled = false;
                }

                // A failed reload after an earlier success locks the tabs again, even though the
                // fields keep the values from the previous load.
                isConnected = false;
            }
            finally
            {
                // This runs last, so the TextChanged and CheckedChanged events fired by filling
                // the fields above do not leave Apply enabled.
                btnApply.Enabled = false;
                // Disconnect is also called when Connect never succeeded.
                saServer.Disconnect();
                tsslMsgStatus.Text = "";
                tspbStatus.Visible = false;
                ssStatus.Refresh();
            }
        }

        /// <summary>
        /// Método para ativar ou desativar os componentes
        /// </summary>
        /// <param name="controls"></param>
        /// <param name="enable"></param>
        public void EnableControls(Control.ControlCollection controls, bool enable)
        {
            // The collection is walked depth first, so nested group boxes and their fields all
            // receive the same Enabled value.
            foreach (Control ctrl in controls)
            {
                // Exceptions from setting Enabled are ignored so that the remaining controls are
                // still processed.
                try
                {
                    ctrl.Enabled = enable;
                }
                catch
                {
                }
                // This recurses into children, so disabling a tab page also reaches controls
                // inside its group boxes.
                if (ctrl.HasChildren)
                {
                    EnableControls(ctrl.Controls, enable);
                }
            }
        }

        /// <summary>
        /// Shared by every SMTP, format and event control. Any edit, including edits made by code
        /// while values are being loaded, enables Apply, which is why the load paths reset it
        /// afterwards.
        /// </summary>
        private void EventToMailChanged(object sender, EventArgs e)
        {
            btnApply.Enabled = true;
        }

        private void txtEMSender_Leave(object sender, EventArgs e)
        {
            // An empty sender is not validated and does not mark the form as changed.
            if (this.txtEMSender.Text != "")
            {
                if (!isValidEmail(this.txtEMSender.Text))
                {
                    MessageBox.Show(Resources.strMsgCaption4, "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    // Focus is returned to the box so the user can correct the address. This does
                    // not stop the Leave from finishing.
                    this.txtEMSender.Focus();
                }
                // A non-empty sender marks the form changed even when it is invalid. Focus goes
                // back to the field, but the save is not blocked.
                EventToMailChanged(sender, e);
            }
        }

        /// <summary>
        /// Shown fires once, after the window first appears, so the window is visible while the
        /// config is loaded and the appliance is contacted.
        /// </summary>
        private void Principal_Shown(object sender, EventArgs e)
        {
            InitialConfiguration();
        }

        /// <summary>
        /// Same removal and confirmation as the Delete-key path in lbEMRecipients_PreviewKeyDown,
        /// triggered by the button instead of a key.
        /// </summary>
        private void btnRemover_Click(object sender, EventArgs e)
        {
            //Remove itens da listbox 
            if ((this.lbEMRecipients.SelectedItem != null) && (MessageBox.Show(Resources.strMsgCaption5, "", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes))
            {
                this.lbEMRecipients.Items.Remove(this.lbEMRecipients.SelectedItem);
                btnApply.Enabled = true;
            }
        }

        /// <summary>
        /// Método responsável por não permitir trocar de tabs enquanto não estiver connectado ao serviço
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tcTabs_Selecting(object sender, TabControlCancelEventArgs e)
        {
            // Blocks every tab change, including back to the first tab, until a load succeeds.
            if (!isConnected)
                e.Cancel = true;
        }
        #endregion
    }
}
