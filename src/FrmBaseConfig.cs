/*
 * Shows and edits the parameter set held by ParaPropertyStore. On load it builds one grid row per
 * entry, fills the grid from the store and applies localized captions. Each cell edit is checked
 * through ParaPropertyStore.setOnePara and rolled back when rejected. Save and Load move the
 * store's byte image to and from a .rw file. Upload and Download only set the requested task on
 * the shared protocol state, and only while a connection is open. setGridByComm lets other code
 * redraw the grid from the store.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RWK151Tool
{
    public class FrmBaseConfig : System.Windows.Forms.Form
    {

        /// <summary>
        /// Designer container, released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Button btnUpload;
        private System.Windows.Forms.Button btnDownload;
        private System.Windows.Forms.Button btnSaveFile;
        private System.Windows.Forms.Button btnLoadFile;
        private System.Windows.Forms.DataGridView gridSet;
        /// <summary>
        /// The column order set in InitializeComponent fixes the cell indexes: 0 number, 1 name, 2
        /// current value, 3 modified value, then unit, minimum, maximum and type.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn colNo;
        private System.Windows.Forms.DataGridViewTextBoxColumn colName;
        private System.Windows.Forms.DataGridViewTextBoxColumn colNowVal;
        private System.Windows.Forms.DataGridViewTextBoxColumn colModifyVal;
        private System.Windows.Forms.DataGridViewTextBoxColumn colUnit;
        private System.Windows.Forms.DataGridViewTextBoxColumn colMinVal;
        private System.Windows.Forms.DataGridViewTextBoxColumn colMaxVal;
        private System.Windows.Forms.DataGridViewTextBoxColumn colType;




        public FrmBaseConfig()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Rows are added first, one per store entry and 20 pixels high, before the store fills the
        /// grid. The designer's Chinese captions are then replaced with LanguageStore texts.
        /// </summary>
        private void FrmBaseConfig_Load(object sender, EventArgs e)
        {

            for (int i = 0; i < ParaPropertyStore.paraList.Count; i++)
            {
                this.gridSet.Rows.Add();
                gridSet.Rows[i].Height = 20;
            }
            ParaPropertyStore.setGridByParaList(this.gridSet);


            this.gridSet.Columns[(int)columnIndex.num].HeaderText = LanguageStore.getName(LanguageStore.ID_NO);
            this.gridSet.Columns[(int)columnIndex.name].HeaderText = LanguageStore.getName(LanguageStore.ID_NAME);
            this.gridSet.Columns[(int)columnIndex.nowValue].HeaderText = LanguageStore.getName(LanguageStore.ID_CURR_VALUE);
            this.gridSet.Columns[(int)columnIndex.modifyValue].HeaderText = LanguageStore.getName(LanguageStore.ID_MODIFY_VALUE);
            this.gridSet.Columns[(int)columnIndex.unit].HeaderText = LanguageStore.getName(LanguageStore.ID_UNIT);
            this.gridSet.Columns[(int)columnIndex.minValue].HeaderText = LanguageStore.getName(LanguageStore.ID_MIN_VALUE);
            this.gridSet.Columns[(int)columnIndex.maxValue].HeaderText = LanguageStore.getName(LanguageStore.ID_MAX_VALUE);
            this.gridSet.Columns[(int)columnIndex.type].HeaderText = LanguageStore.getName(LanguageStore.ID_TYPE);

            this.Text = LanguageStore.getName(LanguageStore.ID_BASE_CONFIG);
            this.btnUpload.Text = LanguageStore.getName(LanguageStore.ID_UPLOAD_CONFIG);
            this.btnDownload.Text = LanguageStore.getName(LanguageStore.ID_DOWNLOAD_CONFIG);
            this.btnSaveFile.Text = LanguageStore.getName(LanguageStore.ID_SAVE_CONFIG);
            this.btnLoadFile.Text = LanguageStore.getName(LanguageStore.ID_LOAD_CONFIG);
        }

        /// <summary>
        /// Only the modified-value column is editable, so column j - 1 is the current-value column.
        /// A rejected edit therefore resets the cell to the current value. Example: a rejected edit
        /// in column 3 gets column 2's value copied back.
        /// </summary>
        private void gridSet_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            int i = e.RowIndex;
            int j = e.ColumnIndex;
            if (ParaPropertyStore.setOnePara(gridSet.Rows[i].Cells[j].Value.ToString(), i, gridSet) == false)
            {
                MessageBox.Show(LanguageStore.getName(LanguageStore.ID_OUT_OF_BORDER), LanguageStore.getName(LanguageStore.ID_ERROR), MessageBoxButtons.OK);
                gridSet.Rows[i].Cells[j].Value = gridSet.Rows[i].Cells[j - 1].Value;
            }
        }

        /// <summary>
        /// Writes paraList.Count * 2 bytes of the store's byte image, for example 20 bytes for 10
        /// entries. FileMode.Create replaces any existing file, and any exception's message is
        /// shown in a box.
        /// </summary>
        private void btnSaveFile_Click(object sender, EventArgs e)
        {
          
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "NORRETO file(*.rw)|*.rw";
            sfd.RestoreDirectory = true;
            if (sfd.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    using (System.IO.FileStream fs = new System.IO.FileStream(sfd.FileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                    {
                        fs.Write(ParaPropertyStore.getParaByteArray(), 0, ParaPropertyStore.paraList.Count*2);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, LanguageStore.getName(LanguageStore.ID_ERROR), MessageBoxButtons.OK);
                }
            }
        }

        /// <summary>
        /// Reads straight into the store's shared buffer, requesting the same length Save writes.
        /// On any failure the method returns before the grid is rebuilt, but bytes already read
        /// stay in the buffer. On success, byteArrayToParaList decodes the bytes and the grid is
        /// redrawn.
        /// </summary>
        private void btnLoadFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "NORRETO file(*.rw)|*.rw";
            ofd.RestoreDirectory = true;
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    using (System.IO.FileStream fs = new System.IO.FileStream(ofd.FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    {
                        // Reads the same length that Save writes; a shorter file is refused.
                        if (fs.Read(ParaPropertyStore.paraByteArray, 0, ParaPropertyStore.paraList.Count*2) < ParaPropertyStore.paraList.Count*2)
                            throw new System.IO.EndOfStreamException();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, LanguageStore.getName(LanguageStore.ID_ERROR), MessageBoxButtons.OK);
                    return;
                }
                ParaPropertyStore.byteArrayToParaList();
                ParaPropertyStore.setGridByParaList(gridSet);
            }
        }

        /// <summary>
        /// Public hook for redrawing the grid from the store's current values.
        /// </summary>
        public void setGridByComm()
        {
            ParaPropertyStore.setGridByParaList(this.gridSet);
        }
      
        /// <summary>
        /// Sends no data itself. With a connection open, it sets the protocol step to initialize
        /// and then the task to uploadPara; otherwise it shows an error box and changes nothing.
        /// </summary>
        private void btnUpload_Click(object sender, EventArgs e)
        {
            if (!ApplicationData.commuStatus.IsConnected)
            {
                MessageBox.Show(LanguageStore.getName(LanguageStore.ID_PLEASE_OPEN), LanguageStore.getName(LanguageStore.ID_ERROR), MessageBoxButtons.OK);
                return;
            }
            ApplicationData.commuStatus.ProtocolProcess.TaskStep = (int)taskStep.initialize;
            ApplicationData.commuStatus.ProtocolProcess.CallTask = (int)taskType.uploadPara;
        }

        /// <summary>
        /// Same as upload, but requests downloadPara.
        /// </summary>
        private void btnDownload_Click(object sender, EventArgs e)
        {
            if (!ApplicationData.commuStatus.IsConnected)
            {
                MessageBox.Show(LanguageStore.getName(LanguageStore.ID_PLEASE_OPEN), LanguageStore.getName(LanguageStore.ID_ERROR), MessageBoxButtons.OK);
                return;
            }
            ApplicationData.commuStatus.ProtocolProcess.TaskStep = (int)taskStep.initialize;
            ApplicationData.commuStatus.ProtocolProcess.CallTask = (int)taskType.downloadPara;
        }

        /// <summary>
        /// Designer components are released only when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out four buttons along the top and a grid anchored on all sides, so the grid
        /// resizes with the form. Only the modified-value column is left editable. The Click,
        /// CellEndEdit and Load handlers are attached here.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            this.btnUpload = new System.Windows.Forms.Button();
            this.btnDownload = new System.Windows.Forms.Button();
            this.btnSaveFile = new System.Windows.Forms.Button();
            this.btnLoadFile = new System.Windows.Forms.Button();
            this.gridSet = new System.Windows.Forms.DataGridView();
            this.colNo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colNowVal = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colModifyVal = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colUnit = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colMinVal = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colMaxVal = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.gridSet)).BeginInit();
            this.SuspendLayout();
            // 
            // btnUpload
            // 
            this.btnUpload.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnUpload.Location = new System.Drawing.Point(29, 12);
            this.btnUpload.Name = "btnUpload";
            this.btnUpload.Size = new System.Drawing.Size(100, 25);
            this.btnUpload.TabIndex = 0;
            this.btnUpload.Text = "上传定值";
            this.btnUpload.UseVisualStyleBackColor = true;
            this.btnUpload.Click += new System.EventHandler(this.btnUpload_Click);
            // 
            // btnDownload
            // 
            this.btnDownload.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnDownload.Location = new System.Drawing.Point(139, 12);
            this.btnDownload.Name = "btnDownload";
            this.btnDownload.Size = new System.Drawing.Size(105, 25);
            this.btnDownload.TabIndex = 1;
            this.btnDownload.Text = "下载定值";
            this.btnDownload.UseVisualStyleBackColor = true;
            this.btnDownload.Click += new System.EventHandler(this.btnDownload_Click);
            // 
            // btnSaveFile
            // 
            this.btnSaveFile.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSaveFile.Location = new System.Drawing.Point(257, 12);
            this.btnSaveFile.Name = "btnSaveFile";
            this.btnSaveFile.Size = new System.Drawing.Size(100, 25);
            this.btnSaveFile.TabIndex = 2;
            this.btnSaveFile.Text = "保存定值文件";
            this.btnSaveFile.UseVisualStyleBackColor = true;
            this.btnSaveFile.Click += new System.EventHandler(this.btnSaveFile_Click);
            // 
            // btnLoadFile
            // 
            this.btnLoadFile.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnLoadFile.Location = new System.Drawing.Point(370, 12);
            this.btnLoadFile.Name = "btnLoadFile";
            this.btnLoadFile.Size = new System.Drawing.Size(100, 25);
            this.btnLoadFile.TabIndex = 3;
            this.btnLoadFile.Text = "浏览定值文件";
            this.btnLoadFile.UseVisualStyleBackColor = true;
            this.btnLoadFile.Click += new System.EventHandler(this.btnLoadFile_Click);
            // 
            // gridSet
            // 
            this.gridSet.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.gridSet.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle4;
            this.gridSet.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.gridSet.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colNo,
            this.colName,
            this.colNowVal,
            this.colModifyVal,
            this.colUnit,
            this.colMinVal,
            this.colMaxVal,
            this.colType});
            this.gridSet.Location = new System.Drawing.Point(30, 51);
            this.gridSet.Name = "gridSet";
            this.gridSet.RowTemplate.Height = 23;
            this.gridSet.Size = new System.Drawing.Size(915, 383);
            this.gridSet.TabIndex = 4;
            this.gridSet.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.gridSet_CellEndEdit);
            // 
            // colNo
            // 
            this.colNo.HeaderText = "序号";
            this.colNo.Name = "colNo";
            this.colNo.ReadOnly = true;
            // 
            // colName
            // 
            dataGridViewCellStyle5.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.colName.DefaultCellStyle = dataGridViewCellStyle5;
            this.colName.HeaderText = "名称";
            this.colName.Name = "colName";
            this.colName.ReadOnly = true;
            this.colName.Width = 160;
            // 
            // colNowVal
            // 
            this.colNowVal.HeaderText = "当前值";
            this.colNowVal.Name = "colNowVal";
            this.colNowVal.ReadOnly = true;
            // 
            // colModifyVal
            // 
            this.colModifyVal.HeaderText = "修订值";
            this.colModifyVal.Name = "colModifyVal";
            // 
            // colUnit
            // 
            this.colUnit.HeaderText = "单位";
            this.colUnit.Name = "colUnit";
            this.colUnit.ReadOnly = true;
            // 
            // colMinVal
            // 
            this.colMinVal.HeaderText = "最小值";
            this.colMinVal.Name = "colMinVal";
            this.colMinVal.ReadOnly = true;
            // 
            // colMaxVal
            // 
            this.colMaxVal.HeaderText = "最大值";
            this.colMaxVal.Name = "colMaxVal";
            this.colMaxVal.ReadOnly = true;
            // 
            // colType
            // 
            this.colType.HeaderText = "类型";
            this.colType.Name = "colType";
            this.colType.ReadOnly = true;
            // 
            // FrmBaseConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(957, 456);
            this.Controls.Add(this.gridSet);
            this.Controls.Add(this.btnLoadFile);
            this.Controls.Add(this.btnSaveFile);
            this.Controls.Add(this.btnDownload);
            this.Controls.Add(this.btnUpload);
            this.Name = "FrmBaseConfig";
            this.Text = "基础配置";
            this.Load += new System.EventHandler(this.FrmBaseConfig_Load);
            ((System.ComponentModel.ISupportInitialize)(this.gridSet)).EndInit();
            this.ResumeLayout(false);

        }

    }

}
