/*
 * Drives FrmMain3 against the folder-backed unit: opens the window, clicks buttons or calls
 * private handlers through reflection, waits with message pumping for TXT_MSG to show the finished
 * text, then compares the unit's <command>.bin files or the saved file with the expected bytes.
 * Other tests cover the start-up connection check, status changes on device-change messages,
 * refusal of short files, deletion and the exit prompt.
 */
using System;
using System.IO;
using System.Windows.Forms;
using GPS;
using GPS.Properties;
using HIDLibrary;
using NUnit.Framework;

namespace Tests
{
    [TestFixture]
    public class FrmMain3Tests : UnitFixture
    {
        FrmMain3 window;

        /// <summary>
        /// Opens the window as the start does. timer1's check is stopped: its own test runs it.
        /// </summary>
        FrmMain3 OpenWindow()
        {
            window = new FrmMain3();
            window.Show();
            Get<Timer>(window, "timer1").Enabled = false;
            return window;
        }

        [TearDown]
        public void CloseWindow()
        {
            // NUnit runs this before the base class's DetachUnit, so the window is gone before the
            // watcher stops and the unit folder is deleted.
            if (window != null) window.Dispose();
        }

        string Message { get { return Get<Label>(window, "TXT_MSG").Text; } }

        string Status { get { return Get<ToolStripStatusLabel>(window, "TXT_STATUS").Text; } }

        void Click(string button) { Get<Button>(window, button).PerformClick(); }

        /// <summary>
        /// Success is read only from TXT_MSG reaching this text within WaitFor's default 10
        /// seconds.
        /// </summary>
        bool Finished() { return WaitFor(() => Message == "Обновление завершено!"); }

        [Test]
        public void Start_ChecksTheConnectionTwoSecondsAfterLoading()
        {
            // No unit for this test, and timer1 is left running, so its check must fail and show
            // the open-failure message.
            Environment.SetEnvironmentVariable("HID_DEVICE_DIR", null);
            window = new FrmMain3();
            DateTime shown = DateTime.Now;
            window.Show();
            Assert.AreEqual("Gps Patch Tool ", window.Text);
            // Up to 6 seconds, enough for the two-second delay plus the dialog watcher's 50 ms
            // polling.
            Assert.IsTrue(WaitFor(() => dialogs.Shown("Не удалось открыть устройство"), 6000));
            // At least 1900 ms between Show and the message, which allows a little timer slack
            // under the two seconds in the name.
            Assert.GreaterOrEqual((DateTime.Now - shown).TotalMilliseconds, 1900);
            Assert.AreEqual("设备已断开", Status);
        }

        [Test]
        public void ConnectionCheck_WithUnit_SaysConnected()
        {
            OpenWindow();
            // With the unit folder present the connect button must succeed without any message
            // box, so the dialog count stays 0.
            Click("btn_conn");
            Assert.AreEqual("Соединение успешно", Message);
            Assert.AreEqual(0, dialogs.Count);
        }

        [Test]
        public void DeviceChange_StatusAndButtonsFollowTheUnitsMode()
        {
            OpenWindow();
            // 0x219 is WM_DEVICECHANGE; the same message, with empty parameters, is sent after
            // each change of the unit's state.
            Message change = System.Windows.Forms.Message.Create(window.Handle, 0x219, IntPtr.Zero, IntPtr.Zero);

            // WndProc is protected, so it is reached through reflection; the asserts below require
            // the window to refresh its status and buttons on this message.
            Call(window, "WndProc", change);
            Assert.AreSame(Get<StatusStrip>(window, "statusStrip1"), Get<ToolStripStatusLabel>(window, "TXT_STATUS").Owner);
            Assert.AreEqual("设备已连接", Status);
            Assert.IsTrue(Get<Button>(window, "btnWriteFlashDisk").Enabled);

            // Switching through the window's own DataAccess moves the unit to update mode, where
            // only the update IDs answer.
            Assert.IsTrue(Get<GPS.DataAccess>(window, "da").SWITCH_MCU_UPDATE());
            Call(window, "WndProc", change);
            Assert.AreEqual("程序更新模式", Status);
            Assert.IsFalse(Get<Button>(window, "btnWriteFlashDisk").Enabled);
            Assert.IsTrue(Get<Button>(window, "BTN_UPDATE_PORGRAM").Enabled);

            // Clearing the variable detaches the unit for every later enumeration.
            Environment.SetEnvironmentVariable("HID_DEVICE_DIR", null);
            Call(window, "WndProc", change);
            Assert.AreEqual("设备已断开", Status);
            Assert.IsFalse(Get<Button>(window, "btn_conn").Enabled);
        }

        [Test]
        public void UDiskButton_WritesTheBundledDataAsCommand961()
        {
            OpenWindow();
            Click("btnWriteFlashDisk");
            Assert.IsTrue(Finished());
            // The bytes stored for command 961 must equal the bundled resource exactly, with
            // nothing added or dropped.
            CollectionAssert.AreEqual(Resources.俄罗斯更改数据类型, File.ReadAllBytes(InUnit("961.bin")));
        }

