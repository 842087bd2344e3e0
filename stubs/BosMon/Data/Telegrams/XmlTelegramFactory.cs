// Stand-in for the host program's API (reading telegrams from XML): a telegram is the element "t"
// with one child element per field (see TelegramFields); several telegrams are "t" elements under
// any root element. Malformed XML gives false.
using System.Collections.Generic;
using System.Xml;

namespace BosMon.Data.Telegrams
{
    public static class XmlTelegramFactory
    {
        public static bool TryFromXml(string xml, int channel, out ITelegram telegram, bool showUnknowns = false, bool assignLocalTimestamp = true)
        {
            telegram = null;
            XmlElement root = Load(xml);
            return root != null && root.LocalName == Telegram.ELEMENT_NAME && TryFromElement(root, channel, showUnknowns, assignLocalTimestamp, out telegram);
        }

        /// <summary>One telegram, or the "t" elements under the root; any other element under the
        /// root is skipped, or fails the whole text when showUnknowns is set. No telegram gives false.</summary>
        public static bool TryFromXml(string xml, int channel, out IEnumerable<ITelegram> telegrams, bool showUnknowns = false, bool assignLocalTimestamp = true)
        {
            telegrams = null;
            XmlElement root = Load(xml);
            if (root == null)
                return false;
            var list = new List<ITelegram>();
            IEnumerable<XmlElement> elements = root.LocalName == Telegram.ELEMENT_NAME ? new[] { root } : ChildElements(root);
            foreach (XmlElement element in elements)
            {
                if (element.LocalName != Telegram.ELEMENT_NAME)
                {
                    if (showUnknowns)
                        return false;
                    continue;
                }
                if (!TryFromElement(element, channel, showUnknowns, assignLocalTimestamp, out ITelegram telegram))
                    return false;
                list.Add(telegram);
            }
            telegrams = list;
            return list.Count > 0;
        }

        private static bool TryFromElement(XmlElement element, int channel, bool showUnknowns, bool assignLocalTimestamp, out ITelegram telegram)
        {
            var fields = new TelegramFields(null);
            foreach (XmlElement field in ChildElements(element))
                fields.Add(field.LocalName, field.InnerText);
            return fields.TryCreate(channel, showUnknowns, assignLocalTimestamp, out telegram);
        }

        private static IEnumerable<XmlElement> ChildElements(XmlElement element)
        {
            foreach (XmlNode node in element.ChildNodes)
            {
                if (node is XmlElement child)
                    yield return child;
            }
        }

        private static XmlElement Load(string xml)
        {
            var document = new XmlDocument();
            try
            {
                document.LoadXml(xml);
            }
            catch (XmlException)
            {
                return null;
            }
            return document.DocumentElement;
        }
    }
}
