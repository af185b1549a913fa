/*
 * Orders GridRow objects by ascending RowIndex, so GridRowCollection.Sort puts rows back in their
 * data view order. Equal indexes compare as 0, and any argument that is not a GridRow fails the
 * cast.
 */
using System;
using System.Collections;

namespace SyleTo.WebControls
{
	/// <summary>
	/// 
	/// Class to compare two row items.
	/// 
	/// </summary>
	internal class RowComparer : IComparer
    {
        public int Compare(Object Object1, Object Object2)
        {
            int iCompare = 0;
			
			GridRow
					Row1 = (GridRow)Object1,
					Row2 = (GridRow)Object2;

			if (Row1.RowIndex > Row2.RowIndex)
                iCompare = 1;

            if (Row1.RowIndex < Row2.RowIndex)
                iCompare = -1;

            return iCompare;
        }
    }
}
