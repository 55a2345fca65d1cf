/*
 * Rich-text box that turns bracketed codes such as [[Name]] into chips that show a display name
 * and keep the raw code in their Tag. Typed text is checked behind the caret on every TextChanged.
 * SetTextWithTags and paste insert plain text first and then convert it. TextWithTags and
 * SelectedTextWithTags rebuild the raw form by joining run text with chip Tags, so copying puts
 * codes, not display names, on the clipboard.
 */
namespace WPFCommonCtrls.Common
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Interaction logic for TokenizerControl.xaml
    /// </summary>
    public partial class TokenizerControl : RichTextBox, INotifyPropertyChanged
    {
        /// <summary>
        /// Maps a full code, brackets included, to its display name. Codes without an entry show
        /// the raw code.
        /// </summary>
        public Dictionary<string, string> dicTokens = new Dictionary<string, string>();

        public TokenizerControl()
        {
            InitializeComponent();
            TextChanged += TokenizerControl_TextChanged;
            DataObject.AddCopyingHandler(this, MyCopyCommand);
            DataObject.AddPastingHandler(this, MyPasteCommand);
        }

        private void MyPasteCommand(object sender, DataObjectEventArgs e)
        {
            var uc = (TokenizerControl)sender;
            var dataObjectEventArgs = e as DataObjectPastingEventArgs;
            var dataObject = dataObjectEventArgs.DataObject;

            string text = null;

            // Tries Unicode text first (with conversion allowed), then a plain string. If neither
            // is present, the default paste runs.
            text = dataObject.GetData("UnicodeText", true) as string;
            if (text == null)
                text = dataObject.GetData(typeof (string)) as string;

            if (text != null)
            {
                // The text goes in as plain text, and TextChanged then converts any codes behind
                // the caret. Codes on the pasted lines above the caret's line are converted here.
                var para = uc.Selection.Start.Paragraph;
                uc.SetSelectionText(text);
                for (; para != null && para != uc.CaretPosition.Paragraph; para = para.NextBlock as Paragraph)
                    foreach (var run in para.Inlines.OfType<Run>().ToList())
                        for (string token; !string.IsNullOrEmpty(token = TokenMatcher(run.Text)); )
                            ReplaceTextWithToken(run.Text, token, para);
                e.Handled = true;
                // Cancelling stops the built-in paste from inserting the same content a second
                // time.
                e.CancelCommand();
            }
        }

        void MyCopyCommand(object sender, DataObjectEventArgs e)
        {
            var uc = (TokenizerControl)sender;
            var dataObjectEventArgs = e as DataObjectCopyingEventArgs;
            var dataObject = dataObjectEventArgs.DataObject;

            // The clipboard gets the raw codes taken from chip Tags, so pasting back into this
            // control rebuilds the chips.
            var text = uc.SelectedTextWithTags;
            dataObject.SetData(DataFormats.UnicodeText, text);
            e.Handled = true;
        }

        /// <summary>
        /// Returns the first "[[...]]" substring, or an empty string when either bracket pair is
        /// missing. For "ab[[X]]c", start=2 and IndexOf("]]", 2)=5, so end becomes 7 and the result
        /// is "[[X]]".
        /// </summary>
        private string TokenMatcher(string text)
        {
            int start = text.IndexOf("[[");
            if (start < 0) return string.Empty;     //stop searching altogether

            // Searching from start lets "]]" directly follow "[[", so "[[]]" counts as a code.
            int end = text.IndexOf("]]", start);
            if (end < 0) return string.Empty;        //stop searching altogether

            end += 2;

            if (start >= 0 && end > start)
                return text.Substring(start, end - start);
            else
                return null;        //keep searching
        }

        private void ReplaceTextWithToken(string inputText, string token, Paragraph para)
        {
            // Detached so the inline edits below do not re-enter TextChanged while the paragraph
            // is being changed.
            this.TextChanged -= TokenizerControl_TextChanged;

            // Takes the first run in the paragraph whose text starts with inputText. Callers pass
            // either a whole run's text or the run's text before the caret.
            Run foundme = para.Inlines.FirstOrDefault(inline => { var run = inline as Run; return run != null && run.Text.StartsWith(inputText); }) as Run;
            if (foundme != null)
            {
                var tokenContainer = CreateTokenContainer(inputText, token);
                para.Inlines.InsertBefore(foundme, tokenContainer);
                // For run "ab[[X]]c" and token "[[X]]", i=2: a new run "ab" goes before the chip,
                // and the original run keeps "c". The order becomes Run, chip, Run.
                var i = foundme.Text.IndexOf(token);
                var preTextRun = new Run(foundme.Text.Substring(0, i));
                para.Inlines.InsertBefore(tokenContainer, preTextRun);
                var newText = foundme.Text.Substring(i + token.Length);
                foundme.Text = newText;
            }
            this.TextChanged += TokenizerControl_TextChanged;
        }

        public string TextWithTags
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (Block b in this.Document.Blocks)
                {
                    if (b is Paragraph)
                    {
                        var para = b as Paragraph;
                        foreach (var inline in para.Inlines)
                        {
                            if (inline is Run)
                                sb.Append(((Run)inline).Text);
                            else if (inline is InlineUIContainer)
                                sb.Append((((InlineUIContainer)inline).Child as ContentPresenter).Tag as string);
                        }
                        // Each paragraph ends with a newline, and the trailing ones are trimmed.
                        // Blocks that are not paragraphs are skipped.
                        sb.Append("\n");
                    }
                }
                
                string str = sb.ToString();
                return str.TrimEnd('\n');
            }
        }
        
        public string SelectedTextWithTags
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (Block b in this.Document.Blocks)
                {
                    if (b is Paragraph)
                    {
                        var para = b as Paragraph;
                        // Snapshot used later to tell whether this paragraph added anything.
                        string temp = sb.ToString();
                        foreach (var inline in para.Inlines)
                        {
                            // cover the case where the selection start/end are inside the same Inline
                            if (inline is Run)
                            {
                                var run = inline as Run;
                                // Case 1: the selection starts inside this run. Text is taken up
                                // to the selection end or the run end, whichever comes first.
                                if (Selection.Start.CompareTo(run.ContentStart) >= 0 && Selection.Start.CompareTo(run.ContentEnd) <= 0)
                                {
                                    TextPointer end = Selection.End.CompareTo(run.ContentEnd) == 1 ? run.ContentEnd : Selection.End;
                                    TextRange tr = new TextRange(Selection.Start, end);
                                    sb.Append(tr.Text);
                                }
                                else if (Selection.End.CompareTo(run.ContentStart) >= 0 && Selection.End.CompareTo(run.ContentEnd) <= 0)
                                {
                                    // Case 2: the selection ends inside this run but started
                                    // before it, so text is taken from the run start.
                                    TextPointer start = Selection.Start.CompareTo(run.ContentStart) == -1 ? run.ContentStart : Selection.Start;
                                    TextRange tr = new TextRange(start, Selection.End);
                                    sb.Append(tr.Text);
                                }
                                else if(Selection.Contains(run.ContentStart) && Selection.Contains(run.ContentEnd))
                                    sb.Append(run.Text);
                            }
                            else if (inline is InlineUIContainer && Selection.Contains(((InlineUIContainer)inline).ContentStart) && Selection.Contains(((InlineUIContainer)inline).ContentEnd))
                            {
                                sb.Append((((InlineUIContainer)inline).Child as ContentPresenter).Tag as string);
                            }
                        }

                        //append empty line in between if there was text on the line
                        if (temp != sb.ToString()) sb.Append("\n");
                    }
                }
                string str = sb.ToString();
                return str.TrimEnd('\n');
            }
        }

        /// <summary>
        /// Replaces the whole document with sText as plain text, then converts codes one at a time.
        /// </summary>
        public void SetTextWithTags(string sText)
        {
            Selection.Select(CaretPosition.DocumentStart, CaretPosition.DocumentEnd);
            Selection.Text = sText;
            bool replaced;
            do
            {
                replaced = false;
                foreach (Block b in this.Document.Blocks)
                {
                    if (b is Paragraph)
                    {
                        Paragraph para = b as Paragraph;
                        foreach (Inline inline in para.Inlines)
                        {
                            if (inline is Run)
                            {
                                string text = ((Run)inline).Text;
                                string token = TokenMatcher(text);
                                if (token != null && token.Length > 0)
                                {
                                    // After a replacement the inline collection has changed, so
                                    // both loops break and the scan restarts from the first block.
                                    // The loop ends on a pass with no match.
                                    ReplaceTextWithToken(text, token, para);
                                    replaced = true;
                                    break;
                                }
                            }
                        }
                    }
                    if (replaced)
                        break;
                }
            } while (replaced);
            // Collapses the selection to the end of the document so the caret follows the inserted
            // text.
            Selection.Select(CaretPosition.DocumentEnd, CaretPosition.DocumentEnd);
        }

        public void SetSelectionText(string sText)
        {
            Selection.Text = sText;
        }
        
        void TokenizerControl_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Taken before any replacement and reused to put the caret back after each conversion.
            var position = CaretPosition.GetNextContextPosition(LogicalDirection.Forward);

            while (true) {
                // Only the text before the caret in the current run is checked, so a code turns
                // into a chip once its closing "]]" is typed.
                string text = CaretPosition.GetTextInRun(LogicalDirection.Backward);
                string token = TokenMatcher(text);
                if (token != null && token.Length > 0)
                {
                    ReplaceTextWithToken(text, token, CaretPosition.Paragraph);
                    Selection.Select(position, position);
                }
                else
                    break;
            }

            // Raised on every change so bindings to TextWithTags refresh.
            OnPropertyChanged("TextWithTags");
        }

        InlineUIContainer CreateTokenContainer(string inputText, object token)
        {
            string displayStr = token as string;
            // The lookup uses the full code with brackets, so dicTokens keys must include them.
            if (dicTokens.ContainsKey(token as string))
                displayStr = dicTokens[token as string];

            var cp = new ContentPresenter
            {
                Content = "<" + displayStr + ">",
                Tag = token,
                ContentTemplate = this.FindResource("NameTokenTemplate") as DataTemplate
            };
            
            // TextBottom aligns the chip with the bottom of the surrounding text.
            return new InlineUIContainer(cp) { BaselineAlignment = BaselineAlignment.TextBottom };
        }

        public void InsertDisplayToken(string tag, string display)
        {
            // Adds or overwrites a mapping. Only chips created after this call use the new name.
            dicTokens[tag] = display;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string Name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(Name));
        }
    }
}
