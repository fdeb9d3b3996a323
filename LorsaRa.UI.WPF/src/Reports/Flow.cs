/*
 * Attached properties that let flow-document markup bind Run text, fill a List or Section from an
 * item source through data templates, and detach elements marked as disabled. Setting a non-null
 * ItemsSource registers one ItemsSourceControl per container with Report. That control's
 * OnFlowDocumentReady later calls GenerateItemContainers, which clears earlier generated children,
 * loads a template per item and appends the results, inserting page breaks when asked. Setting
 * IsEnabled to false only records the element in a static set shared by every document. The
 * element is detached later, by RemoveDisabledItems or RemoveGeneratedDisabledItems.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;

using LorsaRa.Common.Collections;
using WPFHelper = LorsaRa.UI.WPF.Helper;

namespace LorsaRa.UI.WPF.Reports
{
    public class Flow
    {
        #region RunText
        /// <summary>
        /// RunText is never stored: its coerce callback copies each incoming value into Run.Text
        /// and then rejects it, which makes a Run's text settable through this attached property.
        /// </summary>
        public static readonly DependencyProperty RunTextProperty =
                                        DependencyProperty.RegisterAttached("RunText",
                                        typeof(string), typeof(Flow),
                                        new PropertyMetadata(null, null, CoerceRunText));

        /// <summary>
        /// Reads straight from Run.Text, so the target must be a Run; the attached property's own
        /// value stays unset.
        /// </summary>
        public static string GetRunText(DependencyObject obj)
        {
            return (obj as Run).Text;
        }
        public static void SetRunText(DependencyObject obj, string value)
        {
            (obj as Run).Text = value;
        }
        /// <summary>
        /// Returning UnsetValue from a coerce callback makes the property system discard the new
        /// value, so only the Run keeps the text.
        /// </summary>
        private static object CoerceRunText(DependencyObject d, object baseValue)
        {
            SetRunText(d, baseValue as string);
            return DependencyProperty.UnsetValue;
        }
        #endregion RunText

        #region DataSource
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.RegisterAttached("ItemsSource", typeof(IEnumerable), typeof(Flow),
                new UIPropertyMetadata(null, new PropertyChangedCallback(ItemsSourceChanged)));

        public static IEnumerable ItemsSource(DependencyObject obj)
        {
            return (IEnumerable)obj.GetValue(ItemsSourceProperty);
        }
        public static void SetItemsSource(DependencyObject obj, IEnumerable value)
        {
            obj.SetValue(ItemsSourceProperty, value);
        }

        public static readonly DependencyProperty ItemTemplateProperty =
                DependencyProperty.RegisterAttached("ItemTemplate", typeof(DataTemplate), typeof(Flow),
                                new UIPropertyMetadata((PropertyChangedCallback)null));

        public static DataTemplate ItemTemplate(DependencyObject obj)
        {
            return (DataTemplate)obj.GetValue(ItemTemplateProperty);
        }
        public static void SetItemTemplate(DependencyObject obj, DataTemplate value)
        {
            obj.SetValue(ItemTemplateProperty, value);
        }

        public static readonly DependencyProperty ItemTemplateSelectorProperty =
                DependencyProperty.RegisterAttached("ItemTemplateSelector", typeof(DataTemplateSelector), typeof(Flow),
                                new UIPropertyMetadata((PropertyChangedCallback)null));

        public static DataTemplateSelector ItemTemplateSelector(DependencyObject obj)
        {
            return (DataTemplateSelector)obj.GetValue(ItemTemplateSelectorProperty);
        }
        public static void SetItemTemplateSelector(DependencyObject obj, DataTemplateSelector value)
        {
            obj.SetValue(ItemTemplateSelectorProperty, value);
        }

        /// <summary>
        /// Flag set on every element GenerateItemContainers adds, so the next run can find and
        /// clear them. It is registered as inheritable, so descendants of a generated element also
        /// read true.
        /// </summary>
        public static readonly DependencyProperty IsCreatedByFlowProperty =
                DependencyProperty.RegisterAttached("IsCreatedByFlow", typeof(bool), typeof(Flow),
                                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits)
                                );

        public static bool IsCreatedByFlow(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsCreatedByFlowProperty);
        }
        public static void SetIsCreatedByFlow(TextElement obj, bool value)
        {
            obj.SetValue(IsCreatedByFlowProperty, value);
        }
        #endregion DataSource

        #region IsEnabled
        /// <summary>
        /// Defaults to true. A change only updates the pending-removal set in OnIsEnabledChanged,
        /// and GenerateItemContainers skips a disabled container.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
                DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(Flow),
                                new FrameworkPropertyMetadata(true, new PropertyChangedCallback(OnIsEnabledChanged))
                                );


        public static bool IsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }
        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }
        #endregion IsEnabled

        #region BreakPageAfter
        /// <summary>
        /// Number of generated items per page: each time that many items have been added, the next
        /// Block gets BreakPageBefore. The default int.MaxValue means no break in practice.
        /// </summary>
        public static readonly DependencyProperty BreakPageAfterProperty =
                DependencyProperty.RegisterAttached("BreakPageAfter", typeof(int), typeof(Flow),
                                new FrameworkPropertyMetadata(int.MaxValue)
                                );

        public static int BreakPageAfter(DependencyObject obj)
        {
            return (int)obj.GetValue(BreakPageAfterProperty);
        }

        public static void SetBreakPageAfter(DependencyObject obj, int value)
        {
            obj.SetValue(BreakPageAfterProperty, value);
        }
        #endregion BreakPageAfter

        /// <summary>
        /// Elements whose IsEnabled was set to false and that are not yet detached. It is static,
        /// so every document in the process shares it.
        /// </summary>
        private static HashSet<DependencyObject>    _itemsToRemove = new HashSet<DependencyObject>();
        /// <summary>
        /// True while the removal methods run, so IsEnabled changes raised then are ignored and
        /// _itemsToRemove is not altered while it is being enumerated.
        /// </summary>
        private static bool                         _skipIsEnabledChange = false;

        public static bool HasItemsToRemove()
        {
            return _itemsToRemove.Count > 0;
        }

        /// <summary>
        /// Elements under parent types RemoveFromParent does not handle stay attached but are still
        /// dropped from the set.
        /// </summary>
        public static void RemoveDisabledItems()
        {
            _skipIsEnabledChange = true;

            foreach (DependencyObject i in _itemsToRemove)
            {
                RemoveFromParent(i);
            }
            _itemsToRemove.Clear();

            _skipIsEnabledChange = false;
        }
        /// <summary>
        /// Besides detaching each pending element, removes from reportControl, within from..to,
        /// each control that has a pending element among its parents.
        /// </summary>
        public static void RemoveGeneratedDisabledItems(IList<IReportControl> reportControl, int from, int to)
        {
            _skipIsEnabledChange = true;

            // Clamps the range to the list: with 5 controls, from -2 and to 10 become 0 and 4.
            if (from < 0)
                from = 0;
            if (to > reportControl.Count - 1)
                to = reportControl.Count - 1;

            foreach (DependencyObject i in _itemsToRemove)
            {
                // Walks downward so RemoveAt does not shift indices still to be visited. The Count
                // check covers indices made invalid by removals in earlier passes, because to is
                // not lowered.
                for (int j = to; j >= from; j--)
                {
                    if (reportControl.Count > j)
                    {
                        FrameworkContentElement r = reportControl[j] as FrameworkContentElement;
                        if (r != null)
                        {
                            // Tests against the whole pending set, not just i, so the first pass
                            // already removes every matching control.
                            foreach (DependencyObject p in Helper.Parents(r))
                                if (_itemsToRemove.Contains(p))
                                {
                                    reportControl.RemoveAt(j);
                                    break;
                                }
                        }
                    }
                }
                RemoveFromParent(i);
            }

            _skipIsEnabledChange = false;
        }

        /// <summary>
        /// Rebuilds the generated children of a container from its ItemsSource; the event args are
        /// not read, and OnFlowDocumentReady passes null.
        /// </summary>
        private static void GenerateItemContainers(TextElement container, NotifyCollectionChangedEventArgs e)
        {
            if (container == null)
                throw new ArgumentNullException("container");

            if (!IsEnabled(container))
                return;

            // Drops children flagged by an earlier run so a repeat call replaces the generated
            // items rather than adding a second copy; only List and Section containers are cleared
            // this way.
            if (container is List)
                Common.Collections.Helper.Remove((container as List).ListItems, i => IsCreatedByFlow(i as ListItem));
            else if (container is Section)
                Common.Collections.Helper.Remove((container as Section).Blocks, i => IsCreatedByFlow(i as Block));

            IAddChild parent = container;

            IEnumerable source = ItemsSource(container);
            // Returning here leaves the container with the old generated items already removed.
            if (source == null)
                return;

            DataTemplate defaultTemplate = ItemTemplate(container);
            DataTemplateSelector selector = ItemTemplateSelector(container);
            if (defaultTemplate == null && selector == null)
                return;

            int nInsertPageBreak = BreakPageAfter(container);
            TextElement newElemnt;
            DataTemplate newTemplate;
            int nLength = 0;
            foreach (object item in source)
            {
                newTemplate = null;
                // The selector is tried first; a null result from it falls back to ItemTemplate.
                if (selector != null)
                    newTemplate = selector.SelectTemplate(item, container);

                if (newTemplate == null)
                    newTemplate = defaultTemplate;

                if (newTemplate != null)
                {
                    // Results that are not TextElements are skipped and do not count toward the
                    // page-break interval.
                    newElemnt = Helper.LoadTemplatedContentWithBindings(newTemplate, item, true) as TextElement;
                    if (newElemnt != null)
                    {
                        // With BreakPageAfter 3, items 1 to 3 raise nLength to 3, so item 4 gets
                        // BreakPageBefore and the count restarts, giving breaks before items 4, 7,
                        // 10. Non-Block elements still restart the count but get no break.
                        if (nInsertPageBreak == nLength)
                        {
                            if (newElemnt is Block)
                                (newElemnt as Block).BreakPageBefore = true;
                            nLength = 0;
                        }
                        nLength++;
                        SetIsCreatedByFlow(newElemnt, true);
                        parent.AddChild(newElemnt);
                    }
                }
                
            }
        }

        /// <summary>
        /// A null value does nothing. A non-null value registers a control for this container
        /// unless Report.ReportControls already holds one for the same container; items are
        /// generated later, in OnFlowDocumentReady.
        /// </summary>
        private static void ItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                IEnumerable<IReportControl> rc = Report.ReportControls;
                // With no report control list, the container is not registered and nothing is
                // generated for it.
                if (rc == null)
                    return;

                foreach (IReportControl rcItem in rc)
                {
                    ItemsSourceControl isc = rcItem as ItemsSourceControl;
                    if (isc != null && isc.Container == d)
                        return;
                }
                // The target must be a TextElement; otherwise the container is null and
                // GenerateItemContainers throws ArgumentNullException.
                Report.AddReportControl(new ItemsSourceControl(d as TextElement));
            }
        }
        /// <summary>
        /// Report control that defers item generation for one container until the flow document is
        /// ready; page connect and disconnect do nothing.
        /// </summary>
        private class ItemsSourceControl : IReportControl
        {
            private TextElement _container;
            public ItemsSourceControl(TextElement container) { _container = container; }
            public TextElement Container { get { return _container; } }

            public void OnPageConnected() { }
            public void OnPageDisconnected() { }
            public void OnFlowDocumentReady()
            {
                GenerateItemContainers(_container, null);
            }
        }

        /// <summary>
        /// false adds the element and true removes it, so re-enabling before a removal run cancels
        /// that element's removal.
        /// </summary>
        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (_skipIsEnabledChange)
                return;

            if ((bool)e.NewValue == false)
            {
                _itemsToRemove.Add(d);
            }
            else
            {
                _itemsToRemove.Remove(d);
            }
        }

        /// <summary>
        /// Returns true when the element has no parent, the typed collection's Remove result for a
        /// listed parent type, and false for other items or parents.
        /// </summary>
        private static bool RemoveFromParent(DependencyObject item)
        {
            FrameworkContentElement c = item as FrameworkContentElement;
            if (c == null)
                return false;

            if (c.Parent == null)
                return true;

            DependencyObject parent = c.Parent;
            if (parent is FlowDocument)
                return (parent as FlowDocument).Blocks.Remove(c as Block);
            if (parent is Section)
                return (parent as Section).Blocks.Remove(c as Block);
            if (parent is Paragraph)
                return (parent as Paragraph).Inlines.Remove(c as Inline);
            if (parent is List)
                return (parent as List).ListItems.Remove(c as ListItem);
            if (parent is ListItem)
                return (parent as ListItem).Blocks.Remove(c as Block);
            if (parent is TableRow)
                return (parent as TableRow).Cells.Remove(c as TableCell);
            if (parent is TableRowGroup)
                return (parent as TableRowGroup).Rows.Remove(c as TableRow);
            if (parent is Table)
                return (parent as Table).RowGroups.Remove(c as TableRowGroup);
            if (parent is TableCell)
                return (parent as TableCell).Blocks.Remove(c as Block);
            if (parent is Figure)
                return (parent as Figure).Blocks.Remove(c as Block);

            return false;
        }

        /// <summary>
        /// Throws ArgumentException naming obj when obj is not an instance of type or of a type
        /// derived from it.
        /// </summary>
        protected static void ValidateType(DependencyObject obj, Type type)
        {
            if (!type.IsInstanceOfType(obj))
                throw new ArgumentException(string.Format("{0} is not {1}.", obj.GetType(), type), "obj");
        }
    }
}
