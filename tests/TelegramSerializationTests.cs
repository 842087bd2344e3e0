using AddTelegramDescriptions;
using BosMon.Data.Serialization;
using BosMon.Data.Telegrams;
using BosMon.Host;
using DemodWaveBML.RepeatitionHandling;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

public class TelegramSerializationTests
{
    static readonly int[] AllExtensions = { 0, 1 };

    static ITelegram[] Telegrams(long ticks) => new ITelegram[]
    {
        new ZveiTelegram(ticks, "12345", 1, 7),
        new ZveiDtmfTelegram(ticks, "12345", "12*#", 0, 7),
        new FmsTelegram(ticks, "6A12B345", 3, 2, 2, 7, "Einsatz & <Text>"),
        new PocsagTelegram(ticks, "0123456", "Brand\r\nZeile 2 </t>", "c", 0, 7),
    };

    [Fact]
    public void EveryTelegramKindIsReadBackFromTheXmlAndJsonItIsWrittenAs()
    {
        var info = new TelegramSerializationAdditionalInfo(false, AllExtensions);
        var xml = new BosMonXmlSerializationWriter(BosMonXmlSerializationWriter.EMPTY_ELEMENT_OPTIONS.FULL_END_TAG);
        var json = new BosMonJsonSerializationWriter(false, 0);
        var telegrams = Telegrams(new DateTime(2024, 5, 6, 7, 8, 9, 123).Ticks);
        foreach (var telegram in telegrams)
        {
            AddTelegramDescriptionsPlugin.AddDescription(telegram);
            string written = xml.Serialize(telegram, telegram.GetSerializedObjectName(info), info);
            var lines = written.TrimEnd('\n').Split('\n');
            Assert.Equal("<t>", lines.First());
            Assert.Equal("</t>", lines.Last());
            Assert.All(lines.Skip(1).Take(lines.Length - 2), line => Assert.Matches("^<(\\w+)>[^\\n]*</\\1>$", line));
            Assert.True(XmlTelegramFactory.TryFromXml(written, 7, out ITelegram fromXml, true, false));
            Assert.Equal(telegram.GetType(), fromXml.GetType());
            Assert.Equal(telegram.Timestamp, fromXml.Timestamp);
            Assert.Equal(written, xml.Serialize(fromXml, "t", info));

            written = json.Serialize(telegram, "t", info);
            Assert.True(JsonTelegramFactory.TryFromJson(written, 7, out ITelegram fromJson, showUnknowns: true, assignLocalTimestamp: false));
            Assert.Equal(written, json.Serialize(fromJson, "t", info));
        }

        string xmlList = "<telegrams>" + string.Concat(telegrams.Select(t => xml.Serialize(t, "t", info))) + "</telegrams>";
        Assert.True(XmlTelegramFactory.TryFromXml(xmlList, 7, out IEnumerable<ITelegram> fromXmlList, showUnknowns: true));
        Assert.Equal(telegrams.Select(t => t.GetType()), fromXmlList.Select(t => t.GetType()));
        string jsonList = "[" + string.Join(",", telegrams.Select(t => json.Serialize(t, "t", info))) + "]";
        Assert.True(JsonTelegramFactory.TryFromJson(jsonList, 7, out IEnumerable<ITelegram> fromJsonList, showUnknowns: true));
        Assert.Equal(telegrams.Select(t => t.Address), fromJsonList.Select(t => t.Address));
    }

