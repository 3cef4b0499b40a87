using Microsoft.Win32;

namespace GPS
{
    //文件最后修改时间 2014/03/14
    public class RegeditControler
    {
        //获取注册表节点设置的值
        public static object get_reg_value(string node_name, string item_name, string default_value)
        {
            // The root is HKLM, so reading also needs write access: the key is opened writable and
            // created if missing, which can fail without administrator rights.
            RegistryKey MyReg = Registry.LocalMachine;
            //根据文件名称获取特定节点

            try
            {
                //打开要读取的节点
                MyReg = MyReg.OpenSubKey(@"SOFTWARE\\" + node_name, true);


                // A missing node is created on first read, so after this call the node always
                // exists unless creation itself failed.
                if (MyReg == null)
                {
                    MyReg = Registry.LocalMachine;
                    Registry.LocalMachine.CreateSubKey(@"SOFTWARE\\" + node_name);
                    MyReg = MyReg.OpenSubKey(@"SOFTWARE\\" + node_name, true);
                }
                

                return MyReg.GetValue(item_name, default_value);
            }
            catch
            {
                // Any failure, such as denied access, yields null instead of the default value, so
                // callers must handle null as well as the default.
                return null;
            }
        }
        //写入值
        public static bool set_reg_value(string node_name, string item_name, object value)
        {
            RegistryKey MyReg =Registry.LocalMachine;
             try
             {
                 //根据节点名称打开一个节点
                 MyReg = MyReg.OpenSubKey(@"SOFTWARE\\" + node_name, true);

                 if (MyReg == null)
                 {
                     MyReg = Registry.LocalMachine;
                     
                     Registry.LocalMachine.CreateSubKey(@"SOFTWARE\\" + node_name);
                     MyReg = MyReg.OpenSubKey(@"SOFTWARE\\" + node_name, true);
                }
                

                 //写入节点特定项目的值
                 MyReg.SetValue(item_name, value);
                 return true;
             }
             catch
             {
                 // Any exception becomes false; the caller gets no reason.
                 return false;
             }
        }
    }
}
