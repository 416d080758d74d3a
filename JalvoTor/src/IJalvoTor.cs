/*
 * Declares the COM-visible contract for plugin telemetry: choose a server once, send insert,
 * update or arbitrary named events, then flush.
 */
using System;
using System.Runtime.InteropServices;

namespace JalvoTor
{
    [ComVisible(true)]
    [Guid("CE4A8DCB-5C3F-43E1-B4E8-4F54A351CF97")]
    public interface IJalvoTor
    {
        void Initialize(TelemetryServer server);

        void AddStatsObject(string statsID, object stats);

        void AddInsertStats(PluginStats stats);

        void AddUpdateStats(PluginStats stats);

        void FlushQueue();
    }   // interface IJalvoTor
}   // namespace JalvoTor
