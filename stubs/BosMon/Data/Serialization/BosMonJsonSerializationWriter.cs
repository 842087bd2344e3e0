// Stand-in for the host program's API (JSON serialization). An object is written as a JSON object
// of its fields; a named top-level object as {"name":{...}}; a collection as an array of objects.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace BosMon.Data.Serialization
{
    public class BosMonJsonSerializationWriter : BosMonSerializationWriter, IBosMonSerializationWriter
    {
        private readonly bool withIndentation;
        private readonly int indentSize;
        private StringBuilder output;
        // One entry per open object or array: true while nothing has been written into it.
        private readonly Stack<bool> isEmpty = new Stack<bool>();

        public BosMonJsonSerializationWriter(bool withIndentation, int indentSize)
        {
            this.withIndentation = withIndentation;
            this.indentSize = indentSize;
        }

        public override void Serialize(IBosMonSerializable value, string name, StringBuilder output, IBosMonSerializationAdditionalInfo additionalInfo)
        {
            this.output = output;
            isEmpty.Clear();
            if (string.IsNullOrEmpty(name))
            {
                value.GetSerializedData(this, additionalInfo);
                return;
            }
            Begin();
            Write(name, value, additionalInfo);
            End();
        }

        public void Begin()
        {
            Open('{');
        }

        public void End()
        {
            Close('}');
        }

        public void Write(string name, string value)
        {
            Key(name);
            output.Append(value == null ? "null" : Quote(value));
        }

        public void Write(string name, int value)
        {
            Key(name);
            output.Append(value.ToString(CultureInfo.InvariantCulture));
        }

        public void Write(string name, long value)
        {
            Key(name);
            output.Append(value.ToString(CultureInfo.InvariantCulture));
        }

        public void Write(string name, bool value)
        {
            Key(name);
            output.Append(value ? "true" : "false");
        }

        public void Write(string name, IBosMonSerializable value, IBosMonSerializationAdditionalInfo additionalInfo)
        {
            Key(name);
            if (value == null)
                output.Append("null");
            else
                value.GetSerializedData(this, additionalInfo);
        }

        public void Write(string name, IEnumerable<IBosMonSerializable> values, IBosMonSerializationAdditionalInfo additionalInfo)
        {
            Key(name);
            Open('[');
            foreach (IBosMonSerializable value in values)
            {
                Separate();
                value.GetSerializedData(this, additionalInfo);
            }
            Close(']');
        }

        private void Open(char bracket)
        {
            output.Append(bracket);
            isEmpty.Push(true);
        }

        private void Close(char bracket)
        {
            if (!isEmpty.Pop())
                NewLine();
            output.Append(bracket);
        }

        private void Key(string name)
        {
            Separate();
            output.Append(Quote(name)).Append(withIndentation ? ": " : ":");
        }

        // Puts the comma before every entry but the first of the open object or array.
        private void Separate()
        {
            if (!isEmpty.Pop())
                output.Append(',');
            isEmpty.Push(false);
            NewLine();
        }

        private void NewLine()
        {
            if (withIndentation)
                output.Append('\n').Append(' ', isEmpty.Count * indentSize);
        }

        private static string Quote(string value)
        {
            var text = new StringBuilder(value.Length + 2).Append('"');
            foreach (char c in value)
            {
                switch (c)
                {
                    case '"': text.Append("\\\""); break;
                    case '\\': text.Append("\\\\"); break;
                    case '\n': text.Append("\\n"); break;
                    case '\r': text.Append("\\r"); break;
                    case '\t': text.Append("\\t"); break;
                    default:
                        if (c < ' ')
                            text.Append("\\u").Append(((int)c).ToString("x4"));
                        else
                            text.Append(c);
                        break;
                }
            }
            return text.Append('"').ToString();
        }
    }

    public class BosMonJsonSerializationWriterFactory : IBosMonSerializationWriterFactory
    {
        private readonly bool withIndentation;
        private readonly int indentSize;

        public BosMonJsonSerializationWriterFactory(bool withIndentation, int indentSize = 2)
        {
            this.withIndentation = withIndentation;
            this.indentSize = indentSize;
        }

        public string Name => "json";

        public IBosMonSerializer CreateInstance()
        {
            return new BosMonJsonSerializationWriter(withIndentation, indentSize);
        }
    }
}
