/*
 * Holds a hyperlink's target and screen tip on top of the text settings inherited from TextInfo;
 * both strings stay null until set.
 */
namespace XmlToExcel.ObjectModel
{
    public class HyperlinkInfo : TextInfo
    {
        public HyperlinkInfo(string id) : base(id) { }

        private string _link;
        public string Link
        {
            get { return _link; }
            set { _link = value; }
        }

        private string _screenTip;
        public string ScreenTip
        {
            get { return _screenTip; }
            set { _screenTip = value; }
        }
    }
}
