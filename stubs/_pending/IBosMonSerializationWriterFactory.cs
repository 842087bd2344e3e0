// Stand-in for the host program's API (serialization), pending: the smallest form the channel
// pages need until the serialization stand-in lands; drop this file then.
namespace BosMon.Data.Serialization
{
    public interface IBosMonSerializationWriterFactory
    {
    }
}
