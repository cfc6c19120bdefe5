// Stand-in for the scrolling NGUI popup list: a UIPopupList whose opened list scrolls; here it is the same
// choice of items.
public class UIScrollablePopupList : UIPopupList
{
}
