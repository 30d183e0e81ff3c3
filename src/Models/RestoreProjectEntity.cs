/*
 * Pairs a RestoreEnum type with a list of ProjectOperEntity records. The constructor creates the
 * list empty, so callers can add to it without a null check.
 */
using System.Collections.Generic;

namespace SelneTro.Bridge.Models
{
    public class RestoreProjectEntity
    {
        public RestoreEnum Type { get; set; }

        public List<ProjectOperEntity> ProjectOpers { get; set; }

        public RestoreProjectEntity()
        {
            ProjectOpers = new List<ProjectOperEntity>();
        }
    }
}
