/// <summary>
/// Outcome of a dialogue; Yes, Ok, Confirm and BTN1 all share OkYes's value.
/// </summary>
public enum DialogueResult
{
	OkYes,
	No,
	Close,
	Yes = OkYes,
	Ok = OkYes,
	Confirm = OkYes,
	BTN1 = OkYes
}
