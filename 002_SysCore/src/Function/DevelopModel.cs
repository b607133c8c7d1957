/*
 * Loads System/Config/DevelopModel.xml on every call and returns true only when the first
 * develop_model element's trimmed text is exactly "True". A missing file or element throws instead
 * of returning false.
 */
using System;
using System.Web;
using System.Xml;

namespace SysCore.Function
{
    public class DevelopModel
    {

        public bool CheckIsDevelopModel()
        {
            string file_path = "~/System/Config/DevelopModel.xml";

            XmlDocument doc = new XmlDocument();
            doc.Load(HttpContext.Current.Server.MapPath(file_path));
            XmlNodeList list = doc.GetElementsByTagName("develop_model");
            string ms_code = list[0].InnerText.Trim();
            if (ms_code.Equals("True"))
            {
                return true;
            }
            else return false;
        }
    }
}
