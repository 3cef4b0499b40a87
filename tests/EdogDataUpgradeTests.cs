/*
 * Runs the EdogDataUpgrade entry point in-process with various arguments and checks its exit code
 * and the files it leaves: written data as <command>.bin in the unit folder, firmware as 160.bin,
 * and read data in the user file.
 */
using System.IO;
using HIDLibrary;
using NUnit.Framework;

namespace Tests
{
    /// <summary>
    /// Each test gets at most 60 seconds, since a transfer that never ends would keep Main polling.
    /// </summary>
    [TestFixture, Timeout(60000)]
    public class EdogDataUpgradeTests : UnitFixture
    {
        static int Start(params string[] args)
        {
            // Main is found as the assembly's entry point; its args go in as one string[] argument
            // and its int result comes back boxed.
            return (int)typeof(EdogDataUpgrade.DataAccess).Assembly.EntryPoint.Invoke(null, new object[] { args });
        }

        [Test]
        public void WriteWithCommand_StoresTheFileAsCommandBin()
        {
            // 1001 bytes leave a 1-byte last packet.
            byte[] data = RandomBytes(1001);
            Assert.AreEqual(0, Start(UserFile("data.bin", data), "961"));
            CollectionAssert.AreEqual(data, File.ReadAllBytes(InUnit("961.bin")));
        }

        [Test]
        public void Mcu_WritesTheFirmwareAndLeavesTheUnitInNormalMode()
        {
            // 20 bytes fill only part of the 48-byte header.
            foreach (int size in new int[] { 777, 20 })
            {
                byte[] firmware = RandomBytes(size);
                Assert.AreEqual(0, Start("mcu", UserFile("firmware.bin", firmware)));
                CollectionAssert.AreEqual(firmware, File.ReadAllBytes(InUnit("160.bin")));
                // 1047/41751 are the normal-mode IDs, so this requires the unit to be out of
                // update mode after the write.
                Assert.AreEqual(1, HidDevices.Enumerate(1047, 41751).Length);
            }
        }

        [Test]
        public void McuUpdate_FailsWithoutTheUnitInUpdateModeOrWithoutTheFile()
        {
            EdogDataUpgrade.DataAccess da = new EdogDataUpgrade.DataAccess();
            // The unit is still in normal mode here, so the firmware update must end with flag -1.
            da.UpdateAPdata(UserFile("firmware.bin", RandomBytes(300)));
            Assert.IsTrue(WaitFor(() => da.flag == -1));

            da.SWITCH_MCU_UPDATE();
            // Now in update mode, a missing file alone must make it fail, and no firmware may
            // reach the unit.
            da.UpdateAPdata(UserFile("missing.bin"));
            Assert.IsTrue(WaitFor(() => da.flag == -1));
            Assert.IsFalse(File.Exists(InUnit("160.bin")));
        }

        [Test]
        public void Read_Writes8192BytesOfUserData()
        {
            byte[] user = RandomBytes(8192);
            File.WriteAllBytes(InUnit("945.bin"), user);
            Assert.AreEqual(0, Start("read", UserFile("user.bin")));
            CollectionAssert.AreEqual(user, File.ReadAllBytes(UserFile("user.bin")));
        }

        [Test]
        public void WriteWithCommand_RefusesAFileUnder100Bytes()
        {
            Assert.AreEqual(1, Start(UserFile("short.bin", RandomBytes(99)), "961"));
            Assert.IsTrue(dialogs.Shown("文件格式不正确！"));
            Assert.IsFalse(File.Exists(InUnit("961.bin")));
        }

        [Test]
        public void Start_ShowsUsageForAMissingFileOrNoArguments()
        {
            // Each of these matches no branch of Main because the file is missing, so each falls
            // through to usage.
            Assert.AreEqual(2, Start(UserFile("missing.bin"), "961"));
            Assert.AreEqual(2, Start("mcu", UserFile("missing.bin")));
            Assert.AreEqual(2, Start());
        }
    }
}
