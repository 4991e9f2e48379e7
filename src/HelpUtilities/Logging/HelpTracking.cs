namespace Intuit.Jalrato.Map.HelpSystem.HelpUtilities.Logging
{
    /// <summary>
    /// Usage events and errors, written to the log: there is no analytics server.
    /// </summary>
    public class HelpTracking
    {
        public static HelpTracking TrackingInstance { get; } = new HelpTracking();

        public void DoTracking(string eventName, string attributes)
        {
            HelpLog.Write("TRACK " + eventName + " " + attributes);
        }

        public void LogError(string eventName, string message)
        {
            HelpLog.LogError(eventName + " " + message);
        }
    }
}
