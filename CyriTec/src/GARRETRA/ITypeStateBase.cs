namespace GARRETRA
{
	/// <summary>
	/// A state of a TypeStateMachine.
	/// </summary>
	public interface ITypeStateBase
	{
		void onRegister(TypeStateMachine owner);
		void enter(ITypeStateBase from);
		void exit(ITypeStateBase to);
		void onUpdate(float dt);
	}
}
