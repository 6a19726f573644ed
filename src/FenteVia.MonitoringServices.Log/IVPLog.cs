/*
 * Declares the logging contract shared by VPLogger and VPNullLogger, which VPLogManager hands out
 * depending on whether null-logger mode is set. It also declares the defaults object that
 * RegisterCurrentUserApplyFunc returns. Callers code against IVPLog and can check IsNullLogger
 * before relying on Logger or the in-memory list. VPNullLogger ignores all arguments and only
 * bumps its own static counter.
 */
using System;
using System.Collections.Generic;
using log4net.Core;
using FenteVia.MonitoringServices.Log.Models;
using FenteVia.MonitoringServices.Log.Types;

namespace FenteVia.MonitoringServices.Log
{
    /// <summary>
    /// Defaults returned by RegisterCurrentUserApplyFunc. Each new LogItemParam takes these object
    /// references, so one instance returned repeatedly is shared and changed by every entry.
    /// </summary>
    public class LogItemCustomParam
    {
        /// <summary>
        /// Every reference member starts as an empty object, so a fresh instance has non-null User,
        /// Entity, Entity2, Url and Properties; only AdditionalInformation and HearbeatMessage
        /// start null.
        /// </summary>
        public LogItemCustomParam()
        {
            User = new LogItemUser();
            Entity = new LogItemEntity();
            Entity2 = new LogItemEntity();
            Url = new LogItemUrl();
            Properties = new Dictionary<string, object>();
        }

        public LogItemUser User { get; set; }

        public LogItemEntity Entity { get; set; }

        public LogItemEntity Entity2 { get; set; }

        public LogItemUrl Url { get; set; }

        public Dictionary<string, object> Properties { get; set; }

        public string AdditionalInformation { get; set; }

        /// <summary>
        /// The spelling is kept as is; LogItemParam copies it into HeartbeatMessage.
        /// </summary>
        public string HearbeatMessage { get; set; }
    }

    public interface IVPLog
    {
        /// <summary>
        /// VPNullLogger returns null here, so code that needs the raw log4net logger should check
        /// IsNullLogger first.
        /// </summary>
        ILogger Logger { get; }

        bool IsDebugEnabled { get; }

        /// <summary>
        /// Both implementations read a static counter, so the value counts calls across all
        /// instances of that class rather than for one named logger.
        /// </summary>
        long LogCount { get; }

        /// <summary>
        /// Enable/disable log4net. Default true
        /// </summary>
        bool EnableLogToLog4Net { get; set; }

        /// <summary>
        /// VPLogger's GetLogItems and ClearLogItems throw while this is false; VPNullLogger ignores
        /// it.
        /// </summary>
        bool UseDebugLogList { get; set; }

        void Fatal(LogItemParam logItemParam, Exception exception = null);

        void Fatal(object message, Exception exception = null);

        void Error(LogItemParam logItemParam, Exception exception = null);

        void Error(object message, Exception exception = null);

        void Warn(LogItemParam logItemParam, Exception exception = null);

        void Warn(object message, Exception exception = null);

        void Info(LogItemParam logItemParam, Exception exception = null);

        void Info(object message, Exception exception = null);

        void Debug(LogItemParam logItemParam, Exception exception = null);

        void Debug(object message, Exception exception = null);

        /// <summary>
        /// In VPLogger every level method ends here; the object overloads first build params
        /// through VPLogManager.CreateParams and then set Message.
        /// </summary>
        void Log(LogItemType logType, LogItemParam logItemParam, Exception exception = null);

        /// <summary>
        /// VPLogger fills User.UserId and Entity on top of the CreateParams defaults, with
        /// EntityType Vendor here or Customer for LogCustomer.
        /// </summary>
        void LogVendor(LogItemType logType, string message, string userId, string vendorId, string vendorName, Exception exception = null);

        void LogCustomer(LogItemType logType, string message, string userId, string customerId, string customerName, Exception exception = null);

        void Heartbeat(string heartbeatMessage);

        List<VPLogItem> GetLogItems();

        void ClearLogItems();

        bool IsNullLogger { get; }
    }

    /// <summary>
    /// Does nothing but count calls. Heartbeat alone is not counted. GetLogItems returns a new
    /// empty list rather than throwing.
    /// </summary>
    public class VPNullLogger : IVPLog
    {
        /// <summary>
        /// Static and separate from VPLogger's counter.
        /// </summary>
        private static int _logCount;

        public bool IsDebugEnabled { get; }

        /// <summary>
        /// Setting this or EnableLogToLog4Net has no effect on any call.
        /// </summary>
        public bool UseDebugLogList { get; set; }

        public bool EnableLogToLog4Net { get; set; }

        public ILogger Logger => null;

        public long LogCount => _logCount;

        /// <summary>
        /// Unlike VPLogger, whose Init turns log4net output on, both flags start false here.
        /// </summary>
        public VPNullLogger()
        {
            EnableLogToLog4Net = false;
            UseDebugLogList = false;

            IsDebugEnabled = false;
        }

        public void Fatal(LogItemParam logItemParam, Exception exception = null)
        {
            // Every logging overload discards its arguments, including the exception, so nothing
            // is formatted or stored.
            Log();
        }

        public void Fatal(object message, Exception exception = null)
        {
            Log();
        }

        public void Error(LogItemParam logItemParam, Exception exception = null)
        {
            Log();
        }

        public void Error(object message, Exception exception = null)
        {
            Log();
        }

        public void Warn(LogItemParam logItemParam, Exception exception = null)
        {
            Log();
        }

        public void Warn(object message, Exception exception = null)
        {
            Log();
        }

        public void Info(LogItemParam logItemParam, Exception exception = null)
        {
            Log();
        }

        public void Info(object message, Exception exception = null)
        {
            Log();
        }

        public void Debug(LogItemParam logItemParam, Exception exception = null)
        {
            Log();
        }

        public void Debug(object message, Exception exception = null)
        {
            Log();
        }

        public void Log(LogItemType logType, LogItemParam logItemParam, Exception exception = null)
        {
            Log();
        }

        public void LogVendor(LogItemType logType, string message, string userId, string vendorId, string vendorName, Exception exception = null)
        {
            Log();
        }

        public void LogCustomer(LogItemType logType, string message, string userId, string customerId, string customerName, Exception exception = null)
        {
            Log();
        }

        public void Heartbeat(string heartbeatMessage)
        {
        }

        /// <summary>
        /// A fresh list is returned on each call, so adding to it never shows up in a later call.
        /// </summary>
        public List<VPLogItem> GetLogItems()
        {
            return new List<VPLogItem>();
        }

        public void ClearLogItems()
        {
        }

        public bool IsNullLogger
        {
            get { return true; }
        }

        /// <summary>
        /// Interlocked keeps increments from concurrent callers from being lost; past int.MaxValue
        /// the count wraps to int.MinValue.
        /// </summary>
        private void Log()
        {
            // log call is nothing to do...
            System.Threading.Interlocked.Increment(ref _logCount);
        }
    }
}
