namespace CyriTec
{
	/// <summary>
	/// A UI element that UITooltips shows a tooltip for.
	/// </summary>
	public interface IUITooltipElement
	{
		string getTooltip();
		bool shouldShowTooltip();
	}
}
