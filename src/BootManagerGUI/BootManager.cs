using System;
using System.IO;
using System.Windows.Forms;

namespace BootManagerGUI
{
    // Class that manages the boot manager
    internal class BootManager
    {

        // Results of decoding a file name
        public enum FileType
        {
            IntelHex = 0,   //!< Intel HEX file encoding
            Srec,           //!< Motorola S-record file encoding
            Bin,            //!< Raw binary dump
            Unknown			//!< Unknown
        }

        // Pointer to the current opened reader
        private IFileReader m_reader;
        // Pointer to the selected file name
        private string m_filename;
        //!< The main communications class 
        private Comms m_comms;  
        //!< Declaration of the bootloader communications subclass
        BootloaderComms m_bootloaderComms;
        // the current connected target
        private TargetDevice m_currentTarget;
        // A reference to the current task to do so that I can
        // cancel it when the application is closed
        private Task currentTask;

        // Callback to allow the managed application to update the progress bar
        public BootManagerGUI.SetProgBarCallback m_progBarCallback;
        // Callback to allow the managed application to update the state of the connect button
        public BootManagerGUI.SetButtonCallback m_buttonStateCallback;


        // The maximum amount of retries to do when sending a block of data
        // to the target unit.
        private int m_maxRetries;

        // the amount of time to wait for the unit to respond to a write request
        private int m_maxTimeout;

        // where to write the output when doing an upload
        private string m_uploadOutput;
        
        // Constructor
        public BootManager()
        {
            m_reader = null;
            m_currentTarget = null;

            m_comms = new Comms();
            m_bootloaderComms = new BootloaderComms(m_comms);
            currentTask = new Task();
            // Each block gets up to 5 attempts, and 1000 ms is the timeout for each packet, for
            // both write and read.
            m_maxRetries = 5;
            m_maxTimeout = 1000;
        }

        // direct access to the underlying serial port, this should only be used for 
        // informational things

        public Comms GetComms()
        {
            return m_comms;
        }

        // Select the input file name, this returns the size of the selected file

        public long SelectFile(string filename)
        {
            // The name is stored before the size is read, so a missing file throws from Length but
            // stays selected.
            m_filename = filename;
            FileInfo info = new FileInfo(filename);
            return info.Length;
        }

        public bool Connect()
        {
            bool res = m_comms.Start();
            if (res)
            {
                // Runs only if the port opened. 260 copies of the same byte go out before any
                // other traffic, and a failed SendByte does not change the result.
                for (int cnt = 0; cnt < 260; cnt++)
                {
                    m_comms.SendByte(BootloaderComms.STX);
                }
            }
            return res;
        }

        // disconnect from the current comm port
        public void Disconnect()
        {
            m_comms.Stop();
        }

        public void ChangeSerialPort(string port, int baud)
        {
            bool reconnect = m_comms.IsOpen();
            // SerialPort refuses a PortName change while open, so the port is closed first. It is
            // reopened only if it was open before.
            Disconnect();
            m_comms.SetParams(port, baud);
            if (reconnect){
                // Reopening replays the Connect byte sequence on the new port.
                Connect();
            }
        }

        // Decode a filename and return the file type
        // .bin == binary file
        // .sr/.srec/.s* = Motorola S-record format
        // .hex = Intel HEX format
        // anything else, Unknown
        public static FileType DecodeFilenameToType(FileInfo file)
        {
            // switch based on extension
            switch (file.Extension.ToLower())
            {
                case ".bin":
                    return FileType.Bin;
                case ".hex":
                    return FileType.IntelHex;
                case ".sr":
                case ".srec":
                    return FileType.Srec;
                // Any other extension starting with ".s", e.g. ".s19" or ".s37", is treated as
                // S-record. A file with no extension gives Unknown.
                default:
                    // check for stuff starting with ".s"
                    if (file.Extension.ToLower().StartsWith(".s"))
                    {
                        return FileType.Srec;
                    }
                    else
                    {
                        return FileType.Unknown;
                    }
            }
        }

        // Check if the boot manager has a selected file to download
        public bool HasSelectedFile()
        {
            if (m_filename != null)
            {
                return true;
            }
            return false;
        }

        // clear the selected filename
        public void ClearSelectedFile()
        {
            m_filename = null;
        }

        public void OnClose()
        {
            if (currentTask != null && currentTask.IsRunning())
            {
                currentTask.StopTask();
            }
        }

