/*
 * Builds a three-column report table for one item, with a row group holding one row per property
 * in ItemProperties. Each row has a name cell and a value cell. A third cell is added only for
 * RegulationComponentProperty rows, showing the cable of that property's component through a
 * shared delegate property built once in the static constructor. The finished row group is
 * inserted at the index the base table reports for generated rows.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;

using LorsaRa.Common;
using LorsaRa.Common.Collections;
using LorsaRa.Common.PropertyDefinitions;
using LorsaRa.Products;
using LorsaRa.UI.WPF.Reports;
using Metadata = LorsaRa.UI.WPF.Reports.Metadata;

namespace AlvoNor.Core.WPF.Report
{
    using AlvoNor.Core.Report.ProductData;

    public class MarItemPropertiesTable : ItemPropertiesTable
    {
        /// <summary>
        /// Created once in the static constructor and shared by every table, so all instances read
        /// the cable column through the same delegate.
        /// </summary>
        private static IProperty _cableProperty;

        static MarItemPropertiesTable()
        {
            // The delegate returns a (hasValue, value) pair. It yields the current type name of
            // the first content item only when the product is not null, has content and is not a
            // water mixing valve, and that first item has no specification. For example, a type of
            // "K2" with the star flag set gives "K2 ***". Every other case gives (false, null).
            _cableProperty = DelegateProperty.Create<Product, string>("Cable", owner =>
            {
                var p = owner;
                if (p is not null && p.Content.Count > 0 && p.Specification is not LorsaRa.Products.HVAC.Components.WaterMixingValve.Specification)
                {
                    // Only the first content entry is looked at; any further entries are ignored.
                    var p2 = p.Content[0].Item;
                    if (p2.Specification is null)
                    {
                        string cableName = p2.Type.CurrentOrDefault();
                        if (LorsaRa.Common.Collections.Helper.Value<bool>(p2, AlvoNor.Products.Helper.IsCableWithStarProperty))
                        {
                            cableName += " ***";
                        }

                        return Tuple.Create<bool, object>(true, cableName);
                    }
                }

                return Tuple.Create(false, (object)null);
            });
        }

        protected override void GenerateContent()
        {
            object item = Item;
            IEnumerable<IProperty> itemProperties = ItemProperties;
            // With no item or no properties, nothing is generated: no columns and no row group are
            // added.
            if (item == null || itemProperties == null || itemProperties.IsNullOrEmpty())
                return;

            int startResults = GetGeneratedRowsStartIndex();
            string itemPath = LorsaRa.UI.WPF.UserSettings.Helper.ControlPath(this);

            // Star widths of 0.5, 0.35 and 0.15 give the name, value and cable columns half, 35 %
            // and 15 % of the width. Rows without a component property fill only the first two.
            Columns.Add(new TableColumn { Width = new GridLength(.5, GridUnitType.Star) });
            Columns.Add(new TableColumn() { Width = new GridLength(.35, GridUnitType.Star) });
            Columns.Add(new TableColumn() { Width = new GridLength(.15, GridUnitType.Star) });

            var template = PropertyTemplate;

            var trg = new TableRowGroup();
            foreach (var property in itemProperties)
            {
                var metadata = property.Metadata;
                var tr = new TableRow();
                
                // Without a PropertyTemplate, the name cell shows the text from NameWithMetadata.
                // With a template, the property object itself is handed to the template instead.
                if (template is null)
                {
                    var nameWithMetadata = LorsaRa.Common.PropertyDefinitions.Helper.NameWithMetadata(property, Item, itemPath);
                    tr.Cells.Add(SetupCellWithContent(CreateCell(property.Name, metadata, true, itemPath), null, nameWithMetadata));
                }
                else
                {
                    tr.Cells.Add(SetupCellWithContent(CreateCell(property.Name, metadata, true, itemPath), template, property));
                }

                var value = LorsaRa.UI.WPF.PropertyDefinitions.Helper.GetPropertyValue(property, item, itemPath, true);
                // The allocator from the property's metadata is also reused for the cable cell
                // below, so both value cells in the row share it.
                var paragraphAllocator = Metadata.ParagraphAllocator.GetValue(metadata, Item, itemPath);
                tr.Cells.Add(SetupCellWithContent(CreateCell(property.Name, metadata, false, itemPath), ValueTemplate, value, null, paragraphAllocator));

                if (property is RegulationComponentProperty component)
                {
                    var cable = component.GetComponent(item);
                    // The cable cell takes its name and metadata from the shared cable property,
                    // but it is filled from the component returned for this item.
                    tr.Cells.Add(SetupCellWithContent(CreateCell(_cableProperty.Name, _cableProperty.Metadata, false, itemPath), ValueTemplate, _cableProperty[cable, null], null, paragraphAllocator));
                }
                
                trg.Rows.Add(tr);
            }

            // Inserting at the start index places the generated rows where the base table expects
            // them rather than after any existing row groups.
            RowGroups.Insert(startResults++, trg);
        }
    }
}
