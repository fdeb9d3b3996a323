/*
 * Window view model over a Project that sets its title and icon, and registers one command,
 * labelled with the shared save text, that navigates back with true.
 */
using LorsaRa.Common.MVVM;

namespace AlvoNor.Core.Project;

public class ProjectPropertiesViewModel : WindowViewModelBase<Project> {
	public ProjectPropertiesViewModel() {
		WindowTitle = Properties.Resources.ProjectProperties;
		WindowIcon = "Properties";
	}

	protected override void InitCommands() {
		Commands.Add(OnClose, null, "CloseAndSave", LorsaRa.Common.Properties.Resources.UIDocuments_SaveCommand, null);
	}

	private void OnClose() {
		NavigateBack(true);
	}
}
