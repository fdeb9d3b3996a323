/*
 * A templated control that shows Content as a single clickable HyperlinkEx pointing at Uri, inside
 * a TextBlock taken from its template. Every change of Uri, Content, ProcessUri or RunStyle
 * rebuilds the TextBlock's inlines through CreateContent. OnApplyTemplate does the same once the
 * TextBlock is found, so values set before the template exists still appear. The link always
 * targets "_blank", which sends its clicks down HyperlinkEx's shell-launch path.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace LorsaRa.UI.WPF
{
    public class HyperlinkPresenter : Control
    {
        public static readonly DependencyProperty UriProperty;
        public static readonly DependencyProperty ContentProperty;
        public static readonly DependencyProperty ProcessUriProperty;
        /// <summary>
        /// Registered under the name TextBlockStyle. Its style is assigned to the Run that holds
        /// Content, not to the TextBlock.
        /// </summary>
        public static readonly DependencyProperty RunStyleProperty;
        private TextBlock _textBlock;
        /// <summary>
        /// Target name given to every created link; HyperlinkEx checks for exactly this value.
        /// </summary>
        private const string _blankString = "_blank";

        static HyperlinkPresenter()
        {
            UriProperty = DependencyProperty.Register("Uri", typeof(Uri), typeof(HyperlinkPresenter), new PropertyMetadata(new PropertyChangedCallback(OnPropertyChanged)));
            ContentProperty = DependencyProperty.Register("Content", typeof(string), typeof(HyperlinkPresenter), new PropertyMetadata(new PropertyChangedCallback(OnPropertyChanged)));
            // Defaults to true and is copied onto each created link.
            ProcessUriProperty = DependencyProperty.Register("ProcessUri", typeof(bool), typeof(HyperlinkPresenter), new PropertyMetadata(true, new PropertyChangedCallback(OnPropertyChanged)));
            RunStyleProperty = DependencyProperty.Register("TextBlockStyle", typeof(Style), typeof(HyperlinkPresenter), new PropertyMetadata(new PropertyChangedCallback(OnPropertyChanged)));
            // Makes the control use the theme style keyed by its own type. That style must supply
            // a template containing the TextBlock.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HyperlinkPresenter), new FrameworkPropertyMetadata(typeof(HyperlinkPresenter)));
        }

        public Uri Uri
        {
            get
            {
                return (Uri)GetValue(UriProperty);
            }
            set
            {
                SetValue(UriProperty, value);
            }
        }

        public string Content
        {
            get
            {
                return GetValue(ContentProperty) as string;
            }
            set
            {
                SetValue(ContentProperty, value);
            }
        }

        public bool ProcessUri
        {
            get
            {
                return (bool)GetValue(ProcessUriProperty);
            }
            set
            {
                SetValue(ProcessUriProperty, value);
            }
        }

        public Style RunStyle
        {
            get
            {
                return (Style)GetValue(RunStyleProperty);
            }
            set
            {
                SetValue(RunStyleProperty, value);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Looks up a TextBlock in the applied template. If none is found, _textBlock stays
            // null and CreateContent does nothing.
            _textBlock = Helper.FindChild<TextBlock>(this, false, false);
            CreateContent();
        }

        /// <summary>
        /// Override point for supplying a HyperlinkEx subclass. The Run passed in already carries
        /// Content and RunStyle.
        /// </summary>
        protected virtual HyperlinkEx CreateHyperlink(Run run)
        {
            return new HyperlinkEx(run);
        }

        private void CreateContent()
        {
            // The template has not been applied yet
            if (_textBlock == null)
            {
                return;
            }

            // Cleared first so that each rebuild replaces the previous link instead of adding a
            // second one. An empty Content or a null Uri therefore leaves the TextBlock empty.
            _textBlock.Inlines.Clear();

            if (string.IsNullOrEmpty(Content) || Uri == null)
            {
                return;
            }

            // Only one link is built per rebuild, and it wraps the whole Content text.
            HyperlinkEx hyperlink = CreateHyperlink(new Run(Content) { Style = RunStyle});
            hyperlink.NavigateUri = Uri;
            hyperlink.ProcessUri = ProcessUri;
            hyperlink.TargetName = _blankString;

            _textBlock.Inlines.Add(hyperlink);

            return;
        }

        /// <summary>
        /// Shared callback for all four properties, so any change triggers a full rebuild.
        /// </summary>
        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as HyperlinkPresenter).CreateContent();
        }
    }
}
