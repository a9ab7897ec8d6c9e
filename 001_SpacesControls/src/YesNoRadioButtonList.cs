/*
 * A radio list with two fixed items, Yes and No, valued with Boolean.TrueString and FalseString.
 * Its SelectedValue hides the base string with a bool.
 */
using System;
using System.Web.UI.WebControls;

namespace Spaces.Controls
{
    /// <summary>
    /// '是/否'选择框。
    /// </summary>
    public class YesNoRadioButtonList : RadioButtonList
    {
        public YesNoRadioButtonList()
        {
            this.Items.Add(new ListItem(Globals.Text["Yes"], Boolean.TrueString));
            this.Items.Add(new ListItem(Globals.Text["No"], Boolean.FalseString));
        }

        public bool SelectedValue
        {
            // The comparison ignores case; no selection (an empty value) reads as false.
            get { return String.Equals(base.SelectedValue, Boolean.TrueString, StringComparison.OrdinalIgnoreCase); }
            set { base.SelectedValue = value.ToString(); }
        }
    }
}
