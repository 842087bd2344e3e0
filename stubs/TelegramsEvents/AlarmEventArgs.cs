// Stand-in for the host program's API (alarm plug-in): what an alarm hands to each action besides
// the event itself (content, variables, ...).
using System;

namespace TelegramsEvents
{
    public class AlarmEventArgs : EventArgs
    {
        private readonly object[] additionalData;

        public AlarmEventArgs(params object[] additionalData)
        {
            this.additionalData = additionalData ?? new object[0];
        }

        /// <summary>The first item of the additional data that is a T, or default(T).</summary>
        public T GetAdditionalData<T>()
        {
            foreach (object data in additionalData)
            {
                if (data is T item)
                    return item;
            }
            return default(T);
        }
    }
}
