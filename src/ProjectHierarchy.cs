/*
 * Tree node pairing a name and flag with predicates over ABasicProperties and child nodes.
 */
using System;
using System.Collections.Generic;

namespace OneLineConfig.Business
{
    public class ProjectHierarchy
    {
        public string Name { get; set; }
        public bool Translate { get; set; }
        public List<Func<ABasicProperties, bool>> Queries { get; set; }
        public List<ProjectHierarchy> Children { get; set; }

        /// <summary>
        /// Non-null empty name and lists let callers add directly; Translate defaults false.
        /// </summary>
        public ProjectHierarchy()
        {
            Name = string.Empty;
            Queries = new List<Func<ABasicProperties, bool>>();
            Children = new List<ProjectHierarchy>();
        }
    }
}
