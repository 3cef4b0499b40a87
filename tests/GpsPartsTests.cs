/*
 * Tests GPS parts outside the window: the GPS_INFO bar's sizing and range checks, gps_data's path
 * kept in the registry, DataAccess's firmware write, its cancellation, failure on a missing file,
 * the user-data read, and the error text READ_HID_DATA gives for a refused command.
 */
using System.IO;
using System.Threading;
using GPS;
using HIDLibrary;
using NUnit.Framework;

namespace Tests
{
    [TestFixture]
    public class GpsPartsTests : UnitFixture
    {
        [Test]
        public void GpsInfo_SizesTheBarFromValueAndMaxNumAndDropsValuesOutsideTheRange()
        {
            using (GPS_INFO bar = new GPS_INFO())
            {
                bar.MaxNum = 100;
                bar.Value = 50;
                System.Windows.Forms.Label value = Get<System.Windows.Forms.Label>(bar, "lab_value");
                // The bar height less 31 pixels is the full scale; for example, a 150-pixel bar at
                // 50 of 100 gives 119 * 50 / 100 = 59 pixels.
                Assert.AreEqual((bar.Height - 31) * 50 / 100, value.Height);
                // The label ends 25 pixels above the bottom; with the same numbers its top is 150
                // - 59 - 25 = 66.
                Assert.AreEqual(bar.Height - value.Height - 25, value.Top);
                Assert.AreEqual("50", bar.TitleText);

                bar.Value = 101;
                bar.MinNum = 10;
                bar.Value = 9;
                // 101 is above MaxNum and 9 is below the new MinNum of 10, so both are dropped and
                // 50 remains.
                Assert.AreEqual(50, bar.Value);
            }
        }

        [Test]
        public void GpsData_KeepsAPathInTheRegistry()
        {
            string path = UserFile("data.bin");
            gps_data.DATA_FILEPATH = path;
            Assert.AreEqual(path, gps_data.DATA_FILEPATH);
            // A key named after this test's unit folder is not the one gps_data uses, so
            // DATA_FILEPATH must read as the default there, even after another value is set in
            // that key.
            string project = "GpsProductTools-" + Path.GetFileName(unit);
            Assert.AreEqual("none", RegeditControler.get_reg_value(project, "DATA_FILEPATH", "none"));
            RegeditControler.set_reg_value(project, "GPS_PATH", path);
            Assert.AreEqual("none", RegeditControler.get_reg_value(project, "DATA_FILEPATH", "none"));
        }

        [Test]
        public void UpdateMcudata_WritesTheFirmwareFileAsCommand160()
        {
            // 300 bytes: a 48-byte header, 4 full packets and a short 28-byte last one.
            byte[] firmware = RandomBytes(300);
            DataAccess da = new DataAccess();
            Assert.IsTrue(da.SWITCH_MCU_UPDATE());
            da.UpdateMcudata(UserFile("firmware.bin", firmware));
            Assert.IsTrue(WaitFor(() => da.flag == 100));
            CollectionAssert.AreEqual(firmware, File.ReadAllBytes(InUnit("160.bin")));
        }

        [Test]
        public void UpdateMcudata_CancelledReportsFailure()
        {
            DataAccess da = new DataAccess();
            AutoResetEvent done = new AutoResetEvent(false);
            Assert.IsTrue(da.SWITCH_MCU_UPDATE());
            // This overload takes the bytes and an event that is signalled when the write ends;
            // setting exit_flag right after the start must cancel it and leave flag at -1.
            da.UpdateMcudata(RandomBytes(300), done);
            da.exit_flag = 1;
            Assert.IsTrue(done.WaitOne(10000));
            Assert.AreEqual(-1, da.flag);
        }

        [Test]
        public void UpdateAPdata_FailsForAFileItCannotRead()
        {
            DataAccess da = new DataAccess();
            da.UpdateAPdata(UserFile("missing.mdb"), 933);
            Assert.IsTrue(WaitFor(() => da.flag == -1));
        }

        [Test]
        public void ReadUserData_Writes8192BytesOfCommand945()
        {
            byte[] user = RandomBytes(8192);
            File.WriteAllBytes(InUnit("945.bin"), user);
            DataAccess da = new DataAccess();
            da.ReadUserData(UserFile("user.bin"));
            Assert.IsTrue(WaitFor(() => da.flag == 100));
            CollectionAssert.AreEqual(user, File.ReadAllBytes(UserFile("user.bin")));
        }

        [Test]
        public void ReadHidData_ReturnsTheUnitsStatusCodeAsError()
        {
            DataAccess da = new DataAccess();
            HidDevice device = HidDevices.Enumerate(1047, 41751)[0];
            device.Open();
            // A command-0 packet with no write or read open is refused by the unit.
            Assert.AreEqual(0, da.SEND_HID_CMD(ref device, 0, 0));
            // The unit's nonzero status comes back inside the error text, so the text starts with
            // the prefix and does not carry code 0.
            string reply = da.READ_HID_DATA(ref device);
            StringAssert.StartsWith("error: 代号 ", reply);
            Assert.AreNotEqual("error: 代号 0", reply);
        }
    }
}
