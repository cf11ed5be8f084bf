public class Mod
{
	#region protected variables
	/// <summary>
	/// Subclasses set this to skip a second activation.
	/// </summary>
	protected bool active = false;
	#endregion

	#region public variables
	/// <summary>
	/// Root folder of the mod. This variable is always filled regardless of where the mod was loaded from.
	/// If code is in mod, reference this, not Application.dataPath.
	/// </summary>
	public string rootFolder;
	#endregion

	#region public functions
	/// <summary>
	/// The base class does nothing; each mod type overrides this.
	/// </summary>
	public virtual void activateMod()
	{

	}

	public virtual void rollback()
	{

	}
	#endregion
}
