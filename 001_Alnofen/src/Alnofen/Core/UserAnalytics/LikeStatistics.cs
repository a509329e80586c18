/*
 * Declares an internal class holding only an empty parameterless constructor.
 */
namespace Alnofen.Core.UserAnalytics
{
    class LikeStatistics
    {
        public LikeStatistics()
        {
        }
    }
}
