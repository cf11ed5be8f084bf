using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// All data needed by the help state should be in here.
/// </summary>
public class HelpStateData : ScriptableObject
{
    /// <summary>
    /// Asset holding all help chapters, edited in the inspector.
    /// </summary>
    [Tooltip("A list of chapters. Each chapter can have sections, each section has variable content (text and images).")]
    public List<TabletMenuHelpState.Chapter> chapters;
}
