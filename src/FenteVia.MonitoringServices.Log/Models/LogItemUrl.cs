namespace FenteVia.MonitoringServices.Log.Models
{
    /// <summary>
    /// VPLogger writes each part only when it is non-empty, so either one may be left unset.
    /// </summary>
    public class LogItemUrl
    {
        /// <summary>
        /// Only the raw url without any host or port information (e.g. /abc/login)
        /// </summary>
        /// <remarks>
        /// When calling rest services (api's) e.g. /api/rest/...
        /// </remarks>
        public string RawUrl { get; set; }

        /// <summary>
        /// Absolute Uri with the full path and also host and port. For instance http://myservice.example:8080/abc/login
        /// </summary>
        public string AbsoluteUri { get; set; }
    }
}
