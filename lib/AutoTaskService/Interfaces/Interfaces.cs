/*
 * Contracts of the auto-task layer; only the template repository has members, saving and loading a
 * TemplateModel by file path.
 */
using SelneTro.Models.Model.ProfessionalTrack.Templates;

namespace SelneTro.AutoTaskService.Interfaces
{
    public interface IRotateFlipStateManager { }

    /// <summary>Template files (.tpl).</summary>
    public interface ITemplateRepository
    {
        bool Save(string path, TemplateModel template);
        TemplateModel Load(string path);
    }

    public interface IThumb { }
    public interface IUserConfig { }
}
