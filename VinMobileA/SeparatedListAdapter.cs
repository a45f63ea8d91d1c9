using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace VinMobileA
{
    /// <summary>
    /// Joins several adapters into one list, each section led by a header row showing its title.
    /// Positions count one header row per section: with sections of 2 and 3 items, rows 0 and 3
    /// are headers.
    /// </summary>
    public class SeparatedListAdapter : BaseAdapter
    {
        static readonly Java.Lang.Object HeaderTag = new Java.Lang.Object();

        protected readonly Context context;
        protected readonly List<string> headers = new List<string>();
        protected readonly List<IAdapter> sections = new List<IAdapter>();

        public SeparatedListAdapter(Context context)
        {
            this.context = context;
        }

        public void AddSection(string header, IAdapter adapter)
        {
            headers.Add(header);
            sections.Add(adapter);
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Finds the section of a flat position and the row within it; -1 is the header row.
        /// </summary>
        protected int Locate(int position, out int row)
        {
            for (int i = 0; i < sections.Count; i++)
            {
                int size = sections[i].Count + 1;
                if (position < size)
                {
                    row = position - 1;
                    return i;
                }
                position -= size;
            }
            row = -1;
            return -1;
        }

        public override int Count
        {
            get
            {
                int total = 0;
                foreach (var adapter in sections)
                    total += adapter.Count + 1;
                return total;
            }
        }

        /// <summary>
        /// The section adapter's item; null for a header row.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            int row;
            int section = Locate(position, out row);
            return section < 0 || row < 0 ? null : sections[section].GetItem(row);
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Header rows take no taps.
        /// </summary>
        public override bool IsEnabled(int position)
        {
            int row;
            Locate(position, out row);
            return row >= 0;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            int row;
            int section = Locate(position, out row);
            bool isHeaderView = convertView != null && convertView.Tag == HeaderTag;
            if (row < 0)
            {
                var header = isHeaderView ? (TextView)convertView : new TextView(context) { Tag = HeaderTag };
                header.Text = section < 0 ? string.Empty : headers[section];
                return header;
            }
            return sections[section].GetView(row, isHeaderView ? null : convertView, parent);
        }
    }

    /// <summary>
    /// A SeparatedListAdapter whose section headers also serve the fast-scroll index.
    /// </summary>
    public class SeparatedListIndexerAdapter : SeparatedListAdapter, ISectionIndexer
    {
        public SeparatedListIndexerAdapter(Context context) : base(context)
        {
        }

        public int GetPositionForSection(int section)
        {
            int position = 0;
            for (int i = 0; i < section && i < sections.Count; i++)
                position += sections[i].Count + 1;
            return position;
        }

        public int GetSectionForPosition(int position)
        {
            int row;
            int section = Locate(position, out row);
            return section < 0 ? System.Math.Max(0, sections.Count - 1) : section;
        }

        public Java.Lang.Object[] GetSections()
        {
            var result = new Java.Lang.Object[headers.Count];
            for (int i = 0; i < headers.Count; i++)
                result[i] = new Java.Lang.String(headers[i]);
            return result;
        }
    }
}
