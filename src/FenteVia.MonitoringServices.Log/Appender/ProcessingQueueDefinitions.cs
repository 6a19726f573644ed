/*
 * Groups three compile-time constants, two in milliseconds and one factor, for shared use.
 */
namespace FenteVia.MonitoringServices.Log.Appender
{
    public class ProcessingQueueDefinitions
    {
        public const int SleepInMs = 1000;

        public const double SleepFactor = 1.5;

        public const int SleepCalcTimesUpInMs = 60000;
    }
}
