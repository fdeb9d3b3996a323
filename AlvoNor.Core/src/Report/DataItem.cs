/*
 * Holds the inputs for one report data entry: a template id, a display name, the owning project
 * and optional unit data.
 */
using LorsaRa.Common;
using AlvoNor.Core.Project;

namespace AlvoNor.Core.Report
{
    public class DataItem
    {
        #region Constructor

        /// <summary>
        /// dataTemplateId must be non-empty and project non-null, while name and unitData may be
        /// null; all four stay fixed after construction.
        /// </summary>
        public DataItem(string dataTemplateId, string name, Project.Project project, UnitData unitData = null)
        {
            ValidationHelper.ValidateNonNullOrEmptyArgument(dataTemplateId, "dataTemplateId");
            ValidationHelper.ValidateNonNullArgument(project, "project");

            this.DataTemplateId = dataTemplateId;
            this.Project = project;
            this.UnitData = unitData;
            this.Name = name;
        }

        #endregion Constructor

        #region Public

        public string Name { get; private set; }

        public string DataTemplateId { get; private set; }

        public Project.Project Project { get; private set; }

        public UnitData UnitData { get; private set; }

        #endregion Public
    }
}
