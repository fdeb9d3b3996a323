/*
 * Writes one paragraph per unit component that has a description into a flow-document section. The
 * section registers itself with the report when it is initialized. When the flow document is
 * ready, it gathers the unit's components and the MAR components, then formats each description
 * with whichever of name and type exist.
 */
using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.UI.WPF.Reports;
using AlvoNor.Core.Project;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using Product = LorsaRa.Products.Product;


namespace AlvoNor.Core.WPF.Report;

public class ComponentMemoSection : Section, IReportControl
{
	public static readonly DependencyProperty UnitDataProperty = DependencyProperty.Register("UnitData", typeof(UnitData), typeof(ComponentMemoSection), new PropertyMetadata(null));

	#region Properties
	public UnitData UnitData
	{
		get => (UnitData)GetValue(UnitDataProperty);
		set => SetValue(UnitDataProperty, value);
	}
	#endregion

	#region IReportControl
	public void OnFlowDocumentReady()
	{
		var UnitData = this.UnitData;
		if (UnitData == null) return;

		// The HashSet drops components that appear more than once, so each description is written
		// a single time even if MARComponents is already in AllComponents.
		var components = new HashSet<Product>(UnitData.AllComponents);
		components.Add(UnitData.MARComponents);

		foreach (var component in components)
		{
			var Description = component.Description?.Current;
			// Components without a current description produce no line at all.
			if (string.IsNullOrEmpty(Description))
			{
				continue;
			}

			var name = component.Name?.Current;
			var type = component.Type?.Current;
			// Prefix examples: name "A" and type "B" give "A, B : text"; only a name gives "A :
			// text"; neither gives just "text".
			if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(type))
			{
				AddLine($"{name}, {type} : {Description}");
			}
			else if (!string.IsNullOrEmpty(name))
			{
				AddLine($"{name} : {Description}");
			}
			else if (!string.IsNullOrEmpty(type))
			{
				AddLine($"{type} : {Description}");
			}
			else
			{
				AddLine(Description ?? "");
			}
		}
	}

	public void OnPageConnected()
	{
	}

	public void OnPageDisconnected()
	{
	}
	#endregion

	protected override void OnInitialized(EventArgs e)
	{
		base.OnInitialized(e);

		// Registration makes the report call OnFlowDocumentReady and the page hooks on this
		// section.
		LorsaRa.UI.WPF.Reports.Report.AddReportControl(this);
	}
	private void AddLine(string text)
	{
		// Each line is its own paragraph with 10-unit side margins and 2-unit vertical margins.
		Blocks.Add(new Paragraph(new Run(text))
		{
			Margin = new Thickness(10, 2, 10, 2),
			Padding = new Thickness(0)
		});
	}
}
