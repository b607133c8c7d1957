/*
 * Derives an 8-character key from either the CPU's ProcessorId (as a SHA1 hash) or the request
 * host, chosen by the first key_model element in App_Data/site.xml, and uses it to DES-decrypt a
 * hex serial string. GetOldCode runs the chain: CreateMachineCode, then ShortMacCode, then
 * ToDecrypt with the result as key and IV. CheckRequestIsIPAddress separately tells whether the
 * request host is numeric or "localhost".
 */
using System;
using System.Web;
using System.Web.Security;
using System.Xml;
using System.Management; //加载WMI整个命名空间
using System.Security.Cryptography;
using System.IO;

namespace SysDoor
{
    public class XCenter
    {
        //检测是否IP地址访问
        public bool CheckRequestIsIPAddress() {
            string server_name = HttpContext.Current.Request.Url.Host.ToString();
            string ip = server_name.Replace(".", "");
            try
            {
                if (ip.Equals("localhost"))
                    return true;
                long.Parse(ip);
                return true;
            }
            catch
            {
                return false;
            }
        }
        //获取旧加密码
        public string GetOldCode(string serial_number)
        {
            string machineCode = this.CreateMachineCode();
            machineCode = this.ShortMacCode(machineCode);
            string m_code = this.ToDecrypt(serial_number,machineCode);
            return m_code;
        }

        //处理机械码（取8位密钥）
        public string ShortMacCode(string mac_code)
        {
            // The key must be exactly 8 ASCII bytes for DES. A 40-character SHA1 hex string keeps
            // its last 8 characters, and a short host such as "abc" is padded to "abc11111".
            if (mac_code.Length > 8)
            {
                mac_code = mac_code.Substring(mac_code.Length - 8, 8);
            }
            else
            {
                while (mac_code.Length < 8)
                {
                    mac_code = mac_code + "1";
                }
            }
            return mac_code;
        }

        //生产机械码,（ip或HashPassword）
        public string CreateMachineCode()
        {
            XmlDocument myDoc = new XmlDocument();
            myDoc.XmlResolver = null;
            string val = HttpContext.Current.Server.MapPath("~/App_Data/site.xml");
            myDoc.Load(val);
            string machineCode = "";
            XmlNodeList appSettings = myDoc.GetElementsByTagName("key_model");
            string key_model = appSettings[0].InnerText;
            // Only the exact text "1" selects the CPU-based code; any other value falls back to
            // the host name, so the key then changes with the address used to reach the site.
            if (key_model.Equals("1"))
            {
                machineCode = GetBIOSNumber();
                string HashPassword = FormsAuthentication.HashPasswordForStoringInConfigFile(machineCode, "SHA1");
                return HashPassword;
            }
            else {
                machineCode = System.Web.HttpContext.Current.Request.Url.Host.ToString();
                return machineCode;
            }
        }

        private string ToDecrypt(string pToDecrypt, string sKey)
        {
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();

            // Each pair of hex digits becomes one byte, e.g. "0aFF" gives 0x0A and 0xFF; an odd
            // trailing digit is ignored.
            byte[] inputByteArray = new byte[pToDecrypt.Length / 2];
            for (int x = 0; x < pToDecrypt.Length / 2; x++)
            {
                System.Int32 i = (Convert.ToInt32(pToDecrypt.Substring(x * 2, 2), 16));
                inputByteArray[x] = (byte)i;
            }

            des.Key = System.Text.Encoding.ASCII.GetBytes(sKey);
            des.IV = System.Text.Encoding.ASCII.GetBytes(sKey);
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            // Flushing the final block completes decryption and removes padding before the bytes
            // are decoded with the default encoding.
            cs.FlushFinalBlock();
            return System.Text.Encoding.Default.GetString(ms.ToArray());
        }

        /// <summary>
        /// 获取CPU序列号（ProcessorId）
        /// </summary>
        /// <returns></returns>
        private static string GetBIOSNumber()
        {
            ManagementObjectSearcher moSearcher = new ManagementObjectSearcher("Select ProcessorId From Win32_Processor");
            string strBuilder = string.Empty;
            foreach (ManagementObject mo in moSearcher.Get())
            {
                // IDs from several processors are concatenated in enumeration order.
                strBuilder += mo["ProcessorId"].ToString();
            }
            return strBuilder;
        }

}
}
