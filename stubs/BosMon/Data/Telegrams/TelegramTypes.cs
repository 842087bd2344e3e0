// Stand-in for the host program's API (the four telegram kinds). Address rules: ZVEI 5 digits;
// FMS 8 hexadecimal digits, status 0..15, direction 0..3; POCSAG 1 to 7 digits up to 2097151
// with function a..d; DTMF codes of 0-9, A-D, * and #.
using System;
using System.Globalization;
using BosMon.Data.Serialization;

namespace BosMon.Data.Telegrams
{
    public class ZveiTelegram : Telegram
    {
        public ZveiTelegram(long timestamp, string address, uint flags, int channel, string[] extensions = null)
            : base(timestamp, address, flags, channel, extensions)
        {
        }

        internal override int Protocol => TelegramFields.PROTOCOL_ZVEI;

        public static bool IsAddressValid(string address)
        {
            return address != null && address.Length == 5 && IsMadeOf(address, "0123456789");
        }

        protected override void WriteFields(IBosMonSerializationWriter writer)
        {
        }

        internal override string[] DescribeParts()
        {
            return new[] { "ZVEI", Address };
        }

        internal static bool IsMadeOf(string text, string allowed)
        {
            foreach (char c in text)
            {
                if (allowed.IndexOf(c) < 0)
                    return false;
            }
            return true;
        }
    }

    public class ZveiDtmfTelegram : Telegram
    {
        private readonly string code;

        public ZveiDtmfTelegram(long timestamp, string address, string code, uint flags, int channel, string[] extensions = null)
            : base(timestamp, address, flags, channel, extensions)
        {
            this.code = code;
        }

        internal override int Protocol => TelegramFields.PROTOCOL_ZVEI_DTMF;

        /// <summary>A missing code is accepted.</summary>
        public static bool IsAddressValid(string address, string code)
        {
            return ZveiTelegram.IsAddressValid(address) && (code == null || ZveiTelegram.IsMadeOf(code, "0123456789ABCDabcd*#"));
        }

        protected override void WriteFields(IBosMonSerializationWriter writer)
        {
            writer.Write(TelegramFields.CODE, code ?? string.Empty);
        }

        internal override string[] DescribeParts()
        {
            return new[] { "ZVEI-DTMF", Address, code };
        }
    }

    public class FmsTelegram : Telegram
    {
        private readonly byte status;
        private readonly byte direction;
        private readonly string text;

        public FmsTelegram(long timestamp, string address, byte status, byte direction, uint flags, int channel, string text, string[] extensions = null)
            : base(timestamp, address, flags, channel, extensions)
        {
            this.status = status;
            this.direction = direction;
            this.text = text;
        }

        internal override int Protocol => TelegramFields.PROTOCOL_FMS;

        public static bool IsAddressValid(string address)
        {
            return address != null && address.Length == 8 && ZveiTelegram.IsMadeOf(address, "0123456789ABCDEFabcdef");
        }

        public static bool IsAddressValid(string address, byte status, byte direction)
        {
            return IsAddressValid(address) && status <= 15 && direction <= 3;
        }

        // Field names as TelegramParser reads them: subfunction is the status, supplement the
        // direction, receivers the text.
        protected override void WriteFields(IBosMonSerializationWriter writer)
        {
            writer.Write(TelegramFields.SUBFUNCTION, status);
            writer.Write(TelegramFields.SUPPLEMENT, direction);
            writer.Write(TelegramFields.RECEIVERS, text ?? string.Empty);
        }

        internal override string[] DescribeParts()
        {
            return new[] { "FMS", Address, "status " + status.ToString("X", CultureInfo.InvariantCulture), "direction " + direction, text };
        }
    }

    public class PocsagTelegram : Telegram
    {
        private readonly string message;
        private readonly string subAddress;

        public PocsagTelegram(long timestamp, string address, string message, string subAddress, uint flags, int channel, string[] extensions = null)
            : base(timestamp, address, flags, channel, extensions)
        {
            this.message = message;
            this.subAddress = subAddress;
        }

        internal override int Protocol => TelegramFields.PROTOCOL_POCSAG;

        public static bool IsAddressValid(string address)
        {
            return address != null && address.Length >= 1 && address.Length <= 7 && ZveiTelegram.IsMadeOf(address, "0123456789")
                && int.Parse(address, CultureInfo.InvariantCulture) <= 2097151;
        }

        /// <summary>A missing function (sub-address) is accepted.</summary>
        public static bool IsAddressValid(string address, string subAddress)
        {
            return IsAddressValid(address) && (subAddress == null || (subAddress.Length == 1 && ZveiTelegram.IsMadeOf(subAddress, "abcdABCD")));
        }

        /// <summary>Same address, function and text.</summary>
        internal bool IsRepeatOf(PocsagTelegram other)
        {
            return Address == other.Address && subAddress == other.subAddress && message == other.message;
        }

        // Field names as TelegramParser reads them: receivers is the text, message the function.
        protected override void WriteFields(IBosMonSerializationWriter writer)
        {
            writer.Write(TelegramFields.RECEIVERS, message ?? string.Empty);
            writer.Write(TelegramFields.MESSAGE, subAddress ?? string.Empty);
        }

        internal override string[] DescribeParts()
        {
            return new[] { "POCSAG", Address, subAddress, message };
        }
    }
}
