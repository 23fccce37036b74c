// Stand-in for the target board's bootloader. No board or serial hardware exists here, so this
// console program plays the device end of the serial link, framed as BootloaderComms frames it,
// on one end of a virtual serial link (a pty made by socat). It keeps a 64 KB flash image and the
// status block in memory and prints a line for each request it handles.
//
// Usage: mono TargetStub.exe <port> [targetId (1)] [version (1)]
using System;
using System.IO;
using System.Text;

class TargetStub
{
    private const byte STX = 0xF1;

    private FileStream m_in;            //Reads the pty; a pty read and written through one stream loses bytes
    private FileStream m_out;           //Writes the pty
    private byte m_targetId;
    private byte m_version;
    private byte[] m_flash = new byte[65536];
    private bool m_programmed;          //Status block: flag
    private byte[] m_text = new byte[30];   //Status block: firmware name, zero padded

    static void Main(string[] args)
    {
        byte targetId = args.Length > 1 ? byte.Parse(args[1]) : (byte)1;
        byte version = args.Length > 2 ? byte.Parse(args[2]) : (byte)1;
        new TargetStub(args[0], targetId, version).Run();
    }

    public TargetStub(string port, byte targetId, byte version)
    {
        m_in = new FileStream(port, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        m_out = new FileStream(port, FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
        m_targetId = targetId;
        m_version = version;
        for (int i = 0; i < m_flash.Length; i++)
        {
            m_flash[i] = 0xFF;
        }
        Console.WriteLine("target {0} version {1} on {2}", targetId, version, port);
    }

    private byte Next()
    {
        int value = m_in.ReadByte();
        if (value < 0)
        {
            throw new EndOfStreamException();
        }
        return (byte)value;
    }

    // Reads packets until the link ends: STX, command, for Write, Read and WriteStatus a two byte
    // length and the payload, then the checksum 0xFF minus the sum of the command and the payload
    public void Run()
    {
        byte cmd = Next();
        while (true)
        {
            if (cmd != STX)
            {
                cmd = Next();
                continue;
            }
            cmd = Next();
            if (cmd == STX)
            {
                continue;   //A stray STX, e.g. from Connect: the next one may start the packet
            }
            byte[] payload = new byte[0];
            if (cmd == 0x20 || cmd == 0x21 || cmd == 0x26)
            {
                payload = new byte[(Next() << 8) | Next()];
                for (int i = 0; i < payload.Length; i++)
                {
                    payload[i] = Next();
                }
            }
            byte sum = cmd;
            foreach (byte b in payload)
            {
                sum += b;
            }
            if (Next() == (byte)(0xFF - sum))
            {
                Handle(cmd, payload);
            }
            else
            {
                Console.WriteLine("bad checksum, command 0x{0:X2}", cmd);
            }
            cmd = Next();
        }
    }

    private void Handle(byte cmd, byte[] payload)
    {
        long address = payload.Length >= 4 ? (uint)((payload[0] << 24) | (payload[1] << 16) | (payload[2] << 8) | payload[3]) : 0;
        switch (cmd)
        {
            case 0x01:
                Console.WriteLine("ack");
                Reply(0x02);
                break;
            case 0x03:
                Console.WriteLine("version {0} target {1}", m_version, m_targetId);
                Reply(0x04, m_version, m_targetId);
                break;
            case 0x24:
                Console.WriteLine("read status");
                byte[] block = new byte[31];
                block[0] = (byte)(m_programmed ? 1 : 0);
                Array.Copy(m_text, 0, block, 1, 30);
                Reply(0x25, block);
                break;
            case 0x26:
                m_programmed = payload[0] == 0x01;
                Array.Copy(payload, 1, m_text, 0, 30);
                Console.WriteLine("status programmed={0} \"{1}\"", payload[0], Encoding.ASCII.GetString(m_text).TrimEnd('\0'));
                Reply(0x02);
                break;
            case 0x20:
                int length = payload.Length - 4;
                if (address + length > m_flash.Length)
                {
                    Console.WriteLine("write 0x{0:X4} {1} bytes: outside the flash", address, length);
                    break;
                }
                Array.Copy(payload, 4, m_flash, address, length);
                Console.WriteLine("write 0x{0:X4} {1} bytes", address, length);
                Reply(0x02);
                break;
            case 0x21:
                int count = payload[4] * 2;
                if (address + count > m_flash.Length)
                {
                    Console.WriteLine("read 0x{0:X4} {1} bytes: outside the flash", address, count);
                    break;
                }
                byte[] data = new byte[count];
                Array.Copy(m_flash, address, data, 0, count);
                Console.WriteLine("read 0x{0:X4} {1} bytes", address, count);
                Reply(0x23, data);
                break;
            case 0x11:
                Console.WriteLine("run application");
                Reply(0x02);
                break;
            case 0x10:
                Console.WriteLine("bootloader");
                break;
            default:
                Console.WriteLine("unknown command 0x{0:X2}", cmd);
                break;
        }
    }

    // Sends STX, the response code, the data and the checksum 0xFF minus the sum of code and data
    private void Reply(byte code, params byte[] data)
    {
        byte[] packet = new byte[data.Length + 3];
        packet[0] = STX;
        packet[1] = code;
        byte sum = code;
        for (int i = 0; i < data.Length; i++)
        {
            packet[i + 2] = data[i];
            sum += data[i];
        }
        packet[packet.Length - 1] = (byte)(0xFF - sum);
        m_out.Write(packet, 0, packet.Length);
        m_out.Flush();
    }
}
