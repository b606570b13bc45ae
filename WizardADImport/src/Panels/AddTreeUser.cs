using System.Windows.Forms;

namespace WizardADImport.Panels
{
    /// <summary>
    /// Reloads a tree on the thread that owns it.
    /// </summary>
    public delegate void AddTreeUser(TreeView tree);
}
