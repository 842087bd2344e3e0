using BosMon.Data;
using BosMon.Host;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using TelegramNetIO;
using Xunit;

public class TcpDecoderTests
{
    /// <summary>
    /// The host running the plug-in on a settings file; every telegram its processor gets, with its
    /// source; the decoder connections its sources made.
    /// </summary>
    sealed class Host : RunningPlugin
    {
        readonly List<TcpClient> decoders = new List<TcpClient>();

        public Host(string file) : base(file) { }

        public ITelegramInputProvider Provider => InputProvider<SettingsProvider>();

        /// <summary>The decoder's side of the listener's next connection.</summary>
        public TcpClient Accept(TcpListener listener)
        {
            var accepted = listener.AcceptTcpClientAsync();
            Assert.True(accepted.Wait(10000), "the source did not connect");
            decoders.Add(accepted.Result);
            return accepted.Result;
        }

        /// <summary>
        /// The plug-in stops while its sources are still connected: under mono, a source stopped while
        /// it connects again (after the decoder left) ends the process, as the connect's completion sets
        /// the wait handle TcpChannel has already disposed.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            decoders.ForEach(decoder => decoder.Close());
        }
    }

    static void Send(TcpClient decoder, string lines)
    {
        byte[] data = Encoding.ASCII.GetBytes(lines);
        decoder.GetStream().Write(data, 0, data.Length);
    }

    /// <summary>Opens the source's editor through its provider, fills the named controls and presses Apply.</summary>
    static DialogResult EditInDialog(ITelegramSource source, params (string control, object value)[] values)
    {
        return RunningPlugin.WhenShown<SettingsEditor, DialogResult>(form =>
        {
            foreach (var (control, value) in values)
            {
                Control found = form.Controls.Find(control, true).Single();
                if (found is CheckBox box) box.Checked = (bool)value; else found.Text = (string)value;
            }
            ((Button)form.Controls.Find("m_OkBtn", true).Single()).PerformClick();
        }, () => source.Provider.EditSettings(source));
    }

    static string NewFile() => Path.Combine(Path.GetTempPath(), "telegramnetio-" + Guid.NewGuid() + ".xml");

    [Fact]
    public void DecoderLinesBecomeTelegramsAndTheSourceComesBackAfterARestart()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        string port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
        string file = NewFile();
        try
        {
            using (var host = new Host(file))
            {
                ITelegramSource source = host.Provider.CreateSettings();
                Assert.Equal(DialogResult.OK, EditInDialog(source, ("m_nameTextbox", "decoder"), ("m_tcpCheckBox", true), ("m_ipTextBox", "127.0.0.1"), ("m_portTextBox", port)));
                TcpClient decoder = host.Accept(listener);
                Send(decoder, "FMS\t12345678\t0\t0\t0\t0\t3\t0\t1\t0\t0\t1\t0\tFire at the station\t0\r\nPOC\t1234\t2\tHello\t0\r\nZVE\t12345\t0\r\nZVE\t12345\t0\r\n");
                Assert.Equal(new[]
                {
                    "decoder (TCP Server): FMS 12345678 status 3 direction 2 Fire at the station flags 2",
                    "decoder (TCP Server): POCSAG 0001234 b Hello flags 0",
                    "decoder (TCP Server): ZVEI 12345 flags 0",
                    "decoder (TCP Server): ZVEI-DTMF 12345 flags 0",
                    "decoder (TCP Server): ZVEI 12345 flags 1",
                    "decoder (TCP Server): ZVEI-DTMF 12345 flags 1",
                }, host.Next(6));
            }
            using (var host = new Host(file))
            {
                Send(host.Accept(listener), "ZVE\t54321\t0\n");
                Assert.Equal(new[] { "decoder (TCP Server): ZVEI 54321 flags 0", "decoder (TCP Server): ZVEI-DTMF 54321 flags 0" }, host.Next(2));
            }
        }
        finally
        {
            listener.Stop();
        }
    }

    [Fact]
    public void InvalidLinesGiveNoTelegramAndALineOverTwoReadsGivesItsOwn()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            using (var host = new Host(NewFile()))
            {
                ITelegramSource source = host.Provider.CreateSettings();
                var settings = (SettingsData)((TelegramSocketChannel)source).GetSettings();
                settings.SetHost("127.0.0.1");
                settings.SetPort(((IPEndPoint)listener.LocalEndpoint).Port);
                source.SourceStart();
                TcpClient decoder = host.Accept(listener);
                // Each write ends with a valid line, whose telegrams are awaited before the next write
                // (a read takes at most 256 bytes): a telegram of an invalid line would come before them.
                // The third write ends with the first part of a line that the fourth completes.
                var received = new[]
                {
                    "FMS\t12345678\t0\t0\t0\t0\t3\t0\t1\t0\t0\t1\t0\tFire\r\nPOC\t1234\t2\tHello\r\nZVE\t12345\r\nZVE\r\nZVE\t00001\t0\r\n",
                    "FMS\t1234567G\t0\t0\t0\t0\t3\t0\t1\t0\t0\t1\t0\tFire\t0\r\nPOC\t2097152\t2\tHello\t0\r\nZVE\t1234a\t0\r\nZVE\t123456\t0\r\nZVE\t00002\t0\r\n",
                    "POC\t1234\t0\tHello\t0\r\nPOC\t1234\t5\tHello\t0\r\nPOC\t1234\t\tHello\t0\r\nZVE\t00003\t0\r\nZVE\t00004",
                    "\t0\r\nZVE\t00005\t0\n",
                }.SelectMany(lines => { Send(decoder, lines); return host.Next(2); }).ToArray().Concat(host.Next(2));
                Assert.Equal(new[] { "00001", "00002", "00003", "00004", "00005" }.SelectMany(a => new[] { "ZVEI " + a + " flags 0", "ZVEI-DTMF " + a + " flags 0" }),
                    received.Select(t => t.Replace(source.SourceName + ": ", "")));
            }
        }
        finally
        {
            listener.Stop();
        }
    }

    [Fact]
    public void ClosingTheEditorWindowUndoesItsProcessingSwitches()
    {
        using (var host = new Host(NewFile()))
        {
            ITelegramSource source = host.Provider.CreateSettings();
            var settings = (SettingsData)((TelegramSocketChannel)source).GetSettings();
            DialogResult result = RunningPlugin.WhenShown<SettingsEditor, DialogResult>(form =>
            {
                ((CheckBox)form.Controls.Find("m_bosTelegram", true).Single()).Checked = true;
                ((CheckBox)form.Controls.Find("m_rangeAlarm", true).Single()).Checked = true;
                form.Close();
            }, () => source.Provider.EditSettings(source));
            Assert.Equal((DialogResult.Cancel, false, false), (result, settings.GetTelegramGrouping().Enabled, settings.GetRangeAlarm().Enabled));
        }
    }
}
