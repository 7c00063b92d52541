/*
 * Builds an in-memory table of five articles, puts two drop-down search boxes and one search
 * button on a form, fills each control from that table and subscribes one shared handler to their
 * ItemChanged events. When any control reports a change, the handler either resets every other
 * control or restricts them to the reported article ids, then lists those ids in a label.
 * SearchControls and _foundLabel are static state that Main sets up before Application.Run,
 * because the handler reads both.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using NewDatabaseSupport;
using SearchTableWorks;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Every control the handler must update; the sender is found in it by reference and
        /// skipped.
        /// </summary>
        private static readonly List<ISearchControl> SearchControls = new List<ISearchControl>();
        private static Label _foundLabel;

        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // Same six columns, in the same order, as the test helper's table.
            var table = new DataTable();
            table.Columns.Add("ArticleNodeId", typeof(int));
            table.Columns.Add("ProductPart", typeof(string));
            table.Columns.Add("Category", typeof(string));
            table.Columns.Add("Value", typeof(string));
            table.Columns.Add("NumericValue", typeof(double));
            table.Columns.Add("ID", typeof(string));
            // Articles 1 and 4 share the lamp text "2 x 36W", and 1, 3 and 5 share "white", so
            // several choices cover more than one article.
            AddArticle(table, 1, "2 x 36W", 72, "white");
            AddArticle(table, 2, "1 x 58W", 58, "black");
            AddArticle(table, 3, "4 x 18W", 72, "white");
            AddArticle(table, 4, "2 x 36W", 72, "silver");
            AddArticle(table, 5, "1 x 18W", 18, "white");

            var form = new Form { Text = "NewDatabaseSupport example", Width = 420, Height = 140 };
            _foundLabel = new Label { Left = 10, Top = 50, Width = 380, Text = "Pick a lamp, a power or press white" };
            // Both boxes use the NrLampsAndPower rows; in the tests a Text box lists the Value
            // column and a Numeric box lists NumericValue.
            var lamps = new SearchBox(ProductParts.None, SearchCategories.NrLampsAndPower, CategoryType.Text) { Left = 10, Top = 10, DropDownStyle = ComboBoxStyle.DropDownList };
            var power = new SearchBox(ProductParts.None, SearchCategories.NrLampsAndPower, CategoryType.Numeric) { Left = 140, Top = 10, DropDownStyle = ComboBoxStyle.DropDownList };
            // With ResetAllOthers set, the handler resets the other controls instead of
            // restricting them.
            var white = new SearchListButton(ProductParts.None, SearchCategories.None, CategoryType.Text) { Left = 270, Top = 10, Text = "white", Value = "white", ResetAllOthers = true };
            form.Controls.AddRange(new Control[] { lamps, power, white, _foundLabel });

            SearchControls.AddRange(new ISearchControl[] { lamps, power, white });
            foreach (var control in SearchControls)
            {
                // Every control reads the same table.
                control.FillBox(table);
                control.ItemChanged += OnItemChanged;
            }
            Application.Run(form);
        }

        private static void AddArticle(DataTable table, int articleNodeId, string lamps, double power, string colour)
        {
            // Each article gets two rows: a lamp row with its power and ID "L" plus the id, and a
            // colour row with no NumericValue and ID "C" plus the id. For example, article 1
            // yields "L1" and "C1". Enum values are stored as their names.
            table.Rows.Add(articleNodeId, ProductParts.None.ToString(), SearchCategories.NrLampsAndPower.ToString(), lamps, power, "L" + articleNodeId);
            table.Rows.Add(articleNodeId, ProductParts.None.ToString(), SearchCategories.None.ToString(), colour, DBNull.Value, "C" + articleNodeId);
        }

        private static void OnItemChanged(object sender, SelectedItemChangedArgs args)
        {
            foreach (var control in SearchControls)
            {
                if (control == sender)
                {
                    continue;
                }
                // The flag comes from the raising control, not from the control being updated.
                if (args.ResetAllOthers)
                {
                    control.Reset();
                }
                else
                {
                    control.Restrict(args.FoundIds);
                }
            }
            // For example, ids 1, 3 and 5 show as "Articles: 1, 3, 5".
            _foundLabel.Text = "Articles: " + string.Join(", ", args.FoundIds);
        }
    }
}
