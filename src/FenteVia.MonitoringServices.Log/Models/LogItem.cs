/*
 * Holds the fully built data of one log call as assembled by VPLogger.Log: message, user, two
 * entities, URL, custom properties and text fields. The constructor creates empty sub-objects and
 * dictionaries, so Properties and PropertyValueTypes can be added to straight away.
 */
using System.Collections.Generic;

namespace FenteVia.MonitoringServices.Log.Models
{
    public class LogItem
    {
        public LogItem()
        {
            User = new LogItemUser();
            Entity = new LogItemEntity();
            Entity2 = new LogItemEntity();
            Url = new LogItemUrl();
            Properties = new Dictionary<string, object>();
            PropertyValueTypes = new Dictionary<string, string>();
        }

        public object Message { get; set; }

        public string MessageValueType { get; set; }

        public LogItemUser User { get; set; }

        public LogItemEntity Entity { get; set; }

        public LogItemEntity Entity2 { get; set; }

        public LogItemUrl Url { get; set; }

        public IDictionary<string, object> Properties { get; set; }

        /// <summary>
        /// Per property key, the full type name of its value; VPLogger fills it alongside
        /// Properties, e.g. Count = 3 gives System.Int32.
        /// </summary>
        public IDictionary<string, string> PropertyValueTypes { get; set; }

        public string AdditionalInformation { get; set; }

        public string HearbeatMessage { get; set; }

        /// <summary>
        /// Joins properties as key - value pairs separated by commas, e.g. {a: 1, b: 2} gives a -
        /// 1, b - 2; Entity2, Url and the text fields are left out.
        /// </summary>
        public override string ToString()
        {
            var propertiesText = string.Empty;
            foreach (var keyValuePair in Properties)
            {
                if (!string.IsNullOrEmpty(propertiesText))
                {
                    propertiesText += ", ";
                }

                propertiesText += keyValuePair.Key + " - " + keyValuePair.Value;
            }

            return $"Message: '{Message}', User: '{User}', Entity: '{Entity}', Properties: '{propertiesText}'";
        }
    }
}
