/// <summary>
/// Called by OnVisibilityChangeDelegate when its renderer becomes visible or invisible.
/// </summary>
public delegate void visiblityHasChanged(bool visible);
