/*
 * Attribute that sets numeric precision and scale on a property; ConfigureModelBuilder must run
 * while the model is built to apply it to every marked property.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Configuration;
using System.Linq;
using System.Reflection;

namespace Fentevia.LikeableWeb.FeedService.Data.Entities
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class DataTypePrecision : Attribute
    {
        public Byte Precision { get; set; }
        public Byte Scale { get; set; }
        public DataTypePrecision(Byte precision, Byte scale) { Precision = precision; Scale = scale; }
        /// <summary>
        /// Example: [DataTypePrecision(18, 2)] maps the column to 18 digits, 2 of them after the
        /// point.
        /// </summary>
        public static void ConfigureModelBuilder(DbModelBuilder modelBuilder)
        {
            modelBuilder.Properties().Where(x => x.GetCustomAttributes(false).OfType<DataTypePrecision>().Any()).Configure(c =>
            {
                c.HasPrecision(c.ClrPropertyInfo.GetCustomAttributes(false).OfType<DataTypePrecision>().First().Precision, c.ClrPropertyInfo.GetCustomAttributes(false).OfType<DataTypePrecision>().First().Scale);
            });
        }
    }
}
