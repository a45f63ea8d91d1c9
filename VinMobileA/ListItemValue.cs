/*
 * Pairs display text with a value, and derives from Java.Lang.Object so it can be handed to
 * Android APIs.
 */
namespace VinMobileA
{
    public class ListItemValue<T> : Java.Lang.Object, IHasLabel, System.IComparable<ListItemValue<T>>
    {
        public ListItemValue(string text, T value)
        {
            Text = text;
            Value = value;
        }

        public string Text { get; private set; }
        public T Value { get; set; }

        int System.IComparable<ListItemValue<T>>.CompareTo(ListItemValue<T> value)
        {
            // Uses string.CompareTo, which is culture-sensitive, on Text alone; Value plays no
            // part.
            return Text.CompareTo(value.Text);
        }

        public override string ToString()
        {
            return Text;
        }

        public string Label
        {
            get
            {
                // Label is the first character of Text and is case-sensitive, so "Audi" gives "A"
                // but "audi" gives "a". Null or empty text gives an empty label.
                if (!string.IsNullOrEmpty(Text))
                {
                    return Text[0].ToString();
                }

                return string.Empty;
            }
        }
    }
}
