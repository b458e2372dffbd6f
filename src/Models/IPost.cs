using System.Collections.Generic;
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
}
