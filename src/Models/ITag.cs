/*
 * Tag operations against NewsDBEntities, with one short-lived context per call. tagExists counts
 * rows with the name, and AddTag inserts a new row without checking for an existing one. GetTag
 * returns a tag whose posts carry their author, tags, likes and comments.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Web;

namespace ead_news.Models
{
    public interface ITag
    {
        Boolean tagExists(string tag);
        Tag AddTag(string tag);
        Tag GetTag(string tag);
    }
    public class TagRepository : ITag
    {
        public Boolean tagExists(string tag)
        {
            int count = 0;
            using (NewsDBEntities ctx = new NewsDBEntities())
            {
                // Any count above zero, duplicates included, reports the tag as existing.
                count = ctx.Tags.Where(m => m.Name == tag).Count();
            }
            if (count > 0)
                return true;
            return false;
        }
        public Tag AddTag(string tag)
        {

            Tag t = new Tag { Name = tag };
            
            using (NewsDBEntities ctx = new NewsDBEntities())
            {
                ctx.Tags.Add(t);
                ctx.SaveChanges();
            }
            
            // The returned tag is no longer tracked once the context is disposed.
            return t;
        }
        public Tag GetTag(string tag)
        {
            Tag currentTag = null;
            using (NewsDBEntities ctx = new NewsDBEntities())
            {
                // SQLite's EF provider cannot join two collections of the posts in one query (APPLY): the second query fills the tracked posts
                currentTag = ctx.Tags.Include(m => m.Posts).SingleOrDefault(x => x.Name == tag);
                PostRepository.Posts(ctx).Where(m => m.Tags.Any(x => x.Name == tag)).Load();
            }
            // Null when no tag has the name; a duplicated name makes SingleOrDefault throw.
            return currentTag;
        }
    } 
}
