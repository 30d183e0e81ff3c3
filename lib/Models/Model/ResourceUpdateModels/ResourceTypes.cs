namespace SelneTro.Models.Model.ResourceUpdateModels
{
    // The store's spelling StickerAnimation is the Animation panel's type: one value (its name is Animation's, see ElementsServiceImpl.Name).
    public enum ResourceTypes
    {
        None,
        Unknown,
        Material,
        EditImage,
        Video,
        clip,
        Music,
        PCM,
        Font,
        Animation,
        BubbleText,
        Motion,
        Filter,
        Transition,
        Element,
        Expression,
        Document,
        ResourceTypeInformationTextTitle,
        ResourceTypeInformationMovingTitle,
        StickerAnimation = Animation
    }
}
