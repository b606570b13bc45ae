/*
 * A wizard panel that shows two trees side by side: a directory tree read over LDAP through
 * ADProvider, with check boxes, and an SA tree built from the "msnp" plugin of a RemoteServer.
 * Checked directory entries can be copied into the SA tree with the button or by dragging, SA
 * entries can be moved by dragging or deleted from the context menu, and each of these writes
 * straight into the msnp structure. Changed tree nodes are only painted with a pending colour, and
 * a one-shot timer later clears or removes them. Load creates the providers, OnPanelShow connects
 * and builds both trees, and Next or Previous disconnect. A server watch reloads the SA tree when
 * another party writes, and AddTreeNode and RenameNodes apply change lists from outside.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using NorlalorUtils.Controllers;
using NorlalorUtils.Utils;
using SocksArmor;
using SocksArmor.Plugins.Msnp;
using System.DirectoryServices;
using System.Xml;

namespace WizardADImport.Panels
{
    /// <summary>
    /// Tree nodes follow fixed conventions here: a node with an empty ToolTipText is a folder or
    /// unit and one with text there is a person; in the SA tree the Tag holds the msnp path; and
    /// Name is the key that TreeNodeCollection.Find matches. A folder loaded from the server has a
    /// Name equal to its path, while one copied from the directory keeps its short name.
    /// </summary>
    public class OrganizationTreeManagement : DesignablePanel
    {
        #region Variaveis_Publicas_Privadas
        /// <summary>
        /// The drag data format key; GetDataPresent and GetData are called with it so a dragged
        /// TreeNode can be recognised and read back.
        /// </summary>
        private const string NodeObjectName = "System.Windows.Forms.TreeNode";
        private ADProvider adProvider;
        private ContextMenu cmSA;
        /// <summary>
        /// Built in CreateWatches and marshalled onto the SA tree's thread by AsynchronousChange
        /// through BeginInvoke.
        /// </summary>
        private AddTreeUser delAsynchronousChange;
        /// <summary>
        /// Result of the last BeginInvoke; it is null until the first server notification arrives.
        /// </summary>
        private IAsyncResult asyncResult;
        private RemoteServer saServer;
        private IContainer components;
        private ImageList ilTree;
        private TreeView tvSA;
        private TreeView tvAD;
        private Button btnAdtoSa;
        private Timer tmrUpdate;
        private Panel panel1;
        private PictureBox pictureBox1;
        private Label label2;
        private PictureBox pictureBox2;
        /// <summary>
        /// Pending-state markers kept in BackColor. Removed nodes are deleted and Added nodes are
        /// reset to the tree colour by the next timer tick. DragDrop refuses nodes that carry
        /// either colour.
        /// </summary>
        private Color Removed = Color.FromArgb(255, 192, 192);
        private Color Added = Color.FromArgb(192, 255, 192);
        /// <summary>
        /// Static, so every instance of the panel appends to the same text for the life of the
        /// process; Log reads it back.
        /// </summary>
        private static StringBuilder log = new StringBuilder();
        #endregion Variaveis_Publicas_Privadas

        public OrganizationTreeManagement()
        {
            InitializeComponent();
            // The menu is only created here; its delete item is added in the Load handler.
            this.cmSA = new ContextMenu();
        }

        #region Metodos_Estados
        private void OrganizationTreeManagement_Load(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            // The provider is built from the static values gathered by ConnectionPage. The
            // RemoteServer is only created here, and it connects in OnPanelShow.
            this.adProvider = new ADProvider(ADProvider.Protocol.LDAP, ConnectionPage.AdServer, ConnectionPage.AdDomain, ConnectionPage.AdUser, ConnectionPage.AdPassword);
            this.saServer = new RemoteServer();
            this.cmSA.MenuItems.Add(Properties.Resources.strMsgCaption5, new EventHandler(tvRightClickDelete));
            Cursor.Current = Cursors.Default;
        }

        private void CreateWatches()
        {
            // The delegate has to exist before Reconnect registers the watch, because the watch
            // handler passes it to BeginInvoke.
            this.delAsynchronousChange = new AddTreeUser(this.DelAsynchronousChange);
            this.Reconnect();
        }

        private void Reconnect()
        {
            try
            {
                // Each successful call registers a new Watch on WriteToDataStore messages, with
                // AsynchronousChange as its handler.
                this.saServer.Reconnect();
                Watch watch = new Watch(1);
                watch.Type = WatchTypes.Message;
                watch.Code = WatchCodes.WriteToDataStore;
                watch.ServerEvent += new WatchEventHandler(this.AsynchronousChange);
                this.saServer.Watches.Add(watch);
            }
            catch (Exception e)
            {
                // The failure is logged and shown but not rethrown, so callers carry on after this
                // returns.
                AppendLogRegister(Properties.Resources.strMsgText6 + e.Message);
                MessageBox.Show(Properties.Resources.strMsgText6 + e.Message, Properties.Resources.strMsgCaption3,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion Metodos_Estados

        #region Metodos_Eventos
        private void tv_MouseDown(object sender, MouseEventArgs e)
        {
            // Selects the node under the pointer for any button, so the context menu and the drag
            // code can read SelectedNode.
            this.SetSelectedNodeByPosition((TreeView)sender, e.X, e.Y);
        }

        private void tv_AfterExpand(object sender, TreeViewEventArgs e)
        {
            // The root node has no parent and keeps its own icon; every other node switches
            // between the open and closed folder images.
            if (e.Node.Parent != null)
            {
                e.Node.ImageKey = "folder_open";
                e.Node.SelectedImageKey = e.Node.ImageKey;
            }
        }

        private void tv_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Parent != null)
            {
                e.Node.ImageKey = "folder_close";
                e.Node.SelectedImageKey = e.Node.ImageKey;
            }
        }

        private void tv_ItemDrag(object sender, ItemDragEventArgs e)
        {
            try
            {
                // The dragged TreeNode itself is the drag data. It is started for both trees, but
                // only tvSA handles DragOver and DragDrop.
                DoDragDrop(e.Item, DragDropEffects.Move);
            }
            catch (Exception ex)
            {
                MessageBox.Show(Properties.Resources.strMsgText13 + ex.Message, Properties.Resources.strMsgCaption3, 
                                                     MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Sets the background on the node, and on its whole subtree when isRecursive is true.
        /// </summary>
        private void ChangeNodeColor(TreeNode node, Color color, bool isRecursive)
        {
            node.BackColor = color;
            if (isRecursive)
                foreach (TreeNode subNode in node.Nodes)
                    this.ChangeNodeColor(subNode, color, isRecursive);
        }

        private void AsynchronousChange(Object sender, WatchEventArgs args)
        {
            // Messages whose From equals EventFrom are ignored, and only messages whose element's
            // first child is named "node" lead to a reload.
            if (args.Message.Header.From != args.Message.Header.EventFrom)
            {
                if (args.Message.Element.FirstChild.Name == "node")
                {
                    // A new reload is queued only when there is no earlier BeginInvoke or it has
                    // completed, so a burst of notifications leads to a single reload.
                    bool isCompleted = this.asyncResult != null ? this.asyncResult.IsCompleted : true;
                    if (isCompleted)
                        asyncResult = this.tvSA.BeginInvoke(this.delAsynchronousChange, new object[] { this.tvSA });
                }
            }
        }

        private void DelAsynchronousChange(TreeView tv)
        {
            try
            {
                // The timer is stopped while the warning is shown and the tree is rebuilt, then
                // started again, which gives one tick that resets the cursor.
                this.tmrUpdate.Enabled = false;
                MessageBox.Show(Properties.Resources.strMsgText14, Properties.Resources.strMsgCaption4, 
                                     MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // The rebuild clears tvSA, so any pending Added or Removed colours are lost.
                LoadSATree();
                this.tmrUpdate.Enabled = true;
            }
            catch (Exception e)
            {
                AppendLogRegister(Properties.Resources.strMsgText7 + e.Message);
                MessageBox.Show(Properties.Resources.strMsgText7 + e.Message, Properties.Resources.strMsgCaption3,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public void AddTreeNode(TreeView target, string identifier, string path, 
                                XmlNodeList users, XmlNodeList nodes, RemoteServer server)
        {
            try
            {
                // Looks for the parent from the root: first the root's own Tag, then the Name of
                // every descendant.
                TreeNode parent = this.GetTargetNode(target.Nodes[0], path, true);
                if (parent != null)
                {
                    // Every existing child that was not just added is first painted as Removed. A
                    // child named in users or nodes is painted back below, so only children
                    // missing from both lists are deleted by the next tick.
                    foreach (TreeNode node in parent.Nodes)
                        if (node.BackColor != this.Added)
                            this.ChangeNodeColor(node, this.Removed, false);

                    foreach (XmlNode user in users)
                    {
                        // People are matched by Name against the direct children only, because
                        // GetNewPersonTreeNode sets Name to the person name.
                        TreeNode node = this.GetTargetNode(parent, user.InnerText, false);
                        if (node != null)
                        {
                            if (node.BackColor != this.Added)
                                this.ChangeNodeColor(node, target.BackColor, false);
                        }
                        else
                        {
                            if(!server.IsConnected)
                                this.Reconnect();
                            // A person missing from the tree is looked up by name in the plugin's
                            // person objects and added, painted Added.
                            MsnpPlugin msnp = server.Plugins["msnp"].Interface as MsnpPlugin;
                            TreeNode newNode = this.GetNewPersonTreeNode(this.FindPersonInstance(user.InnerText, msnp), parent.Name);
                            ChangeNodeColor(newNode, this.Added, false);
                            parent.Nodes.Add(newNode);
                            AppendLogRegister(
                                string.Format(Properties.Resources.strMsgLog3,newNode.Name, parent.Name));
                        }
                    }
                    foreach (XmlNode node in nodes)
                    {
                        // A unit loaded from the appliance is named by its path, one copied from
                        // the directory by its own name: either way an existing child is found.
                        string unitPath = (parent.Tag.ToString() == "/" ? "" : parent.Tag.ToString()) + "/" + node.Attributes["identifier"].Value;
                        TreeNode child = this.GetTargetNode(parent, unitPath, false) ?? this.GetTargetNode(parent, node.Attributes["identifier"].Value, false);
                        if (child != null)
                        {
                            if (child.BackColor != this.Added)
                                this.ChangeNodeColor(child, target.BackColor, false);
                        }
                        else
                        {
                            if (!server.IsConnected)
                                this.Reconnect();
                            MsnpPlugin msnp = server.Plugins["msnp"].Interface as MsnpPlugin;
                            // A missing unit is built with its whole subtree from the plugin's
                            // node at unitPath and painted Added recursively.
                            TreeNode newNode = this.GetNewMsnpNodeTreeNode(
                                            (MsnpNode)msnp.Root[unitPath], msnp);
                            this.ChangeNodeColor(newNode, this.Added, true);
                            parent.Nodes.Add(newNode);
                            AppendLogRegister(
                                    string.Format(Properties.Resources.strMsgLog4, newNode.Name, parent.Name));
                        }
                    }
                    parent.ExpandAll();
                }
            }
            catch (Exception e) 
            {
                AppendLogRegister(Properties.Resources.strMsgText7 + e.Message);
                // The error is logged here and then passed on to the caller.
                throw;
            }
        }

        public void RenameNodes(TreeView target, XmlNodeList nodes, RemoteServer server)
        {
            try
            {
                // nodes must hold at least two entries: the first is the old name and also the
                // path searched for from the root, the second is the new name.
                TreeNode child = this.GetTargetNode(target.Nodes[0], nodes[0].InnerText, true);
                if (child != null)
                    this.RecursiveRename(child, nodes[0].InnerText, nodes[1].InnerText, server);
            }
            catch 
            {
                throw;
            }
        }

        public void RecursiveRename(TreeNode node, string oldName, string newName, RemoteServer server)
        {
            try
            {
                // string.Replace swaps every occurrence of oldName in the Tag, not only the last
                // path segment.
                node.Tag = node.Tag.ToString().Replace(oldName, newName);
                // Painted Added so that the next timer tick resets it to the normal background.
                node.BackColor = this.Added;
                if(!server.IsConnected) 
                    this.Reconnect();
                MsnpPlugin msnp = server.Plugins["msnp"].Interface as MsnpPlugin;
                // For a folder, Text is taken again from the msnp node at the new path, using its
                // Description or else the last path segment, and the rename goes on through all
                // children.
                if (node.ToolTipText == "") //Update if it's a folder
                {                    
                    MsnpNode msnpNode = (MsnpNode)msnp.Root[node.Tag.ToString()];
                    node.Name = node.Name.Replace(oldName, newName);
                    node.Text = msnpNode.Description != "" ? msnpNode.Description : msnpNode.Name.Substring(msnpNode.Name.LastIndexOf("/") + 1);
                    AppendLogRegister(string.Format(Properties.Resources.strMsgLog5, oldName, newName));
                    foreach (TreeNode child in node.Nodes)
                        this.RecursiveRename(child, oldName, newName, server);
                }
                else
                {
                    // A renamed person is looked up by its new name, so it is not created again.
                    node.Name = node.Name.Replace(oldName, newName);
                    // If no person has the new name yet, GetPersonInstance creates one and adds it
                    // to the plugin's objects.
                    MsnpPerson msnpPerson = this.GetPersonInstance(node, msnp);                    
                    node.Text = msnpPerson.Friendly;
                    node.ToolTipText = msnpPerson.Handle;
                    node.ImageKey = msnpPerson.Disabled ? "user_disable" : "user_enable";
                    node.SelectedImageKey = node.ImageKey;
                    AppendLogRegister(string.Format(Properties.Resources.strMsgLog6, oldName, newName));
                }
            }
            catch (Exception ex)
            {
                AppendLogRegister(
                    string.Format(Properties.Resources.strMsgLog7 + ex.Message, node.Name, oldName, newName));
                throw;
            }
        }

        //Carrega a arvore de usuarios do SA a partir do diretorio raiz
        private void LoadSATree()
        {
            try
            {
                if(!this.saServer.IsConnected)
                    this.Reconnect();
                MsnpPlugin msnp = saServer.Plugins["msnp"].Interface as MsnpPlugin;
                this.tvSA.BeginUpdate();
                this.tvSA.Nodes.Clear();
                // The root gets Name and Tag "/", the msnp root path, so path lookups and
                // GetNewPersonTreeNode work from it.
                TreeNode sa = new TreeNode("Raiz");
                sa.Name = "/";
                sa.Tag = "/";
                // Builds the children before the root is added to the view, and the whole rebuild
                // runs between BeginUpdate and EndUpdate.
                this.LoadSANodes(sa, msnp.Root, msnp);
                this.tvSA.Nodes.Add(sa);
                this.tvSA.ExpandAll();
                this.tvSA.EndUpdate();
            }
            catch (Exception ex)
            {
                AppendLogRegister(Properties.Resources.strMsgText8 + ex.Message);
                MessageBox.Show(Properties.Resources.strMsgText8 + ex.Message, Properties.Resources.strMsgCaption3,
                                       MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        //Carrega os usuarios e subraizes de uma subraiz para a arvore
        private void LoadSANodes(TreeNode treeNode, MsnpNode saNode, MsnpPlugin msnp)
        {
            try
            {
                TreeNode subNode;
                // Each sub-folder is built with its full subtree by GetNewMsnpNodeTreeNode.
                foreach (MsnpNode sub in saNode.GetNodes())
                {
                    subNode = this.GetNewMsnpNodeTreeNode(sub, msnp);
                    treeNode.Nodes.Add(subNode);
                }
                // People sitting directly in this node come after the folders, with their Tag
                // built from this node's Name.
                foreach (MsnpPerson user in saNode.GetUsers()) 
                {
                    subNode = this.GetNewPersonTreeNode(user, treeNode.Name);
                    treeNode.Nodes.Add(subNode);
                }
            }
            catch 
            {
                throw;
            }
        }

        //Carrega a arvore do AD passando a raiz como parametro
        private void LoadADTree()
        {
            try
            {
                this.tvAD.BeginUpdate();
                this.tvAD.Nodes.Clear();
                // The root shows the directory root's "name" property and gets Tag "/", which
                // CopySelectedNodes uses to skip it.
                TreeNode ad = new TreeNode(this.adProvider.ActiveDirectory.Properties["name"].Value.ToString());
                ad.Name = "/";
                ad.Tag = "/";
                this.LoadADNodes(ad, this.adProvider.ActiveDirectory);
                this.tvAD.Nodes.Add(ad);
                // The directory entry is closed once the whole tree has been read into nodes.
                this.adProvider.ActiveDirectory.Close();
                this.tvAD.ExpandAll();
                this.tvAD.EndUpdate();
            }
            catch (Exception e)
            {
                AppendLogRegister(Properties.Resources.strMsgText9 + e.Message);
                MessageBox.Show(Properties.Resources.strMsgText9 + e.Message, Properties.Resources.strMsgCaption3, 
                                     MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        //Carrega arvore do AD a partir de um usuario ou UO passada como parametro
        private void LoadADNodes(TreeNode treeNode, DirectoryEntry adNode)
        {
            try
            {
                TreeNode subNode;
                foreach (DirectoryEntry subEntry in adNode.Children)
                {
                    // Only organizationalUnit and user entries are shown. Entries of any other
                    // class are skipped along with everything below them.
                    switch (subEntry.SchemaClassName)
                    {
                        case "organizationalUnit":
                            subNode = new TreeNode(subEntry.Properties["name"].Value.ToString());
                            subNode.Tag = subEntry.Path;
                            // Spaces become underscores, for example "Sales East" becomes
                            // "Sales_East"; this Name later becomes the msnp folder's path
                            // segment.
                            subNode.Name = subEntry.Properties["name"].Value.ToString().Replace(" ", "_");
                            subNode.ImageKey = "folder_close";
                            subNode.SelectedImageKey = subNode.ImageKey;
                            treeNode.Nodes.Add(subNode);
                            if (subEntry.Children != null)
                                this.LoadADNodes(subNode, subEntry);
                            break;

                        case "user":
                            subNode = new TreeNode(subEntry.Properties["name"].Value.ToString());
                            subNode.ToolTipText = subEntry.Properties["userPrincipalName"].Value.ToString();
                            // For example, a userPrincipalName of "a.b@c-d" gives the Name
                            // "a_b_c_d". This Name becomes the msnp person name on import, and the
                            // tooltip becomes its handle.
                            subNode.Name = subEntry.Properties["userPrincipalName"].Value.ToString().Replace(".", "_").Replace("@", "_").Replace("-", "_");
                            subNode.Tag = subEntry.Path;
                            // A userAccountControl value of "514" gives the disabled icon and any
                            // other value the enabled one; GetPersonInstance later reads the icon
                            // key to set Disabled.
                            subNode.ImageKey = subEntry.Properties["userAccountControl"].Value.ToString() 
                                                                    != "514" ? "user_enable" : "user_disable";
                            subNode.SelectedImageKey = subNode.ImageKey;
                            treeNode.Nodes.Add(subNode);
                            break;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        //Evento do ContextMenu de exclusao do node selecionado
        private void tvRightClickDelete(object sender, EventArgs e)
        {
            try
            {
                // Asks for confirmation and shows the selected node's text.
                if (MessageBox.Show(string.Format(Properties.Resources.strMsgText5, this.tvSA.SelectedNode.Text), "",
                                        MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    Cursor.Current = Cursors.WaitCursor;					
                    this.tmrUpdate.Enabled = false;
                    // permitRootNodeDeletion is false here, so choosing the root from the menu
                    // does nothing.
                    this.DeleteNode(this.tvSA, false, this.saServer);
                    // Starting the timer again gives one tick, 1500 ms later, that deletes the
                    // nodes painted Removed.
                    this.tmrUpdate.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(Properties.Resources.strMsgText10, this.tvSA.SelectedNode.Text) + ex.Message,
                                     Properties.Resources.strMsgCaption3, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void DeleteNode(TreeView tv, bool permitRootNodeDeletion, RemoteServer server)
        {
            try
            {
                string msnpNodeName;
                // Does nothing when no node is selected.
                if (tv.SelectedNode == null) return;
                if (!server.IsConnected)
                    this.Reconnect();
                MsnpPlugin msnp = server.Plugins["msnp"].Interface as MsnpPlugin;
                // The root is cleared, together with all of msnp through Root.Cleanup, only when
                // the caller allows it.
                if (tv.SelectedNode == tv.Nodes[0])
                {
                    if (permitRootNodeDeletion)
                    {
                        tv.Nodes.Clear();
                        msnp.Root.Cleanup();
                    }
                }
                else
                {
                    // A folder is resolved by its own Tag, a person by its parent's Tag, because a
                    // person is removed from the folder that holds it.
                    msnpNodeName = tv.SelectedNode.ToolTipText == "" ? tv.SelectedNode.Tag.ToString() : tv.SelectedNode.Parent.Tag.ToString();
                    this.RecursiveNodeDelete(tv.SelectedNode, (MsnpNode)msnp.Root[msnpNodeName], msnp);
                }
            }
            catch
            {
                throw;
            }
        }

        private void RecursiveNodeDelete(TreeNode node, MsnpNode msnpNode, MsnpPlugin msnp)
        {
            try
            {
                string parentName;
                MsnpNode parent;
                // Children are handled first, depth first, each with its msnp node resolved by the
                // same folder-or-parent rule as in DeleteNode.
                foreach (TreeNode child in node.Nodes)
                {
                    parentName = child.ToolTipText == "" ? child.Tag.ToString() : child.Parent.Tag.ToString();
                    parent = (MsnpNode)msnp.Root[parentName];
                    this.RecursiveNodeDelete(child, parent, msnp);
                }
                if (node.ToolTipText == "") //Excluindo uma Ou
                {
                    // The container path is everything before the last '/': "/Sales/East" gives
                    // "/Sales", and "/Sales" gives "/", because its last '/' is at index 0.
                    MsnpNode container = (MsnpNode)msnp.Root[msnpNode.Name.LastIndexOf('/') == 0 ? "/"
                                                                : msnpNode.Name.Substring(0, msnpNode.Name.LastIndexOf('/'))];
                    // The tree node is only painted here; tmrUpdate_Tick takes it out of the view.
                    node.BackColor = this.Removed;
                    container.Remove(msnpNode);
                    AppendLogRegister(string.Format(Properties.Resources.strMsgLog8, msnpNode.Name, container.Name));
                }
                else     //Excluindo um usuario
                {
                    MsnpPerson msnpPerson = this.GetPersonInstance(node, msnp);
                    node.BackColor = this.Removed;
                    // The person is removed from the folder but stays in the plugin's object list.
                    msnpNode.Remove(msnpPerson);
                    AppendLogRegister(string.Format(Properties.Resources.strMsgLog9, msnpPerson.Name, msnpNode.Name));
                }
            }
            catch (Exception ex)
            {
                AppendLogRegister(
                    string.Format(Properties.Resources.strMsgText10, node.Text) + ex.Message);
                throw;
            }
        }

        //Evento do botao copiar usuraios do AD para SA
        private void btnAdtoSa_Click(object sender, System.EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                // Stopping the timer during the copy and starting it after gives one tick that
                // resets the colours and the wait cursor.
                this.tmrUpdate.Enabled = false;
                this.CopySelectedADNodesToSA(this.tvAD, this.tvSA);
                this.tmrUpdate.Enabled = true;
            }
            catch(Exception ex)
            {
                MessageBox.Show(Properties.Resources.strMsgText11 + ex.Message,
                                     Properties.Resources.strMsgCaption3, MessageBoxButtons.OK, MessageBoxIcon.Error); 
            }
        }

        public void CopySelectedADNodesToSA(TreeView ad, TreeView sa)
        {
            try
            {
                    // Nothing is copied unless an SA node is selected as the target. The walk
                    // always starts at the directory root.
                    if(sa.SelectedNode != null)
                        this.CopySelectedNodes(sa.SelectedNode, ad.Nodes[0]);
            }
            catch
            {
                throw;
            }
        }

        //Funcao recursiva para a copia de nodos de um TreeView para outro
        private void CopySelectedNodes(TreeNode tgtNode, TreeNode newNode)
        {
            try
            {
                bool copied = true;
                // Only checked nodes other than the root are copied. An unchecked node is not
                // copied, but its children are still visited with the same target, so checked
                // descendants land in the current target unit.
                if (newNode.Checked && newNode.Tag.ToString() != "/")
                {
                    //Evita copiar elementos iguais para o mesmo cliente
                    // A duplicate is a direct child of the target unit whose Tag already holds the
                    // path the copy would get. When a duplicate is found, its whole subtree is
                    // skipped too, because copied gates the recursion below.
                    TreeNode unit = tgtNode.ToolTipText == "" ? tgtNode : tgtNode.Parent;
                    // For example, with a unit Tag of "/Sales" and a newNode Name of "East" the
                    // path compared is "/Sales/East"; under the root it is "/East".
                    foreach (TreeNode child in unit.Nodes)
                        if (child.Tag.ToString() == (unit.Tag.ToString() == "/" ? "/" : unit.Tag + "/") + newNode.Name)
                            copied = false;
                    if (copied)
                    {
                        TreeNode copyNode;
                        // The clone's children are cleared because each child is copied by the
                        // recursion only if it is itself checked.
                        copyNode = (TreeNode)newNode.Clone();
                        copyNode.Nodes.Clear();
                        ChangeNodeColor(copyNode, Added, true);

                        if (!this.saServer.IsConnected)
                            this.Reconnect();
                        MsnpPlugin msnp = saServer.Plugins["msnp"].Interface as MsnpPlugin;
                        string msnpNode = tgtNode.ToolTipText == "" ? tgtNode.Tag.ToString() : tgtNode.Parent.Tag.ToString();
                        // isNew is true and isRecursive false, so only this node is created in
                        // msnp and given its SA path Tag. A person dropped on a person goes into
                        // that person's folder.
                        this.UpdateSAStructure(copyNode, true, false, (MsnpNode)msnp.Root[msnpNode], msnp);

                        if (tgtNode.ToolTipText == "")
                            tgtNode.Nodes.Add(copyNode);
                        else
                            tgtNode.Parent.Nodes.Add(copyNode);

                        copyNode.EnsureVisible();
                        // Later children are copied under the new node instead of the original
                        // target.
                        tgtNode = copyNode;
                    }
                }
                // A duplicate leaves copied false, so its whole subtree is skipped.
                if(copied)
                    foreach (TreeNode node in newNode.Nodes)
                        this.CopySelectedNodes(tgtNode, node);
            }
            catch (Exception ex)
            {
                AppendLogRegister(
                        string.Format(Properties.Resources.strMsgLog10, newNode.Name, tgtNode.Name) + ex.Message);
                throw;
            }
        }

        //Evento do tvAD que "propaga" o check de um node para seus filhos
        private void tv_AfterCheck(object sender, TreeViewEventArgs e)
        {
            try
            {
                // Checking or unchecking a directory node applies the same state to its entire
                // subtree.
                this.CheckAllChildNodes(e.Node, e.Node.Checked);
            }
            catch(Exception ex)
            {
                MessageBox.Show(Properties.Resources.strMsgText12 + ex.Message,
                                          Properties.Resources.strMsgCaption3, MessageBoxButtons.OK, MessageBoxIcon.Error); 
            }
        }

        //Funcao recursiva que altera todos so childNodes do treeNode passado como parametro
        private void CheckAllChildNodes(TreeNode treeNode, bool nodeChecked)
        {
            try
            {
                foreach (TreeNode node in treeNode.Nodes)
                {
                    node.Checked = nodeChecked;
                    if (node.Nodes.Count > 0)
                        this.CheckAllChildNodes(node, nodeChecked);
                    // Checked branches are expanded and unchecked ones collapsed, so the selection
                    // is visible.
                    if (!node.Checked)
                        node.Collapse();
                    else
                        node.ExpandAll();
                }
            }
            catch
            {
                throw;
            }
        }

        //Seta um flag que indica que a operacao eh legitima
        private void tv_DragEnter(object sender, DragEventArgs e)
        {
            try
            {
                this.DragEnter((TreeView)sender, e);
            }
            catch (Exception ex)
            {
                MessageBox.Show(Properties.Resources.strMsgText13 + ex.Message, Properties.Resources.strMsgCaption3,
                                                         MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public void DragEnter(TreeView tv, DragEventArgs e)
        {
            try
            {
                // Only a dragged TreeNode is accepted; any other data shows the no-drop cursor.
                if (e.Data.GetDataPresent(NodeObjectName, true))
                    e.Effect = DragDropEffects.Move;
                else
                    e.Effect = DragDropEffects.None;
            }
            catch
            {
                throw;
            }
        }

        //Executa a operacao de Drag-Drop sobre o node selecionado
        private void tvSA_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                this.tmrUpdate.Enabled = false;
                this.DragDrop((TreeView)sender, e);
                this.tmrUpdate.Enabled = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(Properties.Resources.strMsgText13 + ex.Message, Properties.Resources.strMsgCaption3,
                                                         MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public void DragDrop(TreeView tv, DragEventArgs e)
        {
            try
            {
                if (!e.Data.GetDataPresent(NodeObjectName, true)) return;
                TreeNode drop = (TreeNode)e.Data.GetData(NodeObjectName);
                // The target is whatever DragOver last selected under the pointer.
                TreeNode target = tv.SelectedNode;

                // The source tree's root, a drop onto the node itself and a drop with no target
                // are ignored.
                if (target != null && drop != drop.TreeView.Nodes[0] && drop != target)
                {
                    // A node from the other tree, the directory, is copied; a node from tvSA
                    // itself is moved.
                    bool copy = target.TreeView != drop.TreeView;
                    //Ignora nodes com alteracoes pendentes
                    if (drop.BackColor == this.Added || drop.BackColor == this.Removed
                        || target.BackColor == this.Added || target.BackColor == this.Removed)
                        return;
                    //Nao deixa mover uma Uo/Usuario nao marcado no TreeView
                    if (drop.ToolTipText != "")
                    {
                        // A person is refused when the target folder, or the target person's
                        // folder, already has a direct child with the same Name.
                        if (target.ToolTipText == "")
                        {
                            if (target.Nodes.Find(drop.Name, false).Length > 0)
                                return;
                        }
                        else
                        {
                            if (target.Parent.Nodes.Find(drop.Name, false).Length > 0)
                                return;
                        }
                    }
                    else  //Impede que seja copiada uma unidade organizacional para dentro dela mesma
                    {
                        if (!copy)
                        {
                            if (target.ToolTipText == "")
                            {
                                // A folder move is refused when the target's Name contains the
                                // dragged folder's last segment: dragging "/Sales/East" onto
                                // "/Sales/East/North" stops here because "East" is found.
                                if (target.Name.IndexOf(drop.Name.Substring(drop.Name.LastIndexOf('/') + 1)) >= 0)
                                    return;
                            }
                            else
                                if (target.Parent.Name.IndexOf(drop.Name.Substring(drop.Name.LastIndexOf('/') + 1)) >= 0)
                                    return;
                        }
                    }
                    //Atualiza a estrutura do SA para as operacoes de Drag-Drop
                    if (!copy && drop.ToolTipText == "")
                        if (!this.saServer.IsConnected)
                            this.Reconnect();
                    // The target folder is the target itself or, for a person, its parent.
                    MsnpPlugin msnp = saServer.Plugins["msnp"].Interface as MsnpPlugin;
                    string msnpNode = target.ToolTipText == "" ? target.Tag.ToString() : target.Parent.Tag.ToString();
                    // This runs on the dragged node before it is cloned or removed. For a move,
                    // drop.Parent must still be the old parent, and for a copy the clone inherits
                    // the SA path Tags assigned here.
                    this.UpdateSAStructure(drop, copy, true, (MsnpNode)msnp.Root[msnpNode], msnp);

                    //Atualiza o treeView
                    if (copy) drop = (TreeNode)drop.Clone();
                    else drop.Remove();

                    // The copy or moved node is painted Added with its subtree, added to the
                    // target folder and selected.
                    this.ChangeNodeColor(drop, this.Added, true);
                    drop.ExpandAll();
                    if (target.ToolTipText == "")
                        target.Nodes.Add(drop);
                    else
                        target.Parent.Nodes.Add(drop);
                    drop.EnsureVisible();
                    tv.SelectedNode = drop;
                }
            }
            catch 
            {
                throw;
            }
        }

        //Realiza o "feedback visual" da operacao
        private void tvSA_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
        {
            try
            {
                this.DragOver((TreeView)sender, e);
            }
            catch (Exception ex)
            {
                MessageBox.Show(Properties.Resources.strMsgText13 + ex.Message, Properties.Resources.strMsgCaption3,
                                                         MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public void DragOver(TreeView tv, DragEventArgs e)
        {
            try
            {
                if (!e.Data.GetDataPresent(NodeObjectName, true)) return;

                // The drag event gives screen coordinates, which are converted before the hit
                // test.
                Point targetPoint = tv.PointToClient(new Point(e.X, e.Y));
                TreeNode target = tv.GetNodeAt(targetPoint);
                // Selecting the hovered node is what lets DragDrop read the target from
                // SelectedNode.
                if (tv.SelectedNode != target)
                    tv.SelectedNode = target;
                TreeNode drop = (TreeNode)e.Data.GetData(NodeObjectName);
                // The walk goes up the ancestors of the hovered node on every DragOver, so a node
                // cannot be dropped onto one of its own descendants.
                while (target != null)
                {
                    if (target == drop)
                    {
                        e.Effect = DragDropEffects.None;
                        return;
                    }
                    target = target.Parent;
                }
                e.Effect = DragDropEffects.Move;
            }
            catch 
            {
                throw;
            }
        }

        //Metodos de acesso ao conteudo da propriedade LOG
        public static string Log
        {
            // The whole timestamped log collected so far by every instance.
            get { return OrganizationTreeManagement.log.ToString(); }
        }

        public static void AppendLogRegister(string text)
        {
            // Each entry is one line such as "05/03/2024 14:07 >> text", with the day before the
            // month and a 24-hour clock.
            log.Append(DateTime.Now.ToString("dd/MM/yyyy HH:mm") + " >> " + text + Environment.NewLine);
        }

        //Exibe o menu de contexto para a remocao
        private void tvSA_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Only the right button opens the menu, at the node that MouseDown selected.
            if (e.Button == MouseButtons.Right)
                this.ShowContextMenu(this.tvSA, this.cmSA);
        }

        private void ShowContextMenu(TreeView tv, ContextMenu menu)
        {
            try
            {
                // Any failure, such as there being no selected node, is swallowed and no menu is
                // shown.
                Rectangle r = tv.SelectedNode.Bounds;
                menu.Show(tv, new Point(r.Left, r.Bottom));
            }
            catch
            {
            }
        }

        //Seleciona o node da Arvore baseado na posicao do mouse, independente do click do mouse
        private void SetSelectedNodeByPosition(TreeView tv, int mouseX, int mouseY)
        {
            TreeNode targetNode = null;
            try
            {
                Point point = new Point(mouseX, mouseY);
                // A click on empty space returns null, which clears the selection.
                targetNode = tv.GetNodeAt(point);
                tv.SelectedNode = targetNode;
                if (targetNode == null) return;
                if (!targetNode.Bounds.Contains(point)) return;
            }
            catch 
            {
                throw;
            }
        }

        //Recorre as arvores atualizando os nodes alterados e removendo os nodes a serem deletados, sinalizados pelo background
        private void tmrUpdate_Tick(object sender, EventArgs e)
        {
            // Nodes are collected first and removed after the walk, because removing them while
            // enumerating the Nodes collections would change those collections during the foreach.
            List<TreeNode> toRemove = new List<TreeNode>();
            for (int i = 0; i < this.tvSA.Nodes.Count; i++) 
                this.recurseTick(this.tvSA.Nodes[i], toRemove);
            foreach (TreeNode node in toRemove) 
                node.Remove();
            Cursor.Current = Cursors.Default;
            // The timer disables itself, so each operation that starts it gets exactly one
            // clean-up pass.
            this.tmrUpdate.Enabled = false;
        }

        //recorre as arvores procurando elementos a ser atualizados/removidos
        private void recurseTick(TreeNode treeNode, List<TreeNode> toRemove)
        {
            // Added nodes get tvSA's normal background back, and Removed nodes are queued for
            // deletion. The walk also visits the children of queued nodes.
            if (treeNode.BackColor == this.Added) //Se adicionado, volta ao status inicial
                treeNode.BackColor = this.tvSA.BackColor;
            else if (treeNode.BackColor == this.Removed) //Se removido, marca para ser excluido
                toRemove.Add(treeNode);
            foreach (TreeNode subNode in treeNode.Nodes)
                recurseTick(subNode, toRemove);
        }
        #endregion Metodos_Eventos

        #region Metodos_Auxiliares
        //cria um node de usuario (folha na arvore)
        private TreeNode GetNewPersonTreeNode(MsnpPerson user, string fatherNodeName)
        {
            // Shows the friendly name, or the handle when the friendly name is empty.
            string text = user.Friendly != "" ? user.Friendly : user.Handle;
            TreeNode node = new TreeNode(text);
            // The handle goes into the tooltip, and a non-empty tooltip is what marks the node as
            // a person.
            node.ToolTipText = user.Handle;
            node.Name = user.Name;
            // A person's Tag is the owning folder path plus "/" plus the person name, e.g.
            // "/Sales" plus "jdoe" gives "/Sales/jdoe", and "/" plus "jdoe" gives "/jdoe".
            node.Tag = (fatherNodeName == "/" ? "" : fatherNodeName) + "/" + user.Name;
            node.ImageKey = (!user.Disabled) ? "user_enable" : "user_disable";
            node.SelectedImageKey = node.ImageKey;

            return node;
        }

        //Cria um node de sub-diretorio ou OU (galho na arvore) e recorre para criar os usuarios e outros subnodes a partir desse galho
        private TreeNode GetNewMsnpNodeTreeNode(MsnpNode sub, MsnpPlugin msnp)
        {
            // For example, a folder "/Sales/East" with an empty Description shows "East".
            string text = sub.Description != "" ? sub.Description : sub.Name.Substring(sub.Name.LastIndexOf("/") + 1);
            TreeNode treeNode = new TreeNode(text);            
            try 
            {                
                // Name and Tag both hold the full msnp path, so the node can be found by path
                // through either.
                treeNode.Name = sub.Name;
                treeNode.Tag = sub.Name;
                treeNode.ImageKey = "folder_close";
                treeNode.SelectedImageKey = treeNode.ImageKey;                
                // Each person is looked up again by name in the plugin's person objects before its
                // node is built, and the sub-folders follow after the people.
                foreach (MsnpPerson user in sub.GetUsers())
                    treeNode.Nodes.Add(this.GetNewPersonTreeNode(this.FindPersonInstance(user.Name, msnp), treeNode.Name));
                foreach (MsnpNode child in sub.GetNodes())
                    treeNode.Nodes.Add(this.GetNewMsnpNodeTreeNode(child, msnp));
            }
            catch 
            {
                throw;
            }
            return treeNode;
        }

        private TreeNode GetTargetNode(TreeNode node, string identifier, bool searchAllChildren)
        {
            TreeNode target = null;
            try
            {
                // The start node matches by Tag; otherwise Find searches by Name among direct
                // children, or the whole subtree when searchAllChildren is true. The first match
                // wins, and null means none.
                if (node.Tag.ToString() == identifier)
                    target = node;
                else
                {
                    TreeNode[] children = node.Nodes.Find(identifier, searchAllChildren);
                    if (children.Length > 0)
                        target = children[0];
                }
            }
            catch 
            {
                throw;
            }
            return target;
        }

        //Obtem/Cria a instancia do objeto MsnpPerson a partir de um nodo
        private MsnpPerson GetPersonInstance(TreeNode treeNodePerson, MsnpPlugin msnp)
        {
            MsnpPerson msnpPerson;
            try
            {
                // Matches by node Name; the handle is not compared.
                msnpPerson = this.FindPersonInstance(treeNodePerson.Name, msnp);
                if (msnpPerson == null)
                {
                    // When no person has that name, a new person is created from the node: Name,
                    // tooltip as handle, Text as friendly name.
                    msnpPerson = new MsnpPerson(treeNodePerson.Name, treeNodePerson.ToolTipText);
                    msnpPerson.Friendly = treeNodePerson.Text;
                    msnpPerson.Description = "Importado pelo Wizard Ad Import";
                    // The disabled state comes from the icon key set when the directory tree was
                    // loaded.
                    msnpPerson.Disabled = treeNodePerson.ImageKey == "user_disable";
                    msnp.Objects.Add(msnpPerson);
                    AppendLogRegister(string.Format(Properties.Resources.strMsgLog11, msnpPerson.Name));
                }
            }
            catch 
            {
                throw;
            }
            return msnpPerson;
        }

        //Obtem instancia MsnpPerson de acordo com o nome
        private MsnpPerson FindPersonInstance(string personName, MsnpPlugin msnp)
        {
            MsnpPerson msnpPerson = null;
            try
            {
                // A linear scan using ordinal, case-sensitive string equality. It returns the
                // first match, or null when none is found.
                foreach (MsnpPerson person in msnp.Objects.PersonObjects)
                {
                    if (personName == person.Name)
                    {
                        msnpPerson = person;
                        break;
                    }
                }
            }
            catch 
            {
                throw;
            }
            return msnpPerson;
        }

        //Atualiza o SA inserindo/removendo/atualizando/movendo os elementos da estrutura para as operacoes do tipo Drag-Drop e Copy-Paste
        private void UpdateSAStructure(TreeNode drop, bool isNew, bool isRecursive, MsnpNode msnpNode, MsnpPlugin msnp)
        {
            try
            {
                // A folder is either created as new or moved; a person is added to the folder or
                // moved between folders.
                if (drop.ToolTipText == "") //Se for uma OU/Diretorio
                {
                    MsnpNode msnpFolder = null;
                    if (isNew)  //Se eh novo
                    {
                        //Cria e adiciona um novo diretorio
                        msnpFolder = new MsnpNode((msnpNode.Name == "/" ? msnpNode.Name : msnpNode.Name + "/") + drop.Name);
                        msnpFolder.Description = drop.Text;
                        msnpNode.Add(msnpFolder);
                        drop.Tag = (msnpNode.Name == "/" ? msnpNode.Name : msnpNode.Name + "/") + drop.Name;
                        AppendLogRegister(
                            string.Format(Properties.Resources.strMsgLog12, msnpFolder.Name, msnpNode.Name));
                    }
                    else                    //Se nao, move para o destino marcado
                    {
                        MsnpNode msnpFather = (MsnpNode)msnp.Root[drop.Parent.Tag.ToString()];
                        // drop.Tag still holds the old path here, so the existing msnp folder can
                        // be found before the Tag is rewritten on the next line.
                        msnpFolder = (MsnpNode)msnp.Root[drop.Tag.ToString()];
                        drop.Tag = (msnpNode.Name == "/" ? msnpNode.Name : msnpNode.Name + "/") + 
                                                drop.Name.Substring(drop.Name.LastIndexOf('/') + 1);
                        // The folder is added to the target only when its parent changes;
                        // otherwise it is looked up again at the rewritten path.
                        if (msnpFather != msnpNode)
                            msnpNode.Add(msnpFolder);
                        else
                            msnpFolder = (MsnpNode)msnp.Root[drop.Tag.ToString()];
                        AppendLogRegister(
                            string.Format(Properties.Resources.strMsgLog13, 
                            msnpFolder.Name.Substring(msnpFolder.Name.LastIndexOf('/') + 1),
                            msnpFather.Name, msnpNode.Name));
                    }
                    // With isRecursive, each child is applied to the folder handled here as its
                    // new parent.
                    if (isRecursive) //Se for uma operacao recursiva (OU's ou diretorios)
                        foreach (TreeNode node in drop.Nodes)
                            this.UpdateSAStructure(node, isNew, isRecursive, msnpFolder, msnp);
                }
                else                    //Se for usuario
                {
                    MsnpPerson person = null;
                    if (isNew) //Se eh novo
                    {
                        person = this.GetPersonInstance(drop, msnp);
                        msnpNode.Add(person);
                        AppendLogRegister(string.Format(Properties.Resources.strMsgLog14, person.Name, msnpNode.Name));
                    }
                    else                    //Se nao, move o usuario para o destino marcado
                    {
                        // A person is moved only when the current parent differs from the target,
                        // by being removed from the old folder and added to the new one.
                        MsnpNode msnpFather = (MsnpNode)msnp.Root[drop.Parent.Tag.ToString()];
                        if (msnpFather != msnpNode)
                        {
                            person = this.GetPersonInstance(drop, msnp);
                            msnpFather.Remove(person);
                            msnpNode.Add(person);
                            AppendLogRegister(string.Format(Properties.Resources.strMsgLog15, person.Name, msnpFather.Name, msnpNode.Name));
                        }
                    }
                    // In every case the Tag ends up as the target folder path plus the person
                    // Name.
                    drop.Tag = (msnpNode.Name == "/" ? msnpNode.Name : msnpNode.Name + "/") + drop.Name;
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion Metodos_Auxiliares

        #region Eventos_Botoes
        public override void Next()
        {
            // The connection is dropped when leaving the panel in either direction. OnPanelShow
            // connects again and rebuilds both trees on return.
            this.saServer.Disconnect();
        }

        public override void Previous()
        {
            this.saServer.Disconnect();
        }

        public override void OnPanelShow()
        {
            // Everything runs only when the server is not connected. Connecting comes first, then
            // the watch is registered and the trees are loaded. A port that is not numeric makes
            // int.Parse throw.
            if (!this.saServer.IsConnected)
            {
                Cursor.Current = Cursors.WaitCursor;
                this.saServer.Connect(ConnectionPage.SaServer, int.Parse(ConnectionPage.SaPort), ConnectionPage.SaUser, ConnectionPage.SaPassword);
                this.CreateWatches();
                this.LoadADTree();
                this.LoadSATree();
                Cursor.Current = Cursors.Default;
            }
        }
        #endregion Eventos_Botoes

        #region Component Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Wires the events: tvSA accepts drops and gets the drag, menu and mouse handlers, while
        /// tvAD has check boxes and AfterCheck but no DragOver or DragDrop handlers. The image keys
        /// named here are the ones set on nodes in code, and the timer starts disabled with a 1500
        /// ms interval.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OrganizationTreeManagement));
            this.ilTree = new System.Windows.Forms.ImageList(this.components);
            this.tvSA = new System.Windows.Forms.TreeView();
            this.tvAD = new System.Windows.Forms.TreeView();
            this.btnAdtoSa = new System.Windows.Forms.Button();
            this.tmrUpdate = new System.Windows.Forms.Timer(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.label2 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // ilTree
            // 
            this.ilTree.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilTree.ImageStream")));
            this.ilTree.TransparentColor = System.Drawing.Color.Transparent;
            this.ilTree.Images.SetKeyName(0, "user_enable");
            this.ilTree.Images.SetKeyName(1, "user_disable");
            this.ilTree.Images.SetKeyName(2, "root");
            this.ilTree.Images.SetKeyName(3, "folder_open");
            this.ilTree.Images.SetKeyName(4, "folder_close");
            // 
            // tvSA
            // 
            this.tvSA.AllowDrop = true;
            this.tvSA.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.tvSA, "tvSA");
            this.tvSA.HideSelection = false;
            this.tvSA.ImageList = this.ilTree;
            this.tvSA.Name = "tvSA";
            this.tvSA.ShowNodeToolTips = true;
            this.tvSA.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.tv_AfterCollapse);
            this.tvSA.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tvSA_MouseUp);
            this.tvSA.DragDrop += new System.Windows.Forms.DragEventHandler(this.tvSA_DragDrop);
            this.tvSA.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tv_MouseDown);
            this.tvSA.DragEnter += new System.Windows.Forms.DragEventHandler(this.tv_DragEnter);
            this.tvSA.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.tv_AfterExpand);
            this.tvSA.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.tv_ItemDrag);
            this.tvSA.DragOver += new System.Windows.Forms.DragEventHandler(this.tvSA_DragOver);
            // 
            // tvAD
            // 
            this.tvAD.CheckBoxes = true;
            resources.ApplyResources(this.tvAD, "tvAD");
            this.tvAD.ImageList = this.ilTree;
            this.tvAD.Name = "tvAD";
            this.tvAD.ShowNodeToolTips = true;
            this.tvAD.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tv_AfterCheck);
            this.tvAD.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.tv_AfterCollapse);
            this.tvAD.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tv_MouseDown);
            this.tvAD.DragEnter += new System.Windows.Forms.DragEventHandler(this.tv_DragEnter);
            this.tvAD.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.tv_AfterExpand);
            this.tvAD.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.tv_ItemDrag);
            // 
            // btnAdtoSa
            // 
            this.btnAdtoSa.BackColor = System.Drawing.SystemColors.ControlDark;
            resources.ApplyResources(this.btnAdtoSa, "btnAdtoSa");
            this.btnAdtoSa.Image = global::WizardADImport.Properties.Resources.import_button;
            this.btnAdtoSa.Name = "btnAdtoSa";
            this.btnAdtoSa.UseVisualStyleBackColor = true;
            this.btnAdtoSa.Click += new System.EventHandler(this.btnAdtoSa_Click);
            // 
            // tmrUpdate
            // 
            this.tmrUpdate.Interval = 1500;
            this.tmrUpdate.Tick += new System.EventHandler(this.tmrUpdate_Tick);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.pictureBox2);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.pictureBox1);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = global::WizardADImport.Properties.Resources.import_button1;
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::WizardADImport.Properties.Resources.tree_management;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // OrganizationTreeManagement
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.tvSA);
            this.Controls.Add(this.tvAD);
            this.Controls.Add(this.btnAdtoSa);
            this.Name = "OrganizationTreeManagement";
            this.NavigateNext = true;
            this.NavigatePrevious = true;
            this.Load += new System.EventHandler(this.OrganizationTreeManagement_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
