/*
 * Contract for a serializable mobile event carrying an id, speech text, content, location,
 * ringtone, description, flags, response and variables, all read-only.
 */
using BosMon.Data.Location;
using BosMon.Data.Serialization;
using BosMon.Data.Variables;

namespace TelegramNetIO
{
    public interface IMobileEvent : IBosMonSerializable
    {
        int Id { get; }

        string Speech { get; }

        IBosMonSerializable Content { get; }

        ILocation Location { get; }

        string Ringtone { get; }

        string Description { get; }

        int Flags { get; }

        string Response { get; }

        IVariablesCollection Variables { get; }
    }
}
