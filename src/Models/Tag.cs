/*
 * Entity for a tag name; its Posts set mirrors Post.Tags, forming a many-to-many link.
 */
using System.Collections.Generic;

namespace ead_news.Models
{
    public class Tag
    {
        public Tag()
        {
            this.Posts = new HashSet<Post>();
        }

        public int Id { get; set; }
        public string Name { get; set; }

        public virtual ICollection<Post> Posts { get; set; }
    }
}
