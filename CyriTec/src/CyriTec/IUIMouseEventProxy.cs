namespace CyriTec
{
	/// <summary>
	/// Marker: the UI element that stands for the mouse events of the objects below it.
	/// </summary>
	public interface IUIMouseEventProxy
	{
	}
}
