namespace SelneTro.Models.Model.Export
{
    public class ExportConfigPlatformType
    {
    }

    public class TypeItem
    {
    }

    public class ExportConfigAudioDecoder
    {
    }

    public class ExportConfigDecoderItem
    {
    }
}
