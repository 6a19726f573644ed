/*
 * Entity holding a client id and secret for one application, linked to its Application through the
 * ApplicationId foreign key.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Fentevia.LikeableWeb.FeedService.Data.Entities
{
    public class ApplicationClient
    {
        [Key]
        public string ApplicationClientId { get; set; }
        [ForeignKey("Application")]
        public string ApplicationId { get; set; }
        public virtual Application Application { get; set; }
        public string AppClientId { get; set; }
        public string AppClientSecret { get; set; }
    }
}
