/*
 * Entity for a user who belongs to an account through the AccountId foreign key, with name, email,
 * description and creation time.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fentevia.LikeableWeb.FeedService.Data.Entities
{
    public class User
    {
        [Key]
        public string UserId { get; set; }
        [ForeignKey("Account")]
        public string AccountId { get; set; }
        public virtual Account Account { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string Description { get; set; }
        public DateTime Created { get; set; }
    }
}
