namespace FenteVia.MonitoringServices.Log.Types
{
    /// <summary>
    /// The log level of an entry; VPLogger writes each one at the log4net level of the same name.
    /// </summary>
    public enum LogItemType
    {
        Fatal,
        Error,
        Warn,
        Info,
        Debug
    }
}
