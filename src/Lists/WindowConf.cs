/*
 * Plain settable record of a window's id, type, title, size, current position, last position and
 * URL, with no logic and no checks on any value.
 */
namespace BrakeBiasHelper.Lists
{
    public class WindowConf
    {
        public int winID { get; set; }
        public string winType { get; set; }
        public string winTitle { get; set; }
        public int winHeight { get; set; }
        public int winWidth { get; set; }
        public int winLeft { get; set; }
        public int winTop { get; set; }
        public int lastLeft { get; set; }
        public int lastTop { get; set; }
        public string winUrl { get; set; }
    }
}