        // Attempt to do a short timeout poll of the unit (used to test
        // is the serial port is connected to an actual unit) 
        // This function blocks for 1000ms
        // returns true of target is found
        public bool PollUnit()
        {
            // While a task runs it owns the serial traffic, so interactive requests are refused
            // rather than mixing packets with it.
            if (!currentTask.IsRunning())
            {
                // Blocks the calling thread for up to 1000 ms.
                return m_bootloaderComms.PollUnit(1000);
            }
            else
            {
                MessageBox.Show("Operation in progress (" + currentTask.Name + "), please wait...",
                                "Request Operation",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation);
                return false;
            }
        }

        // Pull out all of the available info from the bootloader. This function blocks
        // for a while on each test, so it might take a while if things are not preset
        // but the timeout should be short enough that the user wont freak.
        public void QueryUnit(ref string version, ref string status, ref string target, ref string firmware)
        {
            // set all these to defaults
            version = "Unknown";
            // The outputs are reset even when the request is refused or the version query fails.
            // Status and firmware stay "Unknown" if either query gets no reply.
            target = "Unknown";
            status = "Unknown";
            firmware = "Unknown";

            if (!currentTask.IsRunning())
            {
                byte tVersion = 0;
                byte tType = 0;

                // poll for version and target
                if (m_bootloaderComms.GetVersionTarget(ref tVersion, ref tType, 500))
                {
                    // process this into the params passed in
                    version = "Version " + tVersion;

                    TargetSupport supported = new TargetSupport();
                    if (supported.IsTargetSupported(tType))
                    {
                        // Caches the target for later program and upload runs. An unsupported ID
                        // leaves any earlier cached target in place.
                        m_currentTarget = supported.GetTargetFromID(tType);
                        target = m_currentTarget.Name;
                    }
                    else
                    {
                        target = "Not supported";
                    }

                    // poll for the string and validity flag

                    bool isValid = false;
                    string firmwareRev = "";

                    // Reached only after a version reply, so the worst case blocks for 500 + 1000
                    // ms.
                    if (m_bootloaderComms.ReadStatusBlock(ref isValid, ref firmwareRev, 1000))
                    {
                        if (isValid)
                        {
                            status = "Valid Firmware";
                            firmware = firmwareRev;
                        }
                        else
                        {
                            status = "Invalid Firmware";
                            firmware = "";
                        }
                    }
                }
            }
            else
            {
                MessageBox.Show("Operation in progress (" + currentTask.Name + "), please wait...",
                                "Request Operation",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation);
            }
        }

        // Used to get the target based on its CPU ID
        private TargetDevice GetTarget()
        {
            byte version=0;
            byte type=0;

            TargetDevice dev = null;

            // Null covers both no reply and an ID that is not supported.
            if (m_bootloaderComms.GetVersionTarget(ref version, ref type, 500))
            { 
                TargetSupport supported = new TargetSupport();
                if (supported.IsTargetSupported(type))
                {
                    dev = supported.GetTargetFromID(type);
                }
            }

            return dev;
        }

        // tell the target to launch its application code
        public bool RunApplication()
        {
            if (!currentTask.IsRunning())
            {
                return m_bootloaderComms.SendRunRequest(1000);
            }
            else
            {
                MessageBox.Show("Operation in progress (" + currentTask.Name + "), please wait...",
                                "Request Operation",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation);
                return false;
            }
        }

        // Start the methods to program the unit. This method starts a thread
        // that actually does the work because it can take a while.
        public void ProgramFlash()
        {
            // The worker runs on the task's thread. m_progBarCallback and m_buttonStateCallback
            // are invoked without a null check, so they must be assigned before this.
            if (!currentTask.IsRunning())
            {
                currentTask.Name = "Programming Flash";
                currentTask.OnStartWork += new Task.TaskEvent(Worker_ProgramFlash);
                currentTask.StartTask();
            }
            else
            {
                MessageBox.Show("Operation in progress (" + currentTask.Name + "), please wait...",
                                "Firmware Download",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation);
            }
        }

        // Start the methods to do an upload. This method starts a thread
        // that actually does the work because it can take a while.
        public void UploadFirmware(string localFile)
        {
            if (!currentTask.IsRunning())
            {
                // Stored in a field because the worker reads the output path from there, not from
                // a parameter.
                m_uploadOutput = localFile;
                currentTask.Name = "Programming Flash";
                currentTask.OnStartWork += new Task.TaskEvent(Worker_UploadFirmware);
                currentTask.StartTask();
            }
            else
            {
                MessageBox.Show("Operation in progress (" + currentTask.Name + "), please wait...",
                                "Firmware Upload",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation);
            }
        }