    [Fact]
    public void FactoriesRejectWhatTheParserRulesReject()
    {
        const string fms = "\"timestamp\":1700000000,\"sender\":\"6A12B345\",\"protocol\":2,\"flags\":0";
        Assert.True(JsonTelegramFactory.TryFromJson("{" + fms + ",\"subfunction\":3,\"supplement\":0}", 0, out ITelegram _));
        Assert.False(JsonTelegramFactory.TryFromJson("{" + fms + ",\"subfunction\":3}", 0, out ITelegram _));
        Assert.False(JsonTelegramFactory.TryFromJson("{" + fms + ",\"subfunction\":300,\"supplement\":0}", 0, out ITelegram _));
        Assert.False(JsonTelegramFactory.TryFromJson("{" + fms.Replace(":2,", ":4,") + "}", 0, out ITelegram _));
        Assert.True(JsonTelegramFactory.TryFromJson("{" + fms + ",\"subfunction\":3,\"supplement\":0,\"se_id\":9}", 0, out ITelegram _));
        Assert.False(JsonTelegramFactory.TryFromJson("{" + fms + ",\"subfunction\":3,\"supplement\":0,\"se_id\":9}", 0, out ITelegram _, showUnknowns: true));
        Assert.False(JsonTelegramFactory.TryFromJson("{" + fms, 0, out IEnumerable<ITelegram> _));
        Assert.False(XmlTelegramFactory.TryFromXml("<t><sender>12345</sender><protocol>1</protocol><flags>0</flags></t>", 0, out ITelegram _));
        Assert.False(XmlTelegramFactory.TryFromXml("<t><sender>12345</sender>", 0, out ITelegram _));
        Assert.False(XmlTelegramFactory.TryFromXml("<list><x/></list>", 0, out IEnumerable<ITelegram> _));
    }

    [Fact]
    public void TimestampsAreUniqueAndIncreasingAndTheSendersTimeIsKeptOnlyWhenAskedFor()
    {
        var processor = new StandInHost().EventProcessor;
        var stamps = new List<long>[4];
        Parallel.For(0, 4, i => stamps[i] = Enumerable.Range(0, 2000).Select(_ => processor.GetUniqueTimestamp()).ToList());
        Assert.All(stamps, list => Assert.Equal(list.OrderBy(t => t), list));
        Assert.Equal(8000, stamps.SelectMany(list => list).Distinct().Count());

        var sent = new DateTimeOffset(2023, 11, 14, 22, 13, 20, TimeSpan.Zero).LocalDateTime.Ticks;
        const string zvei = "{\"timestamp\":1700000000,\"sender\":\"12345\",\"protocol\":1,\"flags\":";
        Assert.True(JsonTelegramFactory.TryFromJson(zvei + "0}", 0, out ITelegram kept, assignLocalTimestamp: false));
        Assert.Equal(sent, kept.Timestamp);
        Assert.True(JsonTelegramFactory.TryFromJson(zvei.Replace("1700000000", "1700000000000") + "268435456}", 0, out kept));
        Assert.Equal(sent, kept.Timestamp);
        long before = processor.GetUniqueTimestamp();
        Assert.True(JsonTelegramFactory.TryFromJson(zvei + "0}", 0, out ITelegram local));
        Assert.True(local.Timestamp > before && local.Timestamp < processor.GetUniqueTimestamp());
    }

    [Fact]
    public void ThePocsagRepeatitionHandlerDropsARepeatInsideItsWindowOnly()
    {
        var handler = PocsagRepeatitionmManager.CreateHandler();
        var passed = new List<ITelegram>();
        handler.TelegramEvent += (sender, e) => passed.Add(e.Telegram);
        long start = DateTime.Now.Ticks, window = PocsagRepeatitionmManager.REPEAT_WINDOW_MS * TimeSpan.TicksPerMillisecond;
        var first = new PocsagTelegram(start, "0123456", "Brand", "a", 0, 1);
        var other = new PocsagTelegram(start + 1, "0123456", "Brand", "b", 0, 1);
        var late = new PocsagTelegram(start + window, "0123456", "Brand", "a", 0, 1);
        foreach (var telegram in new[] { first, new PocsagTelegram(start + window - 1, "0123456", "Brand", "a", 0, 1), other, late })
            handler.AddTelegram(telegram);
        Assert.Equal(new ITelegram[] { first, other, late }, passed);
    }
}
