/*
 * Lets the user enter logon details for a directory server and a remote server, test both, and
 * pass them to the rest of the wizard. On Load, the non-password values are copied from
 * application settings into the static fields and the text boxes. Whenever any text box loses
 * focus, all eight values are copied into the static fields, the six non-password ones are saved
 * to settings, and the page is marked untested. The test button sets the page's isValid flag, and
 * Next checks that flag.
 */
using System;
using System.Windows.Forms;
using NorlalorUtils.Controllers;
using NorlalorUtils.Utils;
using WizardADImport.Properties;

namespace WizardADImport.Panels
{
    public partial class ConnectionPage : DesignablePanel
    {
        #region Default

        /// <summary>
        /// Shared settings object; the Save call in SavePreferences persists whatever has been
        /// assigned to it.
        /// </summary>
        Properties.Settings appS = Properties.Settings.Default;

        public ConnectionPage()
        {
            InitializeComponent();
        }

        private void ConnectionPage_Load(object sender, EventArgs e)
        { 
            LoadPreferences();
        }

        #endregion

        #region Private Attrib

        /// <summary>
        /// These are static, so every instance shares them and other code can read them through the
        /// static properties without a page reference. They hold what was captured at the last Load
        /// or text-box Leave, not the live text.
        /// </summary>
        private static string adServer;
        private static string adDomain;
        private static string adUser;
        private static string adPassword;
        private static string saServer;
        private static string saUser;
        private static string saPassword;
        private static string saPort;

        #endregion

        #region Public Attrib

        public static string AdServer
        {
            get { return adServer; }
        }

        public static string AdDomain
        {
            get { return adDomain; }
        }

        public static string AdUser
        {
            get { return adUser; }
        }

        public static string AdPassword
        {
            get { return adPassword; }
        }

        public static string SaServer
        {
            get { return saServer; }
        }

        public static string SaPort
        {
            get { return saPort; }
        }

        public static string SaUser
        {
            get { return saUser; }
        }

        public static string SaPassword
        {
            get { return saPassword; }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Runs both tests one after the other on the UI thread, so the window stays busy until
        /// both return. isValid becomes true only when both pass, and the message box shows a
        /// warning icon if either fails.
        /// </summary>
        private void btnTestConnection_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            bool testAD = testADConnection();
            bool testSA = testSAConnection();

            Cursor.Current = Cursors.Default;

            isValid = testSA && testAD;

            MessageBox.Show("Active Directory: " + (testAD ? Resources.strSucess + " " : Resources.strFail + " ") + Environment.NewLine +
                            "SOCKSArmor: " + (testSA ? Resources.strSucess + " " : Resources.strFail + " "),
                            Resources.strMsgCaption1,
                            MessageBoxButtons.OK,
                            testSA && testAD ? MessageBoxIcon.None : MessageBoxIcon.Warning);
        }

        /// <summary>
        /// The local isValid hides the page's flag, so this method never changes it. Any exception
        /// while setting the properties or reading AD.isValid gives false, and Close runs in every
        /// case.
        /// </summary>
        bool testADConnection()
        {
            bool isValid = true;
            ADProvider AD = new ADProvider();

            try
            {
                AD.protocol = ADProvider.Protocol.LDAP;
                AD.server = txtAdServer.Text;
                AD.domain = txtAdDomain.Text;
                AD.user = txtAdUser.Text;
                AD.password = txtAdPassword.Text;

                isValid = AD.isValid;

            }
            catch
            {
                isValid = false;
            }
            finally
            {
                AD.Close();
            }
      
            return isValid;
        }

        /// <summary>
        /// A port that Int32.Parse rejects, such as "abc" or an empty box, throws before Connect is
        /// called and is caught as a failure; Disconnect still runs in finally.
        /// </summary>
        bool testSAConnection()
        {
            bool isValid = false;

            SocksArmor.RemoteServer remote = new SocksArmor.RemoteServer();

            try
            {
                remote.Connect(txtSaServer.Text, Int32.Parse(txtSaPort.Text), txtSaUser.Text, txtSaPassword.Text);

                // isValid starts false, so a Connect call that returns without throwing passes only
                // when IsConnected is true.
                if (remote.IsConnected)
                    isValid = true;
            }
            catch
            {
                isValid = false;
            }
            finally
            {
                remote.Disconnect();
            }

            return isValid; 
        }

        #endregion

        #region Private Load Methods

        /// <summary>
        /// Passwords go only into the static fields, never into appS, so they last for this run
        /// only. Resetting isValid forces a fresh test after leaving any box, even when the text is
        /// unchanged.
        /// </summary>
        private void SavePreferences(object sender, EventArgs e)
        {
            adServer = txtAdServer.Text;
            adDomain = txtAdDomain.Text;
            adUser = txtAdUser.Text;
            adPassword = txtAdPassword.Text;

            saServer = txtSaServer.Text;
            saPort = txtSaPort.Text;
            saUser = txtSaUser.Text;
            saPassword = txtSaPassword.Text;

           // App settings

            appS.adServer = txtAdServer.Text;
            appS.adDomain = txtAdDomain.Text;
            appS.adUser = txtAdUser.Text;
                      
            appS.saServer = txtSaServer.Text;
            appS.saPort = txtSaPort.Text;
            appS.saUser = txtSaUser.Text;

            appS.Save();

            isValid = false;
        }
       
        /// <summary>
        /// The password boxes are not filled and the password fields are not touched here.
        /// </summary>
        private void LoadPreferences()
        {
            isValid = false;

            // App settings

            adServer = appS.adServer;
            adDomain = appS.adDomain;
            adUser = appS.adUser;

            saServer = appS.saServer;
            saPort = appS.saPort;
            saUser = appS.saUser;

            txtAdServer.Text = adServer;
            txtAdDomain.Text = adDomain;
            txtAdUser.Text = adUser;

            txtSaServer.Text = saServer;
            txtSaPort.Text = saPort;
            txtSaUser.Text = saUser;
        }

        #endregion

        #region Controller Methods

        /// <summary>
        /// Only shows a warning when the page is untested or a test failed. Nothing here returns a
        /// result or calls the base, so whether navigation stops depends on the caller.
        /// </summary>
        public override void Next()
        {
            if (!isValid)
            {
                MessageBox.Show(Resources.strMsgText1, Resources.strMsgCaption2, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        #endregion
    }
}
