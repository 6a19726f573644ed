/*
 * Relative route paths for the REST form of the monitoring service: single log message, batch of
 * log messages, and heartbeat.
 */
namespace FenteVia.MonitoringServices.Contracts.RestService
{
    public class RoutingDefinitions
    {
        public const string LogMessage_Put = "/monitoring/logMessage";
        public const string LogMessages_Put = "/monitoring/logMessages";
        public const string HeartbeatMessage_Put = "/monitoring/heartbeatMessage";
    }
}
