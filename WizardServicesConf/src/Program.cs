using System;
using System.Windows.Forms;

namespace WizardServicesConf
{
    static class Program
    {
        /// <summary>
        /// Ponto de entrada: abre o formulário de configuração dos alertas por e-mail.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Principal());
        }
    }
}
