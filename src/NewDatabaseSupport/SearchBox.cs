/*
 * Drop-down filter that lists the distinct values of one product part and category from a shared
 * data table and reports which article node ids match the chosen value. FillBox loads the table
 * into an id/text list and a list of every id, then Restrict rebuilds the items: sorted by number,
 * by text, or by lamp count and power, keeping only texts whose id is still allowed, with the
 * reset item first. Picking a value narrows the items to the reset item plus that value and raises
 * ItemChanged with the matching ids. Picking the reset item rebuilds the full list and reports
 * every id. A counter field turns this handling off while the code itself changes the items or the
 * selection.
 */
using SearchTableWorks;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace NewDatabaseSupport
{
    [DesignerCategory("Component")]
    public class SearchBox : ComboBox, ISearchControl
    {
        /// <summary>
        /// Pairs of ArticleNodeId and display text, holding only rows whose ProductPart and
        /// Category names equal this box's. The same text can occur under several ids, and Restrict
        /// re-sorts this list in place.
        /// </summary>
        private List<KeyValuePair<int, string>> _completeList;
        private string _selectedText = string.Empty;
        /// <summary>
        /// Zero means selection changes are handled. Code that changes Items or SelectedIndex
        /// itself decrements it first and increments it afterwards, so the resulting
        /// SelectedIndexChanged neither re-filters nor raises ItemChanged.
        /// </summary>
        private int _allowSelectedItemChangedEvent;
        /// <summary>
        /// Ids whose values may still appear in the list. InnerRestrict sorts it before AddValues,
        /// because AddValues looks ids up with BinarySearch.
        /// </summary>
        private List<int> _foundIds;
        private int _maxItemWidth;
        /// <summary>
        /// Every distinct ArticleNodeId in the table, from all product parts and categories, in
        /// first-seen order. It is used as the full set when no restriction applies.
        /// </summary>
        private List<int> _allArticleNodeIds;
        /// <summary>
        /// Kept from FillBox so the lamp categories can be re-sorted from the NumericValue column
        /// on every restriction.
        /// </summary>
        private DataTable _dataTable;
        private IContainer components;
        public SearchBox()
        {
            ResetItem = "*";
            AutoSetDropDownWidth = true;
            InitializeComponent();
            // Starts empty so Dispose and OnSelectedIndexChanged can use the list before FillBox
            // runs.
            _completeList = new List<KeyValuePair<int, string>>();
        }

        [Category("Own Events")]
        public event SelectedItemChangeHandler ItemChanged;

        public bool MaxItemsLimitReached { get; private set; }

        public SearchBox(ProductParts part, SearchCategories cat, CategoryType type)
            : this()
        {
            ProductPart = part;
            Category = cat;
            CategoryType = type;
        }

        [DefaultValue(false)]
        [Category("Own Properties")]
        [Description("False (default) for restricting the list to selected item and reset item when selection changes, else true")]
        public bool SuppressRestriction { get; set; }

        public bool IsInitialized { get; private set; }

        [DefaultValue(false)]
        [Category("Own Properties")]
        [Description("True for resetting all other SearchControls in the same container, else false (default)")]
        public bool ResetAllOthers { get; set; }

        [Category("Own Properties")]
        [Description("ProductPart of the Box")]
        [DefaultValue(typeof(ProductParts), "ProductParts.None")]
        public ProductParts ProductPart { get; set; }

        [Category("Own Properties")]
        [Description("Category of the Box")]
        [DefaultValue(typeof(SearchCategories), "SearchCategories.None")]
        public SearchCategories Category { get; set; }

        [Category("Own Properties")]
        [Description("CategoryType enum of the Box")]
        [DefaultValue(typeof(CategoryType), "CategoryType.Text")]
        public CategoryType CategoryType { get; set; }

        [Category("Own Properties")]
        [Description("Order values in list by total lamp power. Default orders by lamp count. (Only for SearchCategory NrLampsAndPower and NrLampsAndNameAndPower)")]
        [DefaultValue(false)]
        public bool OrderByTotalLampPower { get; set; }

        [Category("Own Properties")]
        [Description("The * item text for resetting this box")]
        [DefaultValue("*")]
        public string ResetItem { get; set; }

        [Category("Own Properties")]
        [Description("True for self adjusting behavior, else false")]
        [DefaultValue(true)]
        public bool AutoSetDropDownWidth { get; set; }

        [Browsable(false)]
        public List<int> FoundIds { get; private set; }
        [Browsable(false)]
        public bool IsSelected { get; set; }

        public void FillBox(DataTable table)
        {
            // A null table leaves the previous contents and IsInitialized untouched.
            if (table == null)
            {
                return;
            }

            _dataTable = table;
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

            // The id list is built only when the column chosen by CategoryType exists; otherwise
            // the box keeps its previous contents.
            if (!table.Columns.Contains(whatToShow))
            {
                return;
            }

            _allArticleNodeIds = new List<int>();

            var addedArticleNodeIds = new Dictionary<int, short>();
            _completeList.Clear();
            var productPart = ProductPart.ToString();
            var category = Category.ToString();
            foreach (DataRow row in table.Rows)
            {

                var articleNodeId = Convert.ToInt32(row["ArticleNodeId"]);
                var articleNodeProductPart = Convert.ToString(row["ProductPart"]);
                var articleNodeCategory = Convert.ToString(row["Category"]);


                // The dictionary serves only as a seen-set, so each id enters _allArticleNodeIds
                // once even when it has many rows.
                if (!addedArticleNodeIds.ContainsKey(articleNodeId))
                {
                    addedArticleNodeIds.Add(articleNodeId, 0);
                    _allArticleNodeIds.Add(articleNodeId);
                }

                // Rows of other parts or categories still add their id to the full id list above,
                // but contribute no text to this box.
                if (!string.Equals(productPart, articleNodeProductPart) || !string.Equals(category, articleNodeCategory))
                {
                    continue;
                }

                // A DBNull cell becomes an empty string. For Numeric boxes, InnerRestrict later
                // reads an empty string as a missing number.
                var toShow = row[whatToShow] == DBNull.Value ? string.Empty : Convert.ToString(row[whatToShow]);
                _completeList.Add(new KeyValuePair<int, string>(articleNodeId, toShow));

            }

            IsInitialized = true;

            // Builds the item list from every id and selects the reset item, without raising
            // ItemChanged.
            Restrict(null);

        }




        public void Reset()
        {
            if (Items.Count > 0)
            {
                // Setting SelectedIndex to its current value raises no event, so the reset path is
                // started directly. SelectedItem is then the reset item, so the else branch runs.
                if (SelectedIndex == 0)
                {
                    OnSelectedIndexChanged(null);
                    return;
                }

                SelectedIndex = 0;
            }
        }

        public void Restrict(ICollection<int> remainingIds)
        {
            InnerRestrict(remainingIds);
            // Selecting index 0 here is hidden from OnSelectedIndexChanged, so restricting never
            // looks like a user choice.
            _allowSelectedItemChangedEvent--;
            SelectedIndex = 0;
            _allowSelectedItemChangedEvent++;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                _completeList.Clear();
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        protected override void InitLayout()
        {
            base.InitLayout();
            if (!DesignMode)
            {
                // The reset item's width is the starting width. AddValues raises it for each wider
                // value, and InnerRestrict compares it with the box width.
                _maxItemWidth = TextRenderer.MeasureText(ResetItem, Font).Width;
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            if (_allowSelectedItemChangedEvent == 0)
            {
                // A null SelectedItem counts as the reset item.
                _selectedText = (SelectedItem ?? ResetItem).ToString();
                if (_selectedText != ResetItem)
                {
                    if (!SuppressRestriction)
                    {
                        // While suppressed, clearing and re-adding the items and selecting index 1
                        // cause nested SelectedIndexChanged calls that skip this block. The list
                        // becomes exactly [reset item, chosen value].
                        _allowSelectedItemChangedEvent--;
                        Items.Clear();
                        Items.Add(ResetItem);
                        Items.Add(_selectedText);
                        SelectedIndex = 1;
                        _allowSelectedItemChangedEvent++;
                    }
                    IsSelected = true;
                    // Every id whose text equals the chosen text is collected, even ids no longer
                    // shown. For example, entries (5,"A"), (9,"A"), (7,"B") give [5, 9] when "A"
                    // is chosen.
                    FoundIds = _completeList.FindAll(MatchValue).ConvertAll(GetKey);
                }
                else
                {
                    IsSelected = false;
                    // The counter is still zero here, so InnerRestrict rebuilds the full list, and
                    // Restrict selects index 0 silently.
                    Restrict(null);
                    FoundIds = new List<int>(_allArticleNodeIds ?? new List<int>());
                }
                if (ItemChanged != null)
                {
                    ItemChanged(this, new SelectedItemChangedArgs(_selectedText, ProductPart, Category, CategoryType, FoundIds, ResetAllOthers));
                }
            }

            base.OnSelectedIndexChanged(e);
        }

        private bool MatchValue(KeyValuePair<int, string> kvp)
        {
            return _selectedText == kvp.Value;
        }

        private void InnerRestrict(ICollection<int> remainingIds)
        {
            // Returns when the box is already changing its own items, so nested calls do not
            // rebuild the list.
            if (_allowSelectedItemChangedEvent != 0)
            {
                return;
            }

            _allowSelectedItemChangedEvent--;
            if (remainingIds == null)
            {
                // A copy is taken because _foundIds is sorted and overwritten later, and
                // _allArticleNodeIds must keep its order.
                _foundIds = new List<int>(_allArticleNodeIds);
            }
            else
            {
                _foundIds.Clear();
                _foundIds.AddRange(remainingIds);
            }
            if (CategoryType == CategoryType.Numeric)
            {
                // Texts are parsed to numbers so the order is numeric: "10" comes after "9", not
                // before "2". Empty texts become null, and a null sorts before every number.
                var list = new List<KeyValuePair<int, double?>>();
                foreach (var pair in _completeList)
                {
                    list.Add(new KeyValuePair<int, double?>(pair.Key, pair.Value == string.Empty ? (double?)null : Convert.ToDouble(pair.Value)));
                }
                var ordered = list.OrderBy(x => x.Value);

                _completeList.Clear();
                foreach (var pair in ordered)
                {
                    // The list holds the re-formatted number text from here on, so list items and
                    // MatchValue both use that form.
                    _completeList.Add(new KeyValuePair<int, string>(pair.Key, Convert.ToString(pair.Value)));
                }
            }
            else
            {
                // The default string ordering applies. For the lamp categories below, this result
                // is replaced.
                var list = _completeList.OrderBy(x => x.Value);
                _completeList = new List<KeyValuePair<int, string>>(list);

                if (Category == SearchCategories.NrLampsAndNameAndPower || Category == SearchCategories.NrLampsAndPower)
                {
                    var productPart = ProductPart.ToString();
                    var category = Category.ToString();

                    var lampValues = new List<KeyValuePair<int, Tuple<string, double>>>();

                    // The entries are rebuilt from the table rows rather than from _completeList,
                    // because sorting by power needs the NumericValue column. A null power counts
                    // as 0.
                    foreach (DataRow row in _dataTable.Rows)
                    {

                        var articleNodeProductPart = Convert.ToString(row["ProductPart"]);
                        var articleNodeCategory = Convert.ToString(row["Category"]);

                        if (!string.Equals(productPart, articleNodeProductPart) || !string.Equals(category, articleNodeCategory))
                        {
                            continue;
                        }

                        var articleNodeId = Convert.ToInt32(row["ArticleNodeId"]);
                        var numericValue = row["NumericValue"] == DBNull.Value ? 0 : Convert.ToDouble(row["NumericValue"]);
                        var value = Convert.ToString(row["Value"]);

                        lampValues.Add(new KeyValuePair<int, Tuple<string, double>>(articleNodeId, new Tuple<string, double>(value, numericValue)));

                    }

                    if (OrderByTotalLampPower)
                    {
                        // For example, "1x58W" with power 58 comes before "2x36W" with power 72.
                        // OrderBy keeps ties in table order.
                        var sortedList = lampValues.OrderBy(x => x.Value.Item2);

                        _completeList.Clear();
                        foreach (var pair in sortedList)
                        {
                            _completeList.Add(new KeyValuePair<int, string>(pair.Key, pair.Value.Item1));
                        }
                    }
                    else
                    {
                        // With the lamp count first, "2x36W" (2 lamps, 72) comes after "1x58W" (1
                        // lamp, 58) and also after "1x80W" (1 lamp, 80). Power breaks ties between
                        // equal lamp counts.
                        var sortedList = lampValues.OrderBy(x => GetNumberOfLamps(x.Value.Item1)).ThenBy(x => x.Value.Item2);

                        _completeList.Clear();
                        foreach (var pair in sortedList)
                        {
                            _completeList.Add(new KeyValuePair<int, string>(pair.Key, pair.Value.Item1));
                        }
                    }
                }
            }


            Items.Clear();
            _foundIds.Sort();
            // Each entry is added only if its id is allowed. Only the first occurrence of a text
            // is kept, so the sorted order decides the item order.
            _completeList.ForEach(AddValues);
            // The reset item always ends up at index 0, which Restrict and Reset rely on.
            Items.Insert(0, ResetItem);


            if (AutoSetDropDownWidth)
            {
                // Width can only be set greater or equals to the current Width
                if (_maxItemWidth >= Width - SystemInformation.VerticalScrollBarWidth)
                {
                    DropDownWidth = _maxItemWidth + SystemInformation.VerticalScrollBarWidth;
                }
            }
            _allowSelectedItemChangedEvent++;
        }

        private int GetNumberOfLamps(string numberOfLampsAndPower)
        {
            try
            {
                // Takes the text before the first 'x' in either case, so "3 X 18W" gives "3" and
                // then 3. Text that does not parse, such as "T8", is counted as 0 lamps.
                var numberOfLampsStr = numberOfLampsAndPower.ToLower().Split('x')[0].Trim();
                return int.Parse(numberOfLampsStr);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        private void AddValues(KeyValuePair<int, string> pair)
        {
            try
            {
                // An item is skipped when the same text is already listed or its id is not among
                // _foundIds.
                if (!Items.Contains(pair.Value) && (_foundIds.BinarySearch(pair.Key) >= 0))
                {
                    Items.Add(pair.Value);
                    if (AutoSetDropDownWidth)
                    {
                        var size = TextRenderer.MeasureText(pair.Value, Font);
                        if (size.Width > _maxItemWidth)
                        {
                            _maxItemWidth = size.Width;
                        }
                    }
                }

            }
            catch (OutOfMemoryException)
            {
                // The failing entry is not added, and the flag lets callers see that the list is
                // incomplete.
                MaxItemsLimitReached = true;
            }
        }

        private static int GetKey(KeyValuePair<int, string> a)
        {
            return a.Key;
        }

        private static string GetValue(KeyValuePair<int, string> a)
        {
            return a.Value;
        }

        private static int CompareKey(KeyValuePair<int, string> a, KeyValuePair<int, string> b)
        {
            return a.Key.CompareTo(b.Key);
        }

        private static int CompareValue(KeyValuePair<int, string> a, KeyValuePair<int, string> b)
        {
            return a.Value.CompareTo(b.Value);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
