/*
 * Lays out children left to right in rows, starting a new row whenever the next child would push
 * the row past the available width, and shifts each row sideways according to
 * HorizontalContentAlignment. MeasureOverride and ArrangeOverride walk the children with the same
 * breaking rule, so the rows found while measuring are the rows placed while arranging.
 * ArrangeLine then places one row, the children from a start index up to an end index. A child
 * wider than the whole width gets a row to itself.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace WPFCommonCtrls.Common
{
    /// <summary>
    /// Wrap panel whose contents will be aligned left, center, or right.
    /// </summary>
    public class AlignableWrapPanel : Panel {
        
        /// <summary>
        /// Registered with AffectsArrange only, because alignment moves rows sideways without
        /// changing any size: a change re-runs arrange but not measure. Defaults to Left.
        /// </summary>
        public static readonly DependencyProperty HorizontalContentAlignmentProperty =
            DependencyProperty.Register("HorizontalContentAlignment", typeof(HorizontalAlignment),
            typeof(AlignableWrapPanel),
            new FrameworkPropertyMetadata(HorizontalAlignment.Left, FrameworkPropertyMetadataOptions.AffectsArrange));

        public HorizontalAlignment HorizontalContentAlignment {
            get { return (HorizontalAlignment)this.GetValue(HorizontalContentAlignmentProperty); }
            set { this.SetValue(HorizontalContentAlignmentProperty, value); }
        }

        protected override Size MeasureOverride(Size constraint) {
            Size curLineSize = new Size();
            Size panelSize = new Size();
            foreach (UIElement child in this.Children) {
                // Each child is measured against the full panel constraint, not against the space
                // left in the row. With an infinite width no break ever happens, and all children
                // form one row.
                child.Measure(constraint);
                Size childDesiredSize = child.DesiredSize;
                // Example with width 100 and children 40, 40 and 30 wide: 40+40=80 fits, but
                // 80+30=110 does not, so the 30-wide child opens a second row.
                if (curLineSize.Width + childDesiredSize.Width > constraint.Width) //need to switch to another line
                {
                    panelSize.Width = Math.Max(curLineSize.Width, panelSize.Width);
                    panelSize.Height += curLineSize.Height;
                    curLineSize = childDesiredSize;
                    // The oversized row is closed at once and the running row is reset to empty,
                    // so the next child starts a fresh row instead of joining one that already
                    // exceeds the width.
                    if (childDesiredSize.Width > constraint.Width) //if it's just too big for one line
                    {
                        panelSize.Width = Math.Max(childDesiredSize.Width, panelSize.Width);
                        panelSize.Height += childDesiredSize.Height;
                        curLineSize = new Size(); 
                    }
                }
                else //continue to accumulate a line
                {
                    curLineSize.Width += childDesiredSize.Width;
                    // Row height is the tallest child so far, and ArrangeLine gives every child in
                    // the row this height.
                    curLineSize.Height = Math.Max(childDesiredSize.Height, curLineSize.Height);
                }
            }
            //the last line size, if any need to be added
            panelSize.Width = Math.Max(curLineSize.Width, panelSize.Width);
            panelSize.Height += curLineSize.Height; 

            return panelSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds) {
            int firstInLine = 0;
            Size curLineSize = new Size();
            double accumulatedHeight = 0.0;
            UIElementCollection children = this.Children;

            for (int i = 0; i < children.Count; i++) {
                Size childDesiredSize = children[i].DesiredSize;
                // This breaking test must stay identical to the one in MeasureOverride, or the
                // arranged rows would not match the measured height. If the very first child is
                // oversized, this call gets an empty range and places nothing.
                if (curLineSize.Width + childDesiredSize.Width > arrangeBounds.Width) //need to switch to another line
                {
                    ArrangeLine(accumulatedHeight, curLineSize, arrangeBounds.Width, firstInLine, i);
                    accumulatedHeight += curLineSize.Height;
                    curLineSize = childDesiredSize;
                    if (childDesiredSize.Width > arrangeBounds.Width) //if it's just too big for one line
                    {
                        // The oversized child fills the line [i, i+1) alone, and the next child
                        // starts a new line; the loop itself moves i on to that child.
                        ArrangeLine(accumulatedHeight, childDesiredSize, arrangeBounds.Width, i, i + 1);
                        accumulatedHeight += childDesiredSize.Height;
                        curLineSize = new Size();
                        firstInLine = i + 1;
                        continue;
                    }
                    firstInLine = i;
                }
                else //continue to accumulate a line
                {
                    curLineSize.Width += childDesiredSize.Width;
                    curLineSize.Height = Math.Max(childDesiredSize.Height, curLineSize.Height);
                }
            }

            // Skips an empty trailing row, for example when the last child was oversized and was
            // already placed alone.
            if (firstInLine < children.Count) {
                ArrangeLine(accumulatedHeight, curLineSize, arrangeBounds.Width, firstInLine, children.Count);
            }
            return arrangeBounds;
        }

        private void ArrangeLine(double y, Size lineSize, double boundsWidth, int start, int end) {
            double x = 0.0;
            if (HorizontalContentAlignment == System.Windows.HorizontalAlignment.Center)
            {
                // Example with width 100 and a row 80 wide: x = (100-80)/2 = 10, so the row spans
                // 10 to 90. Right alignment would give x = 20.
                x = (boundsWidth - lineSize.Width) / 2.0;
            }
            else if (HorizontalContentAlignment == System.Windows.HorizontalAlignment.Right)
            {
                x = boundsWidth - lineSize.Width;
            }

            UIElementCollection children = this.Children;

            for (int i = start; i < end; i++)
            {
                UIElement child = children[i];
                // Each child gets its own desired width but the full row height, and x advances by
                // that width, so the children sit edge to edge.
                Rect childBounds = new Rect(x, y, child.DesiredSize.Width, lineSize.Height);
                child.Arrange(childBounds);
                x += child.DesiredSize.Width;
            }
        }
    }
}
