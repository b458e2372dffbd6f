/*
 * Exercises the repositories directly against the site's database, checking users, posts, likes
 * and tags through their public calls. Each test uses its own names, such as repo_a to repo_e, so
 * tests don't collide in the shared database. LikeAndComment is also used by SiteTests to seed the
 * like and comment totals that the site pages show.
 */
using System;
using System.IO;
using System.Linq;
using ead_news.Models;
using Xunit;

namespace ead_news.Tests
{
    // runs against the site's database, made fresh from App_Data/schema.sql by test.sh
    public class RepositoryTests
    {
        UserRepository users = new UserRepository();
        PostRepository posts = new PostRepository();

        static RepositoryTests()
        {
            // Sets DataDirectory to the site's App_Data folder, resolved from the test run
            // directory, before any test instance exists.
            AppDomain.CurrentDomain.SetData("DataDirectory", Path.GetFullPath("../../src/App_Data"));
        }

        // no job of the site writes likes or comments
        internal static void LikeAndComment(int postId, int userId)
        {
            // Both rows go in one SaveChanges, so they are committed together.
            using (NewsDBEntities ctx = new NewsDBEntities())
            {
                ctx.Likes.Add(new Like { PostId = postId, UserId = userId });
                ctx.Comments.Add(new Comment { PostId = postId, UserId = userId });
                ctx.SaveChanges();
            }
        }

        User NewUser(string name)
        {
            User u = new User { Name = name, Password = "pw" };
            // The tests rely on AddUser filling in u.Id on this same object, which later
            // assertions compare against.
            users.AddUser(u);
            return u;
        }

        [Fact]
        public void User_AddUser_UsernameExists_login_GetUserId()
        {
            NewUser("repo_a");
            Assert.False(users.UsernameExists("repo_b"));
            User u = NewUser("repo_b");
            Assert.True(users.UsernameExists("repo_b"));
            Assert.Equal(u.Id, users.login(new User { Name = "repo_b", Password = "pw" }).Id);
            // A wrong password must surface as InvalidOperationException, the failure
            // UserController.login catches to show its error message.
            Assert.Throws<InvalidOperationException>(() => users.login(new User { Name = "repo_b", Password = "bad" }));
            Assert.Equal(u.Id, users.GetUserId("repo_b"));
        }

        Post NewPost(User u)
        {
            // Title and tag both take the user's name, so each test's post and tag are distinct
            // and can be found again by name.
            Post p = new Post { Title = u.Name, Date = DateTime.Now };
            p.Tags.Add(new Tag { Name = u.Name });
            posts.AddPost(p, u.Id);
            return p;
        }

        [Fact]
        public void User_GetUser_UpdateUser()
        {
            User u = NewUser("repo_c");
            NewPost(u);
            u.Email = "c@example.org";
            users.UpdateUser(u.Id, u);
            Assert.Equal("c@example.org", users.GetUser(u.Id).Email);
            Assert.Equal("repo_c", users.GetUser(u.Id).Posts.Single().Title);
        }

        [Fact]
        public void Post_IsPostLiked_DeletePost()
        {
            User u = NewUser("repo_d");
            Post p = NewPost(u);
            LikeAndComment(p.Id, u.Id);
            Assert.True(posts.IsPostLiked(p.Id, u.Id));
            Assert.False(posts.IsPostLiked(p.Id, NewUser("repo_e").Id));
            posts.DeletePost(p.Id);
            Assert.False(posts.IsPostLiked(p.Id, u.Id));
            // The tag itself is still returned after the delete but lists no posts, so deleting a
            // post leaves its tags in place.
            Assert.Empty(new TagRepository().GetTag("repo_d").Posts);
        }

        [Fact]
        public void Tag_tagExists_AddTag()
        {
            TagRepository tags = new TagRepository();
            Assert.False(tags.tagExists("repo_tag"));
            tags.AddTag("repo_tag");
            Assert.True(tags.tagExists("repo_tag"));
        }
    }
}
