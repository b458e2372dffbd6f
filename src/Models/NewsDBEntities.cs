/*
 * Entity Framework context over the site's database, exposing one set per entity type.
 */
using System.Data.Entity;

namespace ead_news.Models
{
    public class NewsDBEntities : DbContext
    {
        /// <summary>
        /// Runs once before the first context is built, so the null initializer applies to every
        /// instance and EF never creates or alters tables.
        /// </summary>
        static NewsDBEntities()
        {
            // the schema ships as App_Data/schema.sql: EF creates no tables
            Database.SetInitializer<NewsDBEntities>(null);
        }

        public NewsDBEntities() : base("name=NewsDBEntities")
        {
        }

        public virtual DbSet<User> Users { get; set; }
        public virtual DbSet<Post> Posts { get; set; }
        public virtual DbSet<Tag> Tags { get; set; }
        public virtual DbSet<Comment> Comments { get; set; }
        public virtual DbSet<Like> Likes { get; set; }
    }
}
