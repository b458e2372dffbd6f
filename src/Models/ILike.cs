/*
 * Contract for switching one user's like on a post on or off.
 */
using System.Web;

namespace ead_news.Models
{
    public interface ILike
    {
        void ToggleLike(int postId, int userId);
    }
}
