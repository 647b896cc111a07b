/*
 * Holds string data as a table of rows, where each row is an ordered list of name/value pairs with
 * unique names. NamedTable creates each row with newRow and keeps rows in creation order. Callers
 * fill a NamedRow with addItem, then read it back by name with getValue or walk its names by
 * position with getValueName. Every lookup is a linear scan that compares names with
 * case-sensitive ordinal equality.
 */
using System;
using System.Collections;

namespace CoreSync
{
    internal class NamedItem
    {
        public String Name;
        public String Value;

        public NamedItem()
        {
            Name = "";
            Value = "";
        }
    }

    internal class NamedRow
    {
        private ArrayList pvt_items;

        private bool itemexist(String sName)
        {
            int i = 0;
            if (0 < pvt_items.Count)
            {
                do
                {
                    if (((NamedItem)pvt_items[i]).Name == sName)
                    {
                        return true;
                    }

                    i++;
                }
                while (i < pvt_items.Count);
            }

            return false;
        }

        public NamedRow()
        {
            pvt_items = new ArrayList();
        }

        /// <summary>
        /// A name already present is ignored, so the first value wins: adding ("7","a") and then
        /// ("7","b") leaves getValue("7") returning "a".
        /// </summary>
        public void addItem(String sName, String sValue)
        {
            if (itemexist(sName) == false)
            {
                NamedItem item = new NamedItem();
                item.Name = sName;
                item.Value = sValue;
                pvt_items.Add(item);
            }
        }

        public String getValue(String sName)
        {
            NamedItem item;
            int i = 0;
            if (0 < pvt_items.Count)
            {
                do
                {
                    item = (NamedItem)pvt_items[i];
                    if (item.Name == sName)
                    {
                        return item.Value;
                    }

                    i++;
                }
                while (i < pvt_items.Count);
            }

            // A missing name gives the empty string, which looks the same as a name stored with an
            // empty value.
            return "";
        }

        public int getValuesCount()
        {
            return pvt_items.Count;
        }

        public String getValueName(int index)
        {
            if ((index >= 0) && (index < pvt_items.Count))
            {
                return ((NamedItem)pvt_items[index]).Name;
            }

            // An index outside 0 to Count−1 gives the empty string instead of throwing.
            return "";
        }
    }

    internal class NamedTable
    {
        private ArrayList pvt_items;

        public NamedTable()
        {
            pvt_items = new ArrayList();
        }

        public NamedRow newRow()
        {
            NamedRow namedRow = new NamedRow();
            pvt_items.Add(namedRow);
            return namedRow;
        }

        public int getRowCount()
        {
            return pvt_items.Count;
        }

        public NamedRow getRow(int index)
        {
            // There is no range check here, so an index outside the row count throws from
            // ArrayList.
            return (NamedRow)pvt_items[index];
        }
    }
}
