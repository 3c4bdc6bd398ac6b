/*
 * Saves a List<T> to an XML file at a settable path and reads it back with XmlSerializer. Errors
 * are not thrown: saving reports false and loading returns null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace ZalsaRen.Red.WPF.Module.Infrastructure.Helper
{
    public class XmlSerialization<T>
    {
        private string xmlpath;
        public string xmlPath
        {
            get
            {
                return xmlpath;
            }
            set
            {
                xmlpath = value;
            }
        }
        public XmlSerialization(string path)
        {
            xmlPath = path;
        }

        public bool XmlSerilize(List<T> lst)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                FileInfo fi = new FileInfo(xmlpath);
                DirectoryInfo di = fi.Directory;
                // Creates the target folder when it is missing, so the save can write the file.
                if (!di.Exists)
                {
                    di.Create();
                }
                using (StringWriter str = new StringWriter())
                {
                    XmlSerializer serializer = new XmlSerializer(lst.GetType());
                    serializer.Serialize(str, lst);
                    // The serialized text is parsed into an XmlDocument and written by its Save,
                    // which overwrites any existing file.
                    doc.LoadXml(str.ToString());
                    doc.Save(xmlpath);
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        public List<T> XmlDeserialize()
        {
            List<T> entityList = new List<T>();
            // A missing file returns null, the same value as a failed read, rather than an empty
            // list.
            if (!File.Exists(xmlpath))
            {
                return null;
            }
            try
            {
                using (XmlReader reader = XmlReader.Create(xmlpath))
                {
                    // The empty list only supplies the List<T> type to the serializer; the
                    // deserialized list replaces it.
                    XmlSerializer serializer = new XmlSerializer(entityList.GetType());
                    entityList = (List<T>)serializer.Deserialize(reader);
                }
            }
            catch (Exception)
            {
                return null;
            }
            return entityList;
        }

    }
}
