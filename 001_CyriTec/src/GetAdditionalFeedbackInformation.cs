/// Adds text to the additional information of a feedback report.
public delegate void GetAdditionalFeedbackInformation(ref string info);
