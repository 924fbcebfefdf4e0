/*
 * Marker interface with no members; utauthorizeddb implements it.
 */
namespace UT.Models
{
    public interface IUTAuthorizedDB
    {
    }
}
