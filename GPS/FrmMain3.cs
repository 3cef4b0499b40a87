/*
 * Runs a small HID device tool form that checks two USB HID devices, picked by vendor/product
 * pairs 1046/41750 (mcu) and 1047/41751 (ap), and starts transfers through a shared DataAccess
 * instance. Device-change messages and button handlers probe both devices and turn the buttons on
 * or off to match. Each transfer button (update, write, read flash) starts work in DataAccess and
 * then arms timer2, which polls da.flag and da.current_index every 400 ms until the work reports
 * done or failure. Every device exchange opens the device, sends command 164 with packet number 0,
 * checks the reply, and only then sends its own command.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using HIDLibrary;
using System.Diagnostics;
using System.Threading;
using GPS.Properties;
namespace GPS
{
    public partial class FrmMain3 : Form
    {
        /// <summary>
        /// Single DataAccess shared by every handler; its flag, current_index and exit_flag fields
        /// carry progress and shutdown state between the transfer calls, timer2_Tick and
        /// FormClosing.
        /// </summary>
        DataAccess da = new DataAccess();
        /// <summary>
        /// Order matters: index 0 is the payload BTN_UPDATE_PORGRAM_Click sends and index 1 is the
        /// one BTN_UPDATE_WAVE_Click sends.
        /// </summary>
        public ArrayList updateDataList = new ArrayList();
        /// <summary>
        /// 初始化
        /// </summary>
        public FrmMain3()
        {
            InitializeComponent();
            // Both arrays are embedded resources, and their positions here fix the indices used by
            // the update handlers.
            updateDataList.AddRange(new byte[][] { Resources.AP_V1_001_126_单GPS_完整语音版_U盘只读 , Resources._16K_维语805});
            this.Text = "Gps Patch Tool ";

        }
        /// <summary>
        /// Only touches the wave and flash-write buttons; callers switch btn_conn and
        /// BTN_UPDATE_PORGRAM themselves.
        /// </summary>
        private void disable_btn()
        {
            BTN_UPDATE_WAVE.Enabled = false;
            this.btnWriteFlashDisk.Enabled = false;
        }
        private void enable_btn()
        {
            BTN_UPDATE_WAVE.Enabled = true;
            this.btnWriteFlashDisk.Enabled = true;
        }
        /// <summary>
        /// Re-checks both devices on every device-change message, and base.WndProc still runs
        /// afterwards so normal message handling continues.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == 0x219) //确认是否有设备点插拔动作  
            {
                // Each probe that finds a device sleeps 300 ms on the UI thread, so this branch
                // can block the form for over a second while it probes the devices.
                if (ap_conn_state() == 1 && mcu_conn_state() == 1)
                {
                    disable_btn();
                    this.btn_conn.Enabled = false;
                    TXT_STATUS.Text = "设备已断开";
                }
                else
                {
                    // Reached when at least one device answers: if ap answers, everything is
                    // enabled; if only mcu answers, the tool is treated as being in program update
                    // mode and the data buttons stay off.
                    if (ap_conn_state() == 0)
                    {
                        btn_conn.Enabled = true;
                        enable_btn();
                        TXT_STATUS.Text = "设备已连接";
                    }
                    else
                    {
                        disable_btn();
                        TXT_STATUS.Text = "程序更新模式";
                    }
                    BTN_UPDATE_PORGRAM.Enabled = true;
                }
                if (mcu_conn_state() == 0 || ap_conn_state() == 0)
                {
                    BTN_UPDATE_PORGRAM.Enabled = true;
                }
            }

            base.WndProc(ref m);
        }
        /// <summary>
        /// Returns 0 when the mcu device can be opened and reports connected, and 1 when
        /// enumeration gives null or nothing or the open fails; the device is always closed before
        /// returning 0.
        /// </summary>
        private int mcu_conn_state()
        {
            // Resets the shared static HIDControler state to PACKNO 0 and MCU_MODE 1, so any code
            // that needs MCU_MODE 0 must set it again after calling a probe.
            HIDControler.PACKNO = 0;
            HIDControler.MCU_MODE = 1;

            // Only the first matching device is probed, even if more are attached.
            HidDevice[] devices = HidDevices.Enumerate(1046, 41750);
            if (devices == null)
            {
                return 1;
            }
            else
            {
                if (devices.Length < 1)
                    return 1;
            }


            HidDevice device = devices[0];

            device.Open();
            // Waits 300 ms after Open before reading IsConnected.
            Thread.Sleep(300);
            if (!device.IsConnected)
            {
                device.Close();
                return 1;
            }
            else
            {
                device.Close();
            }
            return 0;
        }
       
        /// <summary>
        /// Works the same way as mcu_conn_state but for the 1047/41751 pair; it also returns 0 for
        /// connected and 1 otherwise, and leaves MCU_MODE at 1.
        /// </summary>
        private int ap_conn_state()
        {
            HIDControler.PACKNO = 0;
            HIDControler.MCU_MODE = 1;

            HidDevice[] devices = HidDevices.Enumerate(1047, 41751);
            if (devices == null)
            {
                return 1;
            }
            else
            {
                if (devices.Length < 1)
                    return 1;
            }


            HidDevice device = devices[0];

            device.Open();
            Thread.Sleep(300);
            if (!device.IsConnected)
            {
                device.Close();
                return 1;
            }
            else
            {
                device.Close();
            }
            return 0;
        }

        /// <summary>
        /// //读取MCU的信息
        /// </summary>
        private void  get_mcu_info()
        {
            string rtMsg = "";
            TXT_MSG.Text = "Повторного подключения";
            TXT_MSG.Refresh();
            // Marquee style shows activity without real progress; each exit path below that resets
            // the bar returns it to Blocks with value 0.
            PSTATUS.Style = ProgressBarStyle.Marquee;
            PSTATUS.Maximum = 10;
            PSTATUS.Value = 1;
            HIDControler.PACKNO = 0;
            // MCU_MODE is set to 0 here, after any earlier probe may have set it to 1, and before
            // the device is opened.
            HIDControler.MCU_MODE = 0;

            HidDevice[] devices = HidDevices.Enumerate(1047, 41751);
            if (devices == null)
            {
                MessageBox.Show("Не удалось открыть устройство");
                TXT_MSG.Text = "Не удалось открыть устройство";
                TXT_MSG.Text = "";
                PSTATUS.Style = ProgressBarStyle.Blocks;
                PSTATUS.Maximum = 10;
                PSTATUS.Value = 0;
                return;
            }
            HidDevice device = devices[0];

            device.Open();
            Thread.Sleep(300);
            if (!device.IsConnected)
            {
                MessageBox.Show("Не удалось\u00A0\u00A0открыть\u00A0\u00A0оборудования");
                device.Close();
                TXT_MSG.Text = "Не удалось\u00A0\u00A0открыть\u00A0\u00A0оборудования";
                TXT_MSG.Text = "";
                PSTATUS.Style = ProgressBarStyle.Blocks;
                PSTATUS.Maximum = 10;
                PSTATUS.Value = 0;
                return;
            }
            else
                enable_btn();
            //发送第一包数据
            HIDControler.PACKNO = 0;
            // Sends the opening command 164 with packet 0; a non-zero result means the send
            // failed, so the device is closed and the method stops.
            if (da.SEND_HID_CMD(ref device, 164, 0) != 0)
            {
                device.Close();
                return;
            }


            // An empty string from READ_HID_DATA means success, and any other text is shown to the
            // user as the error.
            rtMsg = da.READ_HID_DATA(ref device);

            if (rtMsg != "")
            {
                MessageBox.Show(rtMsg);
                device.Close();
                TXT_MSG.Text = "";
                PSTATUS.Style = ProgressBarStyle.Blocks;
                PSTATUS.Maximum = 10;
                PSTATUS.Value = 0;
                return;

            }
            else
            {
                device.Close();
                TXT_MSG.Text = "";
                PSTATUS.Style = ProgressBarStyle.Blocks;
                PSTATUS.Maximum = 10;
                PSTATUS.Value = 0;
               
                TXT_MSG.Text = "Соединение успешно";
            }
        }
      

        /// <summary>
        /// //查询读取MCU信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button1_Click(object sender, EventArgs e)
        {
            // Any exception from enumeration or from get_mcu_info is caught and its message shown,
            // so a failed check does not end the app.
            try
            {
                // When no ap device is listed, the data buttons are switched off and the status
                // shows disconnected; otherwise the full handshake runs.
                HidDevice[] devices = HidDevices.Enumerate(1047, 41751);
                if (devices.Length < 1)
                {
                    disable_btn();
                    TXT_STATUS.Text = "设备已断开";
                     MessageBox.Show("Не удалось открыть устройство");
                }
                else
                {
                    enable_btn();
                    get_mcu_info();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
        private void btn_exit_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// //退出提示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FrmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Answering No sets e.Cancel, which keeps the form open and skips the shutdown steps
            // below.
            if (MessageBox.Show("выйти из？", "提示",
                   MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                   == DialogResult.No)
            {
                e.Cancel = true;
                return;
            }

            // Raises da.exit_flag and then waits 400 ms, the same interval timer2 uses, before the
            // process scan.
            da.exit_flag = 1;
            Thread.Sleep(400);

            // Ends every running process whose main window title equals the fixed string below.
            Process[] thisproc = Process.GetProcesses();
            foreach (Process p in thisproc)
            {
                if (p.MainWindowTitle == "预警系统升级工具")
                    p.Kill();
            }
        }
        /// <summary>
        /// //加载时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FrmMain_Load(object sender, EventArgs e)
        {
            // Starts the one-shot 2000 ms timer1, so the connection check runs automatically about
            // two seconds after the form loads.
            timer1.Enabled = true;
        }
        private void timer1_Tick(object sender, EventArgs e)
        {
            // Turning the timer off first makes this tick fire only once.
            timer1.Enabled = false;
            button1_Click(sender, e);
        }
        private void BTN_UPDATE_PORGRAM_Click(object sender, EventArgs e)
        {
            // Sends the mode switch through DataAccess, then waits for the mcu device to appear.
            disable_btn();
            da.SWITCH_MCU_UPDATE();
            PSTATUS.Style = ProgressBarStyle.Marquee;
             PSTATUS.Maximum = 2000;
            TXT_MSG.Text = "正在切换模式，请等待";
            int i = 0;
            // Up to 2000 tries, each pumping messages, sleeping 1 ms and probing mcu; a probe that
            // finds the device adds 300 ms, so real time is longer than the count.
            for (i = 0; i < 2000; i++)
            {
                Application.DoEvents();
                Thread.Sleep(1);
                PSTATUS.Value = i + 1;
                // The label shows the loop counter i, not measured time.
                TXT_MSG.Text = "已等待: " + i.ToString() + "ms";
                if (mcu_conn_state() == 0)
                {
                    break;
                }
            }
            // i stays below 2000 only when the loop left through break, meaning mcu_conn_state
            // returned 0.
            if (i < 2000)
            {
                for (i = 0; i < 300; i++)
                {
                    TXT_MSG.Text = "已切换成功，准备:" + (300 - i).ToString();
                    Application.DoEvents();
                    Thread.Sleep(1);
                }
                PSTATUS.Style = ProgressBarStyle.Blocks;
                TXT_MSG.Text = "开始更新";
                // Starts the mcu update with payload 0 and a null second argument, then timer2
                // tracks its progress.
                da.UpdateMcudata((byte[])updateDataList[0] , null);
                timer2.Enabled = true;


            }
            else
            {
                TXT_MSG.Text = "切换模式未成功！";

            }
        }
        private void btn_write_autoUpdate_data_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "自动更新数据(*.mdb)|*.mdb|全部文件(*.*)|*.*";
                dialog.ShowDialog();
                // The dialog result is not checked; cancelling leaves FileName empty, so nothing
                // is sent.
                if (dialog.FileName != "")
                {
                    disable_btn();
                    // Passes the selected file path with command 933; UpdateAPdata is also called
                    // elsewhere with byte arrays.
                    da.UpdateAPdata(dialog.FileName, 933);
                    timer2.Enabled = true;
                   
                }


            }
        }
        private void btn_delete_autoUpdate_data_Click(object sender, EventArgs e)
        {
            // Enumerates the ap pair directly and stops with a message if no device is found.
            HidDevice[] devices = HidDevices.Enumerate(1047, 41751);
            if (devices.Length < 1)
            {
                MessageBox.Show("Не удалось открыть устройство");
                return;

            }
            HidDevice device = devices[0];
            device.Open();
            Thread.Sleep(300);
            if (!device.IsConnected)
            {
                MessageBox.Show("Не удалось открыть устройство");
                device.Close();
                return;
            }
            string rtMsg = "";
            // Packet numbering restarts at 0 before the opening handshake, and the next command
            // reuses HIDControler.PACKNO as it stands after that exchange.
            HIDControler.PACKNO = 0;
            //发送第一包数据
            if (da.SEND_HID_CMD(ref device, 164, 0) != 0)
            {
                device.Close();
                return;
            }

            //读取第一包数据
            rtMsg = da.READ_HID_DATA(ref device);
            if (rtMsg != "")
            {
                MessageBox.Show(rtMsg);
                device.Close();
                return;
            }
            // The command (934) is sent only after the handshake reply came back empty; the same
            // empty-string check follows it.
            if (da.SEND_HID_CMD(ref device, 934, HIDControler.PACKNO) != 0)
            {
                device.Close();
                return;
            }

            rtMsg = da.READ_HID_DATA(ref device);
            if (rtMsg != "")
            {
                MessageBox.Show(rtMsg);
                device.Close();
                return;
            }
            device.Close();
            MessageBox.Show("删除自动更新数据成功！");
        }

        /// <summary>
        /// Works as a one-shot poll: it turns itself off, and only re-arms when da.flag is between
        /// 0 and 99, so polling ends on completion or failure.
        /// </summary>
        private void timer2_Tick(object sender, EventArgs e)
        {
            timer2.Enabled = false;
            // flag 0 or above means running or finished; a negative flag means the transfer
            // stopped early.
            if (da.flag >= 0)
            {
                // current_index is used directly as a percentage, for example 42 shows "42%" with
                // the bar at 42 of 100.
                TXT_MSG.Text = da.current_index.ToString() + "%";
                PSTATUS.Maximum = 100;
                PSTATUS.Value = da.current_index;
                // flag 100 marks completion; the bar is reset and the buttons are set from fresh
                // device probes, following the same rules as WndProc.
                if (da.flag == 100)
                {
                    PSTATUS.Value = 0;
                    PSTATUS.Maximum = 1;
                    TXT_MSG.Text = "Обновление завершено!";
                    if (ap_conn_state() == 1 && mcu_conn_state() == 1)
                    {
                        disable_btn();
                        this.btn_conn.Enabled = false;
                        return;
                    }
                    if (ap_conn_state() == 0)
                    {
                        btn_conn.Enabled = true;
                        enable_btn();
                    }
                    else
                    {
                        disable_btn();
                    }
                    BTN_UPDATE_PORGRAM.Enabled = true;
                    return;
                }
                else
                {
                    timer2.Enabled = true;
                    return;
                }
            }
            else
            {
                // On early exit the buttons are restored by the same probe-based rules as on
                // completion.
                TXT_MSG.Text = "意外退出";
                if (ap_conn_state() == 1 && mcu_conn_state() == 1)
                {
                    disable_btn();
                    this.btn_conn.Enabled = false;
                    return;
                }
                if (ap_conn_state() == 0)
                {
                    btn_conn.Enabled = true;
                    enable_btn();
                }
                else
                {
                    disable_btn();
                }
                BTN_UPDATE_PORGRAM.Enabled = true;
            }

        }

        /// <summary>
        /// Asks for an .iso target, reads the flash size over HID, and then hands the read itself
        /// to DataAccess.ReadFlashData with timer2 polling its progress.
        /// </summary>
        private void btnReadFlashDisk_Click(object sender, EventArgs e)
        {
            int flashSize = 0;
 
                using (SaveFileDialog dialog = new SaveFileDialog())
                {

                    dialog.Filter = "U盘镜像文件(*.iso)|*.iso";
                    dialog.FileName = "flash";

                    if (dialog.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }
                    disable_btn();
                    //选择升级文件名后,首先获取flash的大小
 
                    byte[] buffer = new byte[65];
                    string rtMsg = "";
                    int i;

                    PSTATUS.Style = ProgressBarStyle.Marquee;
                    PSTATUS.Maximum = 10;
                    PSTATUS.Value = 1;
                    // MCU_MODE 0 is set before opening, the same as in get_mcu_info.
                    HIDControler.PACKNO = 0;
                    HIDControler.MCU_MODE = 0;

                    HidDevice[] devices = HidDevices.Enumerate(1047, 41751);
                    TXT_MSG.Text = "";
                    if (devices == null || devices.Length < 1)
                    {
                        MessageBox.Show("Не удалось открыть устройство");
                        PSTATUS.Style = ProgressBarStyle.Blocks;
                        PSTATUS.Maximum = 10;
                        PSTATUS.Value = 0;
                        return;
                    }
                    HidDevice device = devices[0];

                    device.Open();
                    Thread.Sleep(300);
                    if (!device.IsConnected)
                    {
                        MessageBox.Show("Не удалось открыть устройство");
                        device.Close();
                        PSTATUS.Style = ProgressBarStyle.Blocks;
                        PSTATUS.Maximum = 10;
                        PSTATUS.Value = 0;
                        return ;
                    }
                    else
                        enable_btn();
                    //发送第一包数据
                    HIDControler.PACKNO = 0;
                    if (da.SEND_HID_CMD(ref device, 164, 0) != 0)
                    {
                        device.Close();
                        return;
                    }


                    // Handshake reply check; on error the device is closed and the bar is reset
                    // before returning.
                    rtMsg = da.READ_HID_DATA(ref device);

                    if (rtMsg != "")
                    {
                        MessageBox.Show(rtMsg);
                        device.Close();
                        TXT_MSG.Text = "";
                        PSTATUS.Style = ProgressBarStyle.Blocks;
                        PSTATUS.Maximum = 10;
                        PSTATUS.Value = 0;
                        return;

                    }
                    //读取flash的大小
                    if (da.SEND_HID_CMD(ref device, 960, HIDControler.PACKNO) != 0)
                    {
                        device.Close();
                        TXT_MSG.Text = "";
                        PSTATUS.Style = ProgressBarStyle.Blocks;
                        PSTATUS.Maximum = 10;
                        PSTATUS.Value = 0;
                        return;
                    }

                    // After the size command (960), the reply data sits in
                    // HIDControler.INPUT_DATA, which is read below.
                    rtMsg = da.READ_HID_DATA(ref device);
                    if (rtMsg != "")
                    {
                        MessageBox.Show(rtMsg);
                        device.Close();
                        TXT_MSG.Text = "";
                        PSTATUS.Style = ProgressBarStyle.Blocks;
                        PSTATUS.Maximum = 10;
                        PSTATUS.Value = 0;
                        return;

                    }
                    // Copies bytes 8 to 63 of the reply into the start of the buffer.
                    Array.Clear(buffer, 0, 65);
                    for (i = 8; i < 64; i++)
                    {
                        buffer[i-8] = HIDControler.INPUT_DATA[i];
                    }
                    // Reads the first four copied bytes (INPUT_DATA[8..11]) as an Int32 in machine
                    // byte order; on little-endian hardware, bytes 00 00 00 08 give 0x08000000,
                    // which is 134217728.
                    flashSize = BitConverter.ToInt32(buffer, 0);

                    device.Close();
                    TXT_MSG.Text = "";
                    PSTATUS.Style = ProgressBarStyle.Blocks;
                    PSTATUS.Maximum = 10;
                    PSTATUS.Value = 0;
                    // A size of zero or less means the size was not read, so no read is started.
                    if (flashSize > 0)
                    {
                        da.ReadFlashData(dialog.FileName, flashSize);
                        timer2.Enabled = true;

                    }
                    else
                        MessageBox.Show("没有成功读取到U盘空间大小.");
                }
        }

        private void btnWriteFlashDisk_Click(object sender, EventArgs e)
        {
            // Has no device check of its own; it relies on btnWriteFlashDisk being enabled only
            // after a device was found. It sends an embedded resource with command 961.
            da.UpdateAPdata( Resources.俄罗斯更改数据类型, 961);
            timer2.Enabled = true;
        }
        private void BTN_UPDATE_WAVE_Click(object sender, EventArgs e)
        {
            // Sends updateDataList[1] with command 672, and timer2 then reports progress.
            da.UpdateAPdata((byte[])updateDataList[1], 672);
            timer2.Enabled = true;
        }

    }
}
