/*
 * Batch wrapper holding several LogMessage items; each new instance starts with an empty list and
 * a fresh GUID string as its LogListId.
 */
using System;
using System.Collections.Generic;
using FenteVia.MonitoringServices.Contracts;

namespace FenteVia.MonitoringServices.Contracts.RestService
{
    public class LogMessageList
    {
        public string LogListId { get; set; }

        public LogMessageList()
        {
            LogMessages = new List<LogMessage>();
            LogListId = Guid.NewGuid().ToString();
        }

        public virtual List<LogMessage> LogMessages { get; set; }
    }
}
