namespace CyriTec
{
	/// <summary>
	/// A UI element that can be made (non-)interactable on behalf of a sender.
	/// </summary>
	public interface IUIInteractable
	{
		void setInteractable(bool interactable, IUIInteractable sender);
	}
}
