/*
 * A hyperlink that treats its NavigateUri as a path under a "Data" folder served by the deployment
 * file provider. If the provider needs to fetch the file, it starts a download and clicks the link
 * again when the download succeeds. Otherwise it opens the local copy. When the provider has no
 * checksum entry for the path, navigation falls back to the base class.
 */
using LorsaRa.UI.WPF;
using System;
using System.IO;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace AlvoNor.Core.WPF;

public class FileProviderHyperlink : HyperlinkEx
{
	public FileProviderHyperlink(Inline childInline) : base(childInline)
	{
	}

	protected override void OnRequestNavigate(object sender, RequestNavigateEventArgs e)
	{
		var fileProvider = DeploymentManager.Instance?.FileProvider;
		string localRelativeFile = NavigateUri?.OriginalString;
		// With no provider or an empty URI, the click does nothing, and the base navigation does
		// not run.
		if (fileProvider == null || string.IsNullOrEmpty(localRelativeFile))
		{
			return;
		}
		// For example, "manual.pdf" becomes "Data\manual.pdf" on Windows; this relative path is
		// the key for the checksum, download and local path.
		localRelativeFile = Path.Combine("Data", localRelativeFile);
		var filePath = DeploymentManager.Instance.FileProvider.GetPathWithCheckSum(localRelativeFile);
		if (filePath != null)
		{
			if (fileProvider.NeedsToDownloadFile(localRelativeFile, filePath?.CheckSum))
			{
				// The download is asynchronous, and OnDownloaded is called when it ends.
				fileProvider.DownloadFileAsync(localRelativeFile, OnDownloaded);
			}
			else
			{
				string localExeFile = Path.Combine(fileProvider.LocalDirectory, localRelativeFile);
				StartProcess(new Uri(localExeFile));
			}
		}
		else
		{
			base.OnRequestNavigate(sender, e);
		}
	}

	private void OnDownloaded(string path, bool result)
	{
		if (result)
		{
			// A successful download clicks the link again, so OnRequestNavigate runs once more
			// with the file now present.
			OnClick();
		}
	}
}
