/*
 * Data contract carried by the one-way Heartbeat operation, holding the application name, a
 * SecretVPMonitorPassword value and free-form additional text.
 */
using System.Runtime.Serialization;

namespace FenteVia.MonitoringServices.Contracts
{
    [DataContract]
    public class HeartbeatMessage
    {
        [DataMember]
        public string ApplicationName { get; set; }

        [DataMember]
        public string SecretVPMonitorPassword { get; set; }

        [DataMember]
        public string AdditionalInformation { get; set; }
    }
}
