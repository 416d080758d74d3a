/*
 * Telemetry servers a caller can pass to Initialize, numbered 0–4.
 */
namespace JalvoTor
{
    public enum TelemetryServer
    {
        Production = 0,
        QA = 1,
        Development = 2,
        Local = 3,
        Highcharts = 4
    }   // enum TelemetryServer
}   // namespace JalvoTor
