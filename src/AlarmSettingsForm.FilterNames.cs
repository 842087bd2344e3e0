using BosMon.Utils;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

sealed partial class AlarmSettingsForm
{
    /// <summary>
    /// Asks the server for the names that can be subscribed (a JSON array of strings under the
    /// path of the chosen mode) and fills the drop-down with them when the answer arrives.
    /// </summary>
    private void OnFilterNamesRequest()
    {
        // Cleared first, so stale names go even when the address is not valid and nothing is sent.
        this.mLabelText.Items.Clear();
        if (!this.CheckAddressSettingsValues())
        {
            return;
        }
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create((this.mUseHttpsCheck.Checked ? "https://" : "http://") + this.mHostText.Text + ":" + this.mPortText.Text + (this.cb_choose_label.SelectedIndex == 1 ? "/api/tlg/" : "/parlgw/v1/"));
        if (this.mReceiveDeviceInfoCheck.Checked)
        {
            request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(this.mLoginText.Text + ":" + this.mPasswordText.Text));
        }
        request.BeginGetResponse(new AsyncCallback(this.OnFilterNamesResponse), request);
    }

    private void OnFilterNamesResponse(IAsyncResult result)
    {
        try
        {
            using (WebResponse response = ((HttpWebRequest)result.AsyncState).EndGetResponse(result))
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                string[] names = SimpleJson.DeserializeObject<JsonArray>(reader.ReadToEnd()).Select(name => Convert.ToString(name)).ToArray();
                this.BeginInvoke(new ListItemsHandler(this.InitLabelComboBox), new object[] { names });
            }
        }
        catch (Exception ex)
        {
            // Failures are only logged; the drop-down then stays empty.
            BosMonLog.WriteLine(LogSeverity.Warning, "TelegramNetIO", nameof(OnFilterNamesRequest), ex.Message);
        }
    }
}
