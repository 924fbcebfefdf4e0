/*
 * An empty public model class in UT.Models, declaring no members.
 */
namespace UT.Models
{
    public class utaction
    {
    }
}
