// Stand-in for the host program's API (XML reader): a document's elements as name, text and
// sub-elements. Malformed XML throws XmlException.
using System.Collections.Generic;
using System.Xml;

namespace BosMon.Xml
{
    public class FastXMLDocument
    {
        public FastXMLDocument(string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            RootNode = new FastXMLNode(document.DocumentElement);
        }

        public FastXMLNode RootNode { get; }
    }

    public class FastXMLNode
    {
        public FastXMLNode(XmlElement element)
        {
            Name = element.Name;
            Value = element.InnerText;
            var subNodes = new List<FastXMLNode>();
            foreach (XmlNode child in element.ChildNodes)
            {
                if (child is XmlElement childElement)
                    subNodes.Add(new FastXMLNode(childElement));
            }
            SubNodes = subNodes;
        }

        public string Name { get; }

        public string Value { get; }

        public IList<FastXMLNode> SubNodes { get; }
    }
}
