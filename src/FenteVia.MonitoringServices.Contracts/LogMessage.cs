/*
 * Data contracts for a single log entry passed to IMonitorService.Log, plus the nested User,
 * Entity, Url and KeyValue records that an entry can refer to. Each nested member is a plain
 * reference that stays null unless the sender sets it. Entity appears twice, so one entry can name
 * two separate entities. KeyValues lets a sender attach extra named values that have no dedicated
 * field.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace FenteVia.MonitoringServices.Contracts
{
    [DataContract]
    public class LogMessage
    {
        [DataMember]
        public string ApplicationName { get; set; }

        [DataMember]
        public string Level { get; set; }

        [DataMember]
        public string LoggerName { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public string AdditionalInformation { get; set; }

        [DataMember]
        public string ExceptionString { get; set; }

        [DataMember]
        public string ExceptionSource { get; set; }

        /// <summary>
        /// A plain int, so an entry with no number set arrives as 0 rather than null.
        /// </summary>
        [DataMember]
        public int ExceptionNumber { get; set; }

        [DataMember]
        public string CustomerMessage { get; set; }

        [DataMember]
        public string SecretVPMonitorPassword { get; set; }

        /// <summary>
        /// A non-nullable DateTime, so an unset value is sent as DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime LogMessageDate { get; set; }

        [DataMember]
        public User User { get; set; }

        [DataMember]
        public Entity Entity { get; set; }

        [DataMember]
        public Entity Entity2 { get; set; }

        [DataMember]
        public Url Url { get; set; }

        [DataMember]
        public List<KeyValue> KeyValues { get; set; }
    }

    [DataContract]
    public class User
    {
        [DataMember]
        public string UserId { get; set; }

        [DataMember]
        public string UserName { get; set; }
    }

    [DataContract]
    public class Entity
    {
        [DataMember]
        public string EntityId { get; set; }

        [DataMember]
        public string EntityValueName { get; set; }

        /// <summary>
        /// Stored as an int rather than as the enum; LogMessageEntityType defines the values 0 to 3
        /// and 100.
        /// </summary>
        [DataMember]
        public int EntityType { get; set; }

        [DataMember]
        public string EntityTypeName { get; set; }
    }

    [DataContract]
    public class Url
    {
        [DataMember]
        public string RawUrl { get; set; }

        [DataMember]
        public string AbsoluteUri { get; set; }
    }

    [DataContract]
    public class KeyValue
    {
        [DataMember]
        public string Key { get; set; }

        /// <summary>
        /// Typed as object, so DataContractSerializer can only serialize a value whose runtime type
        /// is a primitive or a known type.
        /// </summary>
        [DataMember]
        public object Value { get; set; }

        [DataMember]
        public string DataTypeFullName { get; set; }
    }
}
