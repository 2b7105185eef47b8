/*
 * A details-view ListView with grid lines, full-row selection and a non-clickable header can
 * rescale its columns on resize so that they keep their proportions. ListViewMarker pages through
 * the items in blocks of RowsForMarking rows: MarkSelection colours the current block and the one
 * after it, Next and Previous move the block and mark it again, and CurrentEntries and NextEntries
 * return the coloured items using counts from the last MarkSelection call.
 */
using System;
using System.Drawing;

namespace evdaro.UserInterface
{
    public class ListView : System.Windows.Forms.ListView
    {
        private bool _autoResize;
        public ListView()
        {
            this.DoubleBuffered = true;
            View = System.Windows.Forms.View.Details;
            GridLines = true;
            FullRowSelect = true;
            HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
        }
        public bool AutoResize
        {
            get { return _autoResize; }
            set { _autoResize = value; }
        }

        /// <summary>
        /// Each column gets its share of the old total width applied to Width - 25. Columns of 100
        /// and 300 (sum 400) in an 825-pixel control become 200 and 600. The int cast truncates and
        /// any column under 10 is raised to 10, so the total can drift slightly over repeated
        /// resizes. Nothing changes in design mode.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (_autoResize)
            {
                if (!DesignMode)
                {
                    int sum = 0;
                    for (int i = 0; i < this.Columns.Count; i++)
                    {
                        sum += this.Columns[i].Width;
                    }
                    for (int i = 0; i < this.Columns.Count; i++)
                    {
                        this.Columns[i].Width = (int)((float)this.Columns[i].Width / (float)sum * (this.Width - 25));
                        if (this.Columns[i].Width < 10)
                        {
                            this.Columns[i].Width = 10;
                        }
                    }
                }
            }
        }
    }
    public class ListViewMarker : ListView
    {
        private int current;
        public int RowsForMarking = 5;
        public Color ColorCurrent = Color.Silver;
        public Color ColorNext = Color.WhiteSmoke;
        /// <summary>
        /// Numbers of rows actually coloured by the last MarkSelection call; both are zero until it
        /// is first called, so the entry methods return empty arrays before then.
        /// </summary>
        private int nCurrentEntries=0, nNextEntries=0;

        public ListViewMarker()
            : base()
        {
        }
        /// <summary>
        /// Resets every item's colour, then colours rows first to first+RowsForMarking-1 with
        /// ColorCurrent and the next block with ColorNext, skipping indices outside the list. With
        /// 5 rows per block, 12 items and first 10, rows 10 and 11 are current (count 2) and no
        /// rows are next (count 0).
        /// </summary>
        public void MarkSelection(int first)
        {
            current = first;
            //rücksetzen für vorhandenes marking
            foreach (System.Windows.Forms.ListViewItem item in this.Items)
            {
                item.UseItemStyleForSubItems = true;
                item.BackColor = SystemColors.Window;
            }
            nCurrentEntries = 0;
            nNextEntries = 0;
            if (Items.Count == 0)
                return;
            for (int j = first; j < first + RowsForMarking; j++)
            {
                if (j >= 0 && j < Items.Count)
                {
                    Items[j].BackColor = ColorCurrent;
                    nCurrentEntries++;
                }
            }
            for (int j = first + RowsForMarking; j < first + 2 * RowsForMarking; j++)
            {
                if (j >= 0 && j < Items.Count)
                {
                    Items[j].BackColor = ColorNext;
                    nNextEntries++;
                }
            }
        }
        /// <summary>
        /// Moves on one block and wraps to 0 once the new start is past the last index: with 12
        /// items and 5 rows, current 10 becomes 15 and marking restarts at 0.
        /// </summary>
        public void Next()
        {
            current += RowsForMarking;
            if (current > this.Items.Count - 1)
            {
                this.MarkSelection(0);
            }
            else
            {
                this.MarkSelection(current);
            }
        }
        /// <summary>
        /// Moves back one block but never starts below -RowsForMarking. From 0 with 5 rows it marks
        /// -5, which colours no current rows and marks rows 0 to 4 as next; a further Previous
        /// stays at -5.
        /// </summary>
        public void Previous()
        {
            current -= RowsForMarking;
            if (current < -RowsForMarking)
            {
                this.MarkSelection(-RowsForMarking);
            }
            else
            {
                this.MarkSelection(current);
            }
        }
        /// <summary>
        /// Starts at max(current, 0) because marking from a negative start only colours rows from 0
        /// upward: with current -3 and 5 rows, rows 0 and 1 were marked and are returned.
        /// </summary>
        public System.Windows.Forms.ListViewItem[] CurrentEntries()
        {
            System.Windows.Forms.ListViewItem[] items = new System.Windows.Forms.ListViewItem[nCurrentEntries];
            int i = 0;
            int start = Math.Max(current, 0);
            for (int j = start; j < start + nCurrentEntries; j++)
            {
                items[i++] = Items[j];
            }
            return items;
        }
        /// <summary>
        /// Starts at current + RowsForMarking, the first row of the next block as it was marked;
        /// with current -3 and 5 rows that is row 2.
        /// </summary>
        public System.Windows.Forms.ListViewItem[] NextEntries()
        {
            System.Windows.Forms.ListViewItem[] items = new System.Windows.Forms.ListViewItem[nNextEntries];
            int i = 0;
            for (int j = current + RowsForMarking; j < current + RowsForMarking + nNextEntries; j++)
            {
                items[i++] = Items[j];
            }
            return items;
        }
        /// <summary>
        /// The one-based start of the current block; after Previous it can be 0 or negative, for
        /// example -4 when current is -5.
        /// </summary>
        public int CurrentPosition
        {
            get
            {
                return current + 1;
            }
        }
    }
}
