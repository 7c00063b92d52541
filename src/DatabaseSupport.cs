/*
 * Declares the contract for search boxes in a Windows Forms form. A box is filled from a
 * DataTable, can be narrowed with Restrict to the ids that still match, and is cleared with Reset.
 * It reports a changed selection through the ItemChanged event. The attributes only feed the
 * designer's property grid, and the two delegates type the selection events.
 */
#region

using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Structure;
using SearchTableWorks;
#endregion

namespace NewDatabaseSupport
{
    public interface ISearchControl
    {
        #region public events

        /// <summary>
        /// Category groups this event with the box's other members under one heading in the
        /// designer's property grid.
        /// </summary>
        [Category("Own Events")]
        event SelectedItemChangeHandler ItemChanged;

        #endregion

        #region Public properties

        /// <summary>
        /// DefaultValue does not set the property at runtime; it only tells the designer which
        /// value counts as default, so that value is not written into generated designer code.
        /// </summary>
        [Category("Own Properties"),
        Description("False (default) for restricting the list to selected item and reset item when selection changes, else true"),
        DefaultValue(false)]
        bool SuppressRestriction { get; set; }

        bool IsInitialized { get; }

        [Description("True for resetting all other SearchControls in the same container, else false (default)"),
        DefaultValue(false), Category("Own Properties")]
        bool ResetAllOthers { get; set; }

        [Description("ProductPart of the Box"),
        DefaultValue(typeof (ProductParts), "ProductParts.None"),
        Category("Own Properties")]
        ProductParts ProductPart { get; set; }

        [DefaultValue(typeof (SearchCategories), "SearchCategories.None"), Category("Own Properties")]
        [Description("Category of the Box")]
        SearchCategories Category { get; set; }

        [Description("CategoryType enum of the Box"),
        DefaultValue(typeof (CategoryType), "CategoryType.Text"),
        Category("Own Properties")]
        CategoryType CategoryType { get; set; }

        [Description("The * item text for resetting this box"),
        DefaultValue("*"),
        Category("Own Properties")]
        string ResetItem { get; set; }

        [DefaultValue(true), Category("Own Properties"),
        Description("True for self adjusting behavior, else false")]
        bool AutoSetDropDownWidth { get; set; }

        /// <summary>
        /// Browsable(false) keeps this runtime state out of the property grid, as for IsSelected
        /// below.
        /// </summary>
        [Browsable(false)]
        List<int> FoundIds { get; }

        [Browsable(false)]
        bool IsSelected { get; set; }

        #endregion


        /// <summary>
        /// Reset all Boxes
        /// </summary>
        void Reset();

        /// <summary>
        /// Fill the box with the items of the given table.
        /// </summary>
        /// <param name="table"></param>
        void FillBox(DataTable table);

        /// <summary>
        /// Reset all items to the found ones when there are more than one one.
        /// </summary>
        /// <param name="remainingIds"></param>
        void Restrict(ICollection<int> remainingIds);
    }

    #region delegates

    /// <summary>
    /// Handler type of ItemChanged, which receives a SelectedItemChangedArgs with each selection
    /// change.
    /// </summary>
    public delegate void SelectedItemChangeHandler(object sender, SelectedItemChangedArgs args);

    public delegate void SelectionChangedHandler(object sender, SelectionChangedArgs args);

    #endregion
}
