// Stand-in for the Android SDK (Mono.Android): menus (IMenu, IMenuItem) and MenuInflater reading Resources/menu XML.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;

namespace Android.Views
{
    public interface IMenu
    {
        IMenuItem Add(string title);
        IMenuItem Add(int groupId, int itemId, int order, string title);
        IMenuItem FindItem(int id);
        IMenuItem GetItem(int index);
        int Size();
        void Clear();
        void RemoveItem(int id);
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        int GroupId { get; }
        string Title { get; }
        bool IsVisible { get; }
        bool IsEnabled { get; }
        bool IsChecked { get; }
        IMenuItem SetTitle(string title);
        IMenuItem SetVisible(bool visible);
        IMenuItem SetEnabled(bool enabled);
        IMenuItem SetChecked(bool check);
        IMenuItem SetIcon(int iconRes);
        void SetShowAsAction(ShowAsAction actionEnum);
    }

    [Flags] public enum ShowAsAction { }

    // The menu an activity or fragment fills; the launcher reads its items and "menu ID" selects one.
    public class MenuBuilder : Java.Lang.Object, IMenu
    {
        public readonly List<IMenuItem> Items = new List<IMenuItem>();
        public IMenuItem Add(string title) => Add(0, 0, 0, title);
        /// <summary>
        /// The order argument is ignored and items stay in call order, where Android sorts them by
        /// order.
        /// </summary>
        public IMenuItem Add(int groupId, int itemId, int order, string title)
        {
            var item = new MenuItem { ItemId = itemId, GroupId = groupId, Title = title };
            Items.Add(item);
            return item;
        }
        public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
        public IMenuItem GetItem(int index) => Items[index];
        public int Size() => Items.Count;
        public void Clear() => Items.Clear();
        /// <summary>
        /// Removes every item with the id, where Android's MenuBuilder removes only the first one
        /// it finds.
        /// </summary>
        public void RemoveItem(int id) => Items.RemoveAll(i => i.ItemId == id);
    }

    public class MenuItem : Java.Lang.Object, IMenuItem
    {
        public int ItemId { get; set; }
        public int GroupId { get; set; }
        public string Title { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
        public bool IsChecked { get; set; }
        public int IconRes { get; set; }
        public IMenuItem SetTitle(string title) { Title = title; return this; }
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
        public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
        public IMenuItem SetChecked(bool check) { IsChecked = check; return this; }
        public IMenuItem SetIcon(int iconRes) { IconRes = iconRes; return this; }
        /// <summary>
        /// Does nothing here, where Android records the flag for the action bar.
        /// </summary>
        public void SetShowAsAction(ShowAsAction actionEnum) { }
    }

    public class MenuInflater : Java.Lang.Object
    {
        public MenuInflater(Context context) { Context = context; }
        public Context Context { get; private set; }

        public void Inflate(int menuRes, IMenu menu)
        {
            var root = ResourceNames.LoadXml("menu", ResourceNames.NameOf("Menu", menuRes) ?? throw new ArgumentException("no menu with id " + menuRes));
            var inflater = new LayoutInflater(Context);
            // Group elements and nested menus are not kept: every item lands in this one menu with
            // group 0, and icon, orderInCategory and showAsAction are ignored.
            foreach (var e in root.Descendants().Where(x => x.Name.LocalName == "item"))
            {
                var a = LayoutInflater.AttributesOf(e);
                var item = menu.Add(0, a["id"] != null ? ResourceNames.Resolve(a["id"]) : 0, 0, inflater.ResolveText(a["title"]));
                if (a["visible"] == "false") item.SetVisible(false);
                if (a["enabled"] == "false") item.SetEnabled(false);
                if (a["checked"] == "true") item.SetChecked(true);
            }
        }
    }
}
