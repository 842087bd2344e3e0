// Stand-in for the host program's API (XML serialization). Every element is written on a line of
// its own; an object's opening element is alone on its first line and its closing element alone
// on its last line, so a stream of objects can be split by lines. Line breaks inside values are
// written as character references for the same reason.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace BosMon.Data.Serialization
{
    public class BosMonXmlSerializationWriter : BosMonSerializationWriter, IBosMonSerializationWriter
    {
        /// <summary>How an element without content is written.</summary>
        public enum EMPTY_ELEMENT_OPTIONS
        {
            /// <summary>&lt;name&gt;&lt;/name&gt;</summary>
            FULL_END_TAG,
            /// <summary>&lt;name /&gt;</summary>
            CLOSE_IN_TAG,
            /// <summary>&lt;name/&gt;</summary>
            EMPTY_ELEMENT_NO_SPACE,
            /// <summary>left out</summary>
            SHOULD_ALWAYS_SKIP
        }

        private readonly EMPTY_ELEMENT_OPTIONS emptyElementOption;
        private StringBuilder output;

        public BosMonXmlSerializationWriter(EMPTY_ELEMENT_OPTIONS emptyElementOption)
        {
            this.emptyElementOption = emptyElementOption;
        }

        public override void Serialize(IBosMonSerializable value, string name, StringBuilder output, IBosMonSerializationAdditionalInfo additionalInfo)
        {
            this.output = output;
            Write(name, value, additionalInfo);
        }

        // The element around an object is written by Write(name, object); Begin and End only
        // bracket the object's fields.
        public void Begin()
        {
        }

        public void End()
        {
        }

        public void Write(string name, string value)
        {
            if (string.IsNullOrEmpty(value))
                WriteEmpty(name);
            else
                output.Append('<').Append(name).Append('>').Append(Escape(value)).Append("</").Append(name).Append(">\n");
        }

        public void Write(string name, int value)
        {
            Write(name, value.ToString(CultureInfo.InvariantCulture));
        }

        public void Write(string name, long value)
        {
            Write(name, value.ToString(CultureInfo.InvariantCulture));
        }

        public void Write(string name, bool value)
        {
            Write(name, value ? "true" : "false");
        }

        public void Write(string name, IBosMonSerializable value, IBosMonSerializationAdditionalInfo additionalInfo)
        {
            if (value == null)
            {
                WriteEmpty(name);
                return;
            }
            bool named = !string.IsNullOrEmpty(name);
            if (named)
                output.Append('<').Append(name).Append(">\n");
            value.GetSerializedData(this, additionalInfo);
            if (named)
                output.Append("</").Append(name).Append(">\n");
        }

        public void Write(string name, IEnumerable<IBosMonSerializable> values, IBosMonSerializationAdditionalInfo additionalInfo)
        {
            output.Append('<').Append(name).Append(">\n");
            foreach (IBosMonSerializable value in values)
                Write(value.GetSerializedObjectName(additionalInfo), value, additionalInfo);
            output.Append("</").Append(name).Append(">\n");
        }

        private void WriteEmpty(string name)
        {
            switch (emptyElementOption)
            {
                case EMPTY_ELEMENT_OPTIONS.FULL_END_TAG:
                    output.Append('<').Append(name).Append("></").Append(name).Append(">\n");
                    break;
                case EMPTY_ELEMENT_OPTIONS.CLOSE_IN_TAG:
                    output.Append('<').Append(name).Append(" />\n");
                    break;
                case EMPTY_ELEMENT_OPTIONS.EMPTY_ELEMENT_NO_SPACE:
                    output.Append('<').Append(name).Append("/>\n");
                    break;
            }
        }

        private static string Escape(string value)
        {
            return value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;")
                .Replace("\r", "&#13;").Replace("\n", "&#10;");
        }
    }

    public class BosMonXmlSerializationWriterFactory : IBosMonSerializationWriterFactory
    {
        private readonly BosMonXmlSerializationWriter.EMPTY_ELEMENT_OPTIONS emptyElementOption;

        public BosMonXmlSerializationWriterFactory(BosMonXmlSerializationWriter.EMPTY_ELEMENT_OPTIONS emptyElementOption)
        {
            this.emptyElementOption = emptyElementOption;
        }

        public string Name => "xml";

        public IBosMonSerializer CreateInstance()
        {
            return new BosMonXmlSerializationWriter(emptyElementOption);
        }
    }
}
