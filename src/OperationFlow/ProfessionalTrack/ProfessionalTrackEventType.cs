namespace SelneTro.OperationFlow.ProfessionalTrack
{
    public enum ProfessionalTrackEventType
    {
        NotifySelectChanged,
        OnAfterRestoreProject,
        UpdateSeekFrameEvent,
        UpdateTotalAndSeekFrameEvent,
        TakePlayerVeiwScreenshotProfessional,
        OnCreateProject,
        PreviewChanged,
        ClearPropertyEditCacheEditPreview,
        SetShadowControlToFront,
    }
}
