/*
 * A document reader that reaches the page carried by a GoToReportPageMessage by executing NextPage
 * or PreviousPage against itself once for each page of distance.
 */
using System;
using System.IO.Packaging;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using CommunityToolkit.Mvvm.Messaging;

namespace LorsaRa.UI.WPF.Reports
{
    public class FlowDocumentReaderEx : FlowDocumentReader
    {
        public FlowDocumentReaderEx()
        {
            WeakReferenceMessenger.Default.Register<GoToReportPageMessage>(this, (r, m) =>
            {
                int pn = m.Value;
                if (pn == PageNumber)
                    return;

                // From page 2 to 5 the difference is 3, so NextPage runs three times; from 4 to 1
                // it is -3, and PreviousPage runs three times.
                int d = pn - PageNumber;
                if (d > 0)
                {
                    for (int i = 0; i < d; i++)
                    {
                        NavigationCommands.NextPage.Execute(null, this);
                    }
                }
                else
                {
                    d = Math.Abs(d);
                    for (int i = 0; i < d; i++)
                    {
                        NavigationCommands.PreviousPage.Execute(null, this);
                    }
                }
            });
        }
    }
}
