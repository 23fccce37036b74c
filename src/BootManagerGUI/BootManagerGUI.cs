using System;
using System.IO.Ports;
using System.Windows.Forms;

namespace BootManagerGUI
{
    // The main window: every job of the boot manager is started from here
    public partial class BootManagerGUI : Form
    {
        // Lets the workers update the progress bar from the task's thread
        public delegate void SetProgBarCallback(int percent);
        // Lets the workers update the connect button from the task's thread
        public delegate void SetButtonCallback(bool connected);

        private BootManager m_manager;
        // The port and baud rate last passed to the boot manager
        private string m_port;
        private int m_baud;

        public BootManagerGUI()
        {
            InitializeComponent();

            m_manager = new BootManager();
            m_manager.m_progBarCallback = new SetProgBarCallback(SetProgBar);
            m_manager.m_buttonStateCallback = new SetButtonCallback(SetButtonState);

            cbPort.Items.AddRange(SerialPort.GetPortNames());
            if (cbPort.Items.Count > 0)
            {
                cbPort.SelectedIndex = 0;
            }
            cbBaud.SelectedItem = "115200";
        }

        // Called by the workers, so it is marshalled to the UI thread
        private void SetProgBar(int percent)
        {
            if (InvokeRequired)
            {
                Invoke(new SetProgBarCallback(SetProgBar), percent);
                return;
            }
            progressBar.Value = percent;
        }

        // Called by the workers, e.g. after an auto-disconnect
        private void SetButtonState(bool connected)
        {
            if (InvokeRequired)
            {
                Invoke(new SetButtonCallback(SetButtonState), connected);
                return;
            }
            bConnect.Text = connected ? "&Disconnect" : "C&onnect";
        }

        // Pass the chosen port and baud rate on; a port that is open reconnects.
        // False when the port name is refused.
        private bool ApplySerialParams()
        {
            try
            {
                m_port = cbPort.Text;
                m_baud = int.Parse(cbBaud.Text);
                m_manager.ChangeSerialPort(m_port, m_baud);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private void bConnect_Click(object sender, EventArgs e)
        {
            if (m_manager.GetComms().IsOpen())
            {
                m_manager.Disconnect();
            }
            else if (!ApplySerialParams() || !m_manager.Connect())
            {
                MessageBox.Show("Could not open port " + cbPort.Text,
                                "Connect",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation);
            }
            SetButtonState(m_manager.GetComms().IsOpen());
        }

        // A port or baud rate change while connected reconnects on the new port
        private void SerialParams_Changed(object sender, EventArgs e)
        {
            if (m_manager.GetComms().IsOpen() && (cbPort.Text != m_port || cbBaud.Text != m_baud.ToString()))
            {
                ApplySerialParams();
                SetButtonState(m_manager.GetComms().IsOpen());
            }
        }

        private void bBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "Intel HEX (*.hex)|*.hex|Motorola S-record (*.srec;*.s*)|*.srec;*.s*|Binary (*.bin)|*.bin|All files (*.*)|*.*";
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                long size = m_manager.SelectFile(dialog.FileName);
                tbFile.Text = dialog.FileName;
                lSize.Text = size + " bytes";
            }
        }

        private void bClear_Click(object sender, EventArgs e)
        {
            m_manager.ClearSelectedFile();
            tbFile.Text = "";
            lSize.Text = "No file selected";
        }

        private void bProgram_Click(object sender, EventArgs e)
        {
            if (!m_manager.HasSelectedFile())
            {
                MessageBox.Show("No file selected",
                                "Firmware Download",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation);
                return;
            }
            m_manager.ProgramFlash();
        }

        private void bUpload_Click(object sender, EventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "Binary (*.bin)|*.bin|All files (*.*)|*.*";
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                m_manager.UploadFirmware(dialog.FileName);
            }
        }

        // Shows the result of a request to the target
        private static void ShowResult(bool replied, string text, string caption)
        {
            MessageBox.Show(replied ? text : "No reply from the target",
                            caption,
                            MessageBoxButtons.OK,
                            replied ? MessageBoxIcon.Information : MessageBoxIcon.Exclamation);
        }

        private void bPoll_Click(object sender, EventArgs e)
        {
            ShowResult(m_manager.PollUnit(), "Target found", "Poll");
        }

        private void bQuery_Click(object sender, EventArgs e)
        {
            string version = "", status = "", target = "", firmware = "";
            m_manager.QueryUnit(ref version, ref status, ref target, ref firmware);
            lVersion.Text = version;
            lStatus.Text = status;
            lTarget.Text = target;
            lFirmware.Text = firmware;
        }

        private void bRun_Click(object sender, EventArgs e)
        {
            ShowResult(m_manager.RunApplication(), "Application started", "Run Application");
        }

        private void bSettings_Click(object sender, EventArgs e)
        {
            using (Settings settings = new Settings())
            {
                settings.ShowDialog(this);
            }
        }

        // Stops a running task when the window closes
        private void BootManagerGUI_FormClosing(object sender, FormClosingEventArgs e)
        {
            m_manager.OnClose();
        }
    }
}
