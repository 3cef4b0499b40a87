/*
 * Moves data between files or byte arrays and a USB HID device in 64-byte packets, on worker
 * threads, and reads device memory back into a file. Every transfer opens the first matching
 * device, sends command 0xa4 with packet number 0 and waits for its reply, then streams a header
 * packet followed by 56-byte continuation packets. SEND_HID_CMD and READ_HID_DATA share
 * HIDControler.PACKNO and HIDControler.CHECK_SUM_DATA, so each send must be followed by its read
 * before the next send. Workers report through the public fields flag and current_index, stop when
 * exit_flag becomes 1 in the loops that check it, and on some paths signal the stored
 * AutoResetEvent. The UpdateAPdata overloads wait for the running thread to clear theThread before
 * starting another transfer.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using HIDLibrary;


namespace GPS
{
    /// <summary>
    /// Workers set flag to 0 while running, -1 on failure and 100 on success, and write progress as
    /// a percentage into current_index; these public fields are the only result of the threaded
    /// operations.
    /// </summary>
    class DataAccess
    {
        /// <summary>
        /// Carries the file path from the public starters to the worker, because the thread entry
        /// points read it from here rather than taking it as a parameter.
        /// </summary>
        private string down_path = "";

        /// <summary>
        /// Most writes to flag are made inside this lock; the other shared fields are read and
        /// written without it.
        /// </summary>
        private object lock_obj = new object();                               //锁对象
        /// <summary>
        /// Holds the worker while a transfer runs; the thread bodies set it back to null when they
        /// finish, which is what ends the DoEvents wait loops in UpdateAPdata.
        /// </summary>
        private Thread theThread;

        /// <summary>
        /// Number of full 56-byte packets in the current loop, used as the divisor for
        /// current_index; it is 0 until a loop sets it.
        /// </summary>
        public int max_count;
        /// <summary>
        /// Progress percentage from 0 to 100, recomputed from the packet position each pass and set
        /// to 100 on success.
        /// </summary>
        public int current_index;
        /// <summary>
        /// Besides 0, -1 and 100, down_data_old sets this to 1 while its packets stream and
        /// SWITCH_MCU_UPDATE sets it to 1 on success.
        /// </summary>
        public int flag;
        /// <summary>
        /// Set to 0 by each starter; when another thread sets it to 1, the packet loops in
        /// down_data_old, down_mcu_data_bydata and read_data close the device and set flag to -1.
        /// </summary>
        public int exit_flag;


        /// <summary>
        /// Thread body for UpdateMcudata(string): loads the file named in down_path and flashes it
        /// through down_mcu_data, then releases theThread.
        /// </summary>
        private void CopyHidMcuFile()
        {
            // 写线程执行函数
            exit_flag = 0;
            down_mcu_data(down_path);
            // Clearing theThread only after the transfer returns is what lets a waiting
            // UpdateAPdata call proceed.
            theThread = null;
        }

        /// <summary>
        /// Thread body for UpdateAPdata(string): downloads the file in down_path using the command
        /// stored in down_cmd_data, then releases theThread.
        /// </summary>
        private void CopyHidFile()
        {
            // 写线程执行函数
            exit_flag = 0;
            down_data(down_path, down_cmd_data);
            theThread = null;
        }


        /// <summary>
        /// Takes either null, meaning read_data with its default command and size, or an Int64 with
        /// the command in the high 32 bits and the byte count in the low 32 bits; for example
        /// 0x3C200001000 unpacks to command 0x3C2 and size 4096.
        /// </summary>
        private void ReadHandleData(object obj)
        {
            if (obj == null)
            {
                read_data(down_path);
            }
            else
            {
                Int64 obj_param = (Int64)obj;
                int read_command = (int)((obj_param >> 32) & 0xffffffff);
                int read_size = (int)(obj_param & 0xffffffff);
                read_data(down_path, read_command, read_size);
            }
            // Cleared after the read ends so waiting code sees that no worker is running.
            theThread = null;
        }

        //升級數據
        private int down_cmd_data = 0;
        /// <summary>
        /// Starts a download of an in-memory image on a background thread, or, if a worker already
        /// holds theThread, waits for it and then starts this one.
        /// </summary>
        public void UpdateAPdata(byte[] data, int cmd)
        {
            exit_flag = 0;
            flag = 0;
            // The worker lambda reads the fields data_bytes and down_cmd_data rather than the
            // parameters, so both must be stored before Start.
            data_bytes = data;
            down_cmd_data = cmd;
            if (theThread == null)
            {  //生成写线程，生成一个写线程
                theThread = new Thread(delegate()
                {
                    exit_flag = 0;
                    down_data(data_bytes, down_cmd_data);
                    // Cleared only when the transfer ends, so a second call waits below.
                    theThread = null;
                }
                );                               //创建线程，执行CopyFile
                theThread.IsBackground = true;                        //设置为后台线程
                theThread.Start();
                return;
            }
            // A transfer is running: this pumps messages so the UI keeps responding while it waits
            // for the worker to clear theThread, then starts the requested transfer.
            while (theThread != null)
            {
                Application.DoEvents();          //需要 Application DoEvents
            }
            // By this point theThread is null, so the recursive call always takes the start branch
            // and returns.
            UpdateAPdata(data, cmd);
        }
        /// <summary>
        /// Same as the byte-array form, but the worker loads the file named by data_path first
        /// through CopyHidFile.
        /// </summary>
        public void UpdateAPdata(String data_path, int cmd)
        {
            exit_flag = 0;
            flag = 0;
            down_path = data_path;
            down_cmd_data = cmd;
            if (theThread == null)
            {  //生成写线程，生成一个写线程
                theThread = new Thread(CopyHidFile);                //创建线程，执行CopyFile
                theThread.Start();
                // Unlike the byte-array form, this thread is not a background thread. theThread
                // stays set until CopyHidFile clears it, so a second call waits in the loop below
                // and then starts its own transfer.
                return;
            }
            while (theThread != null)
            {
                Application.DoEvents();          //需要 Application DoEvents
            }
            // theThread is null after the wait, so this call starts the transfer and returns.
            UpdateAPdata(data_path, cmd);
        }


        //升級數據
        public  void UpdateMcudata(string data_path)
        {
            exit_flag = 0;
            flag = 0;
            down_path = data_path;
            theThread = new Thread(CopyHidMcuFile); //创建线程，执行CopyFile
            theThread.IsBackground = true;			//设置为后台线程
            theThread.Start();
        }

        //升級數據
        byte[] data_bytes;
        /// <summary>
        /// Event signalled when a download finishes or fails; it stays assigned after the call, so
        /// later down_data and down_mcu_data calls also signal it.
        /// </summary>
        AutoResetEvent arevent;
        /// <summary>
        /// Starts a firmware download of an in-memory image; completion is reported through
        /// arEvent, which down_mcu_data_bydata sets when it ends.
        /// </summary>
        public void UpdateMcudata(byte[] data,AutoResetEvent arEvent)
        {
            exit_flag = 0;
            flag = 0;
            data_bytes = data;
            arevent = arEvent;
            if (theThread == null)
            {  //生成写线程，生成一个写线程
                theThread = new Thread(delegate ()
                {
                    down_mcu_data_bydata();
                }
                ); //创建线程，执行CopyFile
                theThread.IsBackground = true;			//设置为后台线程
                theThread.Start();
                // theThread is cleared as soon as the worker starts, so this transfer is not
                // tracked there and later UpdateAPdata calls do not wait for it.
                theThread = null;
                return;
            }
            while (theThread != null)
            {
                Application.DoEvents();          //需要 Application DoEvents
            }
        }

        //讀用戶數據
        public void ReadUserData(string data_path)
        {
            exit_flag = 0;
            down_path = data_path;
            theThread = new Thread(ReadHandleData);
            theThread.IsBackground = true;			//设置为后台线程
            theThread.Start();
        }

        //讀Flash數據
        public void ReadFlashData(string path, int flash_size)
        {
            exit_flag = 0;
            down_path = path;
            Int64 flash_param = flash_size;
            // Packs the command into the high 32 bits so ReadHandleData can unpack both values;
            // flash_size 8192 gives 0x3C200002000, read back as command 0x3C2 and size 8192.
            flash_param += 0x3C200000000;
            Thread read_thread = new Thread(new ParameterizedThreadStart(ReadHandleData));
            read_thread.IsBackground = true;			//设置为后台线程  
            read_thread.Start(flash_param);
        }

        //發送HID命令
        public int SEND_HID_CMD(ref HidDevice hid_handle, int CMD, int PNO)
        {
            byte[] data = new byte[65];
            Array.Clear(data, 0, 65);
            HIDControler.INT_TO_BYTE(CMD, ref data, 1);
            HIDControler.INT_TO_BYTE(PNO, ref data, 5);

            if (hid_handle.Write(data, 300))
            {
                // PACKNO advances on every successful send, so READ_HID_DATA expects the reply to
                // carry the packet number plus one.
                HIDControler.PACKNO++;
                // The checksum is the sum of report bytes 1 through 64 as sent; READ_HID_DATA
                // accepts only a reply whose 16-bit checksum field equals this value.
                HIDControler.CHECK_SUM_DATA=data[1];
				for(int i=2;i<data.Length;i++)
				{
					HIDControler.CHECK_SUM_DATA+=data[i];
				}
                return (0);
            }
            else
            {
                return (1);
            }
        }

        /// <summary>
        /// Copies 64 bytes from src_data starting at src_index into report bytes 1 to 64, then
        /// writes CMD and PNO over the first eight, so callers put their payload at offset 8 or
        /// later; src_data must hold src_index + 64 bytes or Array.Copy throws.
        /// </summary>
        public int SEND_HID_CMD(ref HidDevice hid_dev, int CMD, int PNO, byte[] src_data, int src_index)
        {
            byte[] data = new byte[65];
            Array.Clear(data, 0, 65);
            Array.Copy(src_data, src_index, data, 1, 64);
            HIDControler.INT_TO_BYTE(CMD, ref data, 1);
            HIDControler.INT_TO_BYTE(PNO, ref data, 5);

            if (hid_dev.Write(data, 500))
            {
                HIDControler.PACKNO++;
                HIDControler.CHECK_SUM_DATA = data[1];
                for (int i = 2; i < data.Length; i++)
                {
                    HIDControler.CHECK_SUM_DATA += data[i];
                }
                return (0);
            }
            else
            {
                return (1);
            }
        }

        /// <summary>
        /// Waits for the reply to the last send and copies it into HIDControler.INPUT_DATA; returns
        /// an empty string on success, an "error" string with the device code, or a timeout string.
        /// </summary>
        public string READ_HID_DATA(ref HidDevice hid_dev)
        {
            int count = 0;
            byte[] HIDInReport;
            HidDeviceData rd;
            HIDControler.INPUT_DATA.Clear();
            int check_sum=0;
            int pno = 0;
            int code = 0;

            // Up to 1000 attempts, each a read with a 400 ms timeout, bound the wait for a
            // matching reply.
            for (count = 0; count < 1000; count++)
            {
                rd = hid_dev.Read(400);
                if (rd.Status == HidDeviceData.ReadStatus.Success)
                {
                    HIDInReport = rd.Data;
                    // The reply carries a 16-bit checksum at offset 1, a 16-bit result code at
                    // offset 3 and a little-endian packet number at offsets 5 to 8.
                    check_sum = BitConverter.ToInt16(HIDInReport, 1);
                    code = BitConverter.ToInt16(HIDInReport, 3);
                    pno = HIDInReport[5] |
                        (HIDInReport[6] << 8) |
                    (HIDInReport[7] << 16) |
                    (HIDInReport[8] << 24);
                    // Any nonzero code ends the wait at once; down_data looks for the "error"
                    // prefix to tell this case from a timeout.
                    if (code != 0)
                    {
                        return "error: 代号 " + code.ToString();
                    }

					// Only a reply whose checksum is nonzero, matches CHECK_SUM_DATA and carries
					// the current PACKNO is accepted; after a handshake sent as packet 0, PACKNO
					// is 1, so the reply must carry 1.
					if((check_sum!=0)&&(HIDControler.CHECK_SUM_DATA==check_sum)&&(pno==HIDControler.PACKNO))
					{
                    	HIDControler.INPUT_DATA.Clear();
						
						// Copying starts at report byte 1, so INPUT_DATA[0] holds report byte 1;
						// count is reused as the copy index, so on success it ends at the report
						// length rather than the attempt count.
						count=1;
                        for (; count < HIDInReport.Length; count++)
                        {
                        	HIDControler.INPUT_DATA.Add(HIDInReport[count]);
						}
                        break;
                    }
                    // A reply that does not match is dropped and the next read starts without the
                    // 10 ms sleep, still counting toward the 1000 attempts.
                    continue;
                }
                // Sleeps only after a read that did not succeed.
                Thread.Sleep(10);
            }

            if (count == 1000)
            {
                return ("超时");
            }

            // This second increment means each send-and-reply exchange advances PACKNO by 2: a
            // handshake sent as 0 leaves it at 2, and the next packet goes out as 2.
            HIDControler.PACKNO++;
            return "";
        }

        // 数据下載
        private void down_data(string file_path, int data_command)
        {
            // Loads the whole file into memory and passes it to the byte-array overload, which
            // does the transfer and all signalling on its normal paths.
            try
            {
                FileStream source_file
                    = new FileStream(file_path, FileMode.Open, FileAccess.Read);
                // The length is cast to int, so files of 2 GB or more are not supported; an
                // exception in reading or downloading sets flag to -1 and releases a waiter.
                int data_len = (int)source_file.Length;
                byte[] data_bytes = new byte[data_len];
                source_file.Read(data_bytes, 0, data_len);

                source_file.Close();
                down_data(data_bytes, data_command);
            }
            catch
            {
                // Reached when opening or reading the file fails, or when the transfer throws.
                lock (lock_obj)
                {
                    flag = -1;
                }
                if (arevent != null)
                {
                    arevent.Set(); //设置为有信号
                }
            }
        }

        // 数据下載
        private void down_data(byte[] data, int data_command)
        {
            // Sends an image as a header packet plus 56-byte continuation packets, restarting from
            // a 4096-byte boundary after a reply that is not an error code, for at most 500
            // restarts.
            string return_str = "";
            byte[] data_Cache = new byte[64];      //命令缓存

            lock (lock_obj)
            {
                flag = 0;
            }
            int data_len = data.Length;

            // Images under 100 bytes fail at once with a message box, flag -1 and the event set.
            if (data_len < 100)
            {
                MessageBox.Show("文件格式不正确！");
                lock (lock_obj)
                {
                    flag = -1;
                }
                if (arevent != null)
                {
                    arevent.Set(); //设置为有信号
                }
                return;
            }
            HidDevice hid = null;
            // index is the offset of the next byte to send and count the number of failed replies
            // so far.
            int index = 0, count = 0;
            bool restart = true;
            int packet_command = 0;

            do
            {
                // Integer percent of bytes sent; with 200 bytes and index 104, current_index is
                // 52.
                current_index = index * 100 / data_len;
                Array.Clear(data_Cache, 0, 64);
                // restart is true on the first pass and after any failed reply; each such pass
                // reopens the device, resets PACKNO, and sends a header packet with offset and
                // remaining length.
                if (restart)
                {
                    restart = false;
                    HIDControler.PACKNO = 0;
                    HIDControler.MCU_MODE = 0;
                    // Enumerates HID devices by vendor and product ID and uses the first one
                    // found.
                    HidDevice[] hidDeviceList = HidDevices.Enumerate(0x417, 0xa317);
                    if (hidDeviceList.Length < 1)
                    {
                        MessageBox.Show("Не удалось открыть устройство");
                        lock (lock_obj)
                        {
                            flag = -1;
                        }
                        if (arevent != null)
                        {
                            arevent.Set(); //设置为有信号
                        }
                        return;
                    }
                    hid = hidDeviceList[0];
                    hid.Open();
                    // Waits 300 ms after Open before checking IsConnected.
                    Thread.Sleep(300);
                    if (!hid.IsConnected)
                    {
                        hid.Close();
                        MessageBox.Show("Не удалось\u00A0\u00A0открыть\u00A0\u00A0оборудования");
                        lock (lock_obj)
                        {
                            flag = -1;
                        }
                        if (arevent != null)
                        {
                            arevent.Set(); //设置为有信号
                        }
                        return;
                    }
                    // Handshake sent as packet 0; after its reply PACKNO is 2, which the header
                    // packet then uses.
                    if (SEND_HID_CMD(ref hid, 0xa4, 0) != 0)
                    {
                        hid.Close();
                        lock (lock_obj)
                        {
                            flag = -1;
                        }
                        if (arevent != null)
                        {
                            arevent.Set(); //设置为有信号
                        }
                        return;
                    }
                    return_str = READ_HID_DATA(ref hid);
                    if (return_str != "")
                    {
                        MessageBox.Show(return_str);
                        hid.Close();
                        lock (lock_obj)
                        {
                            flag = -1;
                        }
                        if (arevent != null)
                        {
                            arevent.Set(); //设置为有信号
                        }
                        return;
                    }
                    // Header layout: offset at byte 8, bytes remaining at byte 12 and up to 48
                    // data bytes at 16 to 63; for a 200-byte image the first pass sends offset 0,
                    // remaining 200 and bytes 0 to 47, leaving index at 48.
                    HIDControler.INT_TO_BYTE(index, ref data_Cache, 8);
                    HIDControler.INT_TO_BYTE(data_len - index, ref data_Cache, 12);
                    Array.Copy(data, index, data_Cache, 16, Math.Min(48, data_len - index));
                    packet_command = data_command;
                    index += 48;
                }
                else
                {
                    // Continuation packets carry 56 bytes from offset 8; for 200 bytes they cover
                    // 48–103, 104–159 and the last 40 bytes, after which index is 216 and the loop
                    // ends.
                    Array.Copy(data, index, data_Cache, 8, Math.Min(56, data_len - index));
                    // Command 0 marks a continuation; only the header carries data_command.
                    packet_command = 0;
                    index += 56;
                }
                if (SEND_HID_CMD(ref hid, packet_command, HIDControler.PACKNO, data_Cache, 0) != 0)
                {
                    hid.Close();
                    lock (lock_obj)
                    {
                        flag = -1;
                    }
                    if (arevent != null)
                    {
                        arevent.Set(); //设置为有信号
                    }
                    return;
                }
                return_str = READ_HID_DATA(ref hid);
                if (return_str != "")
                {
                    // A device error code ends the transfer; a timeout falls through to the retry
                    // below.
                    if (return_str.Contains("error"))
                    {
                        MessageBox.Show(return_str, "写入数据错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        current_index = 0;
                        hid.Close();
                        lock (lock_obj)
                        {
                            flag = -1;
                        }
                        if (arevent != null)
                        {
                            arevent.Set(); //设置为有信号
                        }
                        return;
                    }
                    count++;
                    restart = true;
                    // Rounds the offset down to a 4096-byte boundary, so 5000 becomes 4096; index
                    // has already moved past the failed packet, and the restart resends from that
                    // boundary with a fresh header and PACKNO.
                    index = index / 4096 * 4096;
                }
            } while (index < data_len && count < 500);
            // Reaching 500 failed replies leaves part of the image unsent, so this reports a
            // timeout and fails.
            if (count == 500)
            {
                MessageBox.Show("错误: 超时", "写入数据错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                current_index = 0;
                hid.Close();
                lock (lock_obj)
                {
                    flag = -1;
                }
                if (arevent != null)
                {
                    arevent.Set(); //设置为有信号
                }
                return;
            }
            // Every byte was sent and acknowledged, so flag becomes 100 and the event is
            // signalled.
            hid.Close();
            lock (lock_obj)
            {
                flag = 100;
            }
            current_index = 100;
            if (arevent != null)
            {
                arevent.Set(); //设置为有信号
            }
        }
     
        /// <summary>
        /// Downloads a file in one pass with no retries: handshake, a header with offset 0 and the
        /// full length, then 56-byte packets and a tail; it does not signal arevent and shows a
        /// message box when done.
        /// </summary>
        private void down_data_old(string file_path, int data_command)
        {
            int index = 0, num = 0, len = 0;
 
            lock (lock_obj)
            {
                flag = 0;
            }
            string return_str = "";
            byte[] data_Cache = new byte[64];      //命令缓存

            FileStream source_file
                = new FileStream(file_path, FileMode.Open, FileAccess.Read);
            int data_len = (int)source_file.Length;
            byte[] data_bytes = new byte[data_len];
            source_file.Read(data_bytes, 0, data_len);

            source_file.Close();

            if (data_len < 100)
            {
                MessageBox.Show("文件格式不正确！");
                lock (lock_obj)
                {
                    flag = -1;
                }
                return;
            }

            HIDControler.PACKNO = 0;
            HIDControler.MCU_MODE = 0;
            HidDevice[] hidDeviceList = HidDevices.Enumerate(0x417, 0xa317);
            if (hidDeviceList.Length < 1)
            {
                MessageBox.Show("Не удалось открыть устройство");
                lock (lock_obj)
                {
                    flag = -1;
                }
                return;
            }
            HidDevice hid = hidDeviceList[0];
            hid.Open();
            Thread.Sleep(300);
            if (!hid.IsConnected)
            {
                hid.Close();
                MessageBox.Show("Не удалось\u00A0\u00A0открыть\u00A0\u00A0оборудования");
                lock (lock_obj)
                {
                    flag = -1;
                }
                return;
            }
            if (SEND_HID_CMD(ref hid, 0xa4, 0) != 0)
            {
                hid.Close();
                lock (lock_obj)
                {
                    flag = -1;
                }
                return;
            }
            return_str = READ_HID_DATA(ref hid);
            if (return_str != "")
            {
                MessageBox.Show(return_str);
                hid.Close();
                lock (lock_obj)
                {
                    flag = -1;
                }
                return;
            }
            Array.Clear(data_Cache, 0, 64);
            HIDControler.INT_TO_BYTE(0, ref data_Cache, 8);
            HIDControler.INT_TO_BYTE(data_len, ref data_Cache, 12);
            // Exactly 48 bytes can be copied here because data_len is at least 100.
            Array.Copy(data_bytes, 0, data_Cache, 16, 48);
            if (SEND_HID_CMD(ref hid, data_command,
                HIDControler.PACKNO, data_Cache, 0) != 0)
            {
                lock (lock_obj)
                {
                    flag = -1;
                }
                return;
            }
            return_str = READ_HID_DATA(ref hid);
            if (return_str != "")
            {
                MessageBox.Show(return_str);
                hid.Close();
                lock (lock_obj)
                {
                    flag = -1;
                }
                return;
            }
            // Same layout as the update path: 48 bytes in the header, then 56 per packet, with
            // len holding the tail.
            num = (data_len - 48) / 56;
            len = (data_len - 48) % 56;

            // flag is 1 while the continuation packets stream, and this write is outside the lock.
            flag = 1;
            max_count = num;
            current_index = 0;
            for (index = 0; index < num; index++)
            {
                // For a 200-byte file num is 2 and len 40, so current_index goes 0 and then 50.
                current_index = index * 100 / max_count;
                Array.Clear(data_Cache, 0, 64);
                Array.Copy(data_bytes, 48 + (index * 56), data_Cache, 8, 56);
                if (exit_flag == 1)
                {
                    hid.Close();
                    lock (lock_obj)
                    {
                        flag = -1;
                    }
                    return;
                }

                if (SEND_HID_CMD(ref hid, 0, HIDControler.PACKNO,
                    data_Cache, 0) != 0)
                {
                    hid.Close();
                    lock (lock_obj)
                    {
                        flag = -1;
                    }
                    return;
                }
                return_str = READ_HID_DATA(ref hid);
                if (return_str != "")
                {
                    hid.Close();
                    lock (lock_obj)
                    {
                        flag = -1;
                    }
                    return;
                }
            }

            // After the loop index equals num, so 48 + index * 56 is the start of the len tail
            // bytes.
            if (len > 0)
            {
                Array.Clear(data_Cache, 0, 64);
                Array.Copy(data_bytes, 48 + (index * 56), data_Cache, 8, len);
                if (SEND_HID_CMD(ref hid, 0, HIDControler.PACKNO,
                    data_Cache, 0) != 0)
                {
                    hid.Close();
                    lock (lock_obj)
                    {
                        flag = -1;
                    }
                    return;
                }
                return_str = READ_HID_DATA(ref hid);
                if (return_str != "")
                {
                    MessageBox.Show(return_str);
                    hid.Close();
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
            // Only this path shows a completion message; failures return with flag -1.
            MessageBox.Show("数据更新完成!");
        }
        /// <summary>
        /// Opens the device, performs the 0xa4 handshake and sends command 0xe8; returns false if
        /// the device is missing, not connected, a send fails or the handshake reply is not empty,
        /// otherwise sets flag to 1 and returns true.
        /// </summary>
        public bool SWITCH_MCU_UPDATE()
        {
            string return_str = "";

            HidDevice[] hidDeviceList = HidDevices.Enumerate(0x417, 0xa317);
            if (hidDeviceList.Length < 1)
            {
                return false;
            }
            HidDevice hid = hidDeviceList[0];
            hid.Open();
            Thread.Sleep(300);
            if (!hid.IsConnected)
            {
                hid.Close();
                return false;
            }
            HIDControler.PACKNO = 0;
            HIDControler.MCU_MODE = 0;
            if (SEND_HID_CMD(ref hid, 0xa4, 0) != 0)
            {
                hid.Close();
                return false;
            }
            return_str = READ_HID_DATA(ref hid);
            if (return_str != "")
            {
                hid.Close();
                return false;
            }

            // Sent with PACKNO, which is 2 after the handshake exchange.
            if (SEND_HID_CMD(ref hid, 0xe8, HIDControler.PACKNO) != 0)
            {
                hid.Close();
                return false;
            }
            return_str = READ_HID_DATA(ref hid);
            // The reply to 0xe8 is read but its string is not examined before returning true.
            hid.Close();
            lock (lock_obj)
            {
                flag = 1;
            }
            return true;
        }


        /// <summary>
        /// Loads the firmware file into data_bytes and flashes it; a missing file sets flag to -1
        /// and signals arevent.
        /// </summary>
        private void down_mcu_data(string mcu_path)
        {
            if (File.Exists(mcu_path))
            {
               
                /* 读取 文件 bin */
                FileStream source_file
                    = new FileStream(mcu_path, FileMode.Open, FileAccess.Read);
                int data_len = (int)source_file.Length;
                // Stored in the field because down_mcu_data_bydata takes no parameter and reads
                // data_bytes.
                data_bytes = new byte[data_len];
                source_file.Read(data_bytes, 0, data_len);
               

                source_file.Close();
                down_mcu_data_bydata();
            }
            else
            {
                lock (lock_obj)
                {
                    flag = -1;
                }
                if (arevent != null)
                {
                    arevent.Set(); //设置为有信号
                }
            }
        }


        /// <summary>
        /// Flashes data_bytes to a device with different vendor and product IDs: handshake 0xa4,
        /// command 0xe8, header command 0xa0 with the total length and first 48 bytes, 56-byte
        /// packets, an optional tail, then command 216.
        /// </summary>
        private void down_mcu_data_bydata()
        {
            // With no image loaded it returns at once, without changing flag or signalling
            // arevent.
            if (data_bytes == null)
            {
                return;
            }
            int data_len = data_bytes.Length;
            byte[] source_bytes = data_bytes;

            int num = 0, len = 0,index=0;
            string return_str = "";
            byte[] data_Cache = new byte[64];      //命令缓存

            // MCU_MODE is 1 only here; the other transfers set it to 0.
            HIDControler.MCU_MODE = 1;
            
            flag = 0;
            current_index = 0;
            max_count = 0;

            lock (lock_obj)
            {
                flag = 0;
            }
            HidDevice[] hidDeviceList = HidDevices.Enumerate(0x416, 0xa316);
            if (hidDeviceList.Length < 1)
            {
                MessageBox.Show("Не удалось открыть устройство");
                lock (lock_obj)
                {
                    flag = -1;
                }
            }
            else
            {
                HidDevice hid = hidDeviceList[0];
                hid.Open();
                Thread.Sleep(300);

                if (!hid.IsConnected)
                {
                    hid.Close();
                    MessageBox.Show("Не удалось открыть устройство");
                    lock (lock_obj)
                    {
                        flag = -1;
                    }
                }
                else
                {
                    HIDControler.PACKNO = 0;
                    // PACKNO is reset before the handshake so the device sees packet 0 first.
                    if (SEND_HID_CMD(ref hid, 0xa4, 0) != 0)
                    {
                        hid.Close();
                        lock (lock_obj)
                        {
                            flag = -1;
                        }
                        return;
                    }
                    return_str = READ_HID_DATA(ref hid);
                    if (return_str != "")
                    {
                        MessageBox.Show(return_str);
                        lock (lock_obj)
                        {
                            flag = -1;
                        }
                        hid.Close();
                    }
                    else
                    {
                        // Command 0xe8 follows the handshake before any firmware data is sent.
                        if (SEND_HID_CMD(ref hid, 0xe8, HIDControler.PACKNO) != 0)
                        {
                            hid.Close();
                            flag = -1;
                        }
                        else
                        {
                            return_str = READ_HID_DATA(ref hid);
                            if (return_str != "")
                            {
                                MessageBox.Show(return_str);
                                hid.Close();
                                lock (lock_obj)
                                {
                                    flag = -1;
                                }
                            }
                            else
                            {
                                Array.Clear(data_Cache, 0, 64);
                                HIDControler.INT_TO_BYTE(0, ref data_Cache, 8);
                                // Header carries offset 0 at byte 8 and the total length at byte
                                // 12.
                                HIDControler.INT_TO_BYTE(data_len, ref data_Cache, 12);
                                // Math.Min stops the copy at the end of data shorter than 48 bytes.
                                Array.Copy(source_bytes, 0, data_Cache, 16, Math.Min(48, data_len));
                                if (SEND_HID_CMD(ref hid, 0xa0,
                                    HIDControler.PACKNO, data_Cache, 0) != 0)
                                {
                                    hid.Close();
                                    lock (lock_obj)
                                    {
                                        flag = -1;
                                    }
                                }
                                else
                                {
                                    return_str = READ_HID_DATA(ref hid);
                                    if (return_str != "")
                                    {
                                        MessageBox.Show(return_str);
                                        hid.Close();
                                        lock (lock_obj)
                                        {
                                            flag = -1;
                                        }
                                    }
                                    else
                                    {
                                        // For 1010 bytes num is 17 and len 10; for 20 bytes, C#
                                        // truncation gives num 0 and len -28, so neither the loop
                                        // nor the tail runs.
                                        num = (data_len - 48) / 56;
                                        len = (data_len - 48) % 56;

                                        max_count = num;
                                        for (index = 0; index < num; index++)
                                        {
                                            // max_count is 0 only when num is 0, and then this
                                            // body never runs, so no division by zero occurs.
                                            current_index = index * 100 / max_count;
                                            if (exit_flag == 1)
                                            {
                                                hid.Close();
                                                lock (lock_obj)
                                                {
                                                    flag = -1;
                                                }
                                                break;
                                            }
                                            Array.Clear(data_Cache, 0, 64);
                                            Array.Copy(source_bytes, 48 + index * 56, data_Cache, 8, 56);

                                            if (SEND_HID_CMD(ref hid, 0, HIDControler.PACKNO, data_Cache, 0) != 0)
                                            {
                                                hid.Close();
                                                lock (lock_obj)
                                                {
                                                    flag = -1;
                                                }
                                                break;
                                            }

                                            return_str = READ_HID_DATA(ref hid);
                                            if (return_str != "")
                                            {
                                                MessageBox.Show(return_str);
                                                hid.Close();
                                                lock (lock_obj)
                                                {
                                                    flag = -1;
                                                }
                                                break;
                                            }
                                        }
                                        // tail_ok is false when the main loop broke out early
                                        // (flag is already -1 and the device closed) or the tail
                                        // packet fails.
                                        bool tail_ok = index == num;
                                        if (tail_ok && len > 0)
                                        {
                                            Array.Clear(data_Cache, 0, 64);
                                            Array.Copy(source_bytes, 48 + index * 56, data_Cache, 8, len);

                                            if (SEND_HID_CMD(ref hid, 0, HIDControler.PACKNO, data_Cache, 0) != 0)
                                            {
                                                hid.Close();
                                                lock (lock_obj)
                                                {
                                                    flag = -1;
                                                }
                                                tail_ok = false;
                                            }
                                            else
                                            {
                                                return_str = READ_HID_DATA(ref hid);
                                                if (return_str != "")
                                                {
                                                    MessageBox.Show(return_str);
                                                    hid.Close();
                                                    lock (lock_obj)
                                                    {
                                                        flag = -1;
                                                    }
                                                    tail_ok = false;
                                                }
                                            }
                                        }

                                        if (tail_ok)
                                        {
                                            current_index = 100;

                                            // Command 216 ends the flash; no reply is read and
                                            // flag becomes 100 whether or not the send succeeds.
                                            if (SEND_HID_CMD(ref hid, 216, HIDControler.PACKNO) != 0)
                                            {
                                                hid.Close();
                                                lock (lock_obj)
                                                {
                                                    flag = 100;
                                                }
                                            }
                                            else
                                            {
                                                hid.Close();
                                                lock (lock_obj)
                                                {
                                                    flag = 100;
                                                }
                                            }
                                        }

                                    }
                                }

                            }


                        }
                    }
                }

            }

            // Clearing data_bytes and signalling arevent runs after every branch that falls
            // through the nested chain, success or failure.
            data_bytes = null;
            if (arevent != null)
            {
                arevent.Set(); //设置为有信号
            }
        }

        /// <summary>
        /// Asks the device for readSize bytes with read_Command and writes the replies to
        /// file_name, 56 payload bytes per reply; flag ends at 100 on success or -1 on any failure.
        /// </summary>
        private void read_data(String file_name, int read_Command=0x3b1,int readSize= 8192)
        {
            byte[] data = new byte[65];
            string return_str = "";
            int i = 0;
            int index = 0, num = 0, len = 0;

            HIDControler.PACKNO = 0;
            HIDControler.MCU_MODE = 0;
            flag = 0;
            current_index = 0;
            max_count = 0;

            HidDevice[] hidDeviceList = HidDevices.Enumerate(0x417, 0xa317);
            if (hidDeviceList == null || hidDeviceList.Length < 1)
            {
                MessageBox.Show("Не удалось открыть устройство");
                lock (lock_obj)
                {
                    flag = -1;
                }
                return;
            }
            HidDevice hid = hidDeviceList[0];
            hid.Open();
            Thread.Sleep(300);
            if (!hid.IsConnected)
            {
                hid.Close();
                MessageBox.Show("Не удалось открыть устройство");
                lock (lock_obj)
                {
                    flag = -1;
                }
                return;
            }
            HIDControler.PACKNO = 0;
            if (SEND_HID_CMD(ref hid, 0xa4, 0) != 0)
            {
                hid.Close();
                lock (lock_obj)
                {
                    flag = -1;
                }
                return;
            }
            return_str = READ_HID_DATA(ref hid);
            if (return_str != "")
            {
                MessageBox.Show(return_str);
                hid.Close();
                lock (lock_obj)
                {
                    flag = -1;
                }
                return;
            }
            byte[] data_Cache = new byte[64];

            Array.Clear(data_Cache, 0, 64);
            HIDControler.INT_TO_BYTE(0, ref data_Cache, 8);
            // Request header: start offset 0 at byte 8 and requested size at byte 12.
            HIDControler.INT_TO_BYTE(readSize, ref data_Cache, 12);
            if (SEND_HID_CMD(ref hid, read_Command, HIDControler.PACKNO, data_Cache, 0) != 0)
            {
                hid.Close();
                lock (lock_obj)
                {
                    flag = -1;
                }
                return;
            }
            return_str = READ_HID_DATA(ref hid);
            if (return_str != "")
            {
                MessageBox.Show(return_str);
                hid.Close();
                lock (lock_obj)
                {
                    flag = -1;
                }
                return;
            }

            Array.Clear(data, 0, 65);

            // INPUT_DATA[i] is report byte i + 1, so indices 8 to 63 copy the 56 payload bytes
            // from report bytes 9 to 64.
            for (i = 8; i < 64; i++)
            {
                data[i - 8] = HIDControler.INPUT_DATA[i];
            }

            // FileMode.Create replaces any existing file, so a failed read leaves a partial file
            // behind.
            FileStream file_stream = new FileStream(file_name, FileMode.Create, FileAccess.Write);
            file_stream.Write(data, 0, 56);

            // For 8192 bytes the header reply gives 56, then num is 145 full packets and len 16,
            // totalling 56 + 8120 + 16 = 8192.
            num = (readSize - 56) / 56;
            len = (readSize - 56) % 56;

            max_count = num;
            for (i = 0; i < num; i++)
            {
                current_index = i*100/max_count;
                // Each further chunk is requested with command 0 and the current PACKNO and no
                // payload.
                if (SEND_HID_CMD(ref hid, 0, HIDControler.PACKNO) != 0)
                {
                    file_stream.Close();
                    hid.Close();
                    lock (lock_obj)
                    {
                        flag = -1;
                    }
                    return;
                }
                // Cancellation is checked after the request is sent, so its reply is never read.
                if (exit_flag == 1)
                {
                    file_stream.Close();
                    hid.Close();
                    lock (lock_obj)
                    {
                        flag = -1;
                    }
                    return;
                }
                return_str = READ_HID_DATA(ref hid);
                if (return_str != "")
                {
                    MessageBox.Show(return_str);
                    file_stream.Close();
                    hid.Close();
                    lock (lock_obj)
                    {
                        flag = -1;
                    }
                    return;
                }
                Array.Clear(data, 0, 65);

                for (index = 8; index < 64; index++)
                {
                    data[index - 8] = HIDControler.INPUT_DATA[index];
                }

                file_stream.Write(data, 0, 56);
            }

            if (len > 0)
            {
                if (SEND_HID_CMD(ref hid, 0, HIDControler.PACKNO) != 0)
                {
                    file_stream.Close();
                    hid.Close();
                    flag = -1;
                    return;
                }
                return_str = READ_HID_DATA(ref hid);
                if (return_str != "")
                {
                    MessageBox.Show(return_str);
                    file_stream.Close();
                    hid.Close();
                    lock (lock_obj)
                    {
                        flag = -1;
                    }
                    return;
                }

                Array.Clear(data, 0, 65);

                for (i = 8; i < 64; i++)
                {
                    data[i - 8] = HIDControler.INPUT_DATA[i];
                }

                // Only len bytes are written for the last packet, so the file is exactly readSize
                // bytes long.
                file_stream.Write(data, 0, len);
            }

            file_stream.Close();

            hid.Close();

            lock (lock_obj)
            {
                flag = 100;
            }
            current_index = 100;
            // Shown only when the whole size was read and written.
            MessageBox.Show("读取数据完成.");
        }
    }
}
