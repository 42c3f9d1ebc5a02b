// Part of the NGUI stand-in (a small working replacement of the NGUI UI library).
// UIScrollBar: a progress bar whose value is a scroll position.
public class UIScrollBar : UIProgressBar
{
}
