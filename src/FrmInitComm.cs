using System;
using System.Windows.Forms;

namespace RWK151Tool
{
    /// <summary>
    /// Dialog for the channel settings kept in ApplicationData.commuStatus. It opens on the current
    /// values; Confirm stores them, unless a needed field is empty or not a number.
    /// </summary>
    public class FrmInitComm : System.Windows.Forms.Form
    {
        //标签文字，依次对应各行的控件
        private static readonly int[] labelIds = { LanguageStore.ID_INTERFACE, LanguageStore.ID_PORT, LanguageStore.ID_BAUDRATE,
            LanguageStore.ID_IP, LanguageStore.ID_PROTOCOL, LanguageStore.ID_DEVICE_ADDR, LanguageStore.ID_STATION_ADDR };

        private System.Windows.Forms.Label[] lblNames;
        private System.Windows.Forms.ComboBox cbInterface;
        private System.Windows.Forms.TextBox txtPort;
        private System.Windows.Forms.ComboBox cbBaudrate;
        private System.Windows.Forms.TextBox txtIp;
        private System.Windows.Forms.ComboBox cbProtocol;
        private System.Windows.Forms.TextBox txtDeviceAddr;
        private System.Windows.Forms.TextBox txtStationAddr;
        private System.Windows.Forms.CheckBox chkBalance;
        private System.Windows.Forms.Button btnConfirm;
        private System.Windows.Forms.Button btnCancel;

        public FrmInitComm()
        {
            this.InitializeComponent();
        }

        private void FrmInitComm_VisibleChanged(object sender, EventArgs e)
        {
            if (!this.Visible) return;

            this.Text = LanguageStore.getName(LanguageStore.ID_COMM_PARA);
            for (int i = 0; i < labelIds.Length; i++)
            {
                this.lblNames[i].Text = LanguageStore.getLblName(labelIds[i]);
            }
            this.chkBalance.Text = LanguageStore.getName(LanguageStore.ID_BALANCE);
            this.btnConfirm.Text = LanguageStore.getName(LanguageStore.ID_CONFIRM);
            this.btnCancel.Text = LanguageStore.getName(LanguageStore.ID_CANCEL);

            CommunicationStatus status = ApplicationData.commuStatus;
            this.cbInterface.SelectedIndex = status.ComInterface;
            this.txtPort.Text = status.ComInterface == 0 ? "COM" + (status.ComPort + 1) : status.ComPort.ToString();
            this.cbBaudrate.SelectedIndex = status.Baudrate;
            this.txtIp.Text = status.ComIp;
            this.cbProtocol.SelectedIndex = status.Protocol;
            this.chkBalance.Checked = status.IsBalance == 1;
            this.txtDeviceAddr.Text = status.DeviceAddr.ToString();
            this.txtStationAddr.Text = status.StationAddr.ToString();
        }

        private void btnConfirm_Click(object sender, EventArgs e)
        {
            //串口端口写作COM1、COM2...，网口为TCP端口号
            bool isTcp = this.cbInterface.SelectedIndex == 1;
            int port, deviceAddr, stationAddr;
            if ((isTcp && CommonUtil.isEmpty(this.txtIp.Text))
                || !int.TryParse(this.txtPort.Text.ToUpper().Replace("COM", ""), out port)
                || !int.TryParse(this.txtDeviceAddr.Text, out deviceAddr)
                || !int.TryParse(this.txtStationAddr.Text, out stationAddr))
            {
                MessageBox.Show(LanguageStore.getName(LanguageStore.ID_ERROR), LanguageStore.getName(LanguageStore.ID_ERROR), MessageBoxButtons.OK);
                return;
            }

            CommunicationStatus status = ApplicationData.commuStatus;
            status.ComInterface = this.cbInterface.SelectedIndex;
            status.ComPort = isTcp ? port : port - 1;
            status.Baudrate = this.cbBaudrate.SelectedIndex;
            status.ComIp = this.txtIp.Text;
            status.Protocol = this.cbProtocol.SelectedIndex;
            status.IsBalance = this.chkBalance.Checked ? 1 : 0;
            status.DeviceAddr = deviceAddr;
            status.StationAddr = stationAddr;
            this.DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void InitializeComponent()
        {
            this.cbInterface = new System.Windows.Forms.ComboBox();
            this.txtPort = new System.Windows.Forms.TextBox();
            this.cbBaudrate = new System.Windows.Forms.ComboBox();
            this.txtIp = new System.Windows.Forms.TextBox();
            this.cbProtocol = new System.Windows.Forms.ComboBox();
            this.txtDeviceAddr = new System.Windows.Forms.TextBox();
            this.txtStationAddr = new System.Windows.Forms.TextBox();
            this.chkBalance = new System.Windows.Forms.CheckBox();
            this.btnConfirm = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();

            this.cbInterface.Items.AddRange(new object[] { "COM", "TCP/IP" });
            this.cbBaudrate.Items.AddRange(new object[] { "2400", "4800", "9600", "19200" });
            this.cbProtocol.Items.AddRange(new object[] { "IEC 101", "IEC 104", "DNP3", "Modbus" });
            this.cbInterface.Name = "cbInterface";
            this.txtPort.Name = "txtPort";
            this.cbBaudrate.Name = "cbBaudrate";
            this.txtIp.Name = "txtIp";
            this.cbProtocol.Name = "cbProtocol";
            this.txtDeviceAddr.Name = "txtDeviceAddr";
            this.txtStationAddr.Name = "txtStationAddr";

            // 
            // one row per field: its label, then the field
            // 
            System.Windows.Forms.Control[] fields = { this.cbInterface, this.txtPort, this.cbBaudrate, this.txtIp,
                this.cbProtocol, this.txtDeviceAddr, this.txtStationAddr };
            this.lblNames = new System.Windows.Forms.Label[fields.Length];
            for (int i = 0; i < fields.Length; i++)
            {
                this.lblNames[i] = new System.Windows.Forms.Label();
                this.lblNames[i].Location = new System.Drawing.Point(20, 23 + 32 * i);
                this.lblNames[i].Size = new System.Drawing.Size(130, 20);
                fields[i].Location = new System.Drawing.Point(155, 20 + 32 * i);
                fields[i].Size = new System.Drawing.Size(150, 20);
                if (fields[i] is System.Windows.Forms.ComboBox)
                    ((System.Windows.Forms.ComboBox)fields[i]).DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
                this.Controls.Add(this.lblNames[i]);
                this.Controls.Add(fields[i]);
            }
            // 
            // chkBalance
            // 
            this.chkBalance.Location = new System.Drawing.Point(155, 244);
            this.chkBalance.Name = "chkBalance";
            this.chkBalance.Size = new System.Drawing.Size(150, 20);
            // 
            // btnConfirm
            // 
            this.btnConfirm.Location = new System.Drawing.Point(60, 280);
            this.btnConfirm.Name = "btnConfirm";
            this.btnConfirm.Size = new System.Drawing.Size(90, 25);
            this.btnConfirm.Click += new System.EventHandler(this.btnConfirm_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(180, 280);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(90, 25);
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // FrmInitComm
            // 
            this.ClientSize = new System.Drawing.Size(330, 320);
            this.Controls.Add(this.chkBalance);
            this.Controls.Add(this.btnConfirm);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmInitComm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.VisibleChanged += new System.EventHandler(this.FrmInitComm_VisibleChanged);
            this.ResumeLayout(false);
        }
    }
}
