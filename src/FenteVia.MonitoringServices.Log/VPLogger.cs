/*
 * Wraps a log4net ILog behind IVPLog, funnelling the five level methods, LogVendor, LogCustomer
 * and Heartbeat into Log. Log copies a LogItemParam into a LogItem and optionally records it in an
 * in-memory list. Then, when EnableLogToLog4Net is set, it loads the item's fields and custom
 * properties into log4net's ThreadContext before calling the ILog method that matches the level.
 * Each constructor runs Init before resolving the log4net logger, so both switches start at their
 * defaults. Failures inside Log are caught and written as a warning instead of reaching the
 * caller.
 */
using System;
using System.Collections.Generic;
using log4net;
using FenteVia.MonitoringServices.Contracts.Types;
using FenteVia.MonitoringServices.Log.Constants;
using FenteVia.MonitoringServices.Log.Models;
using FenteVia.MonitoringServices.Log.Types;

namespace FenteVia.MonitoringServices.Log
{
    public class VPLogger : IVPLog
    {
        /// <summary>
        /// Static, so the count is shared by every VPLogger in the process, not kept per instance.
        /// </summary>
        private static int _logCount;
        /// <summary>
        /// Resolved through the log4net LogManager overload that matches the constructor; all
        /// output, IsDebugEnabled and Logger go through it.
        /// </summary>
        private readonly ILog _logger;
        /// <summary>
        /// Filled by Log only while UseDebugLogList is on; Log and ClearLogItems lock on the list
        /// itself.
        /// </summary>
        private readonly List<VPLogItem> _logItems = new List<VPLogItem>();

        /// <summary>
        /// Every constructor runs Init first, so EnableLogToLog4Net starts true and UseDebugLogList
        /// false, then resolves the log4net logger.
        /// </summary>
        public VPLogger(string name)
        {
            Init();

            _logger = LogManager.GetLogger(name);
        }

        public VPLogger(Type type)
        {
            Init();

            _logger = LogManager.GetLogger(type);
        }

        public VPLogger(string repository, Type type)
        {
            Init();

            _logger = LogManager.GetLogger(repository, type);
        }

        public VPLogger(string repository, string name)
        {
            Init();

            _logger = LogManager.GetLogger(repository, name);
        }

        public VPLogger(System.Reflection.Assembly repositoryAssembly, Type type)
        {
            Init();

            _logger = LogManager.GetLogger(repositoryAssembly, type);
        }

        public void Fatal(LogItemParam logItemParam, Exception exception)
        {
            Log(LogItemType.Fatal, logItemParam, exception);
        }

        /// <summary>
        /// The message-only overloads start from CreateParams, so context from
        /// RegisterCurrentUserApplyFunc, when registered, is attached before the message is set.
        /// </summary>
        public void Fatal(object message, Exception exception = null)
        {
            var param = VPLogManager.CreateParams();
            param.Message = message;

            Fatal(param, exception);
        }

        public void Error(LogItemParam logItemParam, Exception exception)
        {
            Log(LogItemType.Error, logItemParam, exception);
        }

        public void Error(object message, Exception exception = null)
        {
            var param = VPLogManager.CreateParams();
            param.Message = message;

            Error(param, exception);
        }

        public void Warn(LogItemParam logItemParam, Exception exception)
        {
            Log(LogItemType.Warn, logItemParam, exception);
        }

        public void Warn(object message, Exception exception = null)
        {
            var param = VPLogManager.CreateParams();
            param.Message = message;

            Warn(param, exception);
        }

        public void Info(LogItemParam logItemParam, Exception exception = null)
        {
            Log(LogItemType.Info, logItemParam, exception);
        }

        public void Info(object message, Exception exception = null)
        {
            var param = VPLogManager.CreateParams();
            param.Message = message;

            Info(param, exception);
        }

        public void Debug(LogItemParam logItemParam, Exception exception)
        {
            Log(LogItemType.Debug, logItemParam, exception);
        }

        public void Debug(object message, Exception exception = null)
        {
            var param = VPLogManager.CreateParams();
            param.Message = message;

            Debug(param, exception);
        }

        /// <summary>
        /// The vendor id and name go into the primary entity with type Vendor, and userId into the
        /// user; LogCustomer does the same with type Customer.
        /// </summary>
        public void LogVendor(LogItemType logType, string message, string userId, string vendorId, string vendorName, Exception exception = null)
        {
            var logItemParam = GetEntityParams(message, userId, vendorId, LogMessageEntityType.Vendor, vendorName);

            Log(logType, logItemParam, exception);
        }

        public void LogCustomer(LogItemType logType, string message, string userId, string customerId, string customerName, Exception exception = null)
        {
            var logItemParam = GetEntityParams(message, userId, customerId, LogMessageEntityType.Customer, customerName);

            Log(logType, logItemParam, exception);
        }

        /// <summary>
        /// The object initializer runs the LogItemParam constructor first, so registered user
        /// context is kept and only HeartbeatMessage is replaced. Message stays null, and the text
        /// reaches log4net as the Heartbeat thread property.
        /// </summary>
        public void Heartbeat(string heartbeatMessage)
        {
            Log(LogItemType.Info, new LogItemParam
            {
                HeartbeatMessage = heartbeatMessage
            });
        }

