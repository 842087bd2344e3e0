// Stand-in for the host program's API (telegrams). A telegram is written with the field names that
// the plug-in's TelegramParser reads: timestamp (Unix milliseconds), sender, protocol, flags, then
// the fields of its kind, then the extensions the additional info asks for, all inside the element
// "t". The timestamp is kept in DateTime ticks of local time.
using System;
using System.Collections.Generic;
using BosMon.Data.Serialization;
using BosMon.Utils;

namespace BosMon.Data.Telegrams
{
    public interface ITelegram : IBosMonSerializable
    {
        long Timestamp { get; }
        string Address { get; }
        uint Flags { get; set; }
    }

    public abstract class Telegram : ITelegram
    {
        /// <summary>Which description a serialized telegram carries.</summary>
        public enum XML_DESCRIPTION
        {
            NONE,
            SHORT,
            LONG
        }

        /// <summary>The element (XML) or member (JSON) a telegram is written as.</summary>
        public const string ELEMENT_NAME = "t";

        private readonly long timestamp;
        private readonly string address;
        private readonly string[] extensions = new string[TelegramExtensionManager.ExtCount];

        /// <param name="extensions">Extension values by extension index, or null.</param>
        protected Telegram(long timestamp, string address, uint flags, int channel, string[] extensions)
        {
            this.timestamp = timestamp;
            this.address = address;
            Flags = flags;
            Channel = channel;
            if (extensions != null)
                Array.Copy(extensions, this.extensions, Math.Min(extensions.Length, this.extensions.Length));
        }

        public long Timestamp => timestamp;

        public string Address => address;

        public uint Flags { get; set; }

        internal int Channel { get; }

        internal abstract int Protocol { get; }

        internal void SetExtension(int index, string value)
        {
            extensions[index] = value;
        }

        public string GetSerializedObjectName(IBosMonSerializationAdditionalInfo additionalInfo)
        {
            return ELEMENT_NAME;
        }

        public void GetSerializedData(IBosMonSerializationWriter writer, IBosMonSerializationAdditionalInfo additionalInfo)
        {
            writer.Begin();
            writer.Write(TelegramFields.TIMESTAMP, Misc.ConvertToUnixTimestampMilli(timestamp, false));
            writer.Write(TelegramFields.SENDER, address ?? string.Empty);
            writer.Write(TelegramFields.PROTOCOL, Protocol);
            writer.Write(TelegramFields.FLAGS, (long)Flags);
            WriteFields(writer);
            IList<int> wanted = (additionalInfo as ITelegramSerializationAdditionalInfo)?.Extensions;
            if (wanted != null)
            {
                foreach (int index in wanted)
                {
                    if (index >= 0 && index < extensions.Length && extensions[index] != null)
                        writer.Write(TelegramExtensionManager.GetExtName(index), extensions[index]);
                }
            }
            writer.End();
        }

        /// <summary>Writes the fields of the telegram's kind.</summary>
        protected abstract void WriteFields(IBosMonSerializationWriter writer);

        /// <summary>The kind's name, the address and the other fields that are set, as text parts.</summary>
        internal abstract string[] DescribeParts();

        internal string Describe(string separator)
        {
            return string.Join(separator, Array.FindAll(DescribeParts(), part => !string.IsNullOrEmpty(part)));
        }

        public override string ToString()
        {
            return Describe(" ");
        }
    }
}
