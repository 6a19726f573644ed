using System;
using System.Collections.Generic;
using FenteVia.MonitoringServices.Contracts;
using FenteVia.MonitoringServices.Contracts.Types;
using FenteVia.MonitoringServices.Log;
using FenteVia.MonitoringServices.Log.Appender;
using FenteVia.MonitoringServices.Log.Models;
using FenteVia.MonitoringServices.Log.Types;
using Newtonsoft.Json;

// Shows the monitoring log library: context properties reach the log4net pattern, the debug list
// keeps the entries, and FakeRestService records what it is sent.
// Reads the app setting and configures log4net from App.config, whose log4net section is log4net.config.
VPLogManager.Configure();

var log = VPLogManager.GetLogger("MonitoringExample");
log.UseDebugLogList = true;

log.Info(VPLogManager.CreateParams("Order placed",
    new LogItemUser { UserId = "u-17", UserName = "anna" },
    new LogItemEntity { EntityId = "o-42", EntityTypeName = "Order", EntityValueName = "Order 42" },
    url: new LogItemUrl { RawUrl = "/shop/order/42" },
    properties: new Dictionary<string, object> { { "Shop", "Vienna" } }));
log.LogVendor(LogItemType.Warn, "Vendor late", "u-17", "v-3", "Acme");
log.LogCustomer(LogItemType.Error, "Customer blocked", "u-17", "c-9", "Berta");
log.Heartbeat("alive");

Console.WriteLine("Debug list:");
foreach (var item in log.GetLogItems())
{
    Console.WriteLine("  " + item);
}

var rest = new FakeRestService();
var result = rest.SendLogMessage(new LogMessage
{
    ApplicationName = "MonitoringExample",
    Level = "INFO",
    Message = "Order placed",
    LogMessageDate = DateTime.UtcNow,
    User = new User { UserId = "u-17", UserName = "anna" },
    Entity = new Entity { EntityId = "o-42", EntityType = (int)LogMessageEntityType.SpecifiedByTypeName, EntityTypeName = "Order" }
});
Console.WriteLine($"Sent: {result.IsSuccess} {result.StatusDescription}, recorded {rest.LogMessages.Count}:");
Console.WriteLine(JsonConvert.SerializeObject(rest.LogMessages[0]));
