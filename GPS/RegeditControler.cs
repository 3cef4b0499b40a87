/*
 * Reads and writes values under the current user's Software\<project> registry key, reports the
 * executable's folder and its parent folder's name, and picks the first IPv4-looking address of
 * the local host. Registry failures are rethrown as a new Exception whose message carries the
 * field name and the original error text, while the address lookup returns its failure as a string
 * instead of throwing.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows.Forms;

namespace GPS
{
    public class RegeditControler
    {
        const string DES_NAME = "norletec";

        /// <summary>
        /// 设置注册表
        /// </summary>
        /// <param name="project">工程</param>
        /// <param name="FieldName">字段名</param>
        /// <param name="KeyValue">字段值</param>
        public static void set_reg_value(string project, string FieldName, Object KeyValue)
        {
            try
            {
                RegistryKey registry_Key;
                // The key is opened writable and created on first use, so a write never needs the
                // key to exist beforehand.
                registry_Key = Registry.CurrentUser.OpenSubKey("Software\\" + project, true);
                if (registry_Key == null)
                {
                    registry_Key = Registry.CurrentUser.CreateSubKey("Software\\" + project);
                }
                registry_Key.SetValue(FieldName, KeyValue);
                registry_Key.Close();
            }
            catch (Exception e)
            {
                // The message joins the field name and value text with the caught exception's full
                // text; the caught exception is not attached as InnerException.
                throw new Exception("set_reg_value" + FieldName + " " + KeyValue.ToString() + System.Environment.NewLine + e.ToString());
            }
        }

        /// <summary>
        /// 读取注册表
        /// </summary>
        /// <param name="project">工程</param>
        /// <param name="FieldName">字段</param>
        public static Object get_reg_value(string project, string FieldName, string defaultValue = "")
        {
            try
            {
                RegistryKey registry_key = Registry.CurrentUser.OpenSubKey("Software\\" + project, true);
                if (registry_key == null)
                {
                    // A missing project key yields defaultValue, the same as a missing field, so
                    // callers cannot tell the two cases apart.
                    return defaultValue;
                }
                else
                {
                    // The default value also applies when the key exists without this field.
                    Object value = registry_key.GetValue(FieldName, defaultValue);
                    registry_key.Close();
                    return value;
                }
            }
            catch (Exception e)
            {
                throw new Exception("get_reg_value" + FieldName + " " + System.Environment.NewLine + e.ToString());
            }
        }

        /// <summary>
        /// 当前应用程序的根路径
        /// </summary>
        public static string ROOT_PATH
        {
            get { return Path.GetDirectoryName(Application.ExecutablePath); }
        }

        /// <summary>
        /// 当前应用程序的根目录父目录名
        /// </summary>
        public static string ROOT_PARENT_PATH
        {
            // Only the folder name is returned: for an executable in C:\A\B the result is "A", not
            // a full path.
            get { return Directory.GetParent(Path.GetDirectoryName(Application.ExecutablePath)).Name; }
        }

        /// <summary>
        /// 返回软件名称
        /// </summary>
        public static string SOFTWARE_NAME
        {
            get { return "机动车全自动检测管理系统"; }
        }

        /// <summary>
        /// 得到本机IP地址
        /// </summary>
        public static string myIPAdress()
        {
            // Stays empty when no address passes the checks, so an empty result means no usable
            // IPv4 address was found.
            string hostIP = "";
            try
            {
                System.Net.IPHostEntry myself;
                myself = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName());
                for (int i = 0; i < myself.AddressList.Length; i++)
                {
                    System.Net.IPAddress tmpIPAddress = myself.AddressList[i];
                    hostIP = tmpIPAddress.ToString();

                    //判断是否为正确的IP地址
                    int[] dot = new int[3]; string[] ip = new string[4] { "0", "0", "0", "0" };
                    if ((hostIP.Length < 7) || (hostIP.Length > 15))
                    {
                        hostIP = "";
                        continue;
                    }
                    dot[0] = hostIP.IndexOf('.'); dot[1] = hostIP.IndexOf('.', dot[0] + 1); dot[2] = hostIP.IndexOf('.', dot[1] + 1);
                    if ((dot[2] > dot[1]) && (dot[1] > dot[0]))
                    {
                        ip[0] = hostIP.Substring(0, dot[0]); ip[1] = hostIP.Substring(dot[0] + 1, dot[1] - dot[0] - 1);
                        ip[2] = hostIP.Substring(dot[1] + 1, dot[2] - dot[1] - 1); ip[3] = hostIP.Substring(dot[2] + 1, hostIP.Length - dot[2] - 1);
                        // A non-numeric segment makes Convert.ToInt32 throw, which lands in the
                        // catch below.
                        if ((Convert.ToInt32(ip[0]) > 255) || (Convert.ToInt32(ip[0]) > 255) || (Convert.ToInt32(ip[2]) > 255) || (Convert.ToInt32(ip[3]) > 255))
                        {
                            hostIP = "";
                            continue;
                        }
                        return hostIP;
                    }
                    hostIP = "";

                }
                return hostIP;
            }
            catch (Exception e)
            {
                // Errors come back as text prefixed with the method name, so a caller must check
                // the result before treating it as an address.
                return "myIPAdress:" + e.Message;
            }

        }
    }
}
