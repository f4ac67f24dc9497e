using System;
using System.Collections;
using System.Windows.Forms;

namespace AssinaSeldeTia
{
    /// <summary>
    /// This class is an implementation of the 'IComparer' interface.
    /// </summary>
    public class ListViewColumnSorter : IComparer
    {
        /// <summary>
        /// Specifies the column to be sorted
        /// </summary>
        private int ColumnToSort;
        /// <summary>
        /// Specifies the order in which to sort (i.e. 'Ascending').
        /// </summary>
        private SortOrder OrderOfSort;
        /// <summary>
        /// Case insensitive comparer object
        /// </summary>
        private CaseInsensitiveComparer ObjectCompare;
        /// <summary>
        /// Chooses how Compare reads a column's text: as a leading integer, as a date or as
        /// case-insensitive text.
        /// </summary>
        public enum ColumnDataType
        {
           LCInteger = 0,
           LCDate = 1,
           LCString = 2
        }
        /// <summary>
        /// A new sorter sorts as LCInteger until SortDataType is set.
        /// </summary>
        ColumnDataType ColumnDataTypeToSort = ColumnDataType.LCInteger;
        /// <summary>
        /// Class constructor.  Initializes various elements
        /// </summary>
        public ListViewColumnSorter()
        {
            // Initialize the column to '0'
            ColumnToSort = 0;

            // Initialize the sort order to 'none'
            OrderOfSort = SortOrder.None;

            // Initialize the CaseInsensitiveComparer object
            ObjectCompare = new CaseInsensitiveComparer();
        }

        /// <summary>
        /// This method is inherited from the IComparer interface.  It compares the two objects passed using a case insensitive comparison.
        /// </summary>
        /// <param name="x">First object to be compared</param>
        /// <param name="y">Second object to be compared</param>
        /// <returns>The result of the comparison. "0" if equal, negative if 'x' is less than 'y' and positive if 'x' is greater than 'y'</returns>
        public int Compare(object x, object y)
        {
            int compareResult;
            DateTime DT1, DT2;

            ListViewItem listviewX, listviewY;

            // Cast the objects to be compared to ListViewItem objects
            listviewX = (ListViewItem)x;
            listviewY = (ListViewItem)y;

            // Every branch returns 0 when Order is None, so items keep no defined order until
            // Ascending or Descending is set.
            if (ColumnDataTypeToSort == ColumnDataType.LCString)
            {
                // Compare the two items
                compareResult = ObjectCompare.Compare(listviewX.SubItems[ColumnToSort].Text, listviewY.SubItems[ColumnToSort].Text);
                // Calculate correct return value based on object comparison
                if (OrderOfSort == SortOrder.Ascending)
                {

                    // Ascending sort is selected, return normal result of compare operation
                    return compareResult;
                }
                else if (OrderOfSort == SortOrder.Descending)
                {

                    // Descending sort is selected, return negative result of compare operation
                    return (-compareResult);
                }
                else
                {

                    // Return '0' to indicate they are equal
                    return 0;
                }
            }
            else if (ColumnDataTypeToSort == ColumnDataType.LCInteger)
            {
                // Only the text before the first space is compared as a number, so "12 KB" sorts
                // as 12. With no space, or a space in first position, the whole text is the number.
                string st1;
                string st2;
                if (listviewX.SubItems[ColumnToSort].Text.IndexOf(' ') > 0)
                {
                    st1 = listviewX.SubItems[ColumnToSort].Text.Substring(0, listviewX.SubItems[ColumnToSort].Text.IndexOf(' '));
                }
                else
                {
                    st1 = listviewX.SubItems[ColumnToSort].Text;
                }

                if (listviewY.SubItems[ColumnToSort].Text.IndexOf(' ') > 0)
                {
                    st2 = listviewY.SubItems[ColumnToSort].Text.Substring(0, listviewY.SubItems[ColumnToSort].Text.IndexOf(' '));
                }
                else
                {
                    st2 = listviewY.SubItems[ColumnToSort].Text;
                }

                // Calculate correct return value based on object comparison
                if (OrderOfSort == SortOrder.Ascending)
                {
                    // The numbers are compared directly rather than subtracted, so large values
                    // cannot overflow into a wrong sign.
                    if (Convert.ToInt32(st1) > Convert.ToInt32(st2))
                    {
                        return 1;
                    }
                    else if (Convert.ToInt32(st1) < Convert.ToInt32(st2))
                    {
                        return -1;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else if (OrderOfSort == SortOrder.Descending)
                {

                    // Descending sort is selected, return negative result of compare operation
                    if (Convert.ToInt32(st1) < Convert.ToInt32(st2))
                    {
                        return 1;
                    }
                    else if (Convert.ToInt32(st1) > Convert.ToInt32(st2))
                    {
                        return -1;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
            else if (ColumnDataTypeToSort == ColumnDataType.LCDate)
            {
                // Dates are parsed with the current culture. Program only starts under pt-BR with
                // dd/MM/yyyy, so "05/03/2024" is read as 5 March.
                DT1 = Convert.ToDateTime(listviewX.SubItems[ColumnToSort].Text);
                DT2 = Convert.ToDateTime(listviewY.SubItems[ColumnToSort].Text);
                compareResult = ObjectCompare.Compare(DT1, DT2);
                // Calculate correct return value based on object comparison
                if (OrderOfSort == SortOrder.Ascending)
                {
                    // Ascending sort is selected, return normal result of compare operation
                    return compareResult;
                }
                else if (OrderOfSort == SortOrder.Descending)
                {

                    // Descending sort is selected, return negative result of compare operation
                    return (-compareResult);
                }
                else
                {
                    // Return '0' to indicate they are equal
                    return 0;
                }
            }
            else
            {
                // Return '0' to indicate they are equal
                return 0;

            }

            // Reached only by the LCInteger branch when Order is None.
            return 0;
        }

        /// <summary>
        /// Gets or sets the number of the column to which to apply the sorting operation (Defaults to '0').
        /// </summary>
        public int SortColumn
        {
            // Not checked against the list's column count. An index past an item's subitems fails
            // inside Compare.
            set
            {
                ColumnToSort = value;
            }
            get
            {
                return ColumnToSort;
            }
        }

        /// <summary>
        /// Gets or sets the order of sorting to apply (for example, 'Ascending' or 'Descending').
        /// </summary>
        public SortOrder Order
        {
            set
            {
                OrderOfSort = value;
            }
            get
            {
                return OrderOfSort;
            }
        }

        /// <summary>
        /// Sets the type of column to sort.
        /// </summary>
        public ColumnDataType SortDataType
        {
            set
            {
                ColumnDataTypeToSort = value;
            }
            get
            {
                return ColumnDataTypeToSort;
            }
        }
    }
}
