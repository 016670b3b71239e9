using System.Xml;

namespace NoahCfgDatabaseInterface
{
    /// <summary>
    /// Builds and edits the small XML documents kept as configuration data: a root element whose children
    /// each carry one value as an attribute, e.g. &lt;Scope&gt;&lt;Property UseWebService="True" /&gt;&lt;/Scope&gt;.
    /// </summary>
    public static class XmlHelper
    {
        /// <summary>
        /// Creates a document with an XML declaration and an empty root element of that name.
        /// </summary>
        public static XmlDocument CreateXmlDocument(string rootName)
        {
            var doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            doc.AppendChild(doc.CreateElement(rootName));
            return doc;
        }

        /// <summary>
        /// Adds one child element named nodeName to parent for each value, the value in the attribute attributeName.
        /// </summary>
        public static void CreateChildNodes(XmlNode parent, string nodeName, string attributeName, string[] values)
        {
            foreach (string value in values)
            {
                XmlElement child = parent.OwnerDocument.CreateElement(nodeName);
                child.SetAttribute(attributeName, value);
                parent.AppendChild(child);
            }
        }

        /// <summary>
        /// Sets the attribute attributeName to value on each element named nodeName that has it.
        /// </summary>
        public static void Update(XmlDocument doc, string nodeName, string attributeName, string value)
        {
            foreach (XmlElement element in doc.GetElementsByTagName(nodeName))
            {
                if (element.HasAttribute(attributeName))
                    element.SetAttribute(attributeName, value);
            }
        }
    }
}
