/*
 * Carries the input for one VPLogger call. The constructor seeds it from
 * VPLogManager.RegisterCurrentUserApplyFunc when that is registered, taking over the objects the
 * function returns, so later changes made through this param also land on them. Otherwise it
 * starts with empty user, entity, URL and property objects.
 */
using System.Collections.Generic;

namespace FenteVia.MonitoringServices.Log.Models
{
    public class LogItemParam
    {
        public LogItemParam()
        {
            if (VPLogManager.RegisterCurrentUserApplyFunc != null)
            {
                var customParams = VPLogManager.RegisterCurrentUserApplyFunc();

                User = customParams.User;
                Entity = customParams.Entity;
                Entity2 = customParams.Entity2;
                Url = customParams.Url;
                Properties = customParams.Properties;
                AdditionalInformation = customParams.AdditionalInformation;
                HeartbeatMessage = customParams.HearbeatMessage;
            }
            else
            {
                // Without the function, AdditionalInformation, HeartbeatMessage and Message stay
                // null.
                User = new LogItemUser();
                Entity = new LogItemEntity();
                Entity2 = new LogItemEntity();
                Url = new LogItemUrl();
                Properties = new Dictionary<string, object>();
            }
        }

        public object Message { get; set; }

        public LogItemUser User { get; set; }

        public LogItemEntity Entity { get; set; }

        public LogItemEntity Entity2 { get; set; }

        public LogItemUrl Url { get; set; }

        public IDictionary<string, object> Properties { get; set; }

        public string AdditionalInformation { get; set; }

        public string HeartbeatMessage { get; set; }

        public override string ToString()
        {
            // Properties, AdditionalInformation and HeartbeatMessage are left out of this text.
            return $"Message: '{Message}', User: '{User}', Entity: '{Entity}', Entity2: '{Entity2}', Url: '{Url}'";
        }
    }
}
