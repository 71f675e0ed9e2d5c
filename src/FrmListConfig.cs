using System;
using System.Windows.Forms;

namespace RWK151Tool
{
    /// <summary>
    /// Layout shared by the signal, meter and control list pages: the store's catalogue on the left,
    /// the device's list on the right, the four list edits between them, upload and download of the
    /// list on top.
    /// </summary>
    class FrmListConfig : System.Windows.Forms.Form
    {
        private int titleId;
        private int uploadTask;     //上传任务，下载任务为其后一个
        private int sourceCount;    //目录的条数
        private Action<DataGridView> setSourceGrid;
        private Action<DataGridView> setDestGrid;
        private Action<DataGridView, DataGridView, int> changeDestGrid;

        private System.Windows.Forms.DataGridView gridSource;
        private System.Windows.Forms.DataGridView gridDest;
        private System.Windows.Forms.Button btnUpload;
        private System.Windows.Forms.Button btnDownload;
        private System.Windows.Forms.Button[] btnEdits;

        //编辑按钮的文字，依次对应gridAction 1到4
        private static readonly int[] editIds = { LanguageStore.ID_ADD_ITEM, LanguageStore.ID_BEFOREADD_ITEM,
            LanguageStore.ID_AFTERADD_ITEM, LanguageStore.ID_DELETE_ITEM };

        protected FrmListConfig(int titleId, int uploadTask, int sourceCount, Action<DataGridView> setSourceGrid,
            Action<DataGridView> setDestGrid, Action<DataGridView, DataGridView, int> changeDestGrid)
        {
            this.titleId = titleId;
            this.uploadTask = uploadTask;
            this.sourceCount = sourceCount;
            this.setSourceGrid = setSourceGrid;
            this.setDestGrid = setDestGrid;
            this.changeDestGrid = changeDestGrid;
            this.InitializeComponent();
        }

        public DataGridView getGridDest()
        {
            return this.gridDest;
        }

        private void FrmListConfig_Load(object sender, EventArgs e)
        {
            // Rows are created first because setGridByParaList writes into existing rows by Locx.
            for (int i = 0; i < this.sourceCount; i++)
            {
                this.gridSource.Rows.Add();
            }
            this.setSourceGrid(this.gridSource);
            this.setDestGrid(this.gridDest);

            this.Text = LanguageStore.getName(this.titleId);
            foreach (DataGridView grid in new DataGridView[] { this.gridSource, this.gridDest })
            {
                grid.Columns[0].HeaderText = LanguageStore.getName(LanguageStore.ID_NO);
                grid.Columns[1].HeaderText = LanguageStore.getName(LanguageStore.ID_NAME);
                grid.Columns[2].HeaderText = LanguageStore.getName(LanguageStore.ID_TYPE);
            }
            for (int i = 0; i < editIds.Length; i++)
            {
                this.btnEdits[i].Text = LanguageStore.getName(editIds[i]);
            }
            this.btnUpload.Text = LanguageStore.getName(LanguageStore.ID_UPLOAD_CONFIG);
            this.btnDownload.Text = LanguageStore.getName(LanguageStore.ID_DOWNLOAD_CONFIG);
        }

        private void btnEdit_Click(object sender, EventArgs e)
        {
            this.changeDestGrid(this.gridSource, this.gridDest, (int)((Button)sender).Tag);
        }

        private void btnUpload_Click(object sender, EventArgs e)
        {
            this.startTask(this.uploadTask);
        }

        private void btnDownload_Click(object sender, EventArgs e)
        {
            this.startTask(this.uploadTask + 1);
        }

        private void startTask(int task)
        {
            if (!ApplicationData.commuStatus.IsConnected)
            {
                MessageBox.Show(LanguageStore.getName(LanguageStore.ID_PLEASE_OPEN), LanguageStore.getName(LanguageStore.ID_ERROR), MessageBoxButtons.OK);
                return;
            }
            ApplicationData.commuStatus.ProtocolProcess.TaskStep = (int)taskStep.initialize;
            ApplicationData.commuStatus.ProtocolProcess.CallTask = task;
        }

