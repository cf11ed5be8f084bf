/*
 * Adds a sum Text to the shared entry list, set from a preformatted string.
 */
using UnityEngine.UI;

public class MoneyEntriesController : MoneyRepEntriesController
{
    [UnityEngine.SerializeField]
    Text _sum;

    public virtual void setSum(string sum)
    {
        _sum.text = sum;
    }
}