        public void Log(LogItemType logType, LogItemParam logItemParam, Exception exception = null)
        {
            try
            {
                // The LogItem shares the param's user, entity and URL objects rather than copying
                // them, and brings its own fresh property dictionaries.
                var logItem = new LogItem
                {
                    User = logItemParam.User,
                    Entity = logItemParam.Entity,
                    Entity2 = logItemParam.Entity2,
                    Url = logItemParam.Url,
                    AdditionalInformation = logItemParam.AdditionalInformation,
                    HearbeatMessage = logItemParam.HeartbeatMessage
                };

                // Null-valued properties are dropped; e.g. {Count: 3, Note: null} yields
                // Properties {Count: 3} and PropertyValueTypes {Count: System.Int32}.
                if (logItemParam.Properties != null)
                {
                    foreach (var property in logItemParam.Properties)
                    {
                        if (property.Value != null)
                        {
                            var type = property.Value.GetType();

                            logItem.Properties.Add(property.Key, property.Value);
                            logItem.PropertyValueTypes.Add(property.Key, type.FullName);
                        }
                    }
                }

                // A null message leaves both Message and MessageValueType null.
                if (logItemParam.Message != null)
                {
                    var type = logItemParam.Message.GetType();

                    logItem.Message = logItemParam.Message;
                    logItem.MessageValueType = type.FullName;
                }

                // Because logItem.Entity is the same object, this also changes the entity seen by
                // the log4net step below and stays on the caller's param; Entity2 is not adjusted
                // here.
                if (logItemParam.Entity != null && !string.IsNullOrEmpty(logItemParam.Entity.EntityTypeName))
                {
                    // set Entity type to SpecifiedByTypeName to indicate a custom Entity type
                    logItemParam.Entity.EntityType = LogMessageEntityType.SpecifiedByTypeName;
                }



                // Recorded with a UTC timestamp before any log4net output, and regardless of
                // EnableLogToLog4Net.
                if (UseDebugLogList)
                {
                    lock (_logItems)
                    {
                        _logItems.Add(new VPLogItem
                        {
                            CreateDateUtc = DateTime.UtcNow,
                            LogType = logType,
                            LogItem = logItem,
                            Exception = exception
                        });
                    }
                }

                if (EnableLogToLog4Net)
                {
                    // Keys come from LogKeyDefinitions. Custom properties are set last, so a
                    // property named like a built-in key, for example USERID, replaces its value.
                    var dict = new Dictionary<string, object>();

                    // UserName is only written when a UserId is present; a name with an empty id
                    // adds no user keys.
                    if (logItem.User != null && !string.IsNullOrEmpty(logItem.User.UserId))
                    {
                        dict.Add(LogKeyDefinitions.UserId, logItem.User.UserId);

                        if (!string.IsNullOrEmpty(logItem.User.UserName))
                        {
                            dict.Add(LogKeyDefinitions.UserName, logItem.User.UserName);
                        }
                    }

                    // An entity without EntityId adds nothing. The EntityType key gets the enum
                    // value itself, while EntityTypeName gets the custom name for
                    // SpecifiedByTypeName or else the enum's name, e.g. Vendor.
                    if (logItem.Entity != null && !string.IsNullOrEmpty(logItem.Entity.EntityId))
                    {
                        dict.Add(LogKeyDefinitions.EntityId, logItem.Entity.EntityId);
                        dict.Add(LogKeyDefinitions.EntityType, logItem.Entity.EntityType);

                        if (logItem.Entity.EntityType == LogMessageEntityType.SpecifiedByTypeName)
                        {
                            dict.Add(LogKeyDefinitions.EntityTypeName, logItem.Entity.EntityTypeName);
                        }
                        else
                        {
                            dict.Add(LogKeyDefinitions.EntityTypeName, logItem.Entity.EntityType.ToString());
                        }

                        if (!string.IsNullOrEmpty(logItem.Entity.EntityValueName))
                        {
                            dict.Add(LogKeyDefinitions.EntityValueName, logItem.Entity.EntityValueName);
                        }
                    }

                    // Same rules as the primary entity, written under the second set of keys.
                    if (logItem.Entity2 != null && !string.IsNullOrEmpty(logItem.Entity2.EntityId))
                    {
                        dict.Add(LogKeyDefinitions.EntityId2, logItem.Entity2.EntityId);
                        dict.Add(LogKeyDefinitions.EntityType2, logItem.Entity2.EntityType);

                        if (logItem.Entity2.EntityType == LogMessageEntityType.SpecifiedByTypeName)
                        {
                            dict.Add(LogKeyDefinitions.EntityTypeName2, logItem.Entity2.EntityTypeName);
                        }
                        else
                        {
                            dict.Add(LogKeyDefinitions.EntityTypeName2, logItem.Entity2.EntityType.ToString());
                        }

                        if (!string.IsNullOrEmpty(logItem.Entity2.EntityValueName))
                        {
                            dict.Add(LogKeyDefinitions.EntityValueName2, logItem.Entity2.EntityValueName);
                        }
                    }

                    // RawUrl and AbsoluteUri are added independently; either may be absent.
                    if (logItem.Url != null)
                    {
                        if (!string.IsNullOrEmpty(logItem.Url.RawUrl))
                        {
                            dict.Add(LogKeyDefinitions.RawUrl, logItem.Url.RawUrl);
                        }

                        if (!string.IsNullOrEmpty(logItem.Url.AbsoluteUri))
                        {
                            dict.Add(LogKeyDefinitions.AbsoluteUri, logItem.Url.AbsoluteUri);
                        }
                    }

                    if (!string.IsNullOrEmpty(logItem.AdditionalInformation))
                    {
                        dict.Add(LogKeyDefinitions.AdditionalInformation, logItem.AdditionalInformation);
                    }

                    if (!string.IsNullOrEmpty(logItem.HearbeatMessage))
                    {
                        dict.Add(LogKeyDefinitions.Heartbeat, logItem.HearbeatMessage);
                    }

                    foreach (var property in logItem.Properties)
                    {
                        dict[property.Key] = property.Value;
                    }

                    // ThreadContext properties live per thread, so clearing first keeps keys from
                    // an earlier call on this thread, or any other code's keys on it, out of this
                    // event.
                    log4net.ThreadContext.Properties.Clear();
                    foreach (var d in dict)
                    {
                        log4net.ThreadContext.Properties[d.Key] = d.Value;
                    }

                    // An unmapped LogItemType throws, which the catch turns into a warning, and
                    // the count is then not incremented.
                    switch (logType)
                    {
                        case LogItemType.Fatal:
                            _logger.Fatal(logItem.Message, exception);
                            break;

                        case LogItemType.Error:
                            _logger.Error(logItem.Message, exception);
                            break;

                        case LogItemType.Warn:
                            _logger.Warn(logItem.Message, exception);
                            break;

                        case LogItemType.Info:
                            _logger.Info(logItem.Message, exception);
                            break;

                        case LogItemType.Debug:
                            _logger.Debug(logItem.Message, exception);
                            break;

                        default:
                            throw new Exception("LogItemType not implemented!");
                    }
                }

                // Interlocked because the static counter is shared by all instances across
                // threads. It counts every Log call that finished without throwing, even when
                // nothing went to log4net.
                System.Threading.Interlocked.Increment(ref _logCount);
            }
            catch (Exception e)
            {
                // Errors are not passed to the caller; they become a warning on the same log4net
                // logger with the exception attached.
                _logger.Warn("Unexpected error in VPLogger!", e);
            }
        }

