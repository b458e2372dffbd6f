/*
 * Entity for a news post, holding its author key, date and the collections of comments, likes and
 * tags attached to it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace ead_news.Models
{
    public class Post
    {
        /// <summary>
        /// Collections start empty so callers can add tags before saving, as the tests do with
        /// Tags.Add.
        /// </summary>
        public Post()
        {
            this.Comments = new HashSet<Comment>();
            this.Likes = new HashSet<Like>();
            this.Tags = new HashSet<Tag>();
        }

        public int Id { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public DateTime Date { get; set; }
        /// <summary>
        /// Names AuthorID as the key behind the User navigation, because its name does not follow
        /// EF's UserId convention.
        /// </summary>
        [ForeignKey("User")]
        public int AuthorID { get; set; }

        public virtual User User { get; set; }
        public virtual ICollection<Comment> Comments { get; set; }
        public virtual ICollection<Like> Likes { get; set; }
        public virtual ICollection<Tag> Tags { get; set; }
    }
}
