using BosMon.Data.Serialization;
using TelegramsEvents;

/// <summary>
/// The alarm action and the alarm channel: the action's alarms go through the dispatcher to the
/// channel pages (XML and JSON) and to the history the pages replay from.
/// </summary>
public partial class AppContext
{
    /// <summary>How many alarms the history keeps for replay.</summary>
    private const int AlarmHistoryCount = 100;

    private AlarmEventHistory alarmHistory;

    private AlarmWsChannelPage[] alarmPages;

    private ActionExecutor actionExecutor;

    private void CreateAlarmChannel()
    {
        alarmHistory = new AlarmEventHistory(AlarmHistoryCount);
        alarmPages = new[]
        {
            new AlarmWsChannelPage(Common.HTTP_ALARMCHANNEL_URI + Common.HTTP_MODELXML_URI, new BosMonXmlSerializationWriterFactory(BosMonXmlSerializationWriter.EMPTY_ELEMENT_OPTIONS.EMPTY_ELEMENT_NO_SPACE), alarmHistory),
            new AlarmWsChannelPage(Common.HTTP_ALARMCHANNEL_URI + Common.HTTP_MODELJSON_URI, new BosMonJsonSerializationWriterFactory(false, 0), alarmHistory)
        };
        actionExecutor = new ActionExecutor(new ActivityDispatcher(alarmPages, alarmHistory));
    }

    /// <summary>
    /// The pages go on the host's web server; the alarm plug-in gets the action, which loads the
    /// stored actions.
    /// </summary>
    private void StartAlarmChannel()
    {
        foreach (AlarmWsChannelPage page in alarmPages)
            page.RegisterHttpHandler(GetWebServer());
        TelegramsEventsPlugin.GetInstance().RegisterActionProvider(actionExecutor);
    }

    private void StopAlarmChannel()
    {
        TelegramsEventsPlugin.GetInstance().UnregisterActionProvider(actionExecutor);
        foreach (AlarmWsChannelPage page in alarmPages)
            page.UnregisterHttpHandler();
    }
}
