/*
 * Stands in for an IRestService without sending anything over a network. Each send method
 * optionally records the message it is given, blocks the calling thread for 20 ms, serializes the
 * message with Json.NET and returns a successful RestResult. Recording is controlled by the
 * constructor flag, which defaults to true. When it is on, the three public lists collect log
 * messages, log message batches and heartbeats in call order, so callers can inspect what was
 * sent.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using FenteVia.MonitoringServices.Contracts;
using FenteVia.MonitoringServices.Contracts.RestService;

namespace FenteVia.MonitoringServices.Log.Appender
{
    public class FakeRestService : IRestService
    {
        /// <summary>
        /// Fixed at construction; when false the lists stay empty but the delay and serialization
        /// still happen.
        /// </summary>
        private readonly bool _useLogging;

        public FakeRestService(bool useLogging = true)
        {
            _useLogging = useLogging;

            // All three lists start empty and non-null, so callers can read counts before any
            // send.
            LogMessageList = new List<LogMessageList>();
            LogMessages = new List<LogMessage>();
            HeartbeatMessages = new List<HeartbeatMessage>();
        }

        public List<LogMessageList> LogMessageList { get; set; }

        public List<LogMessage> LogMessages { get; set; }

        public List<HeartbeatMessage> HeartbeatMessages { get; set; }

        public RestResult SendLogMessage(LogMessage logMessage)
        {
            if (_useLogging)
            {
                LogMessages.Add(logMessage);
            }
            
            // heavy load on sending messages
            System.Threading.Thread.Sleep(20);
            JsonConvert.SerializeObject(logMessage);

            return new RestResult
            {
                IsSuccess = true,
                StatusDescription = "woho"
            };
        }

        public RestResult SendLogMessages(LogMessageList logMessageList)
        {
            if (_useLogging)
            {
                LogMessageList.Add(logMessageList);
            }

            // heavy load on sending messages
            System.Threading.Thread.Sleep(20);
            JsonConvert.SerializeObject(logMessageList);

            return new RestResult {
                IsSuccess = true,
                StatusDescription = "woho"
            };
        }

        public RestResult SendHeartbeatMessage(HeartbeatMessage heartbeatMessage)
        {
            if (_useLogging)
            {
                HeartbeatMessages.Add(heartbeatMessage);
            }
            
            // heavy load on sending messages
            System.Threading.Thread.Sleep(20);
            JsonConvert.SerializeObject(heartbeatMessage);
            return new RestResult
            {
                IsSuccess = true,
                StatusDescription = "woho"
            };
        }
    }
}
