using UnityEngine;

namespace MeldeMex
{
    /// <summary>
    /// Lays its elements out row by row in a grid; each column is as wide as its widest element
    /// and each row as tall as its tallest.
    /// </summary>
    public class GuiGridLayout : GuiLayout
    {
        /// <summary>
        /// -1 puts every element in one row.
        /// </summary>
        private int mColumns;
        private float[] mColumnWidths;
        private float[] mRowHeights;

        public GuiGridLayout(int columns, GuiFlags flags = GuiFlags.None) : base(flags)
        {
            mColumns = columns;
            calculateSize();
        }

        protected override void calculateSize()
        {
            // A grid with fewer elements than columns is only as wide as the columns it fills.
            int columns = Mathf.Max(mColumns > 0 ? Mathf.Min(mColumns, mElements.Count) : mElements.Count, 1);
            mColumnWidths = new float[columns];
            mRowHeights = new float[(mElements.Count + columns - 1) / columns];
            for (int n = 0; n < mElements.Count; n++)
            {
                Vector2 size = mElements[n].getSize();
                mColumnWidths[n % columns] = Mathf.Max(mColumnWidths[n % columns], size.x);
                mRowHeights[n / columns] = Mathf.Max(mRowHeights[n / columns], size.y);
            }
            mRect.size = new Vector2(getLength(mColumnWidths), getLength(mRowHeights));
        }

        private float getLength(float[] cellLengths)
        {
            float length = mOuterMargin * 2.0f + mInnerMargin * Mathf.Max(cellLengths.Length - 1, 0);
            foreach (float cellLength in cellLengths)
            {
                length += cellLength;
            }
            return length;
        }

        protected override void arrange()
        {
            int columns = mColumnWidths.Length;
            Vector2 position = mRect.position + new Vector2(mOuterMargin, mOuterMargin);
            for (int n = 0; n < mElements.Count; n++)
            {
                int column = n % columns;
                if (column == 0 && n > 0)
                {
                    position.x = mRect.position.x + mOuterMargin;
                    position.y += mRowHeights[n / columns - 1] + mInnerMargin;
                }
                place(mElements[n], position, new Vector2(mColumnWidths[column], mRowHeights[n / columns]));
                position.x += mColumnWidths[column] + mInnerMargin;
            }
        }
    }
}
