/// <summary>
/// Uses the shared entry list behavior unchanged and adds no members of its own.
/// </summary>
public class RepEntriesController : MoneyRepEntriesController
{
}
