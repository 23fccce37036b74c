using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BootManagerGUI;
using Xunit;

// A virtual serial link made by socat, with the target stand-in on one end: the tests connect a
// BootManager to the other end, Port. The process must run with stubs/ptymodem.so preloaded.
public class TargetLink : IDisposable
{
    public readonly string Port;
    private Process m_socat;
    private Process m_target;
    private StringBuilder m_log = new StringBuilder();

    public TargetLink() : this(1, true)
    {
    }

    // With no target, nothing answers on the link
    internal TargetLink(byte targetId, bool withTarget, byte version = 1)
    {
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(dir);
        Port = Path.Combine(dir, "host");
        string targetPort = Path.Combine(dir, "target");
        m_socat = Process.Start("socat", "pty,raw,echo=0,link=" + targetPort + " pty,raw,echo=0,link=" + Port);
        WaitFor(delegate { return File.Exists(Port) && File.Exists(targetPort); });
        if (withTarget)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono",
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TargetStub.exe") + " " + targetPort + " " + targetId + " " + version);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            m_target = Process.Start(info);
            m_target.OutputDataReceived += delegate(object sender, DataReceivedEventArgs e)
            {
                lock (m_log)
                {
                    m_log.AppendLine(e.Data);
                }
            };
            m_target.BeginOutputReadLine();
            WaitFor(delegate { return Log.Contains("target"); });
        }
    }

    // Every line the stand-in printed so far
    public string Log
    {
        get
        {
            lock (m_log)
            {
                return m_log.ToString();
            }
        }
    }

    // A BootManager as the window sets it up, connected to this link
    internal BootManager Connect(BootManagerGUI.BootManagerGUI.SetButtonCallback buttonCallback)
    {
        BootManager manager = new BootManager();
        manager.m_progBarCallback = delegate(int percent) { };
        manager.m_buttonStateCallback = buttonCallback;
        manager.ChangeSerialPort(Port, 115200);
        Assert.True(manager.Connect());
        return manager;
    }

    public static void WaitFor(Func<bool> condition)
    {
        for (int i = 0; i < 3000 && !condition(); i++)
        {
            Thread.Sleep(10);
        }
        Assert.True(condition());
    }

    // Waits for the message box that ends a task's job, closes it and waits for the task's end
    internal static void CloseMessageBox(BootManager manager, string caption)
    {
        Form box = null;
        WaitFor(delegate
        {
            foreach (Form form in Application.OpenForms)
            {
                if (form.Text == caption)
                {
                    box = form;
                }
            }
            return box != null;
        });
        box.Invoke(new MethodInvoker(box.Close));
        Task task = (Task)typeof(BootManager).GetField("currentTask",
            System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(manager);
        WaitFor(delegate { return !task.IsRunning(); });
    }

    public void Dispose()
    {
        if (m_target != null)
        {
            m_target.Kill();
        }
        m_socat.Kill();
    }
}
