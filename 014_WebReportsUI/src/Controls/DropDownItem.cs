using System.Collections.Generic;

namespace WebReports.UI.Controls
{
    /// <summary>An item of a DropDownCtrl: the text shown (HTML), its value, the text put in the input when chosen, extra data.</summary>
    public class DropDownItem
    {
        public string Text;
        public string Value;
        public string EditText;
        public string Data;
        public DropDownItemTemplate Template;

        public DropDownItem(string text, string value) : this(text, value, null, null, DropDownItemTemplate.Default) { }

        public DropDownItem(string text, string value, string editText, string data, DropDownItemTemplate template)
        {
            Text = text;
            Value = value;
            EditText = editText;
            Data = data;
            Template = template;
        }

        /// <summary>The item's markup in the list: a group heading, an item of a group, or the text itself.</summary>
        public string TemplateText
        {
            get
            {
                switch (Template)
                {
                    case DropDownItemTemplate.OptGroup: return "<span class='wrDDOptGroup'>" + Text + "</span>";
                    case DropDownItemTemplate.GroupItem: return "<span class='wrDDGroupItem'>" + Text + "</span>";
                    default: return Text;
                }
            }
        }
    }

    public class DropDownItemCollection : List<DropDownItem>
    {
        public DropDownItem GetItemByValue(string value)
        {
            return Find(item => item.Value == value);
        }
    }
}
