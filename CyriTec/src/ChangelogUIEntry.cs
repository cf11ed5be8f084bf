using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One changelog line. The entry supplies the text already formatted.
/// </summary>
public class ChangelogUIEntry : GARRETRAMonoBehaviour
{
#region variables
    /// Shows the text of the changelog entry
    [SerializeField]
    private Text logText;

#endregion
	
#region functions

	public void fill(CompanyChangelog.Entry entry)
	{
		logText.text = entry.getLogLine();
	}
#endregion
}