        /// <summary>
        /// Reflects the log4net level of the wrapped logger, not UseDebugLogList.
        /// </summary>
        public bool IsDebugEnabled
        {
            get { return _logger.IsDebugEnabled; }
        }

        /// <summary>
        /// When false, Log still fills the debug list and the counter but sends nothing to log4net
        /// and leaves ThreadContext untouched.
        /// </summary>
        public bool EnableLogToLog4Net { get; set; }

        public bool UseDebugLogList { get; set; }

        /// <summary>
        /// Returns the live list, not a copy, and throws ArgumentException while UseDebugLogList is
        /// off.
        /// </summary>
        public List<VPLogItem> GetLogItems()
        {
            if (UseDebugLogList)
            {
                return _logItems;
            }

            throw new ArgumentException("UseDebugLogList not activated!");
        }

        /// <summary>
        /// Clears under the same lock Log uses to add; throws ArgumentException while
        /// UseDebugLogList is off.
        /// </summary>
        public void ClearLogItems()
        {
            if (UseDebugLogList)
            {
                lock (_logItems)
                {
                    _logItems.Clear();
                }
            }
            else
            {
                throw new ArgumentException("UseDebugLogList not activated!");
            }
        }

        /// <summary>
        /// Always false here, distinguishing this logger from the VPNullLogger that VPLogManager
        /// hands out when the null logger is configured.
        /// </summary>
        public bool IsNullLogger
        {
            get { return false; }
        }

        public log4net.Core.ILogger Logger
        {
            get { return _logger.Logger; }
        }

        public long LogCount
        {
            get
            {
                return _logCount;
            }
        }

        /// <summary>
        /// Starts from CreateParams and then writes the message, user id and entity fields into the
        /// User and Entity objects it holds; when RegisterCurrentUserApplyFunc is registered, those
        /// are the objects that function returned.
        /// </summary>
        private LogItemParam GetEntityParams(object message, string userId, string entityId, LogMessageEntityType entityType, string entityName)
        {
            var logItemParam = VPLogManager.CreateParams();

            logItemParam.Message = message;

            logItemParam.User.UserId = userId;

            logItemParam.Entity.EntityId = entityId;
            logItemParam.Entity.EntityType = entityType;
            logItemParam.Entity.EntityValueName = entityName;

            return logItemParam;
        }

        /// <summary>
        /// Defaults: output goes to log4net and the in-memory debug list is off.
        /// </summary>
        private void Init()
        {
            EnableLogToLog4Net = true;
            UseDebugLogList = false;
        }
    }
}
