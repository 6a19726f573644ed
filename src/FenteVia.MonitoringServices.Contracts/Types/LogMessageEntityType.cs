/*
 * Entity kinds with explicit integer values 0 to 3 and 100, so each member keeps its number when
 * held as an int.
 */
namespace FenteVia.MonitoringServices.Contracts.Types
{
    public enum LogMessageEntityType
    {
        None = 0,
        Vendor = 1,
        Customer = 2,
        Partner = 3,
        SpecifiedByTypeName = 100
    }
}