        private System.Windows.Forms.DataGridView newGrid(string name, int x)
        {
            System.Windows.Forms.DataGridView grid = new System.Windows.Forms.DataGridView();
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            grid.Columns.Add("colNo", "");
            grid.Columns.Add("colName", "");
            grid.Columns.Add("colType", "");
            grid.Columns[0].Width = 50;
            grid.Columns[1].Width = 160;
            grid.Location = new System.Drawing.Point(x, 51);
            grid.MultiSelect = false;
            grid.Name = name;
            grid.ReadOnly = true;
            grid.RowHeadersVisible = false;
            grid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            grid.Size = new System.Drawing.Size(330, 383);
            return grid;
        }

        private void InitializeComponent()
        {
            this.gridSource = this.newGrid("gridSource", 30);
            this.gridDest = this.newGrid("gridDest", 500);
            this.btnUpload = new System.Windows.Forms.Button();
            this.btnDownload = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnUpload
            // 
            this.btnUpload.Location = new System.Drawing.Point(29, 12);
            this.btnUpload.Name = "btnUpload";
            this.btnUpload.Size = new System.Drawing.Size(100, 25);
            this.btnUpload.Click += new System.EventHandler(this.btnUpload_Click);
            // 
            // btnDownload
            // 
            this.btnDownload.Location = new System.Drawing.Point(139, 12);
            this.btnDownload.Name = "btnDownload";
            this.btnDownload.Size = new System.Drawing.Size(105, 25);
            this.btnDownload.Click += new System.EventHandler(this.btnDownload_Click);
            // 
            // btnEdits: their Tag is the gridAction
            // 
            this.btnEdits = new System.Windows.Forms.Button[editIds.Length];
            for (int i = 0; i < editIds.Length; i++)
            {
                this.btnEdits[i] = new System.Windows.Forms.Button();
                this.btnEdits[i].Location = new System.Drawing.Point(380, 120 + 45 * i);
                this.btnEdits[i].Name = "btnEdit" + (i + 1);
                this.btnEdits[i].Size = new System.Drawing.Size(100, 25);
                this.btnEdits[i].Tag = i + (int)gridAction.addToLast;
                this.btnEdits[i].Click += new System.EventHandler(this.btnEdit_Click);
                this.Controls.Add(this.btnEdits[i]);
            }
            // 
            // FrmListConfig
            // 
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(860, 456);
            this.Controls.Add(this.gridSource);
            this.Controls.Add(this.gridDest);
            this.Controls.Add(this.btnUpload);
            this.Controls.Add(this.btnDownload);
            this.Load += new System.EventHandler(this.FrmListConfig_Load);
            this.ResumeLayout(false);
        }
    }

    /// <summary>
    /// Remote Signal page: the signal list of SignalPropertyStore.
    /// </summary>
    class FrmSignalConfig : FrmListConfig
    {
        public FrmSignalConfig()
            : base(LanguageStore.ID_SIGNAL_CONFIG, (int)taskType.uploadSignal, SignalPropertyStore.paraList.Count,
                SignalPropertyStore.setGridByParaList,
                SignalPropertyStore.setDestGridByParaList, SignalPropertyStore.changeDestGrid)
        {
        }
    }

    /// <summary>
    /// Remote Meter page: the meter list of MeterPropertyStore.
    /// </summary>
    class FrmMeterConfig : FrmListConfig
    {
        public FrmMeterConfig()
            : base(LanguageStore.ID_METER_CONFIG, (int)taskType.uploadMeter, MeterPropertyStore.paraList.Count,
                MeterPropertyStore.setGridByParaList,
                MeterPropertyStore.setDestGridByParaList, MeterPropertyStore.changeDestGrid)
        {
        }
    }

    /// <summary>
    /// Remote Control page: the control list of ControlPropertyStore.
    /// </summary>
    class FrmControlConfig : FrmListConfig
    {
        public FrmControlConfig()
            : base(LanguageStore.ID_CONTROL_CONFIG, (int)taskType.uploadControl, ControlPropertyStore.paraList.Count,
                ControlPropertyStore.setGridByParaList,
                ControlPropertyStore.setDestGridByParaList, ControlPropertyStore.changeDestGrid)
        {
        }
    }
}
