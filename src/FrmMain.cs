/*
 * Runs the tool's main window: a tree menu on the left and a central panel that hosts child forms
 * embedded inside it. On load, the window title and the tree node captions are replaced with text
 * from LanguageStore. Double-clicking a leaf node does one of three things: it opens the channel
 * config form through ApplicationData, opens or closes the communication channel through
 * ApplicationData.commuStatus, or embeds a form chosen by the node's Name. Embedded forms are kept
 * in pnlCentral.Controls under the node's Name and are reused on later double-clicks. Closing this
 * window exits the application.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RWK151Tool
{
    /// <summary>
    /// 主窗体
    /// </summary>
    public class FrmMain : Form
    {
        public FrmMain()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Maps a node's Name to a localized caption, and the three category nodes also get image
        /// indexes 0, 1 and 2 into imgListMenu. A node whose Name matches no case keeps its
        /// designer text.
        /// </summary>
        private void setTreeViewName(TreeNode tn)
        {
            switch (tn.Name)
            {
                case "channel":
                    {
                        tn.Text = LanguageStore.getName(LanguageStore.ID_CHANNEL);
                        tn.ImageIndex = 0;
                    }
                    break;
                case "setting":
                    {
                        tn.Text = LanguageStore.getName(LanguageStore.ID_SETTING);
                        tn.ImageIndex = 1;
                    }
                    break;
                case "monitor":
                    {
                        tn.Text = LanguageStore.getName(LanguageStore.ID_MONITOR);
                        tn.ImageIndex = 2;
                    }
                    break;
                case "nodeConfigCommu":
                    tn.Text = LanguageStore.getName(LanguageStore.ID_CONFIG_CHANNEL);
                    break;
                case "nodeOpenCommu":
                    tn.Text = LanguageStore.getName(LanguageStore.ID_OPEN_CHANNEL);
                    break;
                case "nodeCloseCommu":
                    tn.Text = LanguageStore.getName(LanguageStore.ID_CLOSE_CHANNEL);
                    break;
                case "nodeBaseConfig":
                    tn.Text = LanguageStore.getName(LanguageStore.ID_BASE_CONFIG);
                    break;
                case "nodeSignalConfig":
                    tn.Text = LanguageStore.getName(LanguageStore.ID_SIGNAL_CONFIG);
                    break;
                case "nodeMeterConfig":
                    tn.Text = LanguageStore.getName(LanguageStore.ID_METER_CONFIG);
                    break;
                case "nodeControlConfig":
                    tn.Text = LanguageStore.getName(LanguageStore.ID_CONTROL_CONFIG);
                    break;
                case "nodeViewBase":
                    tn.Text = LanguageStore.getName(LanguageStore.ID_VIEW_BASE);
                    break;
                case "nodeViewPacket":
                    tn.Text = LanguageStore.getName(LanguageStore.ID_VIEW_PACKET);
                    break;
                default:
                    break;
            }
        }

        #region Form event function
        /// <summary>
        /// The loop only goes two levels deep, through the root nodes and their direct children,
        /// which is the depth of the tree built in InitializeComponent; any deeper node would keep
        /// its designer caption.
        /// </summary>
        private void FrmMain_Load(object sender, EventArgs e)
        {
            // Change Text
            this.Text = LanguageStore.getName(LanguageStore.ID_SYSTEM_NAME);

            // change TreeView text
            foreach (TreeNode tn in tvMain.Nodes)
            {
                setTreeViewName(tn);
                foreach (TreeNode tn2 in tn.Nodes)
                {
                    setTreeViewName(tn2);
                }
            }
            // Expand
            tvMain.ExpandAll();

        }

        private void FrmMain_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Application.Exit ends the message loop and closes the other open windows too, such
            // as a config form shown through ApplicationData.
            Application.Exit();
        }
        #endregion

        #region Control event function
        private void tvMain_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Only leaf nodes that have a parent act here, so double-clicking a category node such
            // as "Channel" runs none of the branches below.
            if (e.Node.Parent != null && e.Node.Nodes.Count == 0)
            {
                // CONFIG COMMU
                if (e.Node.Name == "nodeConfigCommu")
                {
                    ApplicationData.showForm((int)ApplicationData.FormType.ConfigForm);
                }
                // OPEN COMMU
                else if (e.Node.Name == "nodeOpenCommu")
                {
                    if (ApplicationData.commuStatus.openCommu())
                    {
                        // After a successful open, the protocol process is reset to its initialize
                        // step with startUp as the called task and Inited cleared, so
                        // communication starts from its startup sequence.
                        ApplicationData.commuStatus.ProtocolProcess.TaskStep = (int)taskStep.initialize;
                        ApplicationData.commuStatus.ProtocolProcess.CallTask = (int)taskType.startUp;
                        ApplicationData.commuStatus.ProtocolProcess.Inited = 0;
                        MessageBox.Show(LanguageStore.getName(LanguageStore.ID_OPEN_SUCCESS), "Success", MessageBoxButtons.OK);
                    }
                    else
                    {
                        MessageBox.Show(LanguageStore.getName(LanguageStore.ID_OPEN_FAIL), "Error", MessageBoxButtons.OK);
                    }
                }
                // CLOSE COMMU
                else if (e.Node.Name == "nodeCloseCommu")
                {
                    // Close is only tried while connected; if the channel is not connected, the
                    // double-click does nothing and shows no message.
                    if (ApplicationData.commuStatus.IsConnected)
                    {
                        if (ApplicationData.commuStatus.closeCommu())
                        {
                            MessageBox.Show(LanguageStore.getName(LanguageStore.ID_CLOSE_SUCCESS), "Success", MessageBoxButtons.OK);
                        }
                        else
                        {
                            MessageBox.Show(LanguageStore.getName(LanguageStore.ID_CLOSE_FAIL), "Error", MessageBoxButtons.OK);
                        }
                    }
                }
                else
                {
                    // The remaining leaves are the Setting and Monitor entries, and the node Name
                    // becomes the key under which the embedded form is stored.
                    ShowForm(e.Node.Name);
                }
            }
        }
        #endregion

        private void ShowForm(string strFormName)
        {
            Form frmSub = GetForm(strFormName);
            // All embedded forms fill the same panel, so z-order decides which one is visible, and
            // BringToFront puts the chosen one on top.
            frmSub.BringToFront();
            frmSub.Show();
        }

        /// <summary>
        /// Panel controls are looked up by their Name key, and the Name assignment below is what
        /// makes a later lookup succeed. For example, the first double-click on "nodeMeterConfig"
        /// gets the form from ApplicationData and adds it under that name; the second double-click
        /// finds it with ContainsKey and returns it without creating a new one.
        /// </summary>
        private Form GetForm(string strFormName)
        {
            // Check form list
            var frmlist = pnlCentral.Controls;
            if (frmlist.ContainsKey(strFormName))
                return frmlist[strFormName] as Form;
            // create form
            Form frmSub = null;
            if (strFormName == "nodeBaseConfig")
            {
                frmSub = ApplicationData.getForm((int)ApplicationData.FormType.BaseSetForm);
            }
            else if (strFormName == "nodeSignalConfig")
            {
                frmSub = ApplicationData.getForm((int)ApplicationData.FormType.SignalConfigForm);
            }
            else if (strFormName == "nodeMeterConfig")
            {
                frmSub = ApplicationData.getForm((int)ApplicationData.FormType.MeterConfigForm);
            }
            else if (strFormName == "nodeControlConfig")
            {
                frmSub = ApplicationData.getForm((int)ApplicationData.FormType.CtrlConfigForm);
            }
            else if (strFormName == "nodeViewBase")
            {
                frmSub = ApplicationData.getForm((int)ApplicationData.FormType.BaseViewForm);
            }
            else if (strFormName == "nodeViewPacket")
            {
                frmSub = ApplicationData.getForm((int)ApplicationData.FormType.PackDataForm);
            }
            else
            {
                frmSub = new FrmLogin();
            }
            frmSub.Name = strFormName;
            // A Form must have TopLevel set to false before it can be added to another control's
            // Controls collection. Together with Dock Fill and no border, this lets the form
            // occupy the whole panel like a plain control.
            frmSub.TopLevel = false;
            frmSub.Dock = DockStyle.Fill;
            frmSub.FormBorderStyle = FormBorderStyle.None;
            this.pnlCentral.Controls.Add(frmSub);
            return frmSub;
        }

        #region Windows AutoCreate code

        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private IContainer components = null;
        /// <summary>
        /// The node Name values set on this tree are the keys that setTreeViewName, the
        /// double-click handler and GetForm all switch on.
        /// </summary>
        private TreeView tvMain;
        /// <summary>
        /// Besides displaying the embedded forms, this panel's Controls collection also serves as
        /// their cache, keyed by node name.
        /// </summary>
        private Panel pnlCentral;
        private ImageList imgListMenu;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // imgListMenu is created with the components container, so it is disposed here
            // together with the container.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
            this.tvMain = new System.Windows.Forms.TreeView();
            this.pnlCentral = new System.Windows.Forms.Panel();
            this.imgListMenu = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // tvMain
            // 
            resources.ApplyResources(this.tvMain, "tvMain");
            this.tvMain.ImageList = this.imgListMenu;
            this.tvMain.Name = "tvMain";
            this.tvMain.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            new System.Windows.Forms.TreeNode("Channel", new System.Windows.Forms.TreeNode[] {
                new System.Windows.Forms.TreeNode("Config Channel") { Name = "nodeConfigCommu" },
                new System.Windows.Forms.TreeNode("Open Channel") { Name = "nodeOpenCommu" },
                new System.Windows.Forms.TreeNode("Close Channel") { Name = "nodeCloseCommu" }}) { Name = "channel" },
            new System.Windows.Forms.TreeNode("Setting", new System.Windows.Forms.TreeNode[] {
                new System.Windows.Forms.TreeNode("Base Config") { Name = "nodeBaseConfig" },
                new System.Windows.Forms.TreeNode("Remote Signal") { Name = "nodeSignalConfig" },
                new System.Windows.Forms.TreeNode("Remote Meter") { Name = "nodeMeterConfig" },
                new System.Windows.Forms.TreeNode("Remote Control") { Name = "nodeControlConfig" }}) { Name = "setting" },
            new System.Windows.Forms.TreeNode("Monitor", new System.Windows.Forms.TreeNode[] {
                new System.Windows.Forms.TreeNode("View Device") { Name = "nodeViewBase" },
                new System.Windows.Forms.TreeNode("View Packet") { Name = "nodeViewPacket" }}) { Name = "monitor" }});
            this.tvMain.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tvMain_NodeMouseDoubleClick);
            // 
            // pnlCentral
            // 
            resources.ApplyResources(this.pnlCentral, "pnlCentral");
            this.pnlCentral.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlCentral.Name = "pnlCentral";
            // 
            // imgListMenu
            // 
            this.imgListMenu.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgListMenu.ImageStream")));
            this.imgListMenu.TransparentColor = System.Drawing.Color.Transparent;
            this.imgListMenu.Images.SetKeyName(0, "commconfig.png");
            this.imgListMenu.Images.SetKeyName(1, "capanalyse.png");
            this.imgListMenu.Images.SetKeyName(2, "samplezero.png");
            // 
            // FrmMain
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlCentral);
            this.Controls.Add(this.tvMain);
            this.Name = "FrmMain";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmMain_FormClosed);
            this.Load += new System.EventHandler(this.FrmMain_Load);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
