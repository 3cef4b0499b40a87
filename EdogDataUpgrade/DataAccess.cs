/*
 * Moves data files between the PC and a USB HID device as 64-byte reports on background threads,
 * and publishes progress through public fields. UpdateAPdata and ReadUserData store a path, and
 * for one overload a command, in fields and then start a thread that runs down_data, down_mcu_data
 * or read_data. Each worker updates flag, max_count and current_index for a caller to poll, and
 * stops between packets once exit_flag is 1. Exchanges pair a SEND_HID_CMD with a READ_HID_DATA,
 * which share HIDControler.PACKNO and HIDControler.CHECK_SUM_DATA, so sends and reads must
 * alternate in that order. Each of the four transfer routines resets PACKNO to 0 and sends command
 * 164 first.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using HIDLibrary;
using GPS;

namespace EdogDataUpgrade
{
    /// <summary>
    /// Its fields describe the current transfer: the UI thread writes exit_flag and reads flag,
    /// current_index and max_count while a worker thread updates them.
    /// </summary>
    class DataAccess
    {
        /// <summary>
        /// Worker for the running transfer; each thread routine sets it back to null when its
        /// transfer routine returns, which is what the wait loop in UpdateAPdata(string, int)
        /// watches for.
        /// </summary>
        private Thread theThread = null;
        //线程所需参数
        private int down_cmd_data = 0;
        /// <summary>
        /// down_path and down_cmd_data carry the arguments from UpdateAPdata and ReadUserData to
        /// the thread routines, which take no parameters; down_cmd_data becomes the command of the
        /// header packet in down_data.
        /// </summary>
        private string down_path = "";

        /// <summary>
        /// Number of full 56-byte packets in the current transfer, used as the divisor for
        /// current_index.
        /// </summary>
        public int max_count = 0;
        /// <summary>
        /// Progress in percent: i * 100 / max_count before packet i, then 100 when the transfer
        /// succeeds. For max_count 18, packet 9 reports 50.
        /// </summary>
        public int current_index = 0;

        /// <summary>
        /// Transfer state: 0 while starting, 1 once down_data reaches its packet phase or
        /// SWITCH_MCU_UPDATE finishes, 100 on success, -1 on the error and cancel paths.
        /// </summary>
        public int flag = 0;
        /// <summary>
        /// Set to 1 from outside to cancel; workers check it once per data packet, close the device
        /// and set flag to -1. The entry points reset it to 0 before starting a worker.
        /// </summary>
        public int exit_flag = 0;

        /// <summary>
        /// Taken around most writes to flag.
        /// </summary>
        object lock_obj = new object();

        /// <summary>
        /// Receives the timeout message from READ_HID_DATA, which the workers show in a message
        /// box.
        /// </summary>
        private string str_error;

        //修改卡数据
        public void UpdateAPdata(string data_path,int cmd)
        {
            // Starts down_data on a new thread only when none is recorded in theThread. Otherwise
            // it pumps UI messages until the running worker clears theThread and then returns
            // without starting a thread, leaving the path and command written above in the fields.
            exit_flag = 0;
            flag = 0;
            down_path = data_path;
            down_cmd_data = cmd;
            if (theThread == null)
            {
                //把参数所需的变量赋值
                theThread = new Thread(CopyHidFile);
                theThread.Start();
            }
            else
            {
                while(theThread != null)
                {
                    Application.DoEvents();
                }
            }
        }

        //把数据修改到MCU
        public void UpdateAPdata(string data_path)
        {
            // Starts down_mcu_data on a new thread without checking theThread, so the reference to
            // any worker still running is replaced.
            exit_flag = 0;
            flag = 0;
            //把参数所需的变量赋值
            down_path = data_path;
            theThread = new Thread(CopyHidMcuFile);
            theThread.Start();
        }

        //线程所需执行的函数
        void CopyHidFile()
        {
            // Thread body for UpdateAPdata(string, int): runs the whole transfer synchronously,
            // then clears theThread to signal completion.
            exit_flag = 0;
            down_data(down_path,down_cmd_data);
            theThread = null;
        }
        /// <summary>
        /// Thread body for the MCU path: takes the first HID device with vendor ID 1046 and product
        /// ID 41750, a different pair from the 1047/41751 the other routines open. FirstOrDefault
        /// yields null when none is attached, which down_mcu_data turns into flag -1.
        /// </summary>
        void CopyHidMcuFile()
        {
            exit_flag = 0;
            hid_dev = HidDevices.Enumerate(1046, 41750).FirstOrDefault();
            down_mcu_data(down_path, hid_dev);
            theThread = null;
        }

        /// <summary>
        /// Starts read_data on a new thread to copy the device's data into data_path; like the MCU
        /// overload it does not wait for a worker already recorded.
        /// </summary>
        public void ReadUserData(string data_path)
        {
            exit_flag = 0;
            down_path = data_path;
            theThread = new Thread(ReadHandleData);
            theThread.Start();
        }
        /// <summary>
        /// Thread body for ReadUserData; clears theThread once read_data returns.
        /// </summary>
        void ReadHandleData()
        {
            read_data(down_path);
            theThread = null;
        }
        /// <summary>
        /// Device found by CopyHidMcuFile; only down_mcu_data uses it, while the other routines
        /// open their own local device.
        /// </summary>
        HidDevice hid_dev;

        //实始化所有底层通信函数
        public int SEND_HID_CMD(ref HidDevice hid_handle, int CMD, int PNO)
        {
            // Builds a 65-byte output report: byte 0 stays zero, bytes 1-4 hold CMD and bytes 5-8
            // hold PNO in BitConverter's byte order, the rest stays zero. After a successful 300
            // ms write it advances HIDControler.PACKNO and stores the sum of bytes 1-64 as
            // CHECK_SUM_DATA, which READ_HID_DATA expects the reply to echo. Command 164 with PNO
            // 0 gives a checksum of 164 and moves PACKNO from 0 to 1. Returns 0 on success, or 1
            // if the write fails, leaving both globals unchanged.
            byte[] in_buf = new byte[0x41];
            Array.Clear(in_buf, 0, 0x41);
            Array.Copy(BitConverter.GetBytes(CMD), 0, in_buf, 1, 4);
            Array.Copy(BitConverter.GetBytes(PNO), 0, in_buf, 0x05, 4);
            if (hid_handle.Write(in_buf, 300) == true)
            {
                HIDControler.PACKNO++;
                int sum = 0;
                for (int i = 1; i < in_buf.Length; i++)
                    sum += in_buf[i];
                HIDControler.CHECK_SUM_DATA = sum;
                return 0;
            }
            else
            {
                return 1;
            }
        }
        /// <summary>
        /// Same report as the other overload but carrying data: 64 bytes of src_data from src_index
        /// fill bytes 1-64, then CMD and PNO overwrite bytes 1-8, so the first 8 bytes of src_data
        /// never reach the device. That is why callers build a 64-byte in_data with the payload
        /// starting at offset 8; src_data needs at least src_index + 64 bytes.
        /// </summary>
        public int SEND_HID_CMD(ref HidDevice hid_dev, int CMD, int PNO, byte[] src_data, int src_index)
        {
            byte[] in_buf = new byte[0x41];
            Array.Clear(in_buf, 0, 0x41);
            Array.Copy(src_data, src_index, in_buf, 1, 64);
            Array.Copy(BitConverter.GetBytes(CMD), 0, in_buf, 1, 4);
            Array.Copy(BitConverter.GetBytes(PNO), 0, in_buf, 0x05, 4);
            if (hid_dev.Write(in_buf, 0x1F4) == true)//500
            {
                HIDControler.PACKNO++;
                int sum = 0;
                for (int i = 1; i < in_buf.Length; i++)
                    sum += in_buf[i];
                HIDControler.CHECK_SUM_DATA = sum;
                return 0;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Waits for the reply to the last SEND_HID_CMD: up to 1000 reads of up to 400 ms each,
        /// accepting the first report whose bytes 1-4 equal the nonzero CHECK_SUM_DATA and whose
        /// bytes 5-8 equal PACKNO; other reports are discarded. On success INPUT_DATA holds report
        /// bytes 1-64, so INPUT_DATA[k] is report byte k+1. PACKNO is incremented whether or not a
        /// match arrives.
        /// </summary>
        public bool READ_HID_DATA(ref HidDevice hid_dev, out string str_error)
        {
            bool ret = false;
            str_error = string.Empty;
            int check_sum = -1;
            int pack_no = -1;

            int i = 0;
            // Cleared before polling so a timed-out call leaves INPUT_DATA empty rather than
            // holding the previous reply.
            HIDControler.INPUT_DATA.Clear();
            for (i = 0; i < 1000; i++)
            {
                HidDeviceData IN_buffer = hid_dev.Read(400);
                if (IN_buffer.Status == HidDeviceData.ReadStatus.Success)
                {
                    check_sum = BitConverter.ToInt32(IN_buffer.Data, 1);
                    pack_no = BitConverter.ToInt32(IN_buffer.Data, 5);

                    // The send already advanced PACKNO, so the device must answer with the next
                    // number: a request sent with PNO 0 must come back with pack number 1, and the
                    // increment after the loop makes the next request use 2.
                    if ((check_sum != 0) && (HIDControler.CHECK_SUM_DATA == check_sum) &&
                       (pack_no == HIDControler.PACKNO))
                    {
                        HIDControler.INPUT_DATA.Clear();
                        for (int j = 1; j < IN_buffer.Data.Length; j++)
                        {
                            HIDControler.INPUT_DATA.Add(IN_buffer.Data[j]);
                        }
                        ret = true;
                        break;
                    }
                }
            }
            // The loop only ends without a break after 1000 misses, so a false return always comes
            // with this message, which is also appended to debug_error.txt relative to the current
            // directory.
            if (i == 1000)
            {
                str_error = $"[{DateTime.Now:HH:mm:ss}]验证数据[{i}]: 超时 check sum: {HIDControler.CHECK_SUM_DATA}, {check_sum}, pack no: {HIDControler.PACKNO}, {pack_no}\r\n";
                File.AppendAllText("debug_error.txt", str_error);
            }
            HIDControler.PACKNO++;
            return ret;
        }

        /// <summary>
        /// Uploads a whole file to the device with IDs 1047/41751. After command 164 it sends a
        /// header packet with data_command, sector 0, the file size and the first 48 file bytes,
        /// then the rest as command-0 packets of 56 bytes, then a shorter last packet for any
        /// remainder, waiting for a matching reply after each one.
        /// </summary>
        void down_data(string file_path, int data_command)
        {
            int i;
            int num = 0;
            int len = 0;

            byte[] in_data = new byte[64];
            lock (lock_obj)
            {
                flag = 0;
            }

            FileStream src_fs = new FileStream(file_path, FileMode.Open, FileAccess.Read);
            int file_size = (int)src_fs.Length;

            byte[] src_data = new byte[file_size];
            src_fs.Read(src_data, 0, file_size);

            src_fs.Close();

            // Files under 100 bytes are rejected, which guarantees at least 52 bytes after the 48
            // in the header, so the packet count below is never negative.
            if (file_size < 100)
            {
                MessageBox.Show("文件格式不正确！");
                lock (lock_obj)
                {
                    flag = -1;
                }
                return;
            }

            HidDevice[] hidlist = HidDevices.Enumerate(1047, 41751);
            if (hidlist.Length < 1)
            {
                MessageBox.Show("无法打开设备");
                lock (lock_obj)
                {
                    flag = -1;
                }
                return;
            }

            //同步通讯发送数据
            HidDevice hid_dev = hidlist[0];
            // Only the first matching device is used; it gets 300 ms after opening before the
            // connection is checked.
            hid_dev.Open();
            Thread.Sleep(300);
            if (!hid_dev.IsConnected)
            {
                hid_dev.Close();
                MessageBox.Show("打开设备失败");
                lock (lock_obj)
                {
                    flag = -1;
                }
                return;
            }

            HIDControler.PACKNO = 0;
             if (SEND_HID_CMD(ref hid_dev, 164, 0) != 0)  //写结束命令
            {
                hid_dev.Close();
                lock (lock_obj)
                {
                    flag = -1;
                }
                return;
            }
            if (READ_HID_DATA(ref hid_dev, out str_error) == false)
            {
                MessageBox.Show(str_error);
                hid_dev.Close();
                lock (lock_obj)
                {
                    flag = -1;
                }
                return;
            }

            // Payload bytes 0-7 are left zero here because SEND_HID_CMD overwrites them with the
            // command and packet number.
            Array.Clear(in_data, 0, 0x40);
            Array.Copy(BitConverter.GetBytes(0), 0, in_data, 8, 4);  //扇区
            Array.Copy(BitConverter.GetBytes(file_size), 0, in_data, 12, 4);  //长度
            Array.Copy(src_data, 0, in_data, 16, 48);   //数据
            if (SEND_HID_CMD(ref hid_dev, data_command, HIDControler.PACKNO, in_data, 0) != 0)      //写数据命令
            {
                hid_dev.Close();
                lock (lock_obj)
                {
                    flag = -1;
                }
                return;
            }
            if (READ_HID_DATA(ref hid_dev, out str_error) == false)
            {
                MessageBox.Show(str_error);
                hid_dev.Close();
                lock (lock_obj)
                {
                    flag = -1;
                }
                return;
            }

            // Splits the bytes after the header into 56-byte packets plus a remainder. For a
            // 1100-byte file: 1052 / 56 = 18 full packets and 1052 % 56 = 44 bytes left, sent from
            // offset 48 + 18 * 56 = 1056.
            num = (file_size - 48) / 56;
            len = (file_size - 48) % 56;
            flag = 1;
            max_count = num;

            //写剩余的数据
            current_index = 0;
            for (i = 0; i < num; i++)
            {
                // max_count is nonzero whenever this body runs, since the loop needs num > 0.
                current_index = i * 100 / max_count;
                Array.Clear(in_data, 0, 0x40);
                Array.Copy(src_data, 48 + (i * 56), in_data, 8, 56);
                // Checked before each full packet, so a cancel stops at the next 56-byte boundary
                // with only part of the file sent.
                if (exit_flag == 1)
                {
                    hid_dev.Close();
                    lock (lock_obj)
                    {
                        flag = -1;
                    }
                    return;
                }
                if (SEND_HID_CMD(ref hid_dev, 0, HIDControler.PACKNO, in_data, 0) != 0)      //写数据命令
                {
                    hid_dev.Close();
                    lock (lock_obj)
                    {
                        flag = -1;
                    }
                    return;
                }
                if (READ_HID_DATA(ref hid_dev, out str_error) == false)
                {
                    MessageBox.Show(str_error);
                    hid_dev.Close();
                    lock (lock_obj)
                    {
                        flag = -1;
                    }
                    return;
                }
            }

            //写最后剩下的N字节的数据
            if (len > 0)
            {
                Array.Clear(in_data, 0, 0x40);
                // i equals num after the loop, so this continues right after the last full packet;
                // the unused payload bytes stay zero from the Clear.
                Array.Copy(src_data, 48 + (i * 56), in_data, 8, len);
                if (SEND_HID_CMD(ref hid_dev, 0, HIDControler.PACKNO, in_data, 0) != 0)      //写数据命令
                {
                    hid_dev.Close();
                    lock (lock_obj)
                    {
                        flag = -1;
                    }
                    return;
                }
                if (READ_HID_DATA(ref hid_dev, out str_error) == false)
                {
                    MessageBox.Show(str_error);
                    hid_dev.Close();
                    lock (lock_obj)
                    {
                        flag = -1;
                    }
                    return;
                }
            }

            lock (lock_obj)
            {
                flag = 100;
            }
            current_index = 100;
        }

        /// <summary>
        /// Runs on the caller's thread: opens the 1047/41751 device, sends command 164 and then
        /// command 232, and closes it. flag becomes 1 once the 232 request is written, whatever its
        /// reply; the early returns leave flag untouched and show nothing.
        /// </summary>
        public void SWITCH_MCU_UPDATE()
        {
            HidDevice[] hidlist = HidDevices.Enumerate(1047, 41751);
            if (hidlist.Length < 1)
            {
                return;
            }

            //同步通讯发送数据
            HidDevice hid_dev = hidlist[0];
            hid_dev.Open();
            Thread.Sleep(300);
            if (!hid_dev.IsConnected)
            {
                hid_dev.Close();
                return;
            }

            HIDControler.PACKNO = 0;
            if (SEND_HID_CMD(ref hid_dev, 164, 0) != 0)  //写结束命令
            {
                hid_dev.Close();
                return;
            }
            if (READ_HID_DATA(ref hid_dev, out str_error) == false)
            {
                hid_dev.Close();
                return;
            }
            if (SEND_HID_CMD(ref hid_dev, 232, HIDControler.PACKNO) != 0)  //写结束命令
            {
                hid_dev.Close();
                return;
            }
            READ_HID_DATA(ref hid_dev, out str_error);
            hid_dev.Close();
            lock (lock_obj)
            {
                flag = 1;
            }
        }

        /// <summary>
        /// Same packet scheme as down_data, sent to the device passed in, which it opens only if
        /// not open yet. Between the 164 handshake and the header it sends command 232, the header
        /// uses the fixed command 160, and after the data it sends command 216 without reading a
        /// reply; flag is 100 whether or not that last write succeeds. A missing file gives flag -1
        /// with no message.
        /// </summary>
        private void down_mcu_data(string mcu_path, HidDevice hid_dev)
        {
            int i;
            int file_size = 0;
            int num = 0;
            int len = 0;
            byte[] in_data = new byte[64];

            // Resets the progress fields so a poller does not see values from an earlier transfer.
            flag = 0;
            current_index = 0;
            max_count = 0;

            lock (lock_obj)
            {
                flag = 0;
            }
            if (File.Exists(mcu_path) == true)
            {
                FileStream src_fs = new FileStream(mcu_path, FileMode.Open, FileAccess.Read);
                file_size = (int)src_fs.Length;
                byte[] src_data = new byte[file_size];
                src_fs.Read(src_data, 0, file_size);
                src_fs.Close();

                // hid_dev is null when CopyHidMcuFile found no device; this path shows no message.
                if (hid_dev == null)
                {
                    lock (lock_obj)
                    {
                        flag = -1;
                    }
                    return;
                }

                //同步通讯发送数据
                if (hid_dev.IsOpen == false)
                {
                    hid_dev.Open();
                    Thread.Sleep(300);
                    if (!hid_dev.IsConnected)
                    {
                        hid_dev.Close();
                        MessageBox.Show("打开设备失败");
                        lock (lock_obj)
                        {
                            flag = -1;
                        }
                        return;
                    }
                }

                HIDControler.PACKNO = 0;
                if (SEND_HID_CMD(ref hid_dev, 164, 0) != 0)  //写结束命令
                {
                    hid_dev.Close();
                    lock (lock_obj)
                    {
                        flag = -1;
                    }
                    return;
                }
                if (READ_HID_DATA(ref hid_dev, out str_error) == false)
                {
                    MessageBox.Show(str_error);
                    hid_dev.Close();
                    lock (lock_obj)
                    {
                        flag = -1;
                    }
                    return;
                }
                if (SEND_HID_CMD(ref hid_dev, 232, HIDControler.PACKNO) != 0)  //写擦除命令
                {
                    hid_dev.Close();
                    flag = -1;
                    return;
                }
                if (READ_HID_DATA(ref hid_dev, out str_error) == false)//;读应答
                {
                    MessageBox.Show(str_error);
                    hid_dev.Close();
                    lock (lock_obj)
                    {
                        flag = -1;
                    }
                    return;
                }

                Array.Clear(in_data, 0, 0x40);
                Array.Copy(BitConverter.GetBytes(0), 0, in_data, 8, 4);  //扇区
                Array.Copy(BitConverter.GetBytes(file_size), 0, in_data, 12, 4);  //长度
                Array.Copy(src_data, 0, in_data, 16, Math.Min(48, file_size));   //数据
                // Same header layout as in down_data, but the command is fixed at 160 instead of
                // being supplied by the caller. Math.Min stops the copy at the end of a file
                // shorter than 48 bytes.
                if (SEND_HID_CMD(ref hid_dev, 160, HIDControler.PACKNO, in_data, 0) != 0)      //写数据命令
                {
                    hid_dev.Close();
                    lock (lock_obj)
                    {
                        flag = -1;
                    }
                    return;
                }
                if (READ_HID_DATA(ref hid_dev, out str_error) == false)
                {
                    MessageBox.Show(str_error);
                    hid_dev.Close();
                    lock (lock_obj)
                    {
                        flag = -1;
                    }
                    return;
                }

                // There is no minimum size here: for a 30-byte file, (30 - 48) / 56 is 0 and (30 -
                // 48) % 56 is -18 because C# division truncates toward zero, so neither the loop
                // nor the tail runs and only the header goes out.
                num = (file_size - 48) / 56;
                len = (file_size - 48) % 56;
                max_count = num;

                //写剩余的数据
                for (i = 0; i < num; i++)
                {
                    current_index = i * 100 / max_count;

                    if (exit_flag == 1)
                    {
                        hid_dev.Close();
                        lock (lock_obj)
                        {
                            flag = -1;
                        }
                        return;
                    }

                    Array.Clear(in_data, 0, 0x40);
                    // Packet i carries file bytes 48 + 56 * i through 48 + 56 * i + 55, the same
                    // offsets as down_data.
                    Array.Copy(src_data, 48 + i * 56, in_data, 8, 56);
                    if (SEND_HID_CMD(ref hid_dev, 0, HIDControler.PACKNO, in_data, 0) != 0)      //写数据命令
                    {
                        hid_dev.Close();
                        lock (lock_obj)
                        {
                            flag = -1;
                        }
                        return;
                    }
                    if (READ_HID_DATA(ref hid_dev, out str_error) == false)
                    {
                        MessageBox.Show(str_error);
                        hid_dev.Close();
                        lock (lock_obj)
                        {
                            flag = -1;
                        }
                        return;
                    }
                }

                //写最后剩下的N字节的数据
                if (len > 0)
                {
                    Array.Clear(in_data, 0, 0x40);
                    Array.Copy(src_data, 48 + (i * 56), in_data, 8, len);
                    if (SEND_HID_CMD(ref hid_dev, 0, HIDControler.PACKNO, in_data, 0) != 0)      //写数据命令
                    {
                        hid_dev.Close();
                        lock (lock_obj)
                        {
                            flag = -1;
                        }
                        return;
                    }
                    if (READ_HID_DATA(ref hid_dev, out str_error) == false)
                    {
                        MessageBox.Show(str_error);
                        hid_dev.Close();
                        lock (lock_obj)
                        {
                            flag = -1;
                        }
                        return;
                    }
                }

                // Progress reaches 100 before the final command is sent.
                current_index = 100;
                if (SEND_HID_CMD(ref hid_dev, 216, HIDControler.PACKNO) != 0)  //写结束命令
                {
                    hid_dev.Close();
                    lock (lock_obj)
                    {
                        flag = 100;
                    }
                    return;
                }

                hid_dev.Close();
                //用户提示烧录成功
                lock (lock_obj)
                {
                    flag = 100;
                }
            }
            else
            {
                lock (lock_obj)
                {
                    flag = -1;
                }
            }
        }

        /// <summary>
        /// Copies 0x2000 bytes from sector 0 of the 1047/41751 device into file_name. Command 945
        /// with sector 0 and length 0x2000 starts the read, and its reply already carries the first
        /// 56 bytes; then 145 command-0 requests return 56 bytes each and one more returns the last
        /// 16: 56 + 145 * 56 + 16 = 8192 = 0x2000.
        /// </summary>
        void read_data(string file_name)
        {
            int i;
            int hid_index = 8;
            byte[] out_buf = new byte[0x41];
            int num = 0;
            int len = 0;

            HIDControler.PACKNO = 0;
            flag = 0;
            current_index = 0;
            max_count = 0;

            HidDevice[] hidlist = HidDevices.Enumerate(1047, 41751);
            if (hidlist == null || hidlist.Length < 1)
            {
                MessageBox.Show("无法打开设备");
                lock (lock_obj)
                {
                    flag = -1;
                }
                return;
            }

            //同步通讯发送数据
            HidDevice hid_dev = hidlist[0];
            hid_dev.Open();
            Thread.Sleep(300);
            if (!hid_dev.IsConnected)
            {
                hid_dev.Close();
                MessageBox.Show("打开设备失败");
                lock (lock_obj)
                {
                    flag = -1;
                }
                return;
            }

            HIDControler.PACKNO = 0;
             if (SEND_HID_CMD(ref hid_dev, 164, 0) != 0)  //写结束命令
            {
                hid_dev.Close();
                lock (lock_obj)
                {
                    flag = -1;
                }
                return;
            }
            if (READ_HID_DATA(ref hid_dev, out str_error) == false)
            {
                MessageBox.Show(str_error);
                hid_dev.Close();
                lock (lock_obj)
                {
                    flag = -1;
                }
                return;
            }

            byte[] in_data = new byte[64];
            Array.Clear(in_data, 0, 0x40);
            Array.Copy(BitConverter.GetBytes(0), 0, in_data, 8, 4);  //扇区
            Array.Copy(BitConverter.GetBytes(0x2000), 0, in_data, 12, 4);  //长度
            if (SEND_HID_CMD(ref hid_dev, 945, HIDControler.PACKNO, in_data, 0) != 0)
            {
                hid_dev.Close();
                lock (lock_obj)
                {
                    flag = -1;
                }
                return;
            }
            if (READ_HID_DATA(ref hid_dev, out str_error) == false)
            {
                MessageBox.Show(str_error);
                hid_dev.Close();
                lock (lock_obj)
                {
                    flag = -1;
                }
                return;
            }

            //写之前读出的数据
            Array.Clear(out_buf, 0, 0x41);
            // INPUT_DATA[8..63] are report bytes 9-64, the 56 payload bytes that follow the echoed
            // checksum and packet number.
            for (i = 8; i < 64; i++)
            {
                out_buf[i - 8] = HIDControler.INPUT_DATA[i];
            }

            // FileMode.Create replaces any existing file; on the failure paths below the file is
            // closed holding the bytes received so far.
            FileStream dst_fs = new FileStream(file_name, FileMode.Create, FileAccess.Write);
            dst_fs.Write(out_buf, 0, 56);

            // num and len are fixed rather than taken from a reply, matching the 0x2000 length
            // requested above.
            num = 145;
            len = 16;
            max_count = num;
            for (i = 0; i < num; i++)
            {
                current_index = i * 100 / max_count;
                if (SEND_HID_CMD(ref hid_dev, 0, HIDControler.PACKNO) != 0)      //写数据命令
                {
                    dst_fs.Close();
                    hid_dev.Close();
                    lock (lock_obj)
                    {
                        flag = -1;
                    }
                    return;
                }

                // Cancellation is checked after a request is written but before its reply is read.
                if (exit_flag == 1)
                {
                    dst_fs.Close();
                    hid_dev.Close();
                    lock (lock_obj)
                    {
                        flag = -1;
                    }
                    return;
                }
                if (READ_HID_DATA(ref hid_dev, out str_error) == false)
                {
                    MessageBox.Show(str_error);
                    dst_fs.Close();
                    hid_dev.Close();
                    lock (lock_obj)
                    {
                        flag = -1;
                    }
                    return;
                }

                Array.Clear(out_buf, 0, 0x41);
                hid_index = 8;
                for (; hid_index < 64; hid_index++)
                {
                    out_buf[hid_index - 8] = HIDControler.INPUT_DATA[hid_index];
                }
                dst_fs.Write(out_buf, 0, 56);
            }
            if (len > 0)
            {
                if (SEND_HID_CMD(ref hid_dev, 0, HIDControler.PACKNO) != 0)      //写数据命令
                {
                    dst_fs.Close();
                    hid_dev.Close();
                    flag = -1;
                    return;
                }

                //读数据，读到最后
                for (; ; )
                {
                    // The loop runs once: it breaks after the first successful read and returns on
                    // failure, so exactly one reply is read.
                    if (READ_HID_DATA(ref hid_dev, out str_error) == false)
                    {
                        MessageBox.Show(str_error);
                        dst_fs.Close();
                        hid_dev.Close();
                        lock (lock_obj)
                        {
                            flag = -1;
                        }
                        return;
                    }
                    break;
                }

                Array.Clear(out_buf, 0, 0x41);
                i = 8;
                for (; i < 64; i++)
                {
                    out_buf[i - 8] = HIDControler.INPUT_DATA[i];
                }
                // Only len, 16, of the 56 received bytes are written, ending the file at 0x2000
                // bytes.
                dst_fs.Write(out_buf, 0, len);
            }

            dst_fs.Close();
            hid_dev.Close();
            lock (lock_obj)
            {
                flag = 100;
            }
            current_index = 100;
        }
    }
}
