using FenteVia.MonitoringServices.Contracts.Types;

namespace FenteVia.MonitoringServices.Log.Models
{
    /// <summary>
    /// When EntityType is Unknown, EntityTypeName gives the written type name. VPLogger forces
    /// Unknown whenever EntityTypeName is non-empty.
    /// </summary>
    public class LogItemEntity
    {
        public string EntityId { get; set; }

        public string EntityValueName { get; set; }

        public LogMessageEntityType EntityType { get; set; }

        /// <summary>
        /// Is used if LogMessageEntityType.Unknown resp. EntityType is set to Unknown
        /// </summary>
        public string EntityTypeName { get; set; }

        public override string ToString()
        {
            return $"EntityId: '{EntityId}', EntityValueName: '{EntityValueName}', EntityType: '{EntityType.ToString()}', EntityTypeName: '{EntityTypeName}'";
        }
    }
}
