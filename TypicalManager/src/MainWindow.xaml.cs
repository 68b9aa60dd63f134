/*
 * Lists the shared target functions in a data grid and lets the user assign a typical and unit or
 * location values to each row, writing every change straight to the engineering model inside an
 * undo scope. The constructor translates resources, shows a wait dialog, binds the grid to
 * Globals.targetDataList and restores the saved layout, and Window_Loaded then closes the wait
 * dialog and sizes the location columns. Buttons, keys and context menus write attribute values on
 * the target object, call Store and mark the data as changed. Apply runs Globals.DoAction, commits
 * the scope and opens a new one. OK does the same, saves the layout and closes. Cancel and a plain
 * close both cancel the scope. The window keeps its state in undoScope and fDataHasChanged and
 * shares the row list through Globals.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Input;
using Obdatra.EngineeringBase.Client;
using Obdatra.EngineeringBase.Client.Runtime;
using UndoAction = Obdatra.EngineeringBase.Client.Runtime.UndoAction;

namespace Typical_Manager
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        // Undo Object
        private UndoScope undoScope = Globals.myApp.CreateUndoScope();
        /// <summary>
        /// Set by DataHasChanged and cleared only by NoDataHasChanged after a commit.
        /// RefreshApplyButton checks it first, so a pending attribute edit keeps Apply enabled even
        /// when no Create box is checked.
        /// </summary>
        private bool fDataHasChanged = false;

        /// <summary>
        /// Ok_Click, Cancel_Click and OnClosing set the field to null after disposing the scope, so
        /// callers must allow for a null value once the window has finished.
        /// </summary>
        public UndoScope UndoScope
        {
            get { return undoScope; }
            set { undoScope = value; }
        }

        /// <summary>
        /// InitializeComponent runs first so that the XAML resources and dataGrid exist before they
        /// are translated, looked up and bound below.
        /// </summary>
        public MainWindow()
        {
            // Variable for Dictionary Translations
            Obdatra.EngineeringBase.Client.Shared.DictionaryItem dicData = null;

            InitializeComponent();

            // Rewrites the window's resource dictionary through the system dictionary, so every
            // later lookup of a LOC_ key returns the translated text.
            Obdatra.EngineeringBase.Client.Shared.Translate dicTranslate = new Obdatra.EngineeringBase.Client.Shared.Translate(Globals.myApp.SystemDictionary);
            dicTranslate.TranslateResourceDictionary(this.Resources);

            // Title
            dicData = this.Resources["LOC_TypicalManager"] as Obdatra.EngineeringBase.Client.Shared.DictionaryItem;
            this.Title = dicData.Text + " V" + Assembly.GetExecutingAssembly().GetName().Version.ToString();

            // Published so that Apply_Click, Ok_Click, the error handlers and Globals code can
            // look up translated texts through Globals.resDict.
            Globals.resDict = this.Resources;

            // Blocks the actual model while the tool is running.
            Globals.startDialog = Globals.myApp.Dialogs.CreateWaitDialog();
            // The wait dialog stays up while the constructor and the first layout run.
            // Window_Loaded closes and disposes it and clears Globals.startDialog.
            Globals.startDialog.ShowDialogAsync(6, "", default(AnimationType), this.Title, 500, true);
            dicData = null;

            // Call some initialization methods.
            // Link target data list to visible target list.
            dataGrid.ItemsSource = Globals.targetDataList;
            // Restores the window position and the widths of the 26 columns before the unit
            // columns are shown or hidden.
            ReadSettings();
            // Only the unit columns are sized here. The location columns are sized in
            // Window_Loaded, after Globals.CheckLocationsFolderTarget has run.
            HideUnitColumns();

            System.Windows.Media.ImageSource imageMiniCopyTypicals = null;
            imageMiniCopyTypicals = Globals.myApp.Utils.GetImageById(ImageId.TREE_ENDE);
            ImageBrush imageBrushSelectCopyTypicals = new ImageBrush();
            imageBrushSelectCopyTypicals.ImageSource = imageMiniCopyTypicals;
            // Apply starts disabled. DataHasChanged or RefreshApplyButton enables it later.
            this.ApplyButton.IsEnabled = false;
        }

        /// <summary>
        /// Called after each successful attribute Store and after a typical is assigned, so Apply
        /// becomes available for the pending change.
        /// </summary>
        private void DataHasChanged()
        {
            this.fDataHasChanged = true;
            this.ApplyButton.IsEnabled = true;
        }

        /// <summary>
        /// Called only after Apply has committed the undo scope. Together with RefreshApplyButton,
        /// this keeps Apply disabled until the next edit or checked Create box.
        /// </summary>
        private void NoDataHasChanged()
        {
            this.fDataHasChanged = false;
            this.ApplyButton.IsEnabled = false;
        }

        // Open Options window.
        //
        private void Option_Click(object sender, RoutedEventArgs e)
        {
            bool? dialogResult;

            TypicalManagerOptions.OptionsWindow optionsWindow = null;

            // mainFrm gives the options window a reference to this instance, so it can reach this
            // window's public members.
            optionsWindow = new TypicalManagerOptions.OptionsWindow();
            optionsWindow.Owner = this;
            optionsWindow.mainFrm = this;

            Obdatra.EngineeringBase.Client.Shared.DictionaryItem dicData = this.Resources["LOC_Options"] as Obdatra.EngineeringBase.Client.Shared.DictionaryItem;
            optionsWindow.Title = dicData.Text;

            // ShowDialog blocks until the options window closes. The window's title comes from the
            // translated LOC_Options resource set just above.
            dialogResult = optionsWindow.ShowDialog();
            optionsWindow.Close();
        }

        // Write typical settings from targetDataList into engineering DB.
        //
        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            // Globals.DoAction receives this window and runs the changes for the listed targets.
            // The commit that follows closes the undo step under the translated tool name.
            Globals.DoAction(this);

            Obdatra.EngineeringBase.Client.Shared.DictionaryItem dicData = Globals.resDict["LOC_TypicalManager"] as Obdatra.EngineeringBase.Client.Shared.DictionaryItem;
            undoScope.Close(UndoAction.Commit, dicData.Text);
            // A fresh scope is opened at once, so edits made after this Apply form a separate undo
            // step, and a later Cancel only rolls back to this point.
            undoScope = Globals.myApp.CreateUndoScope();

            // Clears the changed flag and disables Apply. A checked Create box only enables it
            // again through RefreshApplyButton.
            NoDataHasChanged();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            Globals.DoAction(this);
            // The layout is saved only on OK. Cancel and closing the window keep the previously
            // stored position and widths.
            WriteSettings();

            Obdatra.EngineeringBase.Client.Shared.DictionaryItem dicData = Globals.resDict["LOC_TypicalManager"] as Obdatra.EngineeringBase.Client.Shared.DictionaryItem;
            undoScope.Close(UndoAction.Commit, dicData.Text);
            undoScope.Dispose();
            // Setting the field to null makes OnClosing skip its cancel branch, so the committed
            // scope is not closed a second time.
            undoScope = null;
            DialogResult = true;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is set before the scope is cancelled. The cancel covers every Store
            // done since the scope was created, at window start or at the last Apply.
            this.DialogResult = false;
            if (undoScope != null)
            {
                undoScope.Close(UndoAction.Cancel);
                undoScope.Dispose();
                undoScope = null;
            }
            Close();
        }

        // Window is closing...
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Runs for every close, including the title-bar button. When neither OK nor Cancel set
            // a result, false is reported.
            if (!DialogResult.HasValue)
                DialogResult = false;
            // Only a scope still open at this point, after a plain close, is cancelled here,
            // because OK and Cancel have already disposed theirs and set the field to null.
            if (undoScope != null)
            {
                undoScope.Close(UndoAction.Cancel);
                undoScope.Dispose();
                undoScope = null;
            }
        }

        // Open SelectLocationWindow
        //
        private void locationButton_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag holds the LocationData of the clicked cell, and ParentTargetData
            // leads back to the row it belongs to.
            Button locationButton = (Button)sender;
            TargetData.LocationData location = (TargetData.LocationData)locationButton.Tag;
            TargetData targetData = location.ParentTargetData;
            bool? dialogResult;
            int originalTimeStamp = 0;
            string resultString;
            Obdatra.EngineeringBase.Client.Shared.DictionaryItem dicData;

            try
            {
                // If the target function no longer exists under its ID, the click is ignored
                // without a message.
                ObjectItem targetFct = Globals.myApp.ExtendedUtils.GetSingleObjectByID(targetData.TargetFunctionID);
                if (targetFct == null) return;
                originalTimeStamp = targetFct.Timestamp;
                // Refresh reloads the object, so FullName in the dialog title reflects the current
                // model.
                targetFct.Refresh();

                GlobalDefines.LocationMode locationMode;
                string locAttrName;
                // The attribute id decides the mode. Ids below
                // CurrentLocation_is_cont_of_INSTALLATION open the unit picker with the
                // LOC_SelectUnit title, and the rest open the location picker. In both cases the
                // id cast to int indexes the matching name array.
                if (location.AttrId < AttributeId.CurrentLocation_is_cont_of_INSTALLATION)
                {
                    locationMode = GlobalDefines.LocationMode.Units;
                    dicData = this.Resources["LOC_SelectUnit"] as Obdatra.EngineeringBase.Client.Shared.DictionaryItem;
                    locAttrName = Globals.myModel.UnitNames[(int)location.AttrId];
                }
                else
                {
                    locationMode = GlobalDefines.LocationMode.Locations;
                    dicData = this.Resources["LOC_SelectLocation"] as Obdatra.EngineeringBase.Client.Shared.DictionaryItem;
                    locAttrName = Globals.myModel.LocationNames[(int)location.AttrId];
                }

                // The title is the translated prompt, " - " and the target's full name.
                string windowTitle = dicData.Text + " - " + targetFct.FullName;

                TypicalManagerSelectLocation.SelectLocationWindow selectLocationWindow = null;
                selectLocationWindow = new TypicalManagerSelectLocation.SelectLocationWindow(locationMode);
                selectLocationWindow.Owner = this;
                selectLocationWindow.Title = windowTitle;
                dicData = this.Resources["LOC_SelectAttribute"] as Obdatra.EngineeringBase.Client.Shared.DictionaryItem;
                selectLocationWindow.SetAttributeName(dicData.Text + " " + locAttrName);
                dialogResult = selectLocationWindow.ShowDialog();
                // Only an explicit true result applies a selection. False or null leaves the row
                // and the model unchanged.
                if (dialogResult != null && dialogResult == true)
                {
                    ObjectItem loc = null;
                    ObjectItem targetFunction = null;
                    resultString = selectLocationWindow.GetSelectedLocation();
                    // An empty selection string means nothing was picked, so the row keeps its
                    // value and Apply is not touched.
                    if (resultString.Length > 0)
                    {
                        // Only an object of kind FunctionalEquipment or InstallationCE is
                        // accepted. For any other result, or an unknown ID, the grid entry is
                        // emptied and no attribute is written.
                        loc = Globals.myApp.ExtendedUtils.GetSingleObjectByID(resultString);
                        // Make sure it be a Location by checking "FunctionalEquipment/Installation" ObjectKind
                        if (loc != null && (loc.Kind == ObjectKind.FunctionalEquipment || loc.Kind == ObjectKind.InstallationCE))
                        {
                            location.FullName = loc.FullName;
                            location.ID = resultString;
                            // The target is fetched again by ID. The attribute receives the
                            // location's full name, and Store writes it inside the open undo
                            // scope.
                            targetFunction = Globals.myApp.ExtendedUtils.GetSingleObjectByID(targetData.TargetFunctionID);
                            if (targetFunction != null)
                            {
                                targetFunction.Attributes.SetAttributeValue(location.AttrId, location.FullName, true);
                                targetFunction.Store();
                            }
                        }
                        else
                        {
                            location.FullName = "";
                            location.ID = "";
                        }
                        // Reached in both branches, so clearing the entry also counts as a change
                        // for the Apply button.
                        DataHasChanged();
                    }
                }
                selectLocationWindow.Close();
            }
            catch (ApplicationErrorException appEx)
            {
                // Result codes that Globals.IsMUError recognizes are shown with the translated
                // LOC_MUError text and the code. One specific code shows only the exception
                // message, and all other codes show the message followed by the code.
                if (Globals.IsMUError(appEx.ObdatraResult))
                {
                    dicData = Globals.resDict["LOC_MUError"] as Obdatra.EngineeringBase.Client.Shared.DictionaryItem;
                    resultString = dicData.Text + " (" + appEx.ObdatraResult + ")";
                    MessageBox.Show(resultString);
                }
                else
                    if (appEx.ObdatraResult == -2147192555)
                    {
                        MessageBox.Show(appEx.Message);
                    }
                    else
                        MessageBox.Show(appEx.Message + " (" + appEx.ObdatraResult + ")");
            } // catch
        } // locationButton_click

        // Open SelectTypical Plugin
        //
        private void typicalDataGridButton_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag holds the row's TypicalData. Its TypicalAID names the attribute on
            // the target that stores the typical.
            Button typicalButton = (Button)sender;
            TargetData.TypicalData typical = (TargetData.TypicalData)typicalButton.Tag;
            TargetData targetData = typical.ParentTargetData;
            ObjectItem currentTarget = null;
            AttributeItem attr = null;
            string strValueTypical;
            int originalTimeStamp = 0;
            string resultString;
            Obdatra.EngineeringBase.Client.Shared.DictionaryItem dicData;

            try
            {
                // The first try only loads and refreshes the target. Any engine error here is
                // reported and ends the handler before the plug-in starts.
                currentTarget = Globals.myApp.ExtendedUtils.GetSingleObjectByID(targetData.TargetFunctionID);
                if (currentTarget == null) return;
                originalTimeStamp = currentTarget.Timestamp;
                currentTarget.Refresh();
            }
            catch (ApplicationErrorException appEx)
            {
                if (Globals.IsMUError(appEx.ObdatraResult))
                {
                    dicData = Globals.resDict["LOC_MUError"] as Obdatra.EngineeringBase.Client.Shared.DictionaryItem;
                    resultString = dicData.Text + " (" + appEx.ObdatraResult + ")";
                    MessageBox.Show(resultString);
                }
                else
                    if (appEx.ObdatraResult == -2147192555)
                    {
                        MessageBox.Show(appEx.Message);
                    }
                    else
                        MessageBox.Show(appEx.Message + " (" + appEx.ObdatraResult + ")");
                return;
            }

            try
            {
                Automation automation = Globals.myApp.ExtendedUtils.Automation;
                // The shared automation parameter list is cleared, filled with just the typical
                // attribute id and cleared again after the call, so the SelectTypical plug-in sees
                // exactly one parameter and no value is left for the next caller.
                automation.Parameters.Clear();
                automation.Parameters.Add(typical.TypicalAID);
                Globals.myApp.Utils.RunMacroOrPlugIn("SelectTypical.SelectTypical",currentTarget);
                automation.Parameters.Clear();
            }
            catch (System.Exception)
            {
                // Any exception while starting the plug-in shows the translated
                // LOC_ErrorStartingSelectTypical message and stops, leaving the row unchanged.
                Globals.MsgBox("LOC_ErrorStartingSelectTypical", true);
                return;
            }
            try
            {
                originalTimeStamp = currentTarget.Timestamp;
                // The plug-in reports its choice by writing the typical attribute on the target,
                // so the object is refreshed before that attribute is read back.
                currentTarget.Refresh();
                if (currentTarget.Attributes.TryFindById((AttributeId)typical.TypicalAID, out attr) == true)
                {
                    if (attr.Value != null)
                    {
                        strValueTypical = attr.Value.ToString();
                        if (strValueTypical.Length > 0)
                        {
                            // The row is updated only when the attribute holds a non-empty value
                            // that differs from the typical name already shown.
                            if (typical.Name != strValueTypical)
                            {
                                // A name that Globals.IsValidTypicalFct rejects leaves the row
                                // data untouched. Only the layout update below still runs.
                                if (Globals.IsValidTypicalFct(strValueTypical) == true)
                                {
                                    typical.Name = strValueTypical;
                                    // Globals.gTypicalFcts maps a typical name to its object ID,
                                    // which is then used to load the typical object.
                                    Globals.gTypicalFcts.TryGetValue(strValueTypical, out resultString);
                                    typical.ID = resultString;
                                    ObjectItem myTypical = Globals.myApp.Utils.GetSingleObjectByID(resultString);
                                    // For a FunctionalVariant, the type comes from the typical
                                    // that Globals.GetTypicalFromVariant returns. If none is
                                    // found, TypeID keeps its previous value.
                                    if (myTypical.Kind == ObjectKind.FunctionalVariant)
                                    {
                                        ObjectItem variantFather = null;
                                        variantFather = Globals.GetTypicalFromVariant(myTypical);
                                        if (variantFather != null)
                                        {
                                            typical.TypeID = variantFather.TypeId;
                                        }
                                        variantFather = null;
                                    }
                                    else
                                    {
                                        typical.TypeID = myTypical.TypeId;
                                    }
                                    typical.Kind = myTypical.Kind;
                                    // AddOptions receives the typical object just loaded and
                                    // extends the row's options from it.
                                    typical.AddOptions(myTypical);
                                    // The state depends on the types. A target whose TypeID
                                    // differs from the typical's is marked TypeMismatch, unless
                                    // the target is GENERIC_FUNCTION, which accepts a typical of
                                    // any type. The matching case resets the state to NotDefined
                                    // and pre-checks Create for copying.
                                    if ((targetData.TypeID != typical.TypeID) && (targetData.TypeID != GlobalDefines.ObjectTypeID.GENERIC_FUNCTION))
                                    {
                                        Globals.SetState(GlobalDefines.State.TypeMismatch, targetData);
                                    }
                                    else
                                    {
                                        Globals.SetState(GlobalDefines.State.NotDefined, targetData);
                                        targetData.Create.Checked = true;

                                    }
                                    DataHasChanged();
                                }
                                dataGrid.UpdateLayout();
                            }
                        }
                    }
                }
            }
            catch (ApplicationErrorException appEx)
            {
                if (Globals.IsMUError(appEx.ObdatraResult))
                {
                    dicData = Globals.resDict["LOC_MUError"] as Obdatra.EngineeringBase.Client.Shared.DictionaryItem;
                    resultString = dicData.Text + " (" + appEx.ObdatraResult + ")";
                    MessageBox.Show(resultString);
                }
                else
                    if (appEx.ObdatraResult == -2147192555)
                    {
                        MessageBox.Show(appEx.Message);
                    }
                    else
                        MessageBox.Show(appEx.Message + " (" + appEx.ObdatraResult + ")");
            } // catch
        }

        // Create CheckBox is clicked.
        //
        private void createCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            TargetData targetData = (TargetData)cb.Tag;
            // Before a target is marked to be copied, a valid typical name has to be provided. 
            if (targetData.Create.Enabled) targetData.Create.Checked = (bool)cb.IsChecked;
            RefreshApplyButton();
        }

        // Create-SELECT-CheckBox is clicked.
        //
        private void createSelectCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox cb = (CheckBox)sender;
            // The header box sets only rows that are enabled, currently shown (Visibility
            // "Visible") and have a typical name. Filtered-out or empty rows keep their previous
            // Create value.
            foreach (TargetData targetData in Globals.targetDataList)
            {
                if (targetData.Create.Enabled && targetData.Visibility == "Visible" && targetData.Typical.Name.Length > 0)
                {
                    targetData.Create.Checked = (bool)cb.IsChecked;
                }
            }
            RefreshApplyButton();
        }

        /// <summary>
        /// Apply is enabled when an edit is pending or any row, visible or not, has Create checked.
        /// For example, with no edits and zero checked rows it is disabled.
        /// </summary>
        private void RefreshApplyButton()
        {
            if (fDataHasChanged) { ApplyButton.IsEnabled = true; return; }

            foreach (TargetData targetData in Globals.targetDataList)
            {
                if (targetData.Create.Checked)
                {
                    ApplyButton.IsEnabled = true;
                    return;
                }
            }
            ApplyButton.IsEnabled = false;
        }

        public void HideUnitColumns()
        {
            // Hide columns manually because binding does not work properly when storing column values.
            int firstUnitColumn = 6;
            // Grid columns 6 to 15 are the ten unit columns. With MaxUnits 3, firstFreeUnitColumn
            // becomes 9, so columns 6 to 8 are shown and 9 to 15 are collapsed. MaxUnits 0 hides
            // all ten, and 10 or more shows all ten.
            int lastUnitColumn = firstUnitColumn + 10 - 1;
            int firstFreeUnitColumn = 6;
            int currentColumn = 0;
            firstFreeUnitColumn += Globals.optionData.MaxUnits;
            for (currentColumn = firstUnitColumn; currentColumn <= lastUnitColumn; currentColumn++)
            {
                if (currentColumn < firstFreeUnitColumn)
                {
                    this.dataGrid.Columns[currentColumn].Visibility = Visibility.Visible;
                }
                else
                {
                    this.dataGrid.Columns[currentColumn].Visibility = Visibility.Collapsed;
                }
            }
        }

        public void HideLocationColumns()
        {
            // Hide columns manually because binding does not work properly when storing column values.
            int firstLocationColumn = 16;
            // Grid columns 16 to 25 are the ten location columns. With MaxLocations 2, columns 16
            // and 17 are shown.
            int lastLocationColumn = firstLocationColumn + 10 - 1;
            int firstFreeLocationColumn = 16;
            int currentColumn = 0;
            // Without locations in the target project, the ShowLocations option is switched off
            // and firstFreeLocationColumn stays at 16, so every location column is collapsed
            // whatever MaxLocations says.
            if (Globals.bTargetProjectHasLocations == false)
            {
                Globals.optionData.ShowLocations = false;
            }
            else
            {
                firstFreeLocationColumn += Globals.optionData.MaxLocations;
            }
            for (currentColumn = firstLocationColumn; currentColumn <= lastLocationColumn; currentColumn++)
            {
                if (currentColumn < firstFreeLocationColumn)
                {
                    this.dataGrid.Columns[currentColumn].Visibility = Visibility.Visible;
                }
                else
                {
                    this.dataGrid.Columns[currentColumn].Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// bResetAll recomputes each row's IsValidFunction from its TypeID. Otherwise the stored
        /// flag decides whether the row is shown. bUpdate forces the grid to redraw afterwards.
        /// </summary>
        public void ShrinkOrExpandTargetList(bool bResetAll, bool bUpdate)
        {
            /* Collapses or displays visible list and updates GUI */
            string visible = "";
            foreach (TargetData targetData in Globals.targetDataList)
            {
                if (bResetAll)
                {
                    targetData.IsValidFunction = targetData.IsValidFunctionType(targetData.TypeID);
                }
                if (targetData.IsValidFunction)
                {
                    visible = "Visible";
                }
                else
                {
                    visible = "Collapsed";
                }
                // Row visibility is kept as the string "Visible" or "Collapsed". Other handlers
                // compare against the literal "Visible".
                targetData.Visibility = visible;
            }
            // Filtering runs only when at least one of the four filter strings is non-empty, so
            // with all filters empty every valid row stays visible.
            if (Globals.typicalFilter.Length > 0 || Globals.functionFilter.Length > 0 || Globals.commentFilter.Length > 0 || Globals.typeFilter.Length > 0)
            {
                Globals.FilterTargetList(dataGrid, this);
            }
            // Renumbering runs after visibility and filtering have settled, so the numbers follow
            // the rows as they are now shown.
            Globals.RowNumbering();
            if (bUpdate)
            {
                dataGrid.UpdateLayout();
                dataGrid.Items.Refresh();
            }
        }

        /// <summary>
        /// bResetAll shows the typical, state and create cells of every row. Otherwise, the state
        /// and create cells take over each row's current typical-cell visibility, so the three
        /// cells always appear or hide together.
        /// </summary>
        public void ShrinkOrExpandTypicalList(bool bResetAll, bool bUpdate)
        {
            /* Collapses or Expands non-visible list and updates GUI */

            string visible = "";
            foreach (TargetData targetData in Globals.targetDataList)
            {
                if (bResetAll)
                {
                    visible = "Visible";
                }
                else
                {
                    visible = targetData.Typical.Visibility;
                }
                targetData.Typical.Visibility = visible;
                targetData.State.Visibility = visible;
                targetData.Create.Visibility = visible;

            }
            if (bUpdate)
            {
                dataGrid.UpdateLayout();
                dataGrid.Items.Refresh();
            }
        }

        private void filterButton_Click(object sender, RoutedEventArgs e)
        {
            // Applies the filter strings stored by filterBox_TextChanged. Typing alone does not
            // filter.
            Globals.FilterTargetList(this.dataGrid, this);
        }

        private void sortButton_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton sortButton = (ToggleButton)sender;
            GlobalDefines.SortField sortField = GlobalDefines.SortField.Function;
            GlobalDefines.SortMode sortMode = GlobalDefines.SortMode.Up;
            // The clicked button's Name selects the field. A button with any other name sorts by
            // Function, the default set above.
            switch (sortButton.Name)
            {
                case "typicalSortButton":
                    sortField = GlobalDefines.SortField.Typical;
                    break;
                case "functionSortButton":
                    sortField = GlobalDefines.SortField.Function;
                    break;
                case "commentSortButton":
                    sortField = GlobalDefines.SortField.Comment;
                    break;
                case "typeSortButton":
                    sortField = GlobalDefines.SortField.Type;
                    break;
            }
            // An unchecked toggle sorts Down. Checked, or a null three-state value, sorts Up.
            if (sortButton.IsChecked == false)
            {
                sortMode = GlobalDefines.SortMode.Down;
            }
            else
            {
                sortMode = GlobalDefines.SortMode.Up;
            }
            Globals.SortTargetList(this.dataGrid, sortField, sortMode);
        }

        /// <summary>
        /// The text box's Name picks which global filter string is updated. Boxes with other names
        /// are ignored, and filtering itself waits for Enter or the filter button.
        /// </summary>
        private void filterBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            string filter = tb.Text.ToString();
            string filterName = tb.Name;
            switch (filterName)
            {
                case "typicalFilter":
                    Globals.typicalFilter = filter;
                    break;
                case "functionFilter":
                    Globals.functionFilter = filter;
                    break;
                case "commentFilter":
                    Globals.commentFilter = filter;
                    break;
                case "typeFilter":
                    Globals.typeFilter = filter;
                    break;
            }
        }

        private void filter_KeyUp(object sender, KeyEventArgs e)
        {
            // Pressing Return in a filter box filters at once with all four current filter
            // strings.
            if (e.Key == Key.Return)
            {
                Globals.FilterTargetList(this.dataGrid, this);
            }
        }

        private void dataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs Globals.AfterUpdate on the grid once the grid has loaded.
            Globals.AfterUpdate(dataGrid);
        }

        private void target_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double-click on the target's text opens the engineering edit dialog for the
            // function.
            if (e.ClickCount == 2)
            {
                bool result = false;
                TextBlock clickedTb = (TextBlock)sender;
                TargetData target = (TargetData)clickedTb.Tag;
                EditObjectDialog ed = Globals.myApp.Dialogs.CreateEditDialog();
                ObjectItem targetItem = Globals.myApp.Utils.GetSingleObjectByID(target.TargetFunctionID);
                if (targetItem == null) return;
                int originalTimeStamp = targetItem.Timestamp;
                ed.EditObject = targetItem;
                result = ed.ShowDialog();
                if (result == true)
                {
                    // After OK in the edit dialog, the old row is replaced by a new TargetData
                    // built from the edited object at the same index, so its fields are rebuilt
                    // from the model. A row no longer in the list is not re-added.
                    int listPos = Globals.targetDataList.IndexOf(target);
                    if (listPos >= 0)
                    {
                        Globals.targetDataList.Remove(target);
                        Globals.targetDataList.Insert(listPos, new TargetData(targetItem));
                        dataGrid.UpdateLayout();
                        dataGrid.Items.Refresh();
                        Globals.RowNumbering();
                    }
                    // Apply is enabled only if the object's Timestamp differs from the value read
                    // before the dialog. For example, 41 before and 42 after marks a change, while
                    // an unchanged 41 does not.
                    if (originalTimeStamp != targetItem.Timestamp) DataHasChanged();
                }
            }
        }

        // Starting HELP window from Shell Documentation
        //
        private void Help_Click(object sender, RoutedEventArgs e)
        {
            // Opens the help topic at this path in the shell documentation.
            Globals.myApp.ExtendedUtils.ShowHelp(@"Dialogs\Macros\Typical Manager");
        } // Help_Click

        // ToolWindow settings.
        // Specific to the external toolwindow. Macros have to devine an onw method of storing position and size.
        // The following (trivial) methods store and retireve the own settings.
        private void ReadSettings()
        {
            // Each value is read from the "TypicalManager" settings section. A missing or
            // unparsable value leaves the XAML default in place.
            double testDouble;

            if (Double.TryParse((Globals.myApp.Settings.GetSetting("TypicalManager", "X")), out testDouble)) Left = testDouble;
            if (Double.TryParse((Globals.myApp.Settings.GetSetting("TypicalManager", "Y")), out testDouble)) Top = testDouble;
            if (Double.TryParse((Globals.myApp.Settings.GetSetting("TypicalManager", "Width")), out testDouble)) Width = testDouble;
            if (Double.TryParse((Globals.myApp.Settings.GetSetting("TypicalManager", "Height")), out testDouble)) Height = testDouble;
            // Column widths are cut to whole numbers, so a stored "120.75" becomes 120. Both
            // parsing here and ToString in WriteSettings use the current culture, so the values
            // round-trip when the culture is the same.
            if (Double.TryParse((Globals.myApp.Settings.GetSetting("TypicalManager", "StateWidth")), out testDouble)) dataGrid.Columns[0].Width = (int)testDouble;
            if (Double.TryParse((Globals.myApp.Settings.GetSetting("TypicalManager", "CopyWidth")), out testDouble)) dataGrid.Columns[1].Width = (int)testDouble;
            if (Double.TryParse((Globals.myApp.Settings.GetSetting("TypicalManager", "TypicalWidth")), out testDouble)) dataGrid.Columns[2].Width = (int)testDouble;
            if (Double.TryParse((Globals.myApp.Settings.GetSetting("TypicalManager", "FunctionWidth")), out testDouble)) dataGrid.Columns[3].Width = (int)testDouble;
            if (Double.TryParse((Globals.myApp.Settings.GetSetting("TypicalManager", "CommentWidth")), out testDouble)) dataGrid.Columns[4].Width = (int)testDouble;
            if (Double.TryParse((Globals.myApp.Settings.GetSetting("TypicalManager", "TypeWidth")), out testDouble)) dataGrid.Columns[5].Width = (int)testDouble;
            // The keys for columns 6 to 15 are named LocationNWidth, and those for 16 to 25
            // InstallationLocationNWidth. The index-to-key pairing must stay the same here and in
            // WriteSettings.
            if (Double.TryParse((Globals.myApp.Settings.GetSetting("TypicalManager", "Location1Width")), out testDouble)) dataGrid.Columns[6].Width = (int)testDouble;
            if (Double.TryParse((Globals.myApp.Settings.GetSetting("TypicalManager", "Location2Width")), out testDouble)) dataGrid.Columns[7].Width = (int)testDouble;
            if (Double.TryParse((Globals.myApp.Settings.GetSetting("TypicalManager", "Location3Width")), out testDouble)) dataGrid.Columns[8].Width = (int)testDouble;
            if (Double.TryParse((Globals.myApp.Settings.GetSetting("TypicalManager", "Location4Width")), out testDouble)) dataGrid.Columns[9].Width = (int)testDouble;
            if (Double.TryParse((Globals.myApp.Settings.GetSetting("TypicalManager", "Location5Width")), out testDouble)) dataGrid.Columns[10].Width = (int)testDouble;
            if (Double.TryParse((Globals.myApp.Settings.GetSetting("TypicalManager", "Location6Width")), out testDouble)) dataGrid.Columns[11].Width = (int)testDouble;
            if (Double.TryParse((Globals.myApp.Settings.GetSetting("TypicalManager", "Location7Width")), out testDouble)) dataGrid.Columns[12].Width = (int)testDouble;
            if (Double.TryParse((Globals.myApp.Settings.GetSetting("TypicalManager", "Location8Width")), out testDouble)) dataGrid.Columns[13].Width = (int)testDouble;
            if (Double.TryParse((Globals.myApp.Settings.GetSetting("TypicalManager", "Location9Width")), out testDouble)) dataGrid.Columns[14].Width = (int)testDouble;
            if (Double.TryParse((Globals.myApp.Settings.GetSetting("TypicalManager", "Location10Width")), out testDouble)) dataGrid.Columns[15].Width = (int)testDouble;
            if (Double.TryParse((Globals.myApp.Settings.GetSetting("TypicalManager", "InstallationLocation1Width")), out testDouble)) dataGrid.Columns[16].Width = (int)testDouble;
            if (Double.TryParse((Globals.myApp.Settings.GetSetting("TypicalManager", "InstallationLocation2Width")), out testDouble)) dataGrid.Columns[17].Width = (int)testDouble;
            if (Double.TryParse((Globals.myApp.Settings.GetSetting("TypicalManager", "InstallationLocation3Width")), out testDouble)) dataGrid.Columns[18].Width = (int)testDouble;
            if (Double.TryParse((Globals.myApp.Settings.GetSetting("TypicalManager", "InstallationLocation4Width")), out testDouble)) dataGrid.Columns[19].Width = (int)testDouble;
            if (Double.TryParse((Globals.myApp.Settings.GetSetting("TypicalManager", "InstallationLocation5Width")), out testDouble)) dataGrid.Columns[20].Width = (int)testDouble;
            if (Double.TryParse((Globals.myApp.Settings.GetSetting("TypicalManager", "InstallationLocation6Width")), out testDouble)) dataGrid.Columns[21].Width = (int)testDouble;
            if (Double.TryParse((Globals.myApp.Settings.GetSetting("TypicalManager", "InstallationLocation7Width")), out testDouble)) dataGrid.Columns[22].Width = (int)testDouble;
            if (Double.TryParse((Globals.myApp.Settings.GetSetting("TypicalManager", "InstallationLocation8Width")), out testDouble)) dataGrid.Columns[23].Width = (int)testDouble;
            if (Double.TryParse((Globals.myApp.Settings.GetSetting("TypicalManager", "InstallationLocation9Width")), out testDouble)) dataGrid.Columns[24].Width = (int)testDouble;
            if (Double.TryParse((Globals.myApp.Settings.GetSetting("TypicalManager", "InstallationLocation10Width")), out testDouble)) dataGrid.Columns[25].Width = (int)testDouble;
        }

        // ToolWindow settings.
        // Specific to the external toolwindow Macros have to devine an own method of storing position and size.
        private void WriteSettings()
        {
            // Called only from Ok_Click. Every column is saved through Width.Value, whether or not
            // it is currently visible.
            Globals.myApp.Settings.SaveSetting("TypicalManager", "X", this.Left.ToString());
            Globals.myApp.Settings.SaveSetting("TypicalManager", "Y", this.Top.ToString());
            Globals.myApp.Settings.SaveSetting("TypicalManager", "Width", this.Width.ToString());
            Globals.myApp.Settings.SaveSetting("TypicalManager", "Height", this.Height.ToString());
            Globals.myApp.Settings.SaveSetting("TypicalManager", "StateWidth", dataGrid.Columns[0].Width.Value.ToString());
            Globals.myApp.Settings.SaveSetting("TypicalManager", "CopyWidth", dataGrid.Columns[1].Width.Value.ToString());
            Globals.myApp.Settings.SaveSetting("TypicalManager", "TypicalWidth", dataGrid.Columns[2].Width.Value.ToString());
            Globals.myApp.Settings.SaveSetting("TypicalManager", "FunctionWidth", dataGrid.Columns[3].Width.Value.ToString());
            Globals.myApp.Settings.SaveSetting("TypicalManager", "CommentWidth", dataGrid.Columns[4].Width.Value.ToString());
            Globals.myApp.Settings.SaveSetting("TypicalManager", "TypeWidth", dataGrid.Columns[5].Width.Value.ToString());
            Globals.myApp.Settings.SaveSetting("TypicalManager", "Location1Width", dataGrid.Columns[6].Width.Value.ToString());
            Globals.myApp.Settings.SaveSetting("TypicalManager", "Location2Width", dataGrid.Columns[7].Width.Value.ToString());
            Globals.myApp.Settings.SaveSetting("TypicalManager", "Location3Width", dataGrid.Columns[8].Width.Value.ToString());
            Globals.myApp.Settings.SaveSetting("TypicalManager", "Location4Width", dataGrid.Columns[9].Width.Value.ToString());
            Globals.myApp.Settings.SaveSetting("TypicalManager", "Location5Width", dataGrid.Columns[10].Width.Value.ToString());
            Globals.myApp.Settings.SaveSetting("TypicalManager", "Location6Width", dataGrid.Columns[11].Width.Value.ToString());
            Globals.myApp.Settings.SaveSetting("TypicalManager", "Location7Width", dataGrid.Columns[12].Width.Value.ToString());
            Globals.myApp.Settings.SaveSetting("TypicalManager", "Location8Width", dataGrid.Columns[13].Width.Value.ToString());
            Globals.myApp.Settings.SaveSetting("TypicalManager", "Location9Width", dataGrid.Columns[14].Width.Value.ToString());
            Globals.myApp.Settings.SaveSetting("TypicalManager", "Location10Width", dataGrid.Columns[15].Width.Value.ToString());
            Globals.myApp.Settings.SaveSetting("TypicalManager", "InstallationLocation1Width", dataGrid.Columns[16].Width.Value.ToString());
            Globals.myApp.Settings.SaveSetting("TypicalManager", "InstallationLocation2Width", dataGrid.Columns[17].Width.Value.ToString());
            Globals.myApp.Settings.SaveSetting("TypicalManager", "InstallationLocation3Width", dataGrid.Columns[18].Width.Value.ToString());
            Globals.myApp.Settings.SaveSetting("TypicalManager", "InstallationLocation4Width", dataGrid.Columns[19].Width.Value.ToString());
            Globals.myApp.Settings.SaveSetting("TypicalManager", "InstallationLocation5Width", dataGrid.Columns[20].Width.Value.ToString());
            Globals.myApp.Settings.SaveSetting("TypicalManager", "InstallationLocation6Width", dataGrid.Columns[21].Width.Value.ToString());
            Globals.myApp.Settings.SaveSetting("TypicalManager", "InstallationLocation7Width", dataGrid.Columns[22].Width.Value.ToString());
            Globals.myApp.Settings.SaveSetting("TypicalManager", "InstallationLocation8Width", dataGrid.Columns[23].Width.Value.ToString());
            Globals.myApp.Settings.SaveSetting("TypicalManager", "InstallationLocation9Width", dataGrid.Columns[24].Width.Value.ToString());
            Globals.myApp.Settings.SaveSetting("TypicalManager", "InstallationLocation10Width", dataGrid.Columns[25].Width.Value.ToString());
        }

        // Delete typical from function.
        //
        private void typical_Delete(object sender, RoutedEventArgs e)
        {
            // The menu item sits directly in the ContextMenu, whose Tag carries the row's
            // TypicalData. typicalContext_Opening enables this item only when a typical name
            // exists and Create is enabled.
            MenuItem mi = (MenuItem)sender;
            ContextMenu cMenu = (ContextMenu)mi.Parent;
            TargetData.TypicalData typical = (TargetData.TypicalData)cMenu.Tag;
            TargetData targetData = null;
            ObjectItem targetItem = null;
            AttributeItem attr = null;

            if (typical != null)
            {
                targetData = typical.ParentTargetData;
                targetItem = Globals.myApp.Utils.GetSingleObjectByID(targetData.TargetFunctionID);
                if (targetItem == null) return;
                // The attribute is emptied and stored only when the target has it. The row's
                // typical ID and name are cleared either way.
                if (targetItem.Attributes.TryFindById((AttributeId)typical.TypicalAID, out attr) == true)
                {
                    if (attr != null)
                    {
                        attr.Value = "";
                        targetItem.Store();
                        DataHasChanged();
                    }
                }
                typical.ID = "";
                typical.Name = "";
                // Only a typical with SelectEnabled also unchecks Create and resets the row state
                // to NotDefined.
                if (typical.SelectEnabled)
                {
                    targetData.Create.Checked = false;
                    Globals.SetState(GlobalDefines.State.NotDefined, targetData);
                }
            }
        }

        private void typicalContext_Opening(object sender, ContextMenuEventArgs e)
        {
            Grid g = (Grid)sender;
            TargetData.TypicalData typical = (TargetData.TypicalData)g.Tag;
            // Item 0 of the menu is the delete entry. It is enabled only for a named typical on a
            // row whose Create box is enabled.
            MenuItem mi = (MenuItem)g.ContextMenu.Items.GetItemAt(0);
            if (typical.Name.Length == 0 || (typical.ParentTargetData.Create.Enabled == false))
            {
                mi.IsEnabled = false;
            }
            else
            {
                mi.IsEnabled = true;
            }
        }


        private void typicalDataGrid_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                TextBox tb = (TextBox)sender;
                TargetData.TypicalData typicalData = (TargetData.TypicalData)tb.Tag;
                TargetData targetData = null;
                ObjectItem targetItem = null;
                AttributeItem attr = null;
                // Delete acts only when part of the text box content is selected. Pressing Delete
                // with nothing selected does nothing.
                if (typicalData != null && tb.SelectedText.Length > 0)
                {
                    targetData = typicalData.ParentTargetData;
                    targetItem = Globals.myApp.Utils.GetSingleObjectByID(targetData.TargetFunctionID);
                    if (targetItem == null) return;
                    if (targetItem.Attributes.TryFindById((AttributeId)typicalData.TypicalAID, out attr) == true)
                    {
                        if (attr != null)
                        {
                            attr.Value = "";
                            targetItem.Store();
                            DataHasChanged();
                        }
                    }
                    typicalData.ID = "";
                    typicalData.Name = "";
                    // Here the Create enabled flag, not SelectEnabled, decides whether Create is
                    // unchecked and the state reset to NotDefined.
                    if (targetData.Create.Enabled)
                    {
                        targetData.Create.Checked = false;
                        Globals.SetState(GlobalDefines.State.NotDefined, targetData);
                    }
                }
            }
        }

        private void location_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                TextBox tb = (TextBox)sender;
                TargetData.LocationData location = (TargetData.LocationData)tb.Tag;
                TargetData targetData = null;
                ObjectItem targetItem = null;
                AttributeItem attr = null;
                // Same rule as for typicals: Delete needs selected text. It empties the location
                // attribute on the target and the row's ID and name, but leaves the row state
                // unchanged.
                if (location != null && tb.SelectedText.Length > 0)
                {
                    targetData = location.ParentTargetData;
                    targetItem = Globals.myApp.Utils.GetSingleObjectByID(targetData.TargetFunctionID);
                    if (targetItem == null) return;
                    if (targetItem.Attributes.TryFindById(location.AttrId, out attr) == true)
                    {
                        if (attr != null)
                        {
                            attr.Value = "";
                            targetItem.Store();
                            DataHasChanged();
                        }
                    }
                    location.ID = "";
                    location.FullName = "";
                }
            }
        }

        private void locationTBContext_Opening(object sender, ContextMenuEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            TargetData.LocationData location = (TargetData.LocationData)tb.Tag;
            MenuItem mi = (MenuItem)tb.ContextMenu.Items.GetItemAt(0);
            // The delete entry, item 0, is enabled only when the location has a full name.
            if (location.FullName.Length == 0)
            {
                mi.IsEnabled = false;
            }
            else
            {
                mi.IsEnabled = true;
            }
        }

        private void locationContext_Opening(object sender, ContextMenuEventArgs e)
        {
            Grid g = (Grid)sender;
            TargetData.LocationData location = (TargetData.LocationData)g.Tag;
            // Same rule for the grid-cell menu: item 0 is enabled only when the location has a
            // full name.
            MenuItem mi = (MenuItem)g.ContextMenu.Items.GetItemAt(0);
            if (location.FullName.Length == 0)
            {
                mi.IsEnabled = false;
            }
            else
            {
                mi.IsEnabled = true;
            }
        }

        private void location_Delete(object sender, RoutedEventArgs e)
        {
            MenuItem mi = (MenuItem)sender;
            ContextMenu cMenu = (ContextMenu)mi.Parent;
            // The ContextMenu's Tag holds the LocationData. The attribute is stored empty only
            // when the target has it, and the row's ID and name are always cleared.
            TargetData.LocationData location = (TargetData.LocationData)cMenu.Tag;
            TargetData targetData = null;
            ObjectItem targetItem = null;
            AttributeItem attr = null;

            if (location != null)
            {
                targetData = location.ParentTargetData;
                targetItem = Globals.myApp.Utils.GetSingleObjectByID(targetData.TargetFunctionID);
                if (targetItem == null) return;
                if (targetItem.Attributes.TryFindById(location.AttrId, out attr) == true)
                {
                    if (attr != null)
                    {
                        attr.Value = "";
                        targetItem.Store();
                        DataHasChanged();
                    }
                }
                location.ID = "";
                location.FullName = "";
            }
        }

        // If any targets are hidden from the user, inform him/her...
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Closing WAIT dialog
            if (Globals.startDialog != null)
            {
                // The null check and the reset afterwards make sure the wait dialog is closed and
                // disposed only once.
                Globals.startDialog.CloseDialog();
                Globals.startDialog.Dispose();
                Globals.startDialog = null;
            }

            // Check whether "MissingLocations" folder required and available in target plant
            Globals.CheckLocationsFolderTarget();

            // Runs after Globals.CheckLocationsFolderTarget, so the column count uses the location
            // state as it stands now.
            HideLocationColumns();

            /* ===============================================================
               If all targetData is invisible display message only once here */

            bool bMessage = true;

            // The message appears only when the list has rows and none is "Visible". For example,
            // five collapsed rows trigger it, and an empty list does not.
            foreach (TargetData td in Globals.targetDataList)
            {
                if (td.Visibility == "Visible") { bMessage = false; break; }
            }
            if (bMessage == true && Globals.targetDataList.Count > 0)
            {
                Globals.MsgBox("LOC_HiddenFunctions", true);
            }
        }

        private void typicalTBContext_Opening(object sender, ContextMenuEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            TargetData.TypicalData typical = (TargetData.TypicalData)tb.Tag;
            MenuItem mi = (MenuItem)tb.ContextMenu.Items.GetItemAt(0);
            // The delete entry, item 0, is disabled for an empty typical name or when
            // SelectEnabled is false.
            if (typical.Name.Length == 0 || typical.SelectEnabled == false)
            {
                mi.IsEnabled = false; // Do not display menu item with "delete -> copy" option since typical name does not exist
            }
            else
            {
                mi.IsEnabled = true;
            }
        }

    }
}
