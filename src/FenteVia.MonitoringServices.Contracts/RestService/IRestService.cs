namespace FenteVia.MonitoringServices.Contracts.RestService
{
    /// <summary>
    /// Client side of the monitoring REST routes (see RoutingDefinitions).
    /// </summary>
    public interface IRestService
    {
        RestResult SendLogMessage(LogMessage logMessage);

        RestResult SendLogMessages(LogMessageList logMessageList);

        RestResult SendHeartbeatMessage(HeartbeatMessage heartbeatMessage);
    }
}
