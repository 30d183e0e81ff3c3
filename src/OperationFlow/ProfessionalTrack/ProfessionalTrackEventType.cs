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
        /// <summary>The timeline changed (EventData: the ProTimeline now).</summary>
        TimelineChanged,
        /// <summary>The project's aspect ratio is now EventData (an AspectRatioModel).</summary>
        AspectRatioChanged,
        /// <summary>The preview's edit view opens (EventData true) or closes.</summary>
        SwitchPreviewEditView,
        /// <summary>The preview's edit view shows EventData (a PreviewEditEntity).</summary>
        UpdatePreviewEdit,
        /// <summary>The property panel shows the clips of EventData (a list of AddClipContent; empty closes it).</summary>
        UpdatePropertyEdit,
        /// <summary>The template's material panel shows EventData (a MaterialEventEntity: the categories, or a category's items).</summary>
        TemplateMaterialChanged,
    }
}
