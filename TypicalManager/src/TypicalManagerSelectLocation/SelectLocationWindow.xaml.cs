using System;
using System.Windows;
using Obdatra.EngineeringBase.Client.Runtime;

namespace Typical_Manager.TypicalManagerSelectLocation
{
    /// <summary>
    /// Lists the units or the installation locations of the target project to choose one.
    /// </summary>
    public partial class SelectLocationWindow : Window
    {
        public SelectLocationWindow(GlobalDefines.LocationMode locationMode)
        {
            InitializeComponent();

            // Units lists functional equipment at all levels of the equipment folder; every other
            // mode lists installation objects.
            if (locationMode == GlobalDefines.LocationMode.Units)
                locationList.ItemsSource = Globals.targetProject.EquipmentFolder.FindObjects(ObjectKind.FunctionalEquipment, SearchBehavior.AllLevels);
            else
                locationList.ItemsSource = Globals.targetProject.InstallationLocationsFolder.FindObjects(ObjectKind.InstallationCE, SearchBehavior.AllLevels);
        }

        public void SetAttributeName(string text)
        {
            attributeName.Text = text;
        }

        // Id of the chosen object, empty if none is chosen
        public string GetSelectedLocation()
        {
            // With no selection, or an item that is not an ObjectItem, the result is empty.
            ObjectItem selected = locationList.SelectedItem as ObjectItem;
            return selected == null ? "" : selected.Id;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Without a selection the window stays open, so a true dialog result always comes with
            // a selected item.
            if (locationList.SelectedItem != null) DialogResult = true;
        }
    }
}
