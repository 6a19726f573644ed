// Stand-in for the EF6 MySQL provider (MySql.Data.EntityFramework, not served on NuGet): registers the provider below and MySqlConnector's factory.
using System.Data.Entity;
using MySqlConnector;

namespace MySql.Data.EntityFramework
{
    /// <summary>
    /// Register with DbConfiguration.SetConfiguration(new MySqlEFConfiguration()) before the first context is used.
    /// </summary>
    public class MySqlEFConfiguration : DbConfiguration
    {
        public const string ProviderName = "MySql.Data.MySqlClient";

        public MySqlEFConfiguration()
        {
            SetProviderServices(ProviderName, MySqlProviderServices.Instance);
            SetProviderFactory(ProviderName, MySqlConnectorFactory.Instance);
        }
    }
}