        [Test]
        public void VoiceUpdate_WritesUpdateDataList1AsCommand672()
        {
            OpenWindow();
            Call(window, "BTN_UPDATE_WAVE_Click", null, EventArgs.Empty);
            Assert.IsTrue(Finished());
            CollectionAssert.AreEqual(Resources._16K_维语805, File.ReadAllBytes(InUnit("672.bin")));
        }

        [Test]
        public void ProgramUpdate_SwitchesWritesFirmwareAndReturnsToNormalMode()
        {
            OpenWindow();
            Call(window, "BTN_UPDATE_PORGRAM_Click", null, EventArgs.Empty);
            Assert.IsTrue(Finished());
            CollectionAssert.AreEqual(Resources.AP_V1_001_126_单GPS_完整语音版_U盘只读, File.ReadAllBytes(InUnit("160.bin")));
            // The normal IDs must answer again, so the program update has to take the unit back
            // out of update mode.
            Assert.AreEqual(1, HidDevices.Enumerate(1047, 41751).Length);
        }

        [Test]
        public void ReadUDisk_SavesTheUDiskAsIso()
        {
            // 1000 bytes: the first reply's 56, 16 full packets, and a short 48-byte last one.
            byte[] udisk = RandomBytes(1000);
            File.WriteAllBytes(InUnit("961.bin"), udisk);
            OpenWindow();
            // The watcher types this name into the save dialog and accepts it.
            dialogs.FileName = UserFile("flash.iso");
            Click("btnReadFlashDisk");
            Assert.IsTrue(Finished());
            CollectionAssert.AreEqual(udisk, File.ReadAllBytes(dialogs.FileName));
        }

        [Test]
        public void ReadUDisk_StopsOnCancelNoSizeOrNoUnit()
        {
            OpenWindow();
            // FileName is still null, so the dialog is cancelled and nothing follows, not even a
            // message box.
            Click("btnReadFlashDisk");
            Assert.AreEqual(0, dialogs.Count);

            dialogs.FileName = UserFile("flash.iso");
            // The dialog is now accepted, but the unit holds no 961.bin, so the read ends at the
            // size message.
            Click("btnReadFlashDisk");
            Assert.IsTrue(dialogs.Shown("没有成功读取到U盘空间大小."));

            Environment.SetEnvironmentVariable("HID_DEVICE_DIR", null);
            // Without a unit the same button stops at opening the device, and the chosen file is
            // never created.
            Click("btnReadFlashDisk");
            Assert.IsTrue(dialogs.Shown("Не удалось открыть устройство"));
            Assert.IsFalse(File.Exists(dialogs.FileName));
        }

        [Test]
        public void WriteAutoUpdateData_StoresTheMdbAsCommand933()
        {
            // 1001 bytes leave a 1-byte last packet.
            byte[] mdb = RandomBytes(1001);
            OpenWindow();
            dialogs.FileName = UserFile("auto.mdb", mdb);
            Click("btn_write_autoUpdate_data");
            Assert.IsTrue(Finished());
            CollectionAssert.AreEqual(mdb, File.ReadAllBytes(InUnit("933.bin")));
        }

        [Test]
        public void WriteAutoUpdateData_RefusesAFileUnder100Bytes()
        {
            OpenWindow();
            dialogs.FileName = UserFile("short.mdb", RandomBytes(99));
            Click("btn_write_autoUpdate_data");
            // Waits for TXT_MSG to show the failure text before checking which dialog appeared.
            Assert.IsTrue(WaitFor(() => Message == "意外退出"));
            Assert.IsTrue(dialogs.Shown("文件格式不正确！"));
            Assert.IsFalse(File.Exists(InUnit("933.bin")));
        }

        [Test]
        public void DeleteAutoUpdateData_RemovesCommand933sData()
        {
            // Seeds command 933's data so the delete has something to remove.
            File.WriteAllBytes(InUnit("933.bin"), RandomBytes(200));
            OpenWindow();
            Click("btn_delete_autoUpdate_data");
            Assert.IsTrue(dialogs.Shown("删除自动更新数据成功！"));
            Assert.IsFalse(File.Exists(InUnit("933.bin")));
        }

        [Test]
        public void Exit_NoKeepsTheWindowYesClosesIt()
        {
            OpenWindow();
            // No makes the watcher close the confirmation with No; the window must stay open and
            // exit_flag stay 0.
            dialogs.Answer = DialogResult.No;
            Click("btn_exit");
            Assert.IsTrue(dialogs.Shown("выйти из？"));
            Assert.IsTrue(window.Visible);
            Assert.AreEqual(0, Get<GPS.DataAccess>(window, "da").exit_flag);

            dialogs.Answer = DialogResult.Yes;
            // Yes must close the window and set exit_flag to 1, the same flag that cancels a
            // transfer in UpdateMcudata_CancelledReportsFailure.
            Click("btn_exit");
            Assert.IsFalse(window.Visible);
            Assert.AreEqual(1, Get<GPS.DataAccess>(window, "da").exit_flag);
        }
    }
}
