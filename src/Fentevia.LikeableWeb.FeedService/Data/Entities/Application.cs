/*
 * Models an application row keyed by ApplicationId. It belongs to one Account through AccountId
 * and holds a collection of ApplicationClient rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fentevia.LikeableWeb.FeedService.Data.Entities
{
    public class Application
    {
        public Application()
        {
            // Starting with an empty collection lets code add clients to a new Application without
            // a null check.
            ApplicationClients = new Collection<ApplicationClient>();
        }

        [Key]
        public string ApplicationId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime Created { get; set; }
        [ForeignKey("Account")]
        public string AccountId { get; set; }
        public virtual Account Account { get; set; }

        public virtual ICollection<ApplicationClient> ApplicationClients { get; set; }
    }
}
