// Stand-in for the host program's API (the place an alarm is tracked at): a group address
// ("1/2/3" or "1/2") or a device address ("1.1.4").
using System;
using BosMon.Data.Serialization;

namespace BosMon.Data.Location
{
    public interface ILocation
    {
        string ToString(string format);
    }

    public class Location : ILocation, IBosMonSerializable
    {
        private readonly string address;

        private Location(string address)
        {
            this.address = address;
        }

        /// <summary>The location, or null when the text is no group or device address.</summary>
        public static Location FromString(string text)
        {
            if (text == null)
                return null;
            text = text.Trim();
            char separator = text.IndexOf('/') >= 0 ? '/' : '.';
            string[] parts = text.Split(separator);
            if (parts.Length != 3 && !(separator == '/' && parts.Length == 2))
                return null;
            foreach (string part in parts)
            {
                if (!ushort.TryParse(part, out _))
                    return null;
            }
            return new Location(text);
        }

        /// <summary>The address as FromString reads it, whatever the format.</summary>
        public string ToString(string format)
        {
            return address;
        }

        public override string ToString()
        {
            return address;
        }

        public void GetSerializedData(IBosMonSerializationWriter writer, IBosMonSerializationAdditionalInfo additionalInfo)
        {
            writer.Begin();
            writer.Write("address", address);
            writer.End();
        }

        public string GetSerializedObjectName(IBosMonSerializationAdditionalInfo additionalInfo)
        {
            return "location";
        }
    }
}
