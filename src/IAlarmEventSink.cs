/*
 * Receives alarm event notifications with their activities and content, and reports readiness.
 */
using BosMon.Data.Serialization;
using System.Collections.Generic;
using TelegramsEvents;

internal interface IAlarmEventSink
{
    void Notify(int id, long timestamp, IEnumerable<AlarmEventActivity> activities, IBosMonSerializable content);
    bool IsReady();
}
