/*
 * Fixed names of the log4net context properties, plus two lists that sort them by value kind. The
 * twelve string keys and the two int keys together cover each of the fourteen constants exactly
 * once.
 */
using System.Collections.Generic;

namespace FenteVia.MonitoringServices.Log.Constants
{
    /// <summary>
    /// The keys VPLogger puts into the log4net context.
    /// </summary>
    public class LogKeyDefinitions
    {
        public const string UserId = "USERID";
        public const string UserName = "USERNAME";
        public const string EntityId = "ENTITYID";
        /// <summary>
        /// VPLogger stores the LogMessageEntityType enum value under this key and under
        /// EntityType2. The TypeName keys get either the custom name or the enum's ToString text.
        /// </summary>
        public const string EntityType = "ENTITYTYPE";
        public const string EntityTypeName = "ENTITYTYPENAME";
        public const string EntityValueName = "ENTITYVALUENAME";
        public const string EntityId2 = "ENTITYID2";
        public const string EntityType2 = "ENTITYTYPE2";
        public const string EntityTypeName2 = "ENTITYTYPENAME2";
        public const string EntityValueName2 = "ENTITYVALUENAME2";
        public const string RawUrl = "RAWURL";
        public const string AbsoluteUri = "ABSOLUTEURI";
        public const string AdditionalInformation = "ADDITIONALINFORMATION";
        public const string Heartbeat = "HEARTBEAT";

        /// <summary>
        /// The keys whose values are strings. The entity type keys are absent here because they
        /// hold enum values.
        /// </summary>
        public static List<string> GetDefaultStringKeys()
        {
            // A new list is built on every call, so a caller that adds or removes keys changes
            // only its own copy.
            return new List<string>
            {
                UserId,
                UserName,
                EntityId,
                EntityTypeName,
                EntityValueName,
                EntityId2,
                EntityTypeName2,
                EntityValueName2,
                RawUrl,
                AbsoluteUri,
                AdditionalInformation,
                Heartbeat
            };
        }

        public static List<string> GetDefaultIntKeys()
        {
            return new List<string>
            {
                EntityType,
                EntityType2
            };
        }
    }
}
