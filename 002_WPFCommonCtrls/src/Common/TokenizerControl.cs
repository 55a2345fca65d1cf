/*
 * Extends a rich text box so that text written as [[name]] turns into an inline chip that shows a
 * display label and keeps the raw tag. Typing, pasting and SetTextWithTags find tags with
 * TokenMatcher and split the run around them with ReplaceTextWithToken, which builds each chip
 * through CreateTokenContainer using the labels in dicTokens. TextWithTags and
 * SelectedTextWithTags walk the paragraphs back into plain text, putting each chip's tag where the
 * chip stood. Copying uses that text, so a paste restores the chips. Each text change raises
 * "TextWithTags" through PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace WPFCommonCtrls.Common
{
    /// <summary>
    /// Interaction logic for TokenizerControl.xaml
    /// </summary>
    public partial class TokenizerControl : RichTextBox, INotifyPropertyChanged
    {
        /// <summary>
        /// Maps a full tag, brackets included, to the label shown on its chip; tags without an
        /// entry show the tag itself. Entries affect only chips created afterwards.
        /// </summary>
        public Dictionary<string, string> dicTokens = new Dictionary<string, string>();

        public event PropertyChangedEventHandler PropertyChanged;

        public TokenizerControl()
        {
            InitializeComponent();

            this.TextChanged += new TextChangedEventHandler(TokenizerControl_TextChanged);

            //Handles copy and paste of the text with its tokens
            DataObject.AddCopyingHandler(this, new DataObjectCopyingEventHandler(MyCopyCommand));
            DataObject.AddPastingHandler(this, new DataObjectPastingEventHandler(MyPasteCommand));
        }

        private void MyPasteCommand(object sender, DataObjectEventArgs e)
        {
            TokenizerControl tc = (TokenizerControl)sender;
            IDataObject d = (e as DataObjectPastingEventArgs).DataObject;
            string sClipboard = null;
            // Unicode text is tried first with conversion allowed, then any string data. Clipboard
            // content with neither pastes nothing but still cancels the default paste.
            sClipboard = d.GetData("UnicodeText",true) as string;
            if (sClipboard == null)
            {
                sClipboard = d.GetData(typeof(string)) as string;
            }
            if (sClipboard != null)
            {
                // Tokens on the pasted lines above the caret's line are turned into chips here.
                Paragraph para = tc.Selection.Start.Paragraph;
                tc.SetSelectionText(sClipboard);
                // The caret's own paragraph is left to the TextChanged handler, which converts
                // tokens behind the caret. Runs are copied into a list because each replacement
                // inserts inlines. The inner loop repeats on the same run, whose text shrinks to
                // what follows each token, until no token is left.
                for (; para != null && para != tc.CaretPosition.Paragraph; para = para.NextBlock as Paragraph)
                    foreach (Run run in para.Inlines.OfType<Run>().ToList())
                        for (string token; !string.IsNullOrEmpty(token = TokenMatcher(run.Text)); )
                            ReplaceTextWithToken(run.Text, token, para);
            }
            // Marking the event handled and cancelling it stops the built-in paste, which would
            // otherwise insert the clipboard text a second time.
            e.Handled = true;
            e.CancelCommand();
        }

        private void MyCopyCommand(object sender, DataObjectEventArgs e)
        {
            TokenizerControl tc = (TokenizerControl)sender;
            IDataObject d = (e as DataObjectCopyingEventArgs).DataObject;
            // Stores the selection, with chips written back as their [[...]] tags, as Unicode
            // text. Pasting it into this control rebuilds the chips, and other applications
            // receive the raw tags.
            string strTxt = tc.SelectedTextWithTags;
            d.SetData(DataFormats.UnicodeText, strTxt);
            e.Handled = true;

        }

        /// <summary>
        /// Returns the text from the first "[[" to the first "]]" at or after it, brackets
        /// included. For "ab[[x]]cd" the open index is 2 and the close index is 5, moved to 7,
        /// giving "[[x]]". Without both markers the result is an empty string, and a "]]" before
        /// the first "[[" is ignored, while "[[]]" yields the empty tag "[[]]".
        /// </summary>
        private string TokenMatcher(string text)
        {
            int iOpenTag = text.IndexOf("[[");

            if (iOpenTag < 0)
                return string.Empty;

            int iCloseTag = text.IndexOf("]]", iOpenTag);

            if (iCloseTag < 0)
                return string.Empty;

            iCloseTag += 2;

            if (iOpenTag >= 0 && iCloseTag > iOpenTag)
            {
                return text.Substring(iOpenTag, iCloseTag - iOpenTag);
            }

            return null;
        }

        /// <summary>
        /// Splits the run that starts with inputText into the text before the token, a chip, and the
        /// text after the token. TextChanged is unhooked meanwhile so these inline edits do not
        /// call the handler again.
        /// </summary>
        private void ReplaceTextWithToken(string inputText, string token, Paragraph para)
        {
            this.TextChanged -= new TextChangedEventHandler(TokenizerControl_TextChanged);

            // When no run in the paragraph starts with inputText, nothing changes.
            var inline = para.Inlines.FirstOrDefault(inline1 => inline1 is Run && ((Run)inline1).Text.StartsWith(inputText)) as Run;

            if (inline != null)
            {
                // For the run "ab[[x]]cd" and the token "[[x]]", the chip goes before the run, a
                // new run "ab" goes before the chip, and the old run keeps "cd", giving ab, chip,
                // cd.
                InlineUIContainer tokenContainer = CreateTokenContainer(inputText, token);
                para.Inlines.InsertBefore(inline, tokenContainer);
                // The token begins at the run's first "[[", so IndexOf finds the same spot that
                // TokenMatcher did.
                int start = inline.Text.IndexOf(token);
                var newText = new Run(inline.Text.Substring(0, start));
                para.Inlines.InsertBefore(tokenContainer, newText);

                string val = inline.Text.Substring(start + token.Length);
                inline.Text = val;
            }
            this.TextChanged += new TextChangedEventHandler(TokenizerControl_TextChanged);
        }

        /// <summary>
        /// Only Paragraph blocks count, and within them only runs and chips; other inlines add
        /// nothing. Each paragraph ends with "\n" and trailing ones are trimmed, so "Hi " followed
        /// by chip [[n]], plus a second paragraph "x", gives "Hi [[n]]\nx".
        /// </summary>
        public String TextWithTags
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                foreach (Block block in Document.Blocks)
                {
                    if (block is Paragraph)
                    {
                        foreach (Inline inline in ((Paragraph)block).Inlines)
                        {
                            if (inline is Run)
                            {
                                sb.Append(((Run)inline).Text);
                            }
                            else if (inline is InlineUIContainer)
                            {
                                // The tag comes from the ContentPresenter that
                                // CreateTokenContainer builds. For any other child the cast gives
                                // null, and Append adds nothing.
                                sb.Append((((InlineUIContainer)inline).Child as ContentPresenter).Tag as string);
                            }
                        }
                        sb.Append("\n");
                    }
                }
                return sb.ToString().TrimEnd('\n');
            }
        }

        /// <summary>
        /// Builds the selection's text paragraph by paragraph. It keeps only the part of each run
        /// that lies inside the selection, and each chip that lies wholly within it.
        /// </summary>
        public String SelectedTextWithTags
        {
            get
            {
                StringBuilder sb = new StringBuilder();

                foreach (Block block in Document.Blocks)
                {
                    if (block is Paragraph)
                    {
                        Paragraph p = (Paragraph)block;

                        // Snapshot that lets "\n" be added only after paragraphs that contributed
                        // text.
                        string sbOld = sb.ToString();

                        foreach (Inline inline in p.Inlines)
                        {
                            if (inline is Run)
                            {
                                Run r = (Run)inline;

                                // The selection starts inside this run, so the text runs from
                                // there to the selection end or the run end, whichever comes
                                // first. Selecting "ll" within "hello" is handled entirely here.
                                if (Selection.Start.CompareTo(r.ContentStart) >= 0 &&
                                    Selection.Start.CompareTo(r.ContentEnd) <= 0)
                                {
                                    TextPointer tEnd = Selection.End.CompareTo(r.ContentEnd) == 1 ? r.ContentEnd : Selection.End;
                                    TextRange trSel = new TextRange(Selection.Start, tEnd);
                                    sb.Append(trSel.Text);
                                }
                                else if (Selection.End.CompareTo(r.ContentStart) >= 0 &&
                                    Selection.End.CompareTo(r.ContentEnd) <= 0)
                                {
                                    // The selection started before this run and ends inside it, so
                                    // the text runs from the run start to the selection end.
                                    TextRange trSel = new TextRange(Selection.Start.CompareTo(r.ContentStart) == -1 ? r.ContentStart : Selection.Start, Selection.End);
                                    sb.Append(trSel.Text);

                                }
                                else if (Selection.Contains(r.ContentStart) &&
                                    Selection.Contains(r.ContentEnd))
                                {
                                    // The run lies wholly inside a selection that starts and ends
                                    // in other inlines.
                                    sb.Append(r.Text);
                                }
                            }
                            else if (inline is InlineUIContainer && Selection.Contains(((InlineUIContainer)inline).ContentStart) &&
                                Selection.Contains(((InlineUIContainer)inline).ContentEnd))
                            {
                                sb.Append((((InlineUIContainer)inline).Child as ContentPresenter).Tag as string);
                            }
                        }
                        if (sbOld != sb.ToString())
                        {
                            sb.Append("\n");
                        }
                    }
                }

                // The trailing newline is trimmed, so a selection within one paragraph gives no
                // line break.
                return sb.ToString().TrimEnd('\n');
            }
        }

        /// <summary>
        /// Replaces the whole document with sText, then converts one token per pass, rescanning
        /// from the first block after each replacement. The loop ends after a pass that finds no
        /// token.
        /// </summary>
        public void SetTextWithTags(string sText)
        {
            this.Selection.Select(Document.ContentStart, Document.ContentEnd);
            Selection.Text = sText;

            bool bReplaced;
            do
            {
                bReplaced = false;
                foreach (Block block in Document.Blocks)
                {
                    if (block is Paragraph)
                    {
                        Paragraph para = block as Paragraph;

                        foreach (Inline inl in para.Inlines)
                        {
                            if (inl is Run)
                            {
                                string inputText = ((Run)inl).Text;
                                string token = TokenMatcher(inputText);
                                if (token != null && token.Length > 0)
                                {
                                    ReplaceTextWithToken(inputText, token, para);
                                    bReplaced = true;
                                    break;//the inlines changed, so the scan starts over
                                }

                            }
                        }
                    }
                    if (bReplaced)
                    {
                        break;
                    }
                }
            } while (bReplaced);

            // Leaves the caret collapsed at the end of the document instead of leaving all text
            // selected.
            this.Selection.Select(Document.ContentEnd, Document.ContentEnd);
        }

        /// <summary>
        /// Replaces the current selection with plain text; tags in it become chips only through the
        /// TextChanged handler or MyPasteCommand.
        /// </summary>
        public void SetSelectionText(string sText)
        {
            Selection.Text = sText;

        }

        private void TokenizerControl_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The position after the caret is taken before any replacement, so the caret can be
            // put back there once the runs are rebuilt.
            var pt = CaretPosition.GetNextContextPosition(LogicalDirection.Forward);
            while (true)
            {
                // Text of the caret's run up to the caret. The loop repeats until that text holds
                // no token, so several tags behind the caret all become chips.
                string inputText = CaretPosition.GetTextInRun(LogicalDirection.Backward);
                string token = TokenMatcher(inputText);
                if (token != null && token.Length > 0)
                {
                    ReplaceTextWithToken(inputText, token, CaretPosition.Paragraph);
                    this.Selection.Select(pt, pt);
                }
                else
                {
                    break;
                }

            }
            // Raised on every change, including changes without tags, so bindings to TextWithTags
            // stay current.
            OnPropertyChanged("TextWithTags");
        }


        /// <summary>
        /// With dicTokens["[[name]]"] = "Name" the chip shows "&lt;Name&gt;"; without that entry it
        /// shows "&lt;[[name]]&gt;". Tag keeps the raw token for TextWithTags, and FindResource
        /// throws if NameTokenTemplate cannot be found.
        /// </summary>
        private InlineUIContainer CreateTokenContainer(string inputText, object token)
        {
            string sLabel = token as string;
            if (dicTokens.ContainsKey(token as string))
            {
                sLabel = dicTokens[token as string];
            }
            ContentPresenter contentPresenter = new ContentPresenter
            {
                Content = "<" + sLabel + ">",
                Tag = token,
                ContentTemplate = FindResource("NameTokenTemplate") as DataTemplate
            };

            InlineUIContainer inlineUIContainer = new InlineUIContainer(contentPresenter);
            // Aligns the chip's bottom with the bottom of the surrounding text.
            inlineUIContainer.BaselineAlignment = BaselineAlignment.TextBottom;
            return inlineUIContainer;
        }

        public void InsertDisplayToken(string tag, string display )
        {
            // Adds or overwrites the label for a tag; chips already in the document keep the label
            // they were created with.
            dicTokens[tag] = display;
        }

        private void OnPropertyChanged(String Name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(Name));
            }
        }

    }
}
