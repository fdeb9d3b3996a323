using System;
using System.IO;
using System.Windows.Xps;
using LorsaRa.Common;
using LorsaRa.Common.MVVM;

namespace LorsaRa.UI.WPF.Reports
{
	/// <summary>
	/// Writes the pages of a report's template to a file chosen in a save dialog (the document types
	/// of <see cref="Documents.Helper.SerializerFilter"/>, XPS without serializer plug-ins), through
	/// <see cref="Report.ExportXpsDocumentAsync"/>; the file is closed when the writing ends.
	/// </summary>
	public class XpsReportExport : IReportExport
	{
		public string Name
		{
			get { return "XPS"; }
		}

		public void Export(Report report)
		{
			ValidationHelper.ValidateNonNullArgument(report, nameof(report));
			var paginator = report.Template?.DocumentPaginator;
			if (paginator == null)
				return;

			var result = NavigationService.Current.ShowSaveDialog(new SaveDialogData(Name, Documents.Helper.SerializerFilter, null));
			if (string.IsNullOrEmpty(result?.Path))
				return;

			var stream = new FileStream(result.Path, FileMode.Create, FileAccess.ReadWrite);
			var writer = Documents.Helper.GetSerializerWriter(result.Path, stream, out IDisposable disposeAfterWriting) as XpsDocumentWriter;
			if (writer == null)
			{
				(disposeAfterWriting ?? stream).Dispose();
				return;
			}

			void OnWritingEnded(object sender, EventArgs e)
			{
				writer.WritingCompleted -= OnWritingEnded;
				writer.WritingCancelled -= OnWritingEnded;
				disposeAfterWriting.Dispose();
			}
			writer.WritingCompleted += OnWritingEnded;
			writer.WritingCancelled += OnWritingEnded;

			if (!report.ExportXpsDocumentAsync(writer, null, null, null, paginator))
				OnWritingEnded(writer, EventArgs.Empty);
		}
	}
}
