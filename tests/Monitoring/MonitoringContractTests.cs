/*
 * Checks that the monitoring contracts survive a DataContractSerializer round trip and that
 * FakeRestService keeps what it is sent. RoundTrip writes a value to a memory stream and reads it
 * back as a new object.
 */
namespace Fentevia.LikeableWeb.FeedService.Tests.Monitoring
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using FenteVia.MonitoringServices.Contracts;
    using FenteVia.MonitoringServices.Contracts.RestService;
    using FenteVia.MonitoringServices.Log.Appender;
    using Xunit;

    public class MonitoringContractTests
    {
        private static T RoundTrip<T>(T value)
        {
            var serializer = new DataContractSerializer(typeof(T));
            using var stream = new MemoryStream();
            serializer.WriteObject(stream, value);
            // Rewinds the stream so that reading starts at the written data.
            stream.Position = 0;
            return (T)serializer.ReadObject(stream);
        }

        [Fact]
        public void ContractsSerializeAndNewListsGetNewIds()
        {
            var list = new LogMessageList();
            list.LogMessages.Add(new LogMessage
            {
                Message = "m",
                User = new User { UserId = "u" },
                Entity = new Entity { EntityType = 2, EntityTypeName = "Customer" },
                KeyValues = new List<KeyValue> { new KeyValue { Key = "k", Value = 5, DataTypeFullName = "System.Int32" } }
            });

            var copy = RoundTrip(list);
            var message = copy.LogMessages.Single();
            // The list id survives the round trip instead of being replaced.
            Assert.Equal(list.LogListId, copy.LogListId);
            // The boxed key value must come back as an Int32, because equality with (object)5
            // fails for any other numeric type.
            Assert.Equal(("m", "u", 2, (object)5), (message.Message, message.User.UserId, message.Entity.EntityType, message.KeyValues[0].Value));
            Assert.Equal("app", RoundTrip(new HeartbeatMessage { ApplicationName = "app" }).ApplicationName);
            // Each new list gets an id of its own.
            Assert.NotEqual(list.LogListId, new LogMessageList().LogListId);
        }

        [Fact]
        public void FakeRestServiceRecordsWhatItIsSent()
        {
            var rest = new FakeRestService();
            var message = new LogMessage { KeyValues = new List<KeyValue> { new KeyValue { Key = "k", Value = 1 } } };
            var list = new LogMessageList();
            var heartbeat = new HeartbeatMessage();

            Assert.True(rest.SendLogMessage(message).IsSuccess);
            Assert.True(rest.SendLogMessages(list).IsSuccess);
            Assert.True(rest.SendHeartbeatMessage(heartbeat).IsSuccess);
            // Same checks identity, so the fake keeps the very objects passed in.
            Assert.Same(message, rest.LogMessages.Single());
            Assert.Same(list, rest.LogMessageList.Single());
            Assert.Same(heartbeat, rest.HeartbeatMessages.Single());

            // Built with false, the fake still answers but records nothing.
            var quiet = new FakeRestService(false);
            quiet.SendLogMessage(message);
            Assert.Empty(quiet.LogMessages);
        }
    }
}
