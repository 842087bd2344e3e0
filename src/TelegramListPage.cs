/*
 * Serves an XML list of the configured channel labels over the host's web server. RegisterPaths
 * adds HttpRequestEventHandlerAsync for each entry in AbsoulutePaths and UnregisterPaths removes
 * the same entries, so the two calls go in pairs. A request path ending in ".xml" gets the list,
 * and every other request gets Forbidden. With authentication on, a channel is listed only if the
 * user may reach that channel's XML model page.
 */
using System.Net;
using System.Text;
using System.Threading.Tasks;
using BosMon.Exceptions;
using BosMon.UserManagement;
using HttpServer;
using TelegramNetIO;

/// <summary>
/// XML channel list page
/// </summary>
internal sealed class TelegramListPage : HttpXmlTelegramPage
{
    private readonly AppContext mPlugin;

    public TelegramListPage(AppContext plugin) : base(PluginIO.GenerateConfigHandlerId())
    {
        if (plugin == null)
        {
            throw new BosMonArgumentNullException();
        }
        mPlugin = plugin;

        this.AbsoulutePaths = new[] { "" };
    }

    private async Task<HttpStatusCode> HttpGetReq(IBosMonHttpListenerContext context, System.Threading.CancellationToken ct)
    {
        var channelDescriptors = mPlugin.GetSettings().GetChannels();

        // For one permitted channel labelled "abc", the body is <ListenersConfig>, <Providers>,
        // <DescriptionEntry>, <DescriptionUri>abc</DescriptionUri>, </DescriptionEntry>,
        // </Providers>, </ListenersConfig>, each on its own line.
        var xmlBuilder = new StringBuilder("<ListenersConfig>");
        xmlBuilder.AppendLine();
        xmlBuilder.AppendLine("<Providers>");

        if (null != channelDescriptors)
        {
            foreach (var channelDescriptor in channelDescriptors)
            {
                // Entries of any other type are skipped without output.
                var descriptor = channelDescriptor as ConfigTemplate;
                if (descriptor != null)
                {
                    /// Get allowed instances
                    if (HttpServerPlugin.GetInstance().IsAuthenticationEnabled == true)
                        if (AccessManager.GetInstance().CheckPath(context.Username, Common.HTTP_BASEURI + descriptor.GetLabel() + Common.HTTP_MODELXML_URI) != AccessResult.Success)
                            continue;

                    xmlBuilder.AppendLine("<DescriptionEntry>");
                    // The label is escaped, so XML markup characters in it keep the document well-formed.
                    xmlBuilder.AppendLine("<DescriptionUri>" + System.Security.SecurityElement.Escape(descriptor.GetLabel()) + "</DescriptionUri>");
                    xmlBuilder.AppendLine("</DescriptionEntry>");
                }
            }
        }

        xmlBuilder.AppendLine("</Providers>" + System.Environment.NewLine + "</ListenersConfig>");

        await context.RespondAsync(xmlBuilder.ToString(), "application/xml; charset=UTF-8", ct).ConfigureAwait(false);
        
        return HttpStatusCode.OK;
    }

    /// <summary>
    /// Writes no body and returns Forbidden whatever the request.
    /// </summary>
    private Task<HttpStatusCode> HttpRedirectReq(IBosMonHttpListenerContext context, System.Threading.CancellationToken ct)
    {
        return Task.FromResult(HttpStatusCode.Forbidden);
    }

    public override async Task<HttpStatusCode?> HttpRequestEventHandlerAsync(IBosMonHttpListenerContext context, System.Threading.CancellationToken ct)
    {
        // EndsWith is case-sensitive here, so a path ending ".XML" falls through to Forbidden.
        if (context.RequestPath.EndsWith(".xml"))
        {
            return await this.HttpGetReq(context, ct).ConfigureAwait(false);
        }

        return await this.HttpRedirectReq(context, ct).ConfigureAwait(false);
    }

    public void RegisterPaths()
    {
        foreach (string absolutePath in base.AbsoulutePaths)
        {
            mPlugin.GetWebServer().Add(absolutePath, new BosMonHttpRequestEventHandlerAsync(HttpRequestEventHandlerAsync));
        }
    }
    public void UnregisterPaths()
    {
        foreach (string absolutePath in base.AbsoulutePaths)
        {
            mPlugin.GetWebServer().Remove(absolutePath);
        }
    }
}
