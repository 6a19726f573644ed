/*
 * Snapshot of one VPLogger.Log call kept in the in-memory debug list: UTC creation time, level,
 * built item and exception.
 */
using System;
using FenteVia.MonitoringServices.Log.Models;
using FenteVia.MonitoringServices.Log.Types;

namespace FenteVia.MonitoringServices.Log
{
    public class VPLogItem
    {
        public DateTime CreateDateUtc { get; set; }

        public LogItemType LogType { get; set; }

        public LogItem LogItem { get; set; }

        public Exception Exception { get; set; }

        public override string ToString()
        {
            // Milliseconds follow a colon, not a dot, in the timestamp.
            return string.Format("CreatedDateUtc: {0}, Type:{1}, LogItem: '{2}'",
                    CreateDateUtc.ToString("yyyy-MM-dd HH:mm:ss:fff"),
                    LogType,
                    LogItem);
        }
    }
}
