// Stand-in for the host program's API (options for writing telegrams): the extension indexes to
// write with each telegram.
using System.Collections.Generic;
using BosMon.Data.Serialization;

namespace BosMon.Data.Telegrams
{
    public interface ITelegramSerializationAdditionalInfo : IBosMonSerializationAdditionalInfo
    {
        IList<int> Extensions { get; }
    }

    public class TelegramSerializationAdditionalInfo : ITelegramSerializationAdditionalInfo
    {
        public TelegramSerializationAdditionalInfo(bool numeric, IList<int> extensions)
        {
            Numeric = numeric;
            Extensions = extensions;
        }

        public bool Numeric { get; }

        public IList<int> Extensions { get; }
    }

    /// <summary>Telegram options with two switches for the objects that carry a telegram.</summary>
    public class TelegramExtraInfo : TelegramSerializationAdditionalInfo
    {
        public TelegramExtraInfo(bool numeric, bool optionOne, bool optionTwo, IList<int> extensions)
            : base(numeric, extensions)
        {
            OptionOne = optionOne;
            OptionTwo = optionTwo;
        }

        public bool OptionOne { get; }

        public bool OptionTwo { get; }
    }
}
