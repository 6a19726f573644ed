/*
 * Checks the logging wrapper that VPLogManager hands out over log4net. Loggers from every
 * GetLogger overload are distinct and are cached per call. Configure switches between a counting
 * null logger and real loggers, using either a flag or an app setting. The remaining tests read
 * back the events that CreateParams, the level methods and the entity helpers produce. The Capture
 * helper attaches a MemoryAppender to a named logger's log4net Logger so each test can inspect the
 * emitted LoggingEvents. The first test restores the non-null configuration in its finally block,
 * so the later tests in the shared collection get real loggers.
 */
namespace Fentevia.LikeableWeb.FeedService.Tests.Monitoring
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;
    using FenteVia.MonitoringServices.Contracts.Types;
    using FenteVia.MonitoringServices.Log;
    using FenteVia.MonitoringServices.Log.Constants;
    using FenteVia.MonitoringServices.Log.Models;
    using FenteVia.MonitoringServices.Log.Types;
    using log4net.Appender;
    using log4net.Core;
    using log4net.Repository.Hierarchy;
    using Xunit;

    /// <summary>
    /// VPLogManager and log4net hold static state, so every class touching them shares this collection.
    /// </summary>
    [Collection("Monitoring")]
    public class VPLogTests
    {
        /// <summary>
        /// App setting read by the parameterless Configure(); the test uses "false" as an accepted
        /// value and "yes" as a rejected one.
        /// </summary>
        private const string NullLoggerSetting = "FenteVia.MonitoringServices.UseNullLogger";

        /// <summary>
        /// Returns the wrapper together with an appender that sees only this logger's events,
        /// because each test passes its own name.
        /// </summary>
        private static (IVPLog Log, MemoryAppender Memory) Capture(string name)
        {
            var log = VPLogManager.GetLogger(name);
            // Casts to the log4net Hierarchy Logger because only that type exposes Level,
            // AddAppender and the owning Hierarchy.
            var logger = (Logger)log.Logger;
            // log4net's Hierarchy treats every level as disabled until Configured is set, so
            // without this the appender would receive nothing.
            logger.Hierarchy.Configured = true;
            // Level.All lets the Debug call in the level test through.
            logger.Level = Level.All;
            var memory = new MemoryAppender();
            logger.AddAppender(memory);
            return (log, memory);
        }

        /// <summary>
        /// Fetches a logger through five overloads, then switches to the null logger and back, and
        /// finally feeds Configure an invalid setting.
        /// </summary>
        [Fact]
        public void GetLoggerCachesEveryOverloadAndConfigureSwitchesToNullLogger()
        {
            // A freshly created repository with a unique name means the repository overloads
            // cannot return a logger cached by an earlier test.
            var repository = log4net.LogManager.CreateRepository("mon-" + Guid.NewGuid()).Name;
            var gets = new Func<IVPLog>[]
            {
                () => VPLogManager.GetLogger(repository, typeof(VPLogTests)),
                () => VPLogManager.GetLogger(repository, "mon.cache"),
                () => VPLogManager.GetLogger(typeof(VPLogTests).Assembly, typeof(VPLogTests)),
                () => VPLogManager.GetLogger("mon.cache"),
                () => VPLogManager.GetLogger(typeof(VPLogTests))
            };
            // First round: one logger per overload, in array order.
            var loggers = gets.Select(get => get()).ToList();
            Assert.All(loggers, log => Assert.False(log.IsNullLogger));
            // No duplicates, so "mon.cache" in the new repository and in the default one are
            // separate loggers, as are the assembly+type and type-only loggers.
            Assert.Equal(loggers.Count, loggers.Distinct().Count());
            // A second round yields equal loggers in the same order, which is the caching under
            // test.
            Assert.Equal(loggers, gets.Select(get => get()));
            // Index 1 is the repository+name overload, so the logger is bound to the new
            // repository.
            Assert.Equal(repository, loggers[1].Logger.Repository.Name);

            try
            {
                VPLogManager.Configure(true);
                var nullLog = VPLogManager.GetLogger("mon.cache");
                // The null logger's count is read before the calls so the check is relative.
                var count = nullLog.LogCount;
                nullLog.Info("x");
                nullLog.LogCustomer(LogItemType.Error, "x", "u", "c", "n");
                nullLog.Heartbeat("h");
                // Three calls but a rise of two: the assertion expects one of them to go
                // uncounted.
                Assert.Equal(count + 2, nullLog.LogCount);

                ConfigurationManager.AppSettings.Set(NullLoggerSetting, "false");
                // Configure() re-reads the setting, and "false" brings back real loggers.
                VPLogManager.Configure();
                // The same instance as before the switch comes back, so the cache outlives the
                // null-logger period.
                Assert.Same(loggers[3], VPLogManager.GetLogger("mon.cache"));

                ConfigurationManager.AppSettings.Set(NullLoggerSetting, "yes");
                // A value that is not a boolean text makes Configure throw.
                Assert.Throws<ArgumentException>(() => VPLogManager.Configure());
            }
            finally
            {
                // Both the setting and the configuration are restored, otherwise every later test
                // in the collection would log through the null logger.
                ConfigurationManager.AppSettings.Set(NullLoggerSetting, "false");
                VPLogManager.Configure(false);
            }
        }

        [Fact]
        public void EachLevelWritesMessageWithContextPropertiesAndDefaults()
        {
            var (log, memory) = Capture("mon.levels");
            // Turns on the in-memory list that GetLogItems reads; without it GetLogItems throws,
            // as the rules test shows.
            log.UseDebugLogList = true;
            // The registered function's AdditionalInformation is merged into every event; the
            // function is static state, so the finally block clears it.
            VPLogManager.RegisterCurrentUserApplyFunc = () => new LogItemCustomParam { AdditionalInformation = "service" };
            try
            {
                // The first entity maps to the unsuffixed keys, the second to the keys ending in
                // 2.
                var param = VPLogManager.CreateParams("order", new LogItemUser { UserId = "u7", UserName = "Bob" },
                    new LogItemEntity { EntityId = "e1", EntityType = LogMessageEntityType.Partner, EntityValueName = "P" },
                    new LogItemEntity { EntityId = "e2", EntityType = LogMessageEntityType.Vendor },
                    new LogItemUrl { RawUrl = "/r", AbsoluteUri = "http://localhost/r" },
                    new Dictionary<string, object> { { "Custom", 5 } });
                // One call per level, in the order the assertion below expects.
                log.Fatal(param);
                log.Error(param);
                log.Warn(param);
                log.Info(param);
                log.Debug(param);
            }
            finally
            {
                VPLogManager.RegisterCurrentUserApplyFunc = null;
            }

            var events = memory.GetEvents();
            Assert.Equal(new[] { Level.Fatal, Level.Error, Level.Warn, Level.Info, Level.Debug }, events.Select(e => e.Level));
            Assert.All(events, e => Assert.Equal("order", e.MessageObject));
            // The type names are the enum member names, and the custom entry keeps its own key and
            // value.
            var expected = new Dictionary<string, object>
            {
                [LogKeyDefinitions.UserId] = "u7", [LogKeyDefinitions.UserName] = "Bob", [LogKeyDefinitions.EntityId] = "e1",
                [LogKeyDefinitions.EntityType] = LogMessageEntityType.Partner, [LogKeyDefinitions.EntityTypeName] = "Partner",
                [LogKeyDefinitions.EntityValueName] = "P", [LogKeyDefinitions.EntityId2] = "e2",
                [LogKeyDefinitions.EntityType2] = LogMessageEntityType.Vendor, [LogKeyDefinitions.EntityTypeName2] = "Vendor",
                [LogKeyDefinitions.RawUrl] = "/r", [LogKeyDefinitions.AbsoluteUri] = "http://localhost/r",
                [LogKeyDefinitions.AdditionalInformation] = "service", ["Custom"] = 5
            };
            // Only the Debug event is checked, since all five share the same parameters; keys
            // absent from this map are not checked.
            Assert.All(expected, pair => Assert.Equal(pair.Value, events[4].Properties[pair.Key]));

            var items = log.GetLogItems();
            Assert.Equal(new[] { LogItemType.Fatal, LogItemType.Error, LogItemType.Warn, LogItemType.Info, LogItemType.Debug }, items.Select(i => i.LogType));
            // The value's full CLR type name is recorded, so 5 is listed as System.Int32.
            Assert.Equal("System.Int32", items[0].LogItem.PropertyValueTypes["Custom"]);
            log.ClearLogItems();
            Assert.Empty(log.GetLogItems());
        }

        /// <summary>
        /// The vendor and customer helpers take a level, a message, a user id, an entity id and a
        /// value name; Heartbeat takes only a text.
        /// </summary>
        [Fact]
        public void VendorCustomerAndHeartbeatEntries()
        {
            var (log, memory) = Capture("mon.entities");
            log.LogVendor(LogItemType.Warn, "late", "u1", "v1", "Acme");
            log.LogCustomer(LogItemType.Error, "blocked", "u1", "c1", "Berta");
            log.Heartbeat("alive");

            var events = memory.GetEvents();
            // Heartbeat writes at Info level.
            Assert.Equal(new[] { Level.Warn, Level.Error, Level.Info }, events.Select(e => e.Level));
            Assert.Equal(new object[] { LogMessageEntityType.Vendor, "v1", "Acme", LogMessageEntityType.Customer, "c1", "Berta", "alive" },
                new[] { events[0].Properties["ENTITYTYPE"], events[0].Properties["ENTITYID"], events[0].Properties["ENTITYVALUENAME"],
                    events[1].Properties["ENTITYTYPE"], events[1].Properties["ENTITYID"], events[1].Properties["ENTITYVALUENAME"],
                    events[2].Properties["HEARTBEAT"] });
        }

        /// <summary>
        /// Tests an explicit entity type name, a custom key that clashes with a built-in one, and
        /// GetLogItems on a logger without the debug list.
        /// </summary>
        [Fact]
        public void RulesForTypeNamesDuplicateKeysAndTheDebugList()
        {
            var (log, memory) = Capture("mon.rules");
            // Setting EntityTypeName turns the logged type into SpecifiedByTypeName and keeps the
            // given name.
            log.Info(VPLogManager.CreateParams("named", entity: new LogItemEntity { EntityId = "e", EntityType = LogMessageEntityType.Vendor, EntityTypeName = "Shop" }));
            // The custom "USERID" entry collides with the user's id; the event is still written
            // and the custom value is the one stored.
            log.Info(VPLogManager.CreateParams("clash", new LogItemUser { UserId = "u" }, properties: new Dictionary<string, object> { { "USERID", "other" } }));

            var events = memory.GetEvents();
            Assert.Equal(new object[] { LogMessageEntityType.SpecifiedByTypeName, "Shop", Level.Info, "clash", "other" },
                new[] { events[0].Properties["ENTITYTYPE"], events[0].Properties["ENTITYTYPENAME"], events[1].Level, events[1].MessageObject, events[1].Properties["USERID"] });
            // This logger never set UseDebugLogList, so reading the items throws.
            Assert.Throws<ArgumentException>(() => log.GetLogItems());
        }
    }
}
