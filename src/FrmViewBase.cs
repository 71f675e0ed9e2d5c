using System;
using System.Drawing;
using System.Windows.Forms;

namespace RWK151Tool
{
    /// <summary>
    /// View Device page: the breaker, spring and battery activation lights, the measurements, and
    /// the buttons that start a remote control.
    /// </summary>
    class FrmViewBase : System.Windows.Forms.Form
    {
        //指示灯：分位 合位 未储能 电池活化
        private static readonly int[] lightIds = { LanguageStore.ID_OPEN_LOC, LanguageStore.ID_CLOSE_LOC,
            LanguageStore.ID_SPRING_LOC, LanguageStore.ID_BATTERY_LOC };
        private static readonly Color[] lightColors = { Color.LimeGreen, Color.Red, Color.Yellow, Color.Orange };
        private static readonly string[] measureNames = { "Ia", "Ib", "Ic", "I0", "Uab", "Ubc", "U0" };
        //按钮：分闸 合闸 活化电池 取消活化
        private static readonly int[] buttonIds = { LanguageStore.ID_OPEN, LanguageStore.ID_CLOSE,
            LanguageStore.ID_ACTIVE_BATTERY, LanguageStore.ID_CANCEL_ACTIVE };
        private static readonly ControlType[] buttonCommands = { ControlType.cmdOpen, ControlType.cmdClose,
            ControlType.cmdActive, ControlType.cmdActiveExit };

        private System.Windows.Forms.Label[] lblLights;
        private System.Windows.Forms.Label[] lblMeasures;
        private System.Windows.Forms.Button[] btnControls;

        public FrmViewBase()
        {
            this.InitializeComponent();
        }

        private void FrmViewBase_Load(object sender, EventArgs e)
        {
            this.Text = LanguageStore.getName(LanguageStore.ID_VIEW_BASE);
            for (int i = 0; i < lightIds.Length; i++)
            {
                this.lblLights[i].Text = LanguageStore.getName(lightIds[i]);
                this.btnControls[i].Text = LanguageStore.getName(buttonIds[i]);
            }
            this.refreshLight();
            this.refreshMeasure();
        }

        public void refreshLight()
        {
            int[] states = { ApplicationData.isOpen, ApplicationData.isClose, ApplicationData.isSpringNotReady, ApplicationData.isActive };
            for (int i = 0; i < states.Length; i++)
            {
                this.lblLights[i].BackColor = states[i] == 1 ? lightColors[i] : Color.Gray;
            }
        }

        public void refreshMeasure()
        {
            float[] values = { ApplicationData.mIa, ApplicationData.mIb, ApplicationData.mIc, ApplicationData.mI0,
                ApplicationData.mUab, ApplicationData.mUbc, ApplicationData.mU0 };
            for (int i = 0; i < values.Length; i++)
            {
                this.lblMeasures[i].Text = measureNames[i] + ": " + values[i].ToString("f2");
            }
        }

        private void btnControl_Click(object sender, EventArgs e)
        {
            if (!ApplicationData.commuStatus.IsConnected)
            {
                MessageBox.Show(LanguageStore.getName(LanguageStore.ID_PLEASE_OPEN), LanguageStore.getName(LanguageStore.ID_ERROR), MessageBoxButtons.OK);
                return;
            }
            Protocol protocol = ApplicationData.commuStatus.ProtocolProcess;
            protocol.ControlCmd = (int)((Button)sender).Tag;
            protocol.TaskStep = (int)taskStep.initialize;
            protocol.CallTask = (int)taskType.remoteControl;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.lblLights = new System.Windows.Forms.Label[lightIds.Length];
            this.btnControls = new System.Windows.Forms.Button[buttonIds.Length];
            for (int i = 0; i < lightIds.Length; i++)
            {
                this.lblLights[i] = new System.Windows.Forms.Label();
                this.lblLights[i].Location = new System.Drawing.Point(30 + 130 * i, 20);
                this.lblLights[i].Name = "lblLight" + i;
                this.lblLights[i].Size = new System.Drawing.Size(110, 40);
                this.lblLights[i].TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                this.Controls.Add(this.lblLights[i]);

                this.btnControls[i] = new System.Windows.Forms.Button();
                this.btnControls[i].Location = new System.Drawing.Point(30 + 130 * i, 300);
                this.btnControls[i].Name = "btnControl" + i;
                this.btnControls[i].Size = new System.Drawing.Size(110, 25);
                this.btnControls[i].Tag = buttonCommands[i];
                this.btnControls[i].Click += new System.EventHandler(this.btnControl_Click);
                this.Controls.Add(this.btnControls[i]);
            }
            this.lblMeasures = new System.Windows.Forms.Label[measureNames.Length];
            for (int i = 0; i < measureNames.Length; i++)
            {
                this.lblMeasures[i] = new System.Windows.Forms.Label();
                this.lblMeasures[i].Location = new System.Drawing.Point(30 + 260 * (i / 4), 90 + 40 * (i % 4));
                this.lblMeasures[i].Name = "lblMeasure" + i;
                this.lblMeasures[i].Size = new System.Drawing.Size(200, 25);
                this.Controls.Add(this.lblMeasures[i]);
            }
            // 
            // FrmViewBase
            // 
            this.ClientSize = new System.Drawing.Size(560, 350);
            this.Load += new System.EventHandler(this.FrmViewBase_Load);
            this.ResumeLayout(false);
        }
    }
}
