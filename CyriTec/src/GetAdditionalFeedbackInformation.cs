/// <summary>
/// Adds text to the additional information of a feedback report.
/// </summary>
public delegate void GetAdditionalFeedbackInformation(ref string info);
