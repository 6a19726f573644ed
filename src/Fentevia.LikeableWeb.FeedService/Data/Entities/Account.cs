/*
 * Entity for an account that owns applications; the constructor starts Applications as an empty
 * collection so items can be added right away.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Collections.ObjectModel;

namespace Fentevia.LikeableWeb.FeedService.Data.Entities
{
    public class Account
    {
        public Account()
        {
            Applications = new Collection<Application>();
        }

        [Key]
        public string AccountId { get; set; }
        public string Name { get; set; }
        public DateTime Created { get; set; }

        public virtual ICollection<Application> Applications { get; set; }
    }
}
