/// <summary>
/// Light state enum whose only defined member has the value 2.
/// </summary>
public enum LightStates
{
	LIGHTS_STREET_LMB = 2
}
