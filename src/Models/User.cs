/*
 * User entity plus an Entity Framework repository for accounts, where each method uses its own
 * NewsDBEntities context. The constructor starts the three navigation collections empty, so a new
 * user can be added without null checks. Lookups go by id or by name: GetUserId maps an unknown
 * name to 0, UsernameExists counts name matches, and login needs name and password to match on the
 * same row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Web;


namespace ead_news.Models
{
    public class User
    {
        public User()
        {
            this.Comments = new HashSet<Comment>();
            this.Likes = new HashSet<Like>();
            this.Posts = new HashSet<Post>();
        }

        public int Id { get; set; }
        public string Name { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string Contact { get; set; }
        public Nullable<System.DateTime> DOB { get; set; }
        public string Profession { get; set; }
        public string Country { get; set; }

        public virtual ICollection<Comment> Comments { get; set; }
        public virtual ICollection<Like> Likes { get; set; }
        public virtual ICollection<Post> Posts { get; set; }
    }
    public interface IUser
    {
        int GetUserId(string name);
        User GetUser(int id);
        Boolean UsernameExists(string name);
        Boolean AddUser(User u);
        void UpdateUser(int id, User u);
        User login(User u);
    }
    public class UserRepository : IUser
    {
        public User GetUser(int id)
        {

            User u = null;
            using(NewsDBEntities ctx = new NewsDBEntities())
            {
                // Only Posts is eagerly loaded here; an unknown id gives null.
                u = ctx.Users.Include(m => m.Posts).SingleOrDefault(x => x.Id == id);
            }

            return u;
        }
        
        public Boolean AddUser(User u)
        {
            using(NewsDBEntities ctx = new NewsDBEntities())
            {
                ctx.Users.Add(u);
                ctx.SaveChanges();
            }

            return true;
        }
        public void UpdateUser(int id, User u)
        {
            using (NewsDBEntities ctx = new NewsDBEntities())
            {
                // Attaching and then marking the entity Modified writes every column of u to the
                // row with u.Id, so properties left null on u are stored as null.
                ctx.Users.Attach(u);
                ctx.Entry(u).State = EntityState.Modified;
                ctx.SaveChanges();
            }
        }
        public int GetUserId(string name)
        {
            User u = null;
            using (NewsDBEntities ctx = new NewsDBEntities())
            {
                // With duplicate names, FirstOrDefault returns one of them instead of throwing.
                u = ctx.Users.FirstOrDefault(m => m.Name == name);
            }
            
            // 0 means no user has that name.
            return u == null ? 0 : u.Id;
        }
        public Boolean UsernameExists(string name)
        {
            int count = 0;
            using (NewsDBEntities ctx = new NewsDBEntities())
            {
                count = ctx.Users.Where(m => m.Name == name).Count();
            }
            if (count == 0)
                return false;
            return true;
        }

        public User login(User u)
        {
            using (NewsDBEntities ctx = new NewsDBEntities())
            {
                // When no row matches both name and password, First throws
                // InvalidOperationException rather than returning null, so callers must catch it.
                User myUser = ctx.Users.Where(m => m.Name.Equals(u.Name))
                    .Where(m => m.Password.Equals(u.Password)).First();
                return myUser;
            }
        }

    }
}
