/*
 * Provides a shared base and helpers for the WinForms tests, which share static state and so run
 * one at a time. AppTest resets ApplicationData before each test and starts a background thread.
 * That thread closes message boxes, keeping their texts, and answers file dialogs, so modal
 * windows never block the test. Dispose closes the channel, hides and drops the cached forms,
 * kills each StandIn process, and then stops that thread. Tests start a StandIn and point the
 * channel at it with OpenChannel, which opens the channel from the main tree and waits for
 * start-up. They then drive tasks with RunTask and the pages with DoubleClick and Control. Every
 * wait goes through WaitFor, which keeps the calling thread's messages pumping.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RWK151Tool.Tests
{
    /// <summary>
    /// Each test starts from a fresh ApplicationData and leaves no channel open and no form cached.
    /// Message boxes are closed as they appear, and their texts kept in Messages; file dialogs are
    /// answered with FileAnswer.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        /// <summary>
        /// This list is written by the closer thread and read by tests, so every access holds its
        /// lock.
        /// </summary>
        private readonly List<string> messages = new List<string>();
        /// <summary>
        /// The field is volatile so that the closer thread sees the write made in Dispose.
        /// </summary>
        private volatile bool stop;
        private readonly Thread closer;
        /// <summary>
        /// Each process is kept here so that Dispose can end all the processes a test started.
        /// </summary>
        private readonly List<StandIn> standIns = new List<StandIn>();

        protected AppTest()
        {
            // A channel left open by an earlier test is closed before initApp runs.
            if (ApplicationData.commuStatus != null) ApplicationData.commuStatus.closeCommu();
            ApplicationData.initApp();
            // These are zeroed so that asserts expecting a value to stay 0, as after a dropped
            // frame, start from a known state.
            ApplicationData.isOpen = ApplicationData.isClose = ApplicationData.isActive = ApplicationData.isSpringNotReady = 0;
            ApplicationData.mIa = ApplicationData.mIb = ApplicationData.mIc = ApplicationData.mI0 = 0;
            ApplicationData.mUab = ApplicationData.mUbc = ApplicationData.mU0 = 0;
            LanguageStore.NowLanguage = LanguageStore.ENGLISH_LANG;
            closer = new Thread(closeMessageBoxes) { IsBackground = true };
            closer.Start();
        }

        public void Dispose()
        {
            ApplicationData.commuStatus.closeCommu();
            // Each form id in this range is hidden if shown and then set to null, even when the
            // form was never opened.
            for (int id = ApplicationData.FRM_MAIN; id <= ApplicationData.FRM_VIEWPACKET; id++)
            {
                if (ApplicationData.isFormVisible(id)) ApplicationData.getForm(id).Hide();
                ApplicationData.setFormNull(id);
            }
            standIns.ForEach(s => s.Dispose());
            // A message box still open gets up to 2000 ms to be closed before the thread stops;
            // the result is ignored.
            WaitFor(() => !Application.OpenForms.Cast<Form>().Any(f => f.GetType().Name == "MessageBoxForm"), 2000);
            stop = true;
            closer.Join();
        }

        /// <summary>The file name that each file dialog is answered with, by its Open or Save button.</summary>
        internal string FileAnswer;

        internal List<string> Messages
        {
            // Returns a copy, so a test can assert on it while the thread keeps adding.
            get { lock (messages) return messages.ToList(); }
        }

        private void closeMessageBoxes()
        {
            HashSet<Form> closed = new HashSet<Form>();
            while (true)
            {
                // The stop flag is read only after each 50 ms sleep, so Join waits about one
                // interval plus the work in progress.
                Thread.Sleep(50);
                if (stop) return;
                Form[] forms;
                // Enumerating OpenForms here can throw InvalidOperationException if the UI thread
                // opens or closes a form meanwhile; that round is then skipped.
                try { forms = Application.OpenForms.Cast<Form>().ToArray(); }
                catch (InvalidOperationException) { continue; }
                // HashSet.Add returns false for a form already seen, so each box is recorded and
                // closed once, though it stays open until the queued Close runs.
                foreach (Form form in forms.Where(f => f.GetType().Name == "MessageBoxForm" && closed.Add(f)))
                {
                    // The type and field names used here are private members of the WinForms
                    // implementation in use, read by reflection.
                    FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    lock (messages) messages.Add((string)text.GetValue(form));
                    // BeginInvoke queues Close on the form's own thread without waiting; once the
                    // modal box closes, the call that showed it returns.
                    form.BeginInvoke(new MethodInvoker(form.Close));
                }
                foreach (Form form in forms.Where(f => f.GetType().Name == "DialogForm" && closed.Add(f)))
                {
                    // owner is the FileDialog this window belongs to. Its file name box gets
                    // FileAnswer, read when the queued code runs, and then its Open or Save button
                    // is clicked.
                    object dialog = form.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                    form.BeginInvoke(new MethodInvoker(() =>
                    {
                        ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).Text = FileAnswer;
                        ((Button)typeof(FileDialog).GetField("openSaveButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).PerformClick();
                    }));
                }
            }
        }

        /// <summary>Pumps the UI thread until the condition holds; false after the timeout.</summary>
        internal static bool WaitFor(Func<bool> condition, int milliseconds = 15000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                // The condition is tested before the clock, so one that is already true returns at
                // once. The default 15000 ms with 20 ms sleeps allows roughly 750 rounds.
                if (watch.ElapsedMilliseconds > milliseconds) return false;
                // DoEvents handles the calling thread's queued messages, so its forms keep running
                // handlers and queued closes during the wait.
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }

        internal StandIn StartStandIn(string protocol, params string[] settings)
        {
            StandIn standIn = new StandIn(protocol, settings);
            standIns.Add(standIn);
            return standIn;
        }

        /// <summary>Configures the channel to the stand-in and opens it from the main window's tree.</summary>
        internal FrmMain OpenChannel(StandIn standIn, int protocol, int isBalance = 1)
        {
            CommunicationStatus status = ApplicationData.commuStatus;
            // The test files pair protocol 0 with 101, 1 with 104, 2 with DNP3 and 3 with MODBUS.
            status.ComInterface = 1;
            status.ComIp = "127.0.0.1";
            status.ComPort = standIn.Port;
            status.Protocol = protocol;
            status.IsBalance = isBalance;
            FrmMain main = (FrmMain)ApplicationData.getForm(ApplicationData.FRM_MAIN);
            main.Show();
            DoubleClick(main, "nodeOpenCommu");
            // Inited at 1 with CallTask back at 0 marks the start-up task as done, so later
            // asserts see the values it fetched.
            Assert.True(WaitFor(() => status.IsConnected && status.ProtocolProcess.Inited == 1 && status.ProtocolProcess.CallTask == 0),
                "the start-up task did not finish");
            return main;
        }

        internal static void DoubleClick(FrmMain main, string nodeName)
        {
            TreeView tree = (TreeView)main.Controls["tvMain"];
            // Only children of root nodes are searched, and First throws when none has the name.
            TreeNode node = tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).First(n => n.Name == nodeName);
            // The private handler is called directly with a two-click event, so no real mouse
            // input is needed.
            typeof(FrmMain).GetMethod("tvMain_NodeMouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(main, new object[] { tree, new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 2, 0, 0) });
        }

        /// <summary>Starts a task as the pages do, and waits until the protocol has ended it.</summary>
        internal static void RunTask(taskType task, ControlType command = ControlType.cmdClose)
        {
            Protocol protocol = ApplicationData.commuStatus.ProtocolProcess;
            // ControlCmd and TaskStep are in place before CallTask, the field that starts the task
            // and that the wait watches, is written.
            protocol.ControlCmd = (int)command;
            protocol.TaskStep = (int)taskStep.initialize;
            protocol.CallTask = (int)task;
            Assert.True(WaitFor(() => protocol.CallTask == 0), "the task did not end");
        }

        internal static T Control<T>(Form form, string name) where T : Control
        {
            // Find also searches nested controls. A missing name fails at the [0] index and a
            // wrong type fails at the cast.
            return (T)form.Controls.Find(name, true)[0];
        }
    }

    /// <summary>The FTU stand-in of stubs/, as its own process on a free port of 127.0.0.1.</summary>
    internal class StandIn : IDisposable
    {
        private readonly Process process;
        public readonly int Port;

        public StandIn(string protocol, string[] settings)
        {
            // Port 0 lets the system choose a free loopback port; the listener is stopped again so
            // that the process can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            string exe = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FtuStandIn.exe");
            // For example, protocol "104", port 5000 and the setting Ia=120 give the quoted exe
            // path, then 104 5000 "Ia=120"; quoting keeps settings such as "Breaker open=1" whole.
            string arguments = "\"" + exe + "\" " + protocol + " " + Port + string.Concat(settings.Select(s => " \"" + s + "\""));
            process = Process.Start(new ProcessStartInfo("mono", arguments) { UseShellExecute = false, RedirectStandardOutput = true });
            // ReadLine blocks until the process writes its first line, which must carry this
            // banner before any test connects.
            Assert.Contains("stands in for the feeder terminal unit", process.StandardOutput.ReadLine());
        }

        public void Dispose()
        {
            // WaitForExit after Kill makes sure the process has ended before the next test starts.
            process.Kill();
            process.WaitForExit();
        }
    }
}
