/*
 * Carries the user id and name attached to a log entry; ToString quotes both for plain-text
 * output.
 */
namespace FenteVia.MonitoringServices.Log.Models
{
    public class LogItemUser
    {
        public string UserId { get; set; }

        public string UserName { get; set; }

        public override string ToString()
        {
            return $"UserId: '{UserId}', UserName: '{UserName}'";
        }
    }
}
