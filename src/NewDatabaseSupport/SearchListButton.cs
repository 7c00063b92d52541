/*
 * Button that acts as a search control with one fixed value: clicking it reports the ids of every
 * row in its product part and category whose text equals Value. FillBox collects the id/text pairs
 * for that part and category and remembers all their ids. Reset reports those ids again through
 * the same ItemChanged event, so any handler receives both kinds of change in the same form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using SearchTableWorks;
using System.Windows.Forms;

namespace NewDatabaseSupport
{
    public class SearchListButton : Button, ISearchControl
    {
        /// <summary>
        /// Id/text pairs for this button's product part and category. FillBox appends to the list
        /// and never clears it.
        /// </summary>
        private readonly List<KeyValuePair<int, string>> _completeList;
        /// <summary>
        /// Every id loaded by FillBox, repeats included. Reset reports this set.
        /// </summary>
        private List<int> _foundIds;

        public SearchListButton(ProductParts part, SearchCategories cat, CategoryType type):this()
        {
            ProductPart = part;
            Category = cat;
            CategoryType = type;
        }
        public SearchListButton()
        {
            ResetItem = "*";
            AutoSetDropDownWidth = true;
            _completeList = new List<KeyValuePair<int, string>>();
        }

        protected override void OnClick(EventArgs e)
        {
            IsSelected = true;
            // Collects the ids of every entry whose text matches Value, whether or not the button
            // was clicked before.
            FoundIds = _completeList.FindAll(MatchValue).ConvertAll(GetKey);

            // ItemChanged handlers run before the base Click event.
            InvokeItemChanged(new SelectedItemChangedArgs(Value, ProductPart, Category, CategoryType, FoundIds, ResetAllOthers));

            base.OnClick(e);
        }

        [Category("Own Events")]
        public event SelectedItemChangeHandler ItemChanged;
        private void InvokeItemChanged(SelectedItemChangedArgs args)
        {
            if (ItemChanged != null)
            {
                ItemChanged(this, args);
            }
        }

        [Category("Own Properties")]
        [DefaultValue("")]
        [Description("The value which is used as 'selected' for this control")]
        public string Value { get; set; }

        [DefaultValue(false)]
        [Description("True if the value which is used as 'selected' for this control should be searched with case sensitive comparing, else false(default)")]
        [Category("Own Properties")]
        public bool ValueCompareCaseSensitive { get; set; }

        [Category("Own Properties")]
        [DefaultValue(false)]
        [Description("False (default) for restricting the list to selected item and reset item when selection changes, else true")]
        public bool SuppressRestriction { get; set; }

        public bool IsInitialized { get; private set; }

        [DefaultValue(false)]
        [Category("Own Properties")]
        [Description("True for resetting all other SearchControls in the same container, else false (default)")]
        public bool ResetAllOthers { get; set; }

        [Description("ProductPart of the Box")]
        [DefaultValue(typeof(ProductParts), "ProductParts.None")]
        [Category("Own Properties")]
        public ProductParts ProductPart { get; set; }

        [Category("Own Properties")]
        [DefaultValue(typeof(SearchCategories), "SearchCategories.None")]
        [Description("Category of the Box")]
        public SearchCategories Category { get; set; }

        [Category("Own Properties")]
        [DefaultValue(typeof(CategoryType), "CategoryType.Text")]
        [Description("CategoryType enum of the Box")]
        public CategoryType CategoryType { get; set; }

        [Category("Own Properties")]
        [DefaultValue("*")]
        [Description("The * item text for resetting this box")]
        public string ResetItem { get; set; }

        [Category("Own Properties")]
        [DefaultValue(true)]
        [Description("True for self adjusting behavior, else false")]
        public bool AutoSetDropDownWidth { get; set; }

        [Browsable(false)]
        public List<int> FoundIds { get; set; }
        [Browsable(false)]
        public bool IsSelected { get; set; }

        public void FillBox(DataTable table)
        {
            var whatToShow = "Value";
            switch (CategoryType)
            {
                case CategoryType.Text:
                    whatToShow = "Value";
                    break;
                case CategoryType.Numeric:
                    whatToShow = "NumericValue";
                    break;
                case CategoryType.Id:
                    whatToShow = "ID";
                    break;
            }
            // DataTable.Select filters with an expression built from the enum names, so only rows
            // whose ProductPart and Category columns hold those names are taken.
            var rows = table.Select(string.Format("ProductPart = '{0}' AND Category = '{1}'", ProductPart, Category));
            foreach (DataRow row in rows)
            {
                // A DBNull cell turns into an empty string through ToString, so such rows match
                // only an empty Value.
                _completeList.Add(new KeyValuePair<int, string>(Convert.ToInt32(row["ArticleNodeId"]), (row[whatToShow] ?? string.Empty).ToString()));
            }
            _foundIds = _completeList.ConvertAll(GetKey);
            IsInitialized = true;
        }

        public void Reset()
        {
            // A copy is passed so that handlers changing FoundIds do not change the stored full id
            // set. The reported text is still Value, not ResetItem.
            FoundIds = new List<int>(_foundIds);
            InvokeItemChanged(new SelectedItemChangedArgs(Value, ProductPart, Category, CategoryType, FoundIds, ResetAllOthers));
        }

        public void Restrict(ICollection<int> remainingIds)
        {

        }

        private bool MatchValue(KeyValuePair<int, string> kvp)
        {
            // string.Compare with the ignore-case flag set ignores case unless
            // ValueCompareCaseSensitive is true. For example, "Opal" matches "opal" by default.
            return string.Compare(Value, kvp.Value, !ValueCompareCaseSensitive) == 0;
        }

        private static int GetKey(KeyValuePair<int, string> a)
        {
            return a.Key;
        }
    }
}
