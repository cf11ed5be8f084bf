namespace CyriTec
{
	/// Marker: the UI element that stands for the mouse events of the objects below it.
	public interface IUIMouseEventProxy
	{
	}
}
