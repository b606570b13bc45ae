using System;
using System.Windows.Forms;
using NorlalorUtils.Controllers;
using WizardADImport.Panels;

namespace WizardADImport
{
    static class Program
    {
        /// <summary>
        /// Abre o assistente: primeiro a pagina de conexao, depois a da arvore organizacional.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new WizardForm("Active Directory Import", new ConnectionPage(), new OrganizationTreeManagement()));
        }
    }
}
