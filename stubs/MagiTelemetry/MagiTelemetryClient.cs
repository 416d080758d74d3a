// Stand-in for the telemetry client library MagiTelemetry.Lib, which is not available here.
// It sends nothing anywhere: it keeps the client id, the server and each event it is sent in
// memory, the event's data read into its public property values at the time it is sent.
using System.Collections.Generic;
using System.Linq;

namespace MagiTelemetry.Lib
{
    /// <summary>
    /// Telemetry servers; JalvoTor.TelemetryServer is cast to this enum by number.
    /// </summary>
    public enum Server
    {
        Production = 0,
        QA = 1,
        Development = 2,
        Local = 3,
        Highcharts = 4
    }

    public class TelemetryEvent
    {
        public string Name { get; set; }

        public Dictionary<string, string> Data { get; set; }

        public bool Flushed { get; set; }
    }

    public static class MagiTelemetryClient
    {
        public static string ClientId { get; private set; }

        public static Server Server { get; private set; }

        public static List<TelemetryEvent> Events { get; } = new List<TelemetryEvent>();

        public static void Initialize(string clientId, Server server)
        {
            ClientId = clientId;
            Server = server;
        }

        public static void SendEvent(string eventName, object data)
        {
            Events.Add(new TelemetryEvent
            {
                Name = eventName,
                Data = data?.GetType().GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                    .ToDictionary(p => p.Name, p => p.GetValue(data)?.ToString())
            });
        }

        public static void Close()
        {
            Events.ForEach(e => e.Flushed = true);
        }
    }
}
