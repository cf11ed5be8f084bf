/// Called by OnVisibilityChangeDelegate when its renderer becomes visible or invisible.
public delegate void visiblityHasChanged(bool visible);
