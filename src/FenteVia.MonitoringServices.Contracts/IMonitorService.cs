/*
 * WCF service contract whose two operations are both one-way, so callers of Log or Heartbeat get
 * no reply message back.
 */
using System.ServiceModel;

namespace FenteVia.MonitoringServices.Contracts
{
	[ServiceContract]
	public interface IMonitorService
	{
		[OperationContract(IsOneWay = true)]
		void Log(LogMessage logMessage);

		[OperationContract(IsOneWay = true)]
		void Heartbeat(HeartbeatMessage heartbeatMessage);
	}
}
