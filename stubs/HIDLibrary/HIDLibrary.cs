// Stand-in for the Windows-only HIDLibrary USB HID package and for the GPS unit behind it; no
// registry serves the package and these machines have no unit. Only the members the tool calls.
// The unit is attached while the environment variable HID_DEVICE_DIR names an existing folder.
// All its state lives there: the file update-mode (present in update mode), the file transfer
// (the write or read under way) and the data written with each command, as <command>.bin.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace HIDLibrary
{
    public static class HidDevices
    {
        public static HidDevice[] Enumerate(int vendorId, int productId)
        {
            HidDevice device = new HidDevice(Environment.GetEnvironmentVariable("HID_DEVICE_DIR"), vendorId, productId);
            return device.IsConnected ? new HidDevice[] { device } : new HidDevice[0];
        }
    }

    public class HidDeviceData
    {
        public enum ReadStatus { Success, WaitTimedOut }

        internal HidDeviceData(byte[] data, ReadStatus status)
        {
            Data = data;
            Status = status;
        }

        public byte[] Data { get; private set; }
        public ReadStatus Status { get; private set; }
    }

    public class HidDevice
    {
        private readonly string dir;
        private readonly int vendorId, productId;
        private readonly Queue<byte[]> replies = new Queue<byte[]>();

        internal HidDevice(string dir, int vendorId, int productId)
        {
            this.dir = dir;
            this.vendorId = vendorId;
            this.productId = productId;
        }

        public bool IsOpen { get; private set; }

        public void Open() { IsOpen = true; }

        public void Close() { IsOpen = false; }

        private string ModeFile { get { return Path.Combine(dir, "update-mode"); } }

        private string TransferFile { get { return Path.Combine(dir, "transfer"); } }

        private string DataFile(int command) { return Path.Combine(dir, command + ".bin"); }

        /// <summary>
        /// The unit answers under 0x417/0xa317 in normal mode and under 0x416/0xa316 in update mode.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir)) return false;
                return File.Exists(ModeFile) ? vendorId == 0x416 && productId == 0xa316
                                             : vendorId == 0x417 && productId == 0xa317;
            }
        }

        /// <summary>
        /// Carries out one 65-byte request and queues its reply: bytes 1-2 the sum of request bytes
        /// 1..64, 3-4 the status code, 5-8 the request's packet number plus 1, 9-64 the data.
        /// </summary>
        public bool Write(byte[] report, int timeout)
        {
            if (!IsConnected) return false;
            byte[] reply = new byte[65];
            int sum = 0;
            for (int i = 1; i < 65; i++) sum += report[i];
            BitConverter.GetBytes((ushort)sum).CopyTo(reply, 1);
            BitConverter.GetBytes((short)Answer(report, reply)).CopyTo(reply, 3);
            BitConverter.GetBytes(BitConverter.ToInt32(report, 5) + 1).CopyTo(reply, 5);
            lock (replies) replies.Enqueue(reply);
            return true;
        }

        public HidDeviceData Read(int timeout)
        {
            lock (replies)
            {
                if (replies.Count > 0) return new HidDeviceData(replies.Dequeue(), HidDeviceData.ReadStatus.Success);
            }
            Thread.Sleep(timeout);
            return new HidDeviceData(new byte[65], HidDeviceData.ReadStatus.WaitTimedOut);
        }

        // Returns the status code (0 is OK) and puts any data in reply bytes 9-64.
        private int Answer(byte[] report, byte[] reply)
        {
            int command = BitConverter.ToInt32(report, 1);
            int offset = BitConverter.ToInt32(report, 9), length = BitConverter.ToInt32(report, 13);
            switch (command)
            {
                case 164:
                    return 0;
                case 232:
                    if (File.Exists(ModeFile)) File.Delete(DataFile(160));
                    else File.WriteAllText(ModeFile, "");
                    return 0;
                case 216:
                    File.Delete(ModeFile);
                    return 0;
                case 960:
                    BitConverter.GetBytes(File.Exists(DataFile(961)) ? (int)new FileInfo(DataFile(961)).Length : 0).CopyTo(reply, 9);
                    return 0;
                case 962:
                    return ReadPart(961, offset, length, reply);
                case 945:
                    return ReadPart(945, offset, length, reply);
                case 934:
                    File.Delete(DataFile(933));
                    return 0;
                case 0:
                    if (!File.Exists(TransferFile)) return 1;
                    string[] open = File.ReadAllText(TransferFile).Split(' ');
                    int openCommand = int.Parse(open[1]), position = int.Parse(open[2]), left = int.Parse(open[3]);
                    if (open[0] == "read") return ReadPart(openCommand, position, left, reply);
                    return WritePart(openCommand, position, left, report, 9, 56);
                default:
                    if (offset == 0) File.Delete(DataFile(command));
                    return WritePart(command, offset, length, report, 17, 48);
            }
        }

        private int ReadPart(int command, int position, int left, byte[] reply)
        {
            byte[] stored = File.Exists(DataFile(command)) ? File.ReadAllBytes(DataFile(command)) : new byte[0];
            for (int i = 0; i < 56; i++)
            {
                reply[9 + i] = position + i < stored.Length ? stored[position + i] : (byte)0;
            }
            KeepOpen("read", command, position + 56, left - 56);
            return 0;
        }

        private int WritePart(int command, int position, int left, byte[] report, int from, int size)
        {
            int count = Math.Max(0, Math.Min(size, left));
            using (FileStream stored = new FileStream(DataFile(command), FileMode.OpenOrCreate))
            {
                stored.Position = position;
                stored.Write(report, from, count);
            }
            KeepOpen("write", command, position + count, left - count);
            return 0;
        }

        private void KeepOpen(string kind, int command, int position, int left)
        {
            if (left > 0) File.WriteAllText(TransferFile, kind + " " + command + " " + position + " " + left);
            else File.Delete(TransferFile);
        }
    }
}
