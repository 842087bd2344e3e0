// Stand-in for the host program's API (serialization contracts): only the members the plug-in calls.
using System.Collections.Generic;
using System.Text;

namespace BosMon.Data.Serialization
{
    /// <summary>Options handed through a serialization to every object written.</summary>
    public interface IBosMonSerializationAdditionalInfo
    {
        bool Numeric { get; }
    }

    /// <summary>An object that writes its fields to a serialization writer.</summary>
    public interface IBosMonSerializable
    {
        void GetSerializedData(IBosMonSerializationWriter writer, IBosMonSerializationAdditionalInfo additionalInfo);

        /// <summary>The name the object is written under; null or empty: no enclosing name.</summary>
        string GetSerializedObjectName(IBosMonSerializationAdditionalInfo additionalInfo);
    }

    /// <summary>What an object's GetSerializedData writes to: Begin, its fields, End.</summary>
    public interface IBosMonSerializationWriter
    {
        void Begin();
        void End();
        void Write(string name, string value);
        void Write(string name, int value);
        void Write(string name, long value);
        void Write(string name, bool value);
        void Write(string name, IBosMonSerializable value, IBosMonSerializationAdditionalInfo additionalInfo);
        void Write(string name, IEnumerable<IBosMonSerializable> values, IBosMonSerializationAdditionalInfo additionalInfo);
    }

    /// <summary>Turns an object into text.</summary>
    public interface IBosMonSerializer
    {
        string Serialize(IBosMonSerializable value);
        string Serialize(IBosMonSerializable value, string name, IBosMonSerializationAdditionalInfo additionalInfo);
        void Serialize(IBosMonSerializable value, string name, StringBuilder output, IBosMonSerializationAdditionalInfo additionalInfo);
    }

    public interface IBosMonSerializationWriterFactory
    {
        string Name { get; }
        IBosMonSerializer CreateInstance();
    }
}
