/*
 * Post operations and an Entity Framework repository behind them, where each call opens and
 * disposes its own NewsDBEntities context. Reads go through Posts, which eagerly loads author,
 * tags, likes and comments; TagRepository.GetTag reuses it as well. AddPost sets the author and
 * swaps incoming tags for stored ones with the same name before saving. DeletePost loads the post
 * with its collections before removing it.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Web;

namespace ead_news.Models
{
    public interface IPost
    {
        Post GetPost(int id);
        List<Post> GetPostList();
        List<Post> GetPostList(string username);
        bool AddPost(Post p,int userId);
        bool IsPostLiked(int postId,int userId);
        bool DeletePost(int id);
    }
    public class PostRepository : IPost
    {
        // what the pages read of a post is loaded before the context closes
        internal static IQueryable<Post> Posts(NewsDBEntities ctx)
        {
            return ctx.Posts.Include(m => m.User).Include(m => m.Tags).Include(m => m.Likes).Include(m => m.Comments);
        }
        public Post GetPost(int id)
        {
            using (NewsDBEntities ctx = new NewsDBEntities())
            {
                // Returns null when no post has the id; more than one match throws.
                return Posts(ctx).SingleOrDefault(x => x.Id == id);
            }
        }
        public List<Post> GetPostList()
        {
            using (NewsDBEntities ctx = new NewsDBEntities())
            {
                return Posts(ctx).ToList();
            }
        }
        public List<Post> GetPostList(string username)
        {
            using (NewsDBEntities ctx = new NewsDBEntities())
            {
                // Matches the author by name rather than by id; an unknown name yields an empty
                // list.
                return Posts(ctx).Where(m => m.User.Name == username).ToList();
            }
        }
        public bool AddPost(Post p, int userId)
        {
            using (NewsDBEntities ctx = new NewsDBEntities())
            {
                // The userId argument replaces any author already set on p.
                p.AuthorID = userId;
                // a tag that already exists is linked, not stored again
                p.Tags = p.Tags.Select(t => ctx.Tags.SingleOrDefault(x => x.Name == t.Name) ?? t).ToList();
                // Tags found above are already tracked and stay as they are, while tags not found
                // are inserted with the post.
                ctx.Posts.Add(p);
                ctx.SaveChanges();
            }
            return true;
        }
        public bool IsPostLiked(int postId, int userId)
        {
            using (NewsDBEntities ctx = new NewsDBEntities())
            {
                return ctx.Likes.Any(m => m.PostId == postId && m.UserId == userId);
            }
        }
        public bool DeletePost(int id)
        {
            using (NewsDBEntities ctx = new NewsDBEntities())
            {
                // its likes, comments and tag links go with it
                ctx.Posts.Remove(Posts(ctx).Single(x => x.Id == id));
                // Single above throws when no post has the id, so nothing is saved in that case.
                ctx.SaveChanges();
            }
            return true;
        }
    }
}
