using FenteVia.MonitoringServices.Contracts.Types;

namespace FenteVia.MonitoringServices.Log.Models
{
    /// <summary>
    /// When EntityType is SpecifiedByTypeName, EntityTypeName gives the written type name.
    /// VPLogger forces SpecifiedByTypeName whenever EntityTypeName is non-empty.
    /// </summary>
    public class LogItemEntity
    {
        public string EntityId { get; set; }

        public string EntityValueName { get; set; }

        public LogMessageEntityType EntityType { get; set; }

        /// <summary>
        /// Is used if EntityType is set to LogMessageEntityType.SpecifiedByTypeName
        /// </summary>
        public string EntityTypeName { get; set; }

        public override string ToString()
        {
            return $"EntityId: '{EntityId}', EntityValueName: '{EntityValueName}', EntityType: '{EntityType.ToString()}', EntityTypeName: '{EntityTypeName}'";
        }
    }
}
