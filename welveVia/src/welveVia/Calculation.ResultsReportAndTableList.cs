/*
 * Collects non-empty per-coil result strings, turns request data into a report file through
 * clsReport, and returns the resource names of fifteen data tables.
 */
using System.Collections.Generic;
using System;
using CoilDesign;
using OemBatReportDll;

namespace welveVia
{
	public partial class Calculation
	{
		#region ritorno risultati



		public List<string> ReadResults()
		{
			List<string> results = new List<string>();

			// Positions run from 1 to the item count inclusive, so three coils give ReadResult
			// calls with 1, 2 and 3.
			for (int i = 1; i <= coilStore.Items.Count; i++)
			{
				string result = this.ReadResult(i);
				// Empty results are skipped, so the list can be shorter than the coil count.
				if (result != "")
					results.Add(result);

			}

			return results;
		}



		public string PrintReport(string RequestData, string template, string language)
		{
			try
			{
				clsReport report = new clsReport();
				report.TemplateName = template;
				report.Language = language;

				if (report.LoadVariables(RequestData))
				{
					object dimension = report.LoadDXFdimensionsValueSource("");
					report.LoadDXFlayersHideSource("");
					// Only a successful Action returns the report file; a failed load or action
					// returns "".
					if (report.Action())
						return report.ReportFile;

					return "";
				}
				return "";
			}
			catch (Exception exc)
			{
				// Any exception's message comes back in the same string as a file name would.
				return exc.Message;
			}
		}


		#endregion ritorno risultati


		public List<string> GetTableList()
		{
			// A new list is built on each call.
			List<string> tables = new List<string>
			{
				PropertyResources.T_ALETTE,
				PropertyResources.T_DISTRIBUZIONI,
				PropertyResources.T_FAN,
				PropertyResources.T_FINSSPACE,
				PropertyResources.T_FLUID_TYPE,
				PropertyResources.T_FREON,
				PropertyResources.T_GEOMETRIES,
				PropertyResources.T_LAV_TUBI,
				PropertyResources.T_MANDRINATURE,
				PropertyResources.T_NOZZLE,
				PropertyResources.T_PRESSE,
				PropertyResources.T_SUDD_CIRCUITI,
				PropertyResources.T_TIPO_TUBO,
				PropertyResources.T_TUBI_COLLETT,
				PropertyResources.T_TUBI_SCAMBIO
			};
			return tables;
		}



	}
}
