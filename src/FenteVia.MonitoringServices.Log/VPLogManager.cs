using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using FenteVia.MonitoringServices.Log.Models;

namespace FenteVia.MonitoringServices.Log
{
    /// <summary>
    /// Caches one VPLogger per distinct lookup key and serves VPNullLogger when the null-logger
    /// mode is set.
    /// </summary>
    public class VPLogManager
    {
        /// <summary>
        /// Read without the lock, so a Configure call on another thread may not be seen straight
        /// away.
        /// </summary>
        static bool _useNullLogger;
        private static readonly List<VPLogHandlerItem> LoggerHandlerList = new List<VPLogHandlerItem>();
        private static readonly object Locker = new object();

        public static IVPLog GetLogger(string name)
        {
            if (_useNullLogger)
            {
                // Null loggers are not cached; every call returns a new instance.
                return new VPNullLogger();
            }
            
            lock (Locker)
            {
                // Entries added by a different overload, for example one keyed by Type, never
                // match a name lookup even if they name the same logger.
                var item = LoggerHandlerList.FirstOrDefault(x => x.Name == name && x.Repository == null);
                if (item == null)
                {
                    item = new VPLogHandlerItem()
                    {
                        Name = name,
                        Logger = new VPLogger(name)
                    };
                    LoggerHandlerList.Add(item);
                }
				
				return item.Logger;
            }            
        }

        public static IVPLog GetLogger(Type type)
        {
            if (_useNullLogger)
            {
                return new VPNullLogger();
            }

            lock (Locker)
            {
                var item = LoggerHandlerList.FirstOrDefault(x => x.Type == type && x.Repository == null && x.Assembly == null);
                if (item == null)
                {
                    item = new VPLogHandlerItem()
                    {
                        Type = type,
                        Logger = new VPLogger(type)
                    };

                    LoggerHandlerList.Add(item);
                }

                return item.Logger;
            }
        }

        public static IVPLog GetLogger(string repository, Type type)
        {
            if (_useNullLogger)
            {
                return new VPNullLogger();
            }
            
            lock (Locker)
            {
                var item = LoggerHandlerList.FirstOrDefault(x => x.Repository == repository && x.Type == type);
                if (item == null)
                {
                    item = new VPLogHandlerItem()
                    {
                        Repository = repository,
                        Type = type,
                        Logger = new VPLogger(repository, type)
                    };

                    LoggerHandlerList.Add(item);
                }

                return item.Logger;
            }
        }

        /// <summary>
        /// Gets or Sets the function that provides the default log parameters.
        /// This property can be used to activate the ApplyFunc if
        /// no user context is available. For instance in service scenarios.
        /// </summary>
        // ReSharper disable once InconsistentNaming
        public static Func<LogItemCustomParam> RegisterCurrentUserApplyFunc { get; set; }
        

        /// <summary>
        /// Builds the a new instance of IVPLog with the given repository and name.
        /// </summary>
        /// <param name="repository">The repository to create the logger for.</param>
        /// <param name="name">The name of the logger to create.</param>
        /// <returns>The IVPLog logger for the named logger in the repository.</returns>
        /// <remarks>
        /// <para>
        /// If the named logger already exists, then the existing instance will be
        /// returned. Otherwise, a new instance is created.
        /// </para>
        /// <para>
        /// By default, loggers do not have a set level but inherit
        /// it from the hierarchy. This is one of the central features of 
        /// Apache log4net.
        /// </para>
        /// </remarks>                        
        public static IVPLog GetLogger(string repository, string name)
        {
            if (_useNullLogger)
            {
                return new VPNullLogger();
            }

            lock (Locker)
            {
                var item = LoggerHandlerList.FirstOrDefault(x => x.Repository == repository && x.Name == name);
                if (item == null)
                {
                    item = new VPLogHandlerItem()
                    {
                        Repository = repository,
                        Name = name,
                        Logger = new VPLogger(repository, name)
                    };

                    LoggerHandlerList.Add(item);
                }

                return item.Logger;
            }
        }

        /// <summary>
        /// Returns a IVPLoggerinstance for the specified type in the assembly.
        /// </summary>
        /// <param name="type">
        /// The type from which to derive the name of the logger.
        /// </param>
        /// <returns>An logger.</returns>
        public static IVPLog GetLogger(System.Reflection.Assembly repositoryAssembly, Type type)
        {
            if (_useNullLogger)
            {
                return new VPNullLogger();
            }

            lock (Locker)
            {
                var item = LoggerHandlerList.FirstOrDefault(x => x.Assembly == repositoryAssembly && x.Type == type);
                if (item == null)
                {
                    item = new VPLogHandlerItem()
                    {
                        Assembly = repositoryAssembly,
                        Type = type,
                        Logger = new VPLogger(repositoryAssembly, type)
                    };

                    LoggerHandlerList.Add(item);
                }

                return item.Logger;
            }
        }

        /// <summary>
        /// Pass null to read the app setting. A missing setting keeps the current mode, and a value
        /// that is not a boolean throws.
        /// </summary>
        public static void Configure(bool? useNullLogger = null)
        {
            if (useNullLogger == null)
            {
                // read from vp settings
                var val = ConfigurationManager.AppSettings["FenteVia.MonitoringServices.UseNullLogger"];
                if (val != null)
                {
                    // TryParse writes false into the field even when parsing fails, just before
                    // the throw.
                    if (!bool.TryParse(val, out _useNullLogger))
                    {
                        throw new ArgumentException(
                            "FenteVia.MonitoringServices.UseNullLogger must be a boolean!");
                    }
                }
            }
            else
            {
                _useNullLogger = useNullLogger.Value;
            }

            // log4net is configured only in real-logger mode. Loggers cached before a switch to
            // null mode are still handed out once null mode is turned off again.
            if (!_useNullLogger)
            {
                // log4net configure
                log4net.Config.XmlConfigurator.Configure();
            }
        }

        /// <summary>
        /// A null argument keeps the default that the LogItemParam constructor set, so null can
        /// never clear a default supplied by RegisterCurrentUserApplyFunc.
        /// </summary>
        public static LogItemParam CreateParams(object message = null, LogItemUser user = null, LogItemEntity entity = null, LogItemEntity entity2 = null, LogItemUrl url = null, 
            Dictionary<string, object> properties = null, string additionalInformation = null, string heartbeatMessage = null)
        {
            var logItemParam = new LogItemParam();
            
            if (message != null)
            {
                logItemParam.Message = message;
            }

            if (additionalInformation != null)
            {
                logItemParam.AdditionalInformation = additionalInformation;
            }

            if (heartbeatMessage != null)
            {
                logItemParam.HeartbeatMessage = heartbeatMessage;
            }

            if (user != null)
            {
                logItemParam.User = user;
            }

            if (entity != null)
            {
                logItemParam.Entity = entity;
            }

            if (entity2 != null)
            {
                logItemParam.Entity2 = entity2;
            }

            if (url != null)
            {
                logItemParam.Url = url;
            }

            if (properties != null)
            {
                logItemParam.Properties = properties;
            }

            return logItemParam;
        }
    }

    /// <summary>
    /// Lookup key and logger pair. Only the fields that match the overload used are filled; the
    /// rest stay null.
    /// </summary>
    public class VPLogHandlerItem
    {
        public string Name { get; set; }

        public Type Type { get; set; }

        public string Repository { get; set; }

        public System.Reflection.Assembly Assembly { get; set; }

        public IVPLog Logger { get; set; }
    }
}
