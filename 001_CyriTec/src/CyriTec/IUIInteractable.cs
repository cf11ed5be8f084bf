namespace CyriTec
{
	/// A UI element that can be made (non-)interactable on behalf of a sender.
	public interface IUIInteractable
	{
		void setInteractable(bool interactable, IUIInteractable sender);
	}
}
