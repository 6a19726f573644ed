namespace FenteVia.MonitoringServices.Contracts.RestService
{
    /// <summary>
    /// Outcome of one IRestService call.
    /// </summary>
    public class RestResult
    {
        public bool IsSuccess { get; set; }

        public string StatusDescription { get; set; }
    }
}
