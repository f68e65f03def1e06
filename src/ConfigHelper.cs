/*
 * Reads trimmed values from the application's AppSettings and writes key/value pairs into the add
 * entries of ~/Configs/system.config, updating an existing entry or appending a new one and saving
 * the XML file in place.
 */
using System;
using System.Configuration;
using System.Xml;
using System.Web;

public class ConfigHelper
{
    /// <summary>
    /// 得到AppSettings中的配置字符串信息
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public static string GetValue(string key)
    {
        // Trim is called on the looked-up value, so a key absent from AppSettings throws
        // NullReferenceException instead of returning null.
        return ConfigurationManager.AppSettings[key].Trim();
    }

    /// <summary>
    /// 写入 system.config 配置信息
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    public static void SetValue(string key, string value)
    {
        XmlDocument xDoc = new XmlDocument();
        // With no resolver, external references such as a DTD named in the file are not fetched
        // while loading.
        xDoc.XmlResolver = null;
        //获得配置文件的全路径
        xDoc.Load(HttpContext.Current.Server.MapPath("~/Configs/system.config"));

        //找出名称为“appSettings”的节点
        XmlNode xNode;
        XmlElement xElem1;
        XmlElement xElem2;
        // If the file has no appSettings element, xNode is null and the SelectNodes call below
        // throws.
        xNode = xDoc.SelectSingleNode("//appSettings");

        xElem1 = null;
        // The //add query searches the whole document, not only appSettings; the first add element
        // whose key matches is the one updated.
        foreach (XmlNode addNode in xNode.SelectNodes("//add"))
        {
            XmlElement addElem = addNode as XmlElement;
            if (addElem != null && addElem.GetAttribute("key") == key)
            {
                xElem1 = addElem;
                break;
            }
        }
        if (xElem1 != null) xElem1.SetAttribute("value", value);
        else
        {
            xElem2 = xDoc.CreateElement("add");
            xElem2.SetAttribute("key", key);
            xElem2.SetAttribute("value", value);
            xNode.AppendChild(xElem2);
        }
        // MapPath needs a current HTTP request, and the process needs write access to the file.
        xDoc.Save(HttpContext.Current.Server.MapPath("~/Configs/system.config"));
    }
}
