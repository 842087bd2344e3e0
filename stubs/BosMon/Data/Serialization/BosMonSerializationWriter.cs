// Stand-in for the host program's API: what the XML and JSON writers share.
using System.Text;

namespace BosMon.Data.Serialization
{
    public abstract class BosMonSerializationWriter : IBosMonSerializer
    {
        public string Serialize(IBosMonSerializable value)
        {
            return Serialize(value, value.GetSerializedObjectName(null), null);
        }

        public string Serialize(IBosMonSerializable value, string name, IBosMonSerializationAdditionalInfo additionalInfo)
        {
            var text = new StringBuilder();
            Serialize(value, name, text, additionalInfo);
            return text.ToString();
        }

        public abstract void Serialize(IBosMonSerializable value, string name, StringBuilder output, IBosMonSerializationAdditionalInfo additionalInfo);
    }
}
