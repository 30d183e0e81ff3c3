/*
 * Analytics events handed to IGAService.RecordBehavior, one class per kind of user action. Most
 * carry nothing, so the class itself names the event. The rest hold one value, set in the
 * constructor and read-only afterwards: either a string (ratio, sort name, project id or material
 * name) or a bool flag. Two abstract bases share the material-name and flag properties among the
 * concrete events.
 */
namespace SelneTro.GAService.Models
{
    /// <summary>
    /// Empty root, so RecordBehavior takes any event; GAServiceImpl keeps the instance and logs
    /// only its runtime type name.
    /// </summary>
    public abstract class RecordBaseModel
    {
    }

    /// <summary>
    /// Base for events that report which material was used; the name is stored as given, null
    /// included.
    /// </summary>
    public abstract class MaterialNameRecord : RecordBaseModel
    {
        protected MaterialNameRecord(string materialName)
        {
            MaterialName = materialName;
        }

        public string MaterialName { get; }
    }

    /// <summary>
    /// Base for events reduced to one bool; each subclass names the argument differently (fast,
    /// value, reverse), but all store it as Flag.
    /// </summary>
    public abstract class FlagRecord : RecordBaseModel
    {
        protected FlagRecord(bool flag)
        {
            Flag = flag;
        }

        public bool Flag { get; }
    }

    public class ChangeAspectRatioModel : RecordBaseModel
    {
        public ChangeAspectRatioModel(string ratio)
        {
            Ratio = ratio;
        }

        public string Ratio { get; }
    }

    public class MaterialSort : RecordBaseModel
    {
        public MaterialSort(string sortByName)
        {
            SortByName = sortByName;
        }

        public string SortByName { get; }
    }

    public class ProjectUseMediaModel : RecordBaseModel
    {
        public ProjectUseMediaModel(string projectId)
        {
            ProjectId = projectId;
        }

        public string ProjectId { get; }
    }

    /// <summary>
    /// Events with no data: only their type tells them apart.
    /// </summary>
    public class RegisterMenuClick : RecordBaseModel { }
    public class MaterialSearch : RecordBaseModel { }
    public class MaterialSplitModel : RecordBaseModel { }
    public class MaterialTrimModel : RecordBaseModel { }
    public class MaterialFullTrimModel : RecordBaseModel { }
    public class ClipPaste : RecordBaseModel { }
    public class SaveprojectModel : RecordBaseModel { }
    public class OpenprojectModel : RecordBaseModel { }

    public class MaterialSpeedModel : FlagRecord { public MaterialSpeedModel(bool fast) : base(fast) { } }
    public class MaterialReverseModel : FlagRecord { public MaterialReverseModel(bool value) : base(value) { } }
    public class MaterialSpeedReverseModel : FlagRecord { public MaterialSpeedReverseModel(bool reverse) : base(reverse) { } }

    public class UserTextMaterial : MaterialNameRecord { public UserTextMaterial(string materialName) : base(materialName) { } }
    public class UserMotionMaterial : MaterialNameRecord { public UserMotionMaterial(string materialName) : base(materialName) { } }
    public class UserAnimationMaterial : MaterialNameRecord { public UserAnimationMaterial(string materialName) : base(materialName) { } }
    public class UserTransitionsMaterial : MaterialNameRecord { public UserTransitionsMaterial(string materialName) : base(materialName) { } }
    public class UserAudioMaterial : MaterialNameRecord { public UserAudioMaterial(string materialName) : base(materialName) { } }
    public class UserFilterMaterial : MaterialNameRecord { public UserFilterMaterial(string materialName) : base(materialName) { } }
    public class UserEffectMaterial : MaterialNameRecord { public UserEffectMaterial(string materialName) : base(materialName) { } }
}
