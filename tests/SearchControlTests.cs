/*
 * xUnit tests for SearchBox and SearchListButton, run against small in-memory tables with the
 * example's column layout. Table builds the rows, Articles supplies a fixed set of four articles,
 * Box fills a box from that set, and ItemsOf reads the listed items back as strings. The tests
 * check which values are listed and in what order, which ids selection and button clicks report,
 * and how restriction, reset and drop-down width behave.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using NewDatabaseSupport;
using SearchTableWorks;
using Xunit;

namespace Tests
{
    public class SearchControlTests
    {
        // Rows of ArticleNodeId, Category, Value, NumericValue, ID; ProductPart is always None.
        private static DataTable Table(params object[][] rows)
        {
            var table = new DataTable();
            table.Columns.Add("ArticleNodeId", typeof(int));
            table.Columns.Add("ProductPart", typeof(string));
            table.Columns.Add("Category", typeof(string));
            table.Columns.Add("Value", typeof(string));
            table.Columns.Add("NumericValue", typeof(double));
            table.Columns.Add("ID", typeof(string));
            foreach (var row in rows)
            {
                // The category enum is stored by its name, matching Program; a null in row[3]
                // leaves NumericValue without a value.
                table.Rows.Add(row[0], ProductParts.None.ToString(), row[1].ToString(), row[2], row[3], row[4]);
            }
            return table;
        }

        private static DataTable Articles()
        {
            // Articles 1 to 3 share category None with the values b, a and b; article 4 is in
            // another category, so a None box must leave it out.
            return Table(
                new object[] { 1, SearchCategories.None, "b", 40.0, "K1" },
                new object[] { 2, SearchCategories.None, "a", 5.0, "K2" },
                new object[] { 3, SearchCategories.None, "b", 10.0, "K3" },
                new object[] { 4, SearchCategories.NrLampsAndPower, "x", 1.0, "K4" });
        }

        private static SearchBox Box(CategoryType type = CategoryType.Text)
        {
            var box = new SearchBox(ProductParts.None, SearchCategories.None, type);
            box.FillBox(Articles());
            return box;
        }

        private static string[] ItemsOf(SearchBox box)
        {
            // Items are compared by their ToString text.
            return box.Items.Cast<object>().Select(x => x.ToString()).ToArray();
        }

        [Fact]
        public void FillBoxListsTheValuesOfItsCategoryFromTheColumnOfItsType()
        {
            // "*" always comes first; the repeated "b" appears once and article 4's "x" is
            // excluded.
            Assert.Equal(new[] { "*", "a", "b" }, ItemsOf(Box()));
            // Numbers sort by value: 5, 10, 40, not the text order "10", "40", "5".
            Assert.Equal(new[] { "*", "5", "10", "40" }, ItemsOf(Box(CategoryType.Numeric)));
            Assert.Equal(new[] { "*", "K1", "K2", "K3" }, ItemsOf(Box(CategoryType.Id)));

            var numeric = new SearchBox(ProductParts.None, SearchCategories.None, CategoryType.Numeric);
            numeric.FillBox(Table(new object[] { 1, SearchCategories.None, "a", 5.0, "K1" }, new object[] { 2, SearchCategories.None, "b", null, "K2" }));
            // A row without a NumericValue is listed as an empty string, ahead of 5.
            Assert.Equal(new[] { "*", "", "5" }, ItemsOf(numeric));

            var box = Box();
            // Neither a null table nor a table lacking the Value column is expected to change the
            // existing items.
            box.FillBox(null);
            var withoutValues = Articles();
            withoutValues.Columns.Remove("Value");
            box.FillBox(withoutValues);
            Assert.Equal(new[] { "*", "a", "b" }, ItemsOf(box));
        }

        [Theory]
        [InlineData(false, new[] { "*", "1 x 58W", "2 x 18W", "2 x 36W", "3 x 8W", "4 x 14W", "10 x 5W" })]
        [InlineData(true, new[] { "*", "3 x 8W", "2 x 18W", "10 x 5W", "4 x 14W", "1 x 58W", "2 x 36W" })]
        public void LampValuesAreOrderedByLampCountOrTotalPower(bool byTotalPower, string[] expected)
        {
            var lamps = SearchCategories.NrLampsAndPower;
            var box = new SearchBox(ProductParts.None, lamps, CategoryType.Text) { OrderByTotalLampPower = byTotalPower };
            box.FillBox(Table(
                new object[] { 1, lamps, "2 x 36W", 72.0, "L1" },
                new object[] { 2, lamps, "10 x 5W", 50.0, "L2" },
                new object[] { 3, lamps, "1 x 58W", 58.0, "L3" },
                new object[] { 4, lamps, "4 x 14W", 56.0, "L4" },
                new object[] { 5, lamps, "2 x 18W", 36.0, "L5" },
                new object[] { 6, lamps, "3 x 8W", null, "L6" }));
            Assert.Equal(expected, ItemsOf(box));
        }

        [Fact]
        public void ChoosingAValueRaisesItsArticlesAndNarrowsTheList()
        {
            var box = Box();
            SelectedItemChangedArgs raised = null;
            box.ItemChanged += (sender, args) => raised = args;

            // Index 2 is "b" in *, a, b; it matches articles 1 and 3 and narrows the list to them.
            box.SelectedIndex = 2;

            Assert.Equal("b", raised.SelectedText);
            Assert.Equal(new[] { 1, 3 }, raised.FoundIds);
            Assert.Equal(new[] { 1, 3 }, box.FoundIds);
            Assert.Equal(new[] { "*", "b" }, ItemsOf(box));

            var whole = Box();
            // With SuppressRestriction the ids are still found but the list stays whole.
            whole.SuppressRestriction = true;
            whole.SelectedIndex = 2;
            Assert.Equal(new[] { 1, 3 }, whole.FoundIds);
            Assert.Equal(new[] { "*", "a", "b" }, ItemsOf(whole));
        }

        [Fact]
        public void ChoosingTheResetItemOrResetGivesBackEverything()
        {
            var box = Box();
            var raised = new List<SelectedItemChangedArgs>();
            box.ItemChanged += (sender, args) => raised.Add(args);
            // Three events are expected: for "b", for the "*" item and for Reset.
            box.SelectedIndex = 2;

            box.SelectedIndex = 0;
            box.Reset();

            Assert.Equal(new[] { "*", "a", "b" }, ItemsOf(box));
            Assert.Equal(3, raised.Count);
            foreach (var args in raised.Skip(1))
            {
                Assert.Equal("*", args.SelectedText);
                // Both reset events report every article in the table, article 4 included,
                // although the box's category is None.
                Assert.Equal(new[] { 1, 2, 3, 4 }, args.FoundIds);
            }
        }

        [Fact]
        public void RestrictKeepsOnlyTheValuesOfTheRemainingArticles()
        {
            var box = Box();
            // The order of the ids does not matter; articles 3 and 2 still cover both values.
            box.Restrict(new[] { 3, 2 });
            Assert.Equal(new[] { "*", "a", "b" }, ItemsOf(box));
            box.Restrict(new[] { 3 });
            Assert.Equal(new[] { "*", "b" }, ItemsOf(box));
        }

        [Fact]
        public void AWideValueWidensTheDropDown()
        {
            var box = new SearchBox(ProductParts.None, SearchCategories.None, CategoryType.Text) { Width = 40 };
            box.FillBox(Table(new object[] { 1, SearchCategories.None, "a value far wider than the box itself", 1.0, "K1" }));
            // The long value must widen the drop-down beyond the 40-pixel box.
            Assert.True(box.DropDownWidth > 100);
        }

        [Fact]
        public void ButtonClickRaisesTheArticlesOfItsValue()
        {
            var button = new SearchListButton(ProductParts.None, SearchCategories.None, CategoryType.Text) { Value = "B" };
            button.FillBox(Articles());
            SelectedItemChangedArgs raised = null;
            button.ItemChanged += (sender, args) => raised = args;

            // "B" matches "b" by default, so articles 1 and 3 are found; once case counts, the
            // result is an empty list, not null.
            button.PerformClick();
            Assert.Equal(new[] { 1, 3 }, raised.FoundIds);

            button.ValueCompareCaseSensitive = true;
            button.PerformClick();
            Assert.Empty(raised.FoundIds);
        }

        [Fact]
        public void ButtonResetRaisesAllArticlesOfItsRows()
        {
            var button = new SearchListButton(ProductParts.None, SearchCategories.None, CategoryType.Text) { Value = "a" };
            button.FillBox(Articles());
            SelectedItemChangedArgs raised = null;
            button.ItemChanged += (sender, args) => raised = args;

            // The button's Value "a" matches only article 2, yet Reset reports 1, 2 and 3, the
            // articles of its category, and still leaves out article 4.
            button.Reset();

            Assert.Equal(new[] { 1, 2, 3 }, raised.FoundIds);
        }
    }
}
