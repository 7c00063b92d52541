/*
 * Carries an ItemChanged event's data: the chosen text, the raising control's part, category and
 * type, the matching article ids, and whether listeners should reset the other controls instead of
 * restricting them. Every value is set once in the constructor and has a private setter.
 */
using System;
using System.Collections.Generic;

namespace SearchTableWorks
{
    public class SelectedItemChangedArgs : EventArgs
    {
        public SelectedItemChangedArgs(string selectedText, ProductParts productPart, SearchCategories category, CategoryType categoryType, List<int> foundIds, bool resetAllOthers)
        {
            SelectedText = selectedText;
            ProductPart = productPart;
            Category = category;
            CategoryType = categoryType;
            // The caller's list is stored as given, so later changes to it show through FoundIds.
            FoundIds = foundIds;
            ResetAllOthers = resetAllOthers;
        }

        public string SelectedText { get; private set; }

        public ProductParts ProductPart { get; private set; }

        public SearchCategories Category { get; private set; }

        public CategoryType CategoryType { get; private set; }

        public List<int> FoundIds { get; private set; }

        public bool ResetAllOthers { get; private set; }
    }
}
