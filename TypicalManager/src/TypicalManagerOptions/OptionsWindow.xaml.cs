/*
 * Loads the shared options object into editable controls and, on OK, writes the edits back and has
 * the main window rebuild its grid from them. The constructor keeps each edited object, a function
 * type or a bool property, in its check box's Tag, and Ok_Click writes the boxes back through
 * those tags. Both panels must therefore hold only these check boxes, or the casts in Ok_Click
 * throw. mainFrm must be set before OK is clicked.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Typical_Manager.TypicalManagerOptions
{
    /// <summary>
    /// Edits the options (Globals.optionData); on OK the main window's grid follows them.
    /// </summary>
    public partial class OptionsWindow : Window
    {
        public MainWindow mainFrm;

        public OptionsWindow()
        {
            InitializeComponent();

            OptionData options = Globals.optionData;
            foreach (OptionData.FunctionType functionType in options.FunctionTypes)
            {
                functionTypesPanel.Children.Add(new CheckBox { Content = functionType.TypeID.ToString(), Tag = functionType, IsChecked = functionType.IsSelected });
            }
            maxUnitsBox.Text = options.MaxUnits.ToString();
            maxLocationsBox.Text = options.MaxLocations.ToString();

            // one check box a flag of the options
            foreach (PropertyInfo flag in typeof(OptionData).GetProperties())
            {
                // Only bool properties become flags, so a new bool property of OptionData appears
                // here without any change to this window.
                if (flag.PropertyType == typeof(bool))
                {
                    flagsPanel.Children.Add(new CheckBox { Content = flag.Name, Tag = flag, IsChecked = (bool)flag.GetValue(options, null) });
                }
            }
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            OptionData options = Globals.optionData;
            int number;

            // IsChecked is a nullable bool, and comparing it with true turns an indeterminate
            // (null) box into false.
            foreach (CheckBox checkBox in functionTypesPanel.Children)
            {
                ((OptionData.FunctionType)checkBox.Tag).IsSelected = checkBox.IsChecked == true;
            }
            // Text that is not a whole number, such as "abc" or an empty box, leaves the old value
            // unchanged instead of failing.
            if (int.TryParse(maxUnitsBox.Text, out number)) options.MaxUnits = number;
            if (int.TryParse(maxLocationsBox.Text, out number)) options.MaxLocations = number;
            foreach (CheckBox checkBox in flagsPanel.Children)
            {
                ((PropertyInfo)checkBox.Tag).SetValue(options, checkBox.IsChecked == true, null);
            }

            // The main window's columns and lists are rebuilt from the options just written.
            // Setting DialogResult then closes the dialog if it was opened with ShowDialog.
            mainFrm.HideUnitColumns();
            mainFrm.HideLocationColumns();
            mainFrm.ShrinkOrExpandTargetList(true, true);
            mainFrm.ShrinkOrExpandTypicalList(true, true);
            DialogResult = true;
        }
    }
}
