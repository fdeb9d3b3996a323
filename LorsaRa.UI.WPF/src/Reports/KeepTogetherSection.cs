using System.Collections;
using System.Windows;
using System.Windows.Documents;

namespace LorsaRa.UI.WPF.Reports;

/// <summary>
/// Registers itself with Report, which calls OnFlowDocumentReady to wrap the content.
/// </summary>
public class KeepTogetherSection : Section, IReportControl
{
    public KeepTogetherSection()
    {
        // Subscribe to events
        Report.AddReportControl(this);
    }

    /// <summary>
    /// Moves all blocks into one inner Section inside a Figure so that the page paginator places
    /// them as one unit.
    /// </summary>
    public void KeepContentTogether()
    {
        Section section = new()
        {
            Margin = new(0),
            Padding = new(0)
        };

        IList originalContentBlocks = Blocks;
        // Each block is removed from Blocks before it is added to the new section, which shrinks
        // the list. The loop ends for that reason, so index 0 is always the next block.
        while (originalContentBlocks.Count > 0)
        {
            var item = originalContentBlocks[0];
            if (item is Paragraph para)
            {
                // KeepWithNext asks the paginator to keep each paragraph on the same page as the
                // block that follows it.
                para.KeepWithNext = true;
            }
            Blocks.Remove(item as Block);
            section.Blocks.Add(item as Block);
        }

        Figure figure = new Figure(section)
        {
            HorizontalAnchor = FigureHorizontalAnchor.ColumnLeft,
            Margin = new Thickness(0),
            Padding = new Thickness (0),
            CanDelayPlacement = false,
        };

        // A nearly zero-height host paragraph, so the wrapper adds almost no space of its own.
        Blocks.Add(new Paragraph(figure)
        {
            LineHeight = 0.1,
            KeepTogether = true,
            Margin = new Thickness(0),
            Padding = new Thickness(0),
        });
    }

    public virtual void OnFlowDocumentReady()
    {
        KeepContentTogether();
    }

    public void OnPageConnected()
    {

    }

    public void OnPageDisconnected()
    {

    }
}
