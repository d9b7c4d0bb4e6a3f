/*
 * Declares WeekendInfo, a public class that has no members.
 */
namespace BrakeBiasHelper.Lists
{
    public class WeekendInfo
    {
    }
}
