/*
 * Plain container with one settable WeekendInfo property and no logic.
 */
namespace BrakeBiasHelper.Lists
{
    public class StaticData
    {
        public WeekendInfo WeekendInfo { get; set; }
    }
}