        //-------------------------------   
        //Worker routine that is called by the task class to program the flash part
        // this class will update the state of the GUI when the job is done
        private bool Worker_ProgramFlash()
        {
            // the timeout to wait for for representing the flash part when we
            // send it a block of data
            int writeTimeout = m_maxTimeout;
            int retryCounter = m_maxRetries;    // how many times we can retry the block

            // whether the programming succeeded
            bool programSuccess = false;
            
            // With nothing selected there is no device traffic, but the auto-disconnect and the
            // "Failed" message below still apply.
            if (m_filename != null)
            {
                int blockRetries = 0;

                // update the GUI to reflect no progress
                m_progBarCallback(0);

                // A target cached by an earlier query is reused without asking the device again,
                // even after a port change.
                if (m_currentTarget == null)
                {
                    m_currentTarget = GetTarget();
                }

                if (m_currentTarget == null)
                {
                    MessageBox.Show("Current target unsupported",
                                    "Firmware Download",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Exclamation);
                    return false;
                }

                // decode the file and set up the reader

                switch (DecodeFilenameToType(new FileInfo(m_filename)))
                {
                    case FileType.Bin:
                        // Readers get the block size from the target definition, so each block
                        // they return is sized for that device.
                        m_reader = new BinaryFileReader(m_filename, m_currentTarget.BlockSize);
                        break;
                    case FileType.IntelHex:
                        m_reader = new HexFileReader(m_filename, m_currentTarget.BlockSize);
                        break;
                    case FileType.Srec:
                        m_reader = new SrecFileReader(m_filename, m_currentTarget.BlockSize);
                        break;
                    case FileType.Unknown:
                        MessageBox.Show("Unknown File Type",
                                        "Firmware Download",
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Exclamation);
                        return false;
                }

                // work out the flash limits
                uint flashAddress = m_currentTarget.StartAddress;

                // Addresses sent to the device are 32 bits wide, as ReadFlash sends them.
                if (m_reader.Open())
                {
                    if (m_reader.GetTotalLength() >= m_currentTarget.Size)
                    {
                        MessageBox.Show("Firmware image to big for target",
                                        "Firmware Download",
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Exclamation);
                        return false;
                    }

                    // The status block is marked invalid before the first block and valid only
                    // after the last. An interrupted download therefore leaves the device
                    // reporting invalid firmware.
                    byte[] data;

                    // erase the eeprom status block
                    m_bootloaderComms.SendStatusWrite(false, "", 1000);

                    // start a loop writing data until we run out
                    while (m_reader.HasMoreData())
                    {
                        data = m_reader.GetBlock();

                        // try and send the write a few times
                        for (; blockRetries < retryCounter; blockRetries++)
                        {
                            // blockRetries resets after every successful write, so each block gets
                            // its own m_maxRetries attempts. E.g. 5 failures on one block abort
                            // the download with the status left invalid.
                            if (m_bootloaderComms.SendWritePacket(flashAddress, data, writeTimeout))
                            {
                                // write success
                                flashAddress += (uint)data.Length;
                                blockRetries = 0;

                                // update progress
                                m_progBarCallback( (m_reader.GetPercentDone()>100 ? 100 : m_reader.GetPercentDone()) );

                                break;
                            }
                            // else retry
                        }

                        // test if we failed the write
                        if (blockRetries >= retryCounter)
                        {
                            // the write failed: leave the status invalid and report it below
                            break;
                        }
                    }

                    programSuccess = blockRetries < retryCounter;

                    // write the new status information to the targets EEPROM
                    if (programSuccess && !m_bootloaderComms.SendStatusWrite(true, new FileInfo(m_filename).Name, 1000))
                    {
                        MessageBox.Show("Could not update EEPROM status block",
                                        "Firmware Download",
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Exclamation);
                        m_progBarCallback(0);
                        return false;
                    }
                }
                else
                {
                    programSuccess = false;
                }
            }
            else
            {
                programSuccess = false;
            }

            // if we have finished writign the flash part then do the cleanup

            // run check
            if (programSuccess)
            {
                // Auto-run happens only after a fully successful download. The auto-disconnect
                // below applies to success and failure alike.
                if (RegistrySettings.GetBoolean("AutoRun", false) == true)
                {
                    m_bootloaderComms.SendRunRequest(1000);
                }
            }

            // disconnect from the serial port
            if (RegistrySettings.GetBoolean("AutoDisconnect", false))
            {
                m_comms.Stop();
                // update the connect button to reflect the disconnection
                m_buttonStateCallback(false);
            }

            if (programSuccess)
            {
                MessageBox.Show("Flash Program Success",
                                "Firmware Download",
                                 MessageBoxButtons.OK,
                                 MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show("Flash Program Failed",
                                "Firmware Download",
                                 MessageBoxButtons.OK,
                                 MessageBoxIcon.Exclamation);
            }

            // Resets the bar after the result message is dismissed.
            m_progBarCallback(0);
            return programSuccess;
        }

        //-------------------------------   
        //Worker routine that is called by the task class to upload the flash part
        // to a file
        private bool Worker_UploadFirmware()
        {
            int totalRetries = 0;

            // the timeout to wait for for representing the request to read from flash
            int readTimeout = m_maxTimeout;
            int retryCounter = m_maxRetries;    // how many times we can retry the block           

            // update the GUI to reflect no progress
            m_progBarCallback(0);

            if (m_currentTarget == null)
            {
                m_currentTarget = GetTarget();
            }

            if (m_currentTarget != null){

                uint currentAddress = m_currentTarget.StartAddress;

                // Length of the flash range. E.g. StartAddress 0x1000 and EndAddress 0x3000 give
                // 8192 bytes.
                uint bytesToRead = m_currentTarget.EndAddress - m_currentTarget.StartAddress;

                // File.Create truncates an existing file. On a failed read, the blocks already
                // written stay in it.
                FileStream stream = File.Create(m_uploadOutput);
                BinaryWriter writer = new BinaryWriter(stream);

                // read until we are done or we fail too many times
                while (currentAddress < m_currentTarget.EndAddress)
                {
                    // A fresh buffer is made for each block because ReadFlash takes it by ref and
                    // that same array is written out.
                    byte[] data = new byte[m_currentTarget.BlockSize];

                    // try and send the read a few times
                    for (; totalRetries < retryCounter; totalRetries++)
                    {
                        // The count argument is half the block size, e.g. BlockSize 64 gives 32.
                        // It is cast to byte, so it wraps for block sizes above 511.
                        if (m_bootloaderComms.ReadFlash(currentAddress, ref data, (byte)(data.Length / 2), readTimeout))
                        {
                            // read success
                            writer.Write(data);
                            currentAddress += (uint)(data.Length);
                            // Same per-block rule as programming: each success resets the retry
                            // counter.
                            totalRetries = 0;

                            // update progress
                            int progressPercent = (int)((double)(currentAddress - m_currentTarget.StartAddress) / bytesToRead * 100);

                            if (progressPercent <= 100)
                            {
                                m_progBarCallback(progressPercent);
                            }
                            else{
                                // force it
                                m_progBarCallback(100);
                            }

                            // exit the retry loop
                            break;
                        }
                        // else retry
                    }

                    // test if we failed the read
                    if (totalRetries >= retryCounter)
                    {
                        // close the output file
                        writer.Close();
                        stream.Close();

                        // the read failed so return failed
                        m_progBarCallback(0);
                        MessageBox.Show("Flash Upload Failed",
                                        "Firmware Upload",
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Exclamation);
                        return false;
                    }
                }

                // close the output file
                writer.Close();
                stream.Close();

                // upload was done
                m_progBarCallback(0);

                MessageBox.Show("Flash Upload Success",
                                "Firmware Upload",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
                return true;                
            }

            else{
                // current == null
                MessageBox.Show("Current target unsupported",
                                "Firmware Download",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation);
                return false;
            }
        }
    }

    // Class that handles the raw serial communications with the unit
    public class Comms
    {

        // underlying provider of serial communications
        System.IO.Ports.SerialPort m_serial;

        // The RX buffer containing unframed characters
        System.Collections.Queue m_rxBuffer;

        /// <summary>
        /// Tracks only Start and Stop calls, not whether the device is still attached.
        /// </summary>
        private bool m_open;

        // constructor to declare most of the members
        public Comms()
        {
            m_open = false;
            m_rxBuffer = new System.Collections.Queue();
            m_serial = new System.IO.Ports.SerialPort();
        }

        // set the serial port parameters
        public void SetParams(string port, int baud)
        {
            // Must be called before Start when the default constructor was used. SerialPort throws
            // if PortName is set while the port is open.
            m_serial.BaudRate = baud;
            m_serial.DataBits = 8;
            m_serial.Parity = System.IO.Ports.Parity.None;
            m_serial.StopBits = System.IO.Ports.StopBits.One;
            m_serial.PortName = port;
            m_serial.ReadBufferSize = 1000;
            m_serial.Handshake = System.IO.Ports.Handshake.None;
            m_serial.DtrEnable = false;
            m_serial.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(ReceiveHandler);
            m_open = false;
        }

        // constructor to declare most of the members
        public Comms(string port, int baud)
        {
            m_rxBuffer = new System.Collections.Queue();
            m_serial = new System.IO.Ports.SerialPort();
            m_serial.BaudRate = baud;
            m_serial.DataBits = 8;
            m_serial.Parity = System.IO.Ports.Parity.None;
            m_serial.StopBits = System.IO.Ports.StopBits.One;
            m_serial.PortName = port;
            m_serial.ReadBufferSize = 1000;
            m_serial.Handshake = System.IO.Ports.Handshake.None;
            m_serial.DtrEnable = false;
            m_serial.DataReceived += new System.IO.Ports.SerialDataReceivedEventHandler(ReceiveHandler);
            m_open = false;
        }

        public bool Start()
        {
            try
            {
                // Open throws for a missing, busy or unnamed port. Any such failure just returns
                // false.
                m_serial.Open();
                m_open = true;

                return true;
            }
            catch
            {
                return false;
            }
        }

        // test if the port is open
        public bool IsOpen()
        {
            return m_open;        
        }

        // stop the comms interface
        public void Stop()
        {
            // Cleared first, so IsOpen reports false even if Close throws.
            m_open = false;
            if (m_serial.IsOpen)
            {
                m_serial.Close();
            }
        }

        // This function goes into the data receive loop and checks
        // for arrivals on the serial port
        private void ReceiveHandler
        (
         object sender,
         System.IO.Ports.SerialDataReceivedEventArgs e
        )
        {
            // Exceptions, e.g. the port closing mid-read, are dropped. Bytes queued before that
            // point are kept.
            try
            {
                // DataReceived is raised on a thread-pool thread, so every access to m_rxBuffer
                // goes through this lock.
                lock (m_rxBuffer)
                {
                    while (m_serial.BytesToRead > 0)
                    {
                        m_rxBuffer.Enqueue((byte)m_serial.ReadByte());
                    }
                }
            }
            catch
            {
            }
        }

        // test if there is data on the link
        public bool HasData()
        {
            lock (m_rxBuffer)
            {
                return(m_rxBuffer.Count > 0);
            }
        }

        // get a byte, there better be one or it returns 0
        public byte GetByte()
        {
            lock (m_rxBuffer)
            {
                // 0 is also a valid received byte. Callers must check HasData first to tell a real
                // 0 from an empty queue.
                if (m_rxBuffer.Count > 0)
                {
                    return (byte)(m_rxBuffer.Dequeue());
                }
                else
                {
                    return 0;
                }

            }
        }

        // Function to test if x bytes of data are on the serial port's RX FIFO,
        // this will wait for a short timeout for the data to appear then return

        public bool GetData(ref byte[] data, int count, int timeout)
        {
            bool enough = false;
            int cnt = 0;

            // A buffer that is too small fails at once, without waiting or consuming anything.
            if (data.Length < count)
            {
                return false;
            }

            // test if we have enough data

            while (cnt < timeout)
            {
                // Mono never raises DataReceived, so the port is also read on each pass.
                ReceiveHandler(null, null);
                lock (m_rxBuffer)
                {
                    if (m_rxBuffer.Count >= count)
                    {
                        enough = true;
                        break;
                    }
                }
                // The timeout counts loop passes with Sleep(1). The real wait is at least timeout
                // ms and often longer, because Windows sleep granularity is coarser than 1 ms.
                cnt++;
                // sleep for one 
                System.Threading.Thread.Sleep(1);
            }

            // if we dont have enough return false
            if (!enough)
            {
                return false;
            }

            // we have enough, copy it out
            lock (m_rxBuffer)
            {
                // Exactly count bytes are taken. Anything that arrived beyond that stays queued
                // for the next read.
                for (int i = 0; i < count; i++)
                {
                    data[i] = (byte)m_rxBuffer.Dequeue();
                }
            }
            return true;
        }

        /* Queue a character for transmission */
        public bool SendByte(byte data)
        {
            // Any exception, such as writing to a closed port, turns into false.
            try
            {
                byte[] dat = new byte[1];
                dat[0] = data;
                m_serial.Write(dat, 0, 1);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /* This function is used to clear out all the received buffers in the software */
        public void FlushBuffer()
        {
            lock (m_rxBuffer)
            {
                // clear out the RX buffer
                m_rxBuffer.Clear();
                // Both buffers are cleared inside the lock, so the receive handler cannot enqueue
                // bytes between the two clears.
                m_serial.DiscardInBuffer();
            }
        }
    }
}
