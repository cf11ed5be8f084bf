namespace CyriTec
{
	/// A UI element that UITooltips shows a tooltip for.
	public interface IUITooltipElement
	{
		string getTooltip();
		bool shouldShowTooltip();
	}
}
