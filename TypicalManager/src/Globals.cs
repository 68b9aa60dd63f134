/*
 * Holds the add-in's shared state and the routines that drive a run. readData gathers start
 * objects, either from the automation parameters or from the user's selection. It then resolves
 * the target and typical projects and appends one TargetData per matching function to
 * targetDataList. FilterTargetList and SortTargetList shape that list for the grid by setting
 * Visibility, renumbering visible rows and restyling the realized cells. DoAction copies each
 * checked, enabled and visible row's typical into its target function, collects errors in
 * messages, and skips targets whose typical attribute SetCopied has made read-only. The remaining
 * helpers read and write attributes, create folders and add or remove associations through myApp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Obdatra.EngineeringBase.Client.Runtime;
using Obdatra.EngineeringBase.Client.Shared;
using Obdatra.EngineeringBase.Client.RuntimeInterfaces;
using Obdatra.EngineeringBase.Client.EasyControls;
using System.Windows;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Typical_Manager
{
    public static class Globals
    {
        
        /// <summary>
        /// Set by readData to today's date as text; GetObjAttributeValLog passes it to
        /// GetOrCreateSubFolder as the name of the folder below the project's messages folder.
        /// </summary>
        public static string TimeStamp = "";

        #region Public pseudo Constants

        public static List<Sheet> gRnwSheets;               

        public static Dictionary<string, string> gTypicalFcts;       // Dictionary for fully qualified name and ID of typical functions

        #endregion

        #region Public Variables

        /// <summary>
        /// Progress dialog shared by readData and AddFunction for status text and cancel checks;
        /// DoActionAutomated closes, disposes and nulls it, so it is null afterwards.
        /// </summary>
        public static WaitDialog startDialog = null;

        // Nicht zurücksetzen!
        public static Dictionary<string, string> typicalLocations, projectLocations, typicalInstallationLocations, projectInstallationLocations;

        // Nicht zurücksetzen!
        public static string sLocAttrName1, sLocAttrName2, sLocAttrName3, sLocAttrName4, sLocAttrName5, sLocAttrName6,
                             sLocAttrName7, sLocAttrName8, sLocAttrName9, sLocAttrName10;
        // Nicht zurücksetzen!
        public static bool  bSmoothMerging, bCopyLocations, bMergeByObjectName, bHasATMLicense,
                            bTargetProjectHasLocations, bStartAutomated;

        // Die folgenden aber schon!

        public static string typicalFilter = "";
        /// <summary>
        /// functionFilter, commentFilter, typeFilter and typicalFilter are the patterns
        /// FilterTargetList applies; an empty string means no filtering on that column, otherwise
        /// '*' and '?' wildcards are matched case-insensitively against the whole cell text.
        /// </summary>
        public static string functionFilter ="";
        public static string commentFilter ="";
        public static string typeFilter ="";

        #endregion

        #region Public Properties

        /// <summary>
        /// Localized texts looked up by key and cast to DictionaryItem; most callers read .Text
        /// without a null check, so they expect the key to exist.
        /// </summary>
        public static System.Windows.ResourceDictionary resDict;
        public static ExApplication myApp;
        public static Project typicalProject = null;
        public static Project targetProject = null;
        /// <summary>
        /// Rows of the target grid; readData appends to it, and FilterTargetList, SortTargetList
        /// and the copy loop in DoAction all work on it in place, so it has to be created before
        /// readData runs.
        /// </summary>
        public static List<TargetData> targetDataList;
        public static TypicalManagerOptions.OptionData optionData;
        public static MainWindowModel myModel;
        /// <summary>
        /// Collects per-row messages and the MuErrorList that DoAction inspects after copying to
        /// decide on the error box and the return code.
        /// </summary>
        public static Messages messages;

        #endregion

        #region Methods

        /// <summary>
        /// With keyFromDict true, msg is a resource key: the text comes from resDict[msg] and the
        /// title from "LOC_TypicalManager". If the text key is absent nothing is shown, and a
        /// missing title key gives an empty title. With keyFromDict false, msg is shown as literal
        /// text without a title.
        /// </summary>
        public static void MsgBox(string msg, bool keyFromDict)
        {   
            if (keyFromDict)
            {
                string sTitle = "";
                DictionaryItem item = resDict[msg] as DictionaryItem;
                DictionaryItem itTitle = resDict["LOC_TypicalManager"] as DictionaryItem;
                if (itTitle != null) sTitle = itTitle.Text;
                if (item != null)
                {
                    MessageBox.Show(item.Text, sTitle);
                }
            }
            else
            {
                MessageBox.Show(msg);
            }
        }

        /// <summary>
        /// Returns true when the code is one of the listed values. The int is cast to uint first,
        /// so codes with the high bit set, which arrive as negative ints, compare equal to the
        /// hexadecimal constants; any other value gives false.
        /// </summary>
        public static bool IsMUError(int error)
        {
            bool bValid = false;
            uint muError = (uint)error;
            switch (muError)
            {
                case 0x8004610A:
                case 0x8004610B:
                case 0x8004610C:
                case 0x8004610D:
                case 0x8004610E:
                case 0x8004610F:
                case 0x80046110:
                case 0x80046114:
                case 0x80046115:
                case 0x80046116:
                case 0x80046117:
                case 0x80046118:
                case 0x8004611A:
                case 0x8004611B:
                case 0x8004611C:
                case 0x80046ADA:
                case 0x8004710B:
                    bValid = true;
                    break;
                default:
                    bValid = false;
                    break;
            }

            return bValid;
        }

        /// <summary>
        /// Builds the target list for a run and returns true when start objects were found and
        /// processed. An automated start takes precedence, and startItems is then ignored. It needs
        /// startDialog, resDict, myApp, optionData and targetDataList to be set. It returns false
        /// on a wrong start point, a missing typical project or a user cancel.
        /// </summary>
        public static bool readData(ObjectCollection startItems, MainWindow frm)
        {
            List<ObjectItem> functions = new List<ObjectItem>();
            bool bCanceled=false;
            bool bSuccess = false;

            ObjectItemCollection objCol = myApp.CreateObjectItemCollection();
            // objCol is passed by ref and filled with the objects named in the automation
            // parameters; the result also sets bStartAutomated, which AddFunction, DoAction and
            // SetReturnAutomationParam read later.
            bStartAutomated = GetAutomatedStartObjects(ref objCol);
            if (!bStartAutomated)
            {
                if (startItems != null && startItems.Count > 0) objCol.AddRange(startItems);
            }

            // Step 1 of the startup dialog is shown before it is known whether any start objects
            // exist.
            DictionaryItem item = resDict["LOC_ReadFunctionsData"] as DictionaryItem;
            startDialog.UpdateDialog(1, item.Text);

            // check if start functions>0
            if (objCol.Count > 0)
            {
                // The location attribute names are cleared for every run that has start objects.
                sLocAttrName1 = "";
                sLocAttrName2 = "";
                sLocAttrName3 = "";
                sLocAttrName4 = "";
                sLocAttrName5 = "";
                sLocAttrName6 = "";
                sLocAttrName7 = "";
                sLocAttrName8 = "";
                sLocAttrName9 = "";
                sLocAttrName10 = "";

                TimeStamp = System.DateTime.Today.ToString(); 

                // A missing setting yields "0", so smooth merging stays off unless the stored
                // value is exactly "1".
                bSmoothMerging = myApp.Settings.GetSetting("Typical Manager", "SmoothMerging", "0") == "1" ? true : false;

                // Check if first selected item belongs to a project
                if (objCol[0].Project == null)
                {
                    startDialog.CloseDialog();
                    MsgBox("LOC_WrongStartPoint", true);
                    return false;
                }
                // Only the first start object decides the target project; the later objects are
                // not checked against it.
                targetProject = objCol[0].Project;

                // Get typical project via relation
                foreach (AssociationItem assoc in targetProject.TargetAssociations)
                {
                    // The typical project is taken from the target project's TypicalProject
                    // association, and the first such association wins.
                    if (assoc.Role == AssociationRole.TypicalProject)
                    {
                        // get related project
                        typicalProject = assoc.RelatedObject as Project;
                        break;
                    }
                }
                if (startDialog.HasUserCancelled("")) return false;

                // Without a typical project nothing can be copied, so the dialog is closed and the
                // user informed before returning false.
                if (typicalProject == null)
                {
                    startDialog.CloseDialog();
                    MsgBox("LOC_NoTypicalProject", true);
                    return false;
                }

                // Recreated on every run, so the cache in IsValidTypicalFct starts empty for the
                // current typical project; IsValidTypicalFct needs this dictionary to exist.
                gTypicalFcts = new Dictionary<string, string>();                

                // search tree 
                if (!bStartAutomated && objCol.Count == 1 && (objCol[0].Kind == ObjectKind.Folder_Functions || objCol[0].Kind == ObjectKind.Folder_Common))
                {
                    // A single functions or common folder chosen interactively acts as a
                    // container: its children become the roots, so the folder itself is not tested
                    // as a function. The children are copied into a list before the recursion
                    // walks them.
                    List<ObjectItem> children = objCol[0].Children.ToList();

                    foreach (ObjectItem child in children)
                    {
                        AddFunction(child, true, functions, ref bCanceled);

                        if (bCanceled) return false;
                    }
                    // After the subtree has been walked, the list is dropped and the application
                    // cache unloaded.
                    if (children.Count > 0)
                    {
                        children.Clear();
                        children = null;
                        myApp.Utils.UnloadCache();
                    }
                }
                else
                {
                    // Otherwise each selected or automated object is a root in its own right; in
                    // automated mode AddFunction does not descend into children.
                    List<ObjectItem> selItems = objCol.ToList();

                    foreach (ObjectItem item2 in selItems)
                    {
                        AddFunction(item2, true, functions, ref bCanceled);
                        if (bCanceled) return false;
                    }
                    selItems.Clear();
                    selItems = null;
                }
                GC.Collect();

                if (functions.Count > 0)
                {
                    foreach (ObjectItem function in functions)
                    {
                        // Each collected function becomes one TargetData row appended to
                        // targetDataList; a cancel here returns false and leaves the rows added so
                        // far in the list.
                        targetDataList.Add(new TargetData(function));
                        if (startDialog.HasUserCancelled("")) return false;
                    }
                }
                bSuccess = true;
            }
            // This cleanup and the ShrinkOrExpandTargetList call also run when there were no start
            // objects and bSuccess is still false.
            if (functions != null) functions.Clear();
            functions = null;
            myApp.Utils.UnloadCache();
            GC.Collect();
            frm.ShrinkOrExpandTargetList(false, false);
            return bSuccess;
        }

        //Checks if the target project has an activated locations folder
        public static void CheckLocationsFolderTarget()
        {

            // bTargetProjectHasLocations is stored on every call. A warning appears only when the
            // typical project has the installation locations folder activated, the target project
            // does not, and the option does not hide it. Both targetProject and typicalProject
            // must already be set, as they are after a successful readData.
            bTargetProjectHasLocations = targetProject.Configuration.ActivateInstallationLocationsFolder;
            if (!optionData.HideLocationsMessageTarget)
            {
                if (typicalProject.Configuration.ActivateInstallationLocationsFolder)
                {
                    if (bTargetProjectHasLocations == false)
                    {
                        string message;
                        DictionaryItem MSG_ID_ItemTarget = resDict["LOC_MsgLocationsTarget"] as Obdatra.EngineeringBase.Client.Shared.DictionaryItem;
                        DictionaryItem MSG_ID_ItemLocation = resDict["LOC_MsgLocations"] as Obdatra.EngineeringBase.Client.Shared.DictionaryItem;
                        DictionaryItem MSG_ID_Item = resDict["LOC_MsgWarning"] as Obdatra.EngineeringBase.Client.Shared.DictionaryItem;

                        // The target and locations texts are joined with a blank line between
                        // them, and the warning key supplies the title.
                        message = MSG_ID_ItemTarget.Text + "\n\n" + MSG_ID_ItemLocation.Text ;

                        MessageBox.Show(message, MSG_ID_Item.Text, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                }
            }
        }

        // Check whether an item is a valid typical function (ATM: there must not be any variant definitions)
        public static bool IsValidTypicalFct(string strTypical)
        {
            // Names already in the cache return true at once. Names that are not found, or found
            // but invalid, are searched again on each call, because only valid results are stored.
            bool bValid = false;

            // as we might look again and again on the same function
            // we will store valid one in a dictionary for continous
            // access
            bValid = gTypicalFcts.ContainsKey(strTypical);

            if (!bValid)
            {
                ObjectItem Typical = null;
                ObjectKind k1 = ObjectKind.Function;
                ObjectKind k2 = k1;
                // With the license the search also accepts FunctionAlt objects; without it both
                // kinds are Function, so only Function objects are matched, with common folders
                // walked on the way.
                if (bHasATMLicense) k2 = ObjectKind.FunctionAlt;

                // The search starts at the typical project's functions folder and needs an exact
                // full-name match.
                Typical = SearchObjectWithFullName(typicalProject.FunctionsFolder, k1, k2, strTypical);

                if (Typical != null)
                {
                    bValid = true;
                    // Collects FunctionAlt objects at all levels below the typical; a licensed
                    // Function typical is rejected when any exist.
                    ObjectCollection bgs = Typical.FindObjects(ObjectKind.FunctionAlt, SearchBehavior.AllLevels);

                        // Valid cases are a licensed FunctionAlt, an unlicensed Function, and a
                        // licensed Function with no FunctionAlt below it. Anything else is
                        // rejected, including a common folder whose full name matched.
                        if (!( (bHasATMLicense && Typical.Kind == ObjectKind.FunctionAlt) || 
                                    (!bHasATMLicense && Typical.Kind == ObjectKind.Function) || 
                                        bHasATMLicense && Typical.Kind == ObjectKind.Function && bgs.Count==0  ))
                            bValid = false;
                    
                    // typical is valid
                    if (bValid)
                    {
                        // Keyed by FullName, which equals strTypical because the search only
                        // returns objects whose FullName equals the requested name, so the next
                        // ContainsKey call for this name hits.
                        gTypicalFcts.Add(Typical.FullName, Typical.Id);
                    }                    

                }
            }

            return bValid;
        }

        // Searches an object with its fully qualified name
        public static ObjectItem SearchObjectWithFullName(ObjectItem startItem, ObjectKind kind1, ObjectKind kind2, string name)
        {
            // Depth-first search below startItem for the object whose FullName equals name; it
            // returns the first match or null. It descends only through children of kind1, kind2
            // or common folders. A branch is pruned when the child's short name (refDesStr) does
            // not occur anywhere in the requested name.
            int pos = -1;
            ObjectItem foundItem = null;
            ObjectItem thisFound = null;

            // Funktion durchsuchen
            foreach (ObjectItem child in startItem.Children)
            {
                if (child.Kind == kind1 || child.Kind == kind2 || child.Kind == ObjectKind.Folder_Common)
                {

                    // get shortName
                    string strShortname = GetObjAttributeVal(child, AttributeId.ca_IEC61346_refDesStr);

                    // IndexOf with an empty short name returns 0, so children without a short name
                    // are never pruned; the length check below covers the same case.
                    pos = name.IndexOf(strShortname);

                    // yep, it's found
                    if (( strShortname.Length==0) || pos != -1)
                    {
                        // A matching full name ends the search at once; otherwise the child's
                        // subtree is searched and its first hit is returned.
                        if (child.FullName == name)
                        {
                            foundItem = child;
                            break;
                        }
                        thisFound = SearchObjectWithFullName(child, kind1, kind2, name);

                        if (thisFound != null)
                        {
                            foundItem = thisFound;
                            break;
                        }

                    }
                }
            }

            return foundItem;
        }

        /// <summary>
        /// Sets the state of a target function.
        /// </summary>
        /// <param name="state">The new state.</param>
        /// <param name="tData">The ref to target function.</param>
        public static void SetState(GlobalDefines.State state, TargetData tData)
        {
            // Predefined and any unlisted state keep the default gray background and enable
            // Create. Copied disables Create. TypeMismatch and NotValid also disable it and paint
            // the state red. Every key used here has to exist, since item.Text is read without a
            // null check.
            DictionaryItem item;
            string sKey = "";
            bool bCreate = false;
            string strBackground = "#F0F0F0";

            switch (state)
            {
                case GlobalDefines.State.Predefined:
                    sKey = "LOC_StatePredefined";
                    bCreate = true;
                    break;
                case GlobalDefines.State.Copied:
                    sKey = "LOC_StateCopied";
                    bCreate = false;
                    break;
                case GlobalDefines.State.TypeMismatch:
                    sKey = "LOC_StateTypeMismatch";
                    bCreate = false;
                    strBackground = "#FF0000";
                    break;
                case GlobalDefines.State.NotValid:
                    sKey = "LOC_StateNotValid";
                    bCreate = false;
                    strBackground = "#FF0000";
                    break;
                default:
                    sKey = "LOC_StateNotDefined";
                    bCreate = true;
                    break;
            }
            // The localized text becomes StateID, so the grid shows the state in the user's
            // language.
            item = resDict[sKey] as DictionaryItem;
            tData.State.StateID = item.Text;
            tData.State.Background = strBackground;
            tData.Create.Enabled = bCreate;

        }

        /// <summary>
        /// Prepares an unattended run: closes and disposes the startup dialog, ticks Create on
        /// enabled, visible rows that have a typical name, and returns DoAction's result. That
        /// result is 0 on success and 1 when nothing was selected, a sheet is open or errors were
        /// recorded.
        /// </summary>
        public static int DoActionAutomated(MainWindow frmMain)
        {
            int iRetVal = 0;
            if (startDialog != null)
            {
                startDialog.CloseDialog();
                startDialog.Dispose();
                startDialog = null;
            }
            // Rows whose Create is disabled by SetState, or that are filtered out, stay unchecked.
            foreach (TargetData tData in targetDataList)
            {
                if (tData.Create.Enabled &&
                    tData.Visibility == "Visible" && tData.Typical.Name.Length > 0)
                {
                    tData.Create.Checked = true;
                }
            }

            iRetVal = DoAction(frmMain);
            return iRetVal;
        }

        // Do the whole action
        public static int DoAction(MainWindow frmMain)
        {
            // Returns 0 when the run ends without recorded errors. It returns 1 when nothing is
            // selected, when a target sheet is open, or when MuErrorList holds entries afterwards.
            // A cancel from the progress dialog stops the loop, but still returns 0 unless errors
            // were recorded.
            int iRetVal = 0;

            WaitDialog dialog = null;
            DictionaryItem item;
            string strMsg;
            string strProgress;
            int iMax = 0;
            int iPos = 0;
            bool bValid = false;
            bool bCancel = false;

            item = resDict["LOC_Progress"] as DictionaryItem;
            strProgress = item.Text;

            dialog = myApp.Dialogs.CreateWaitDialog();

            //Check if duplicate objects are to be overwritten
            bMergeByObjectName = false;
            // bMergeByObjectName is reset first and then taken from the custom setting; only the
            // exact string "1" turns it on.
            string sMergingByObjectName;
            sMergingByObjectName = myApp.Settings.GetCustomSetting("MergeByObjectname");
            if (sMergingByObjectName == "1") bMergeByObjectName = true;
            
            
            // Calc Max for Dialog
            foreach (TargetData tData in targetDataList)
            {
                // iMax uses the same condition as the copy loop, so the progress ends at the last
                // processed row. Example: five rows, three of them checked, enabled and visible,
                // give iMax 3 and progress texts ending in 1/3, 2/3 and 3/3.
                if (tData.Create.Checked && tData.Create.Enabled && tData.Visibility == "Visible") iMax++;
            }

            // With nothing selected, the dialog is disposed and 1 is returned without showing any
            // messages.
            if (iMax == 0) {
                dialog.Dispose();
                return 1;
            }

            // check open sheets
            foreach (TargetData tData in targetDataList)
            {
                ObjectItem baseObj = null;
                
                // The target object is fetched for every row but is only used for its name in the
                // open-sheet message.
                baseObj = myApp.Utils.GetSingleObjectByID(tData.TargetFunctionID);
                
                if (tData.Create.Checked && tData.Create.Enabled && tData.Visibility == "Visible")
                {
                    // The first checked row whose target is assigned to an open sheet aborts the
                    // whole run before anything is copied; CheckForOpenSheets has already logged a
                    // message for it.
                    bValid = CheckForOpenSheets(tData);
                    if (bValid)
                    {
                        bCancel = true;
                        item = resDict["LOC_MsgOpenedSheets"] as DictionaryItem;
                        strMsg = String.Format(item.Text, baseObj.Name);
                        MsgBox(strMsg, false);
                        break;
                    }
                }
                
            }
            // On abort, the collected messages are shown only for interactive starts with message
            // creation enabled.
            if (bCancel)
            {
                dialog.Dispose();
                if (!bStartAutomated)
                {
                    if (optionData.CreateMessages)
                    {
                        messages.ShowMessages(frmMain);
                    }
                }
                return 1;
            }


            // now copy it
            item = resDict["LOC_DoCopy"] as DictionaryItem;
            // Shown asynchronously with iMax steps, so the loop below can drive UpdateDialog and
            // HasUserCancelled.
            dialog.ShowDialogAsync(iMax, item.Text, AnimationType.CopyObjects, frmMain.Title);

            // Clearing the list makes the error box and the return code depend only on this run.
            if (messages.MuErrorList.Count > 0)
            {
                messages.MuErrorList.Clear();
            }
            // ignore MU errors in order to proceed in case of MU error
            AlertResponse ar = myApp.AlertResponse;

            try
            {
                // The previous alert response is held in ar and put back in the outer finally,
                // whatever ends the loop.
                myApp.AlertResponse = AlertResponse.Ignore;
                foreach (TargetData tData in targetDataList)
                {
                    ObjectItem baseObj = null;

                    baseObj = null;
                    if (tData.Create.Checked && tData.Create.Enabled && tData.Visibility == "Visible")
                    {
                        baseObj = myApp.Utils.GetSingleObjectByID(tData.TargetFunctionID);
                        // iPos advances for every eligible row, including rows without a typical
                        // ID, so the counter still reaches iMax.
                        iPos++;
                        // Rows without a typical ID count towards progress but are otherwise
                        // passed over.
                        if (tData.Typical.ID.Length > 0)
                        {
                            CopyCandidate copy = new CopyCandidate();
                                                        
                            item = resDict["LOC_CopyFrom"] as DictionaryItem;
                            string tstr1 = String.Format(item.Text, tData.Typical.Name);

                            item = resDict["LOC_CopyTo"] as DictionaryItem;
                            string tstr2 = String.Format(item.Text, tData.TargetFunction);
                            
                            strMsg = tstr1 + string.Format("\n") + tstr2 + string.Format("\n") + String.Format("{0} {1}/{2}", strProgress, iPos, iMax);

                            dialog.UpdateDialog(iPos, strMsg);
                            messages.NewMessage(false, "LOC_MsgCopyTypical", tData.Typical.Name, tData.Typical.TypeName, tData.TargetFunction);
                            try
                            {
                                // A target already marked as copied is skipped. The continue still
                                // runs the finally that destroys the copy candidate, but it
                                // bypasses the cache unload and the cancel check at the end of the
                                // loop body.
                                if (IsAlreadyCopied(tData))
                                {
                                    continue;
                                }
                                // A false result counts as an error: a text built from
                                // LOC_MUError2 and LOC_MUError_Abort goes into MuErrorList and
                                // into the row messages.
                                bValid = copy.doCopy(tData.Typical, tData);

                                if (!bValid)
                                {
                                    item = resDict["LOC_MUError2"] as DictionaryItem;
                                    // The placeholders receive the typical name, the target's full
                                    // name and the constant 0.
                                    strMsg = String.Format(item.Text, tData.Typical.Name, tData.TargetFunctionFullName, 0);

                                    item = resDict["LOC_MUError_Abort"] as DictionaryItem;
                                    strMsg = strMsg + " " + item.Text;

                                    messages.MuErrorList.Add(strMsg);
                                    messages.NewMessage(true, strMsg, tData.TargetFunctionFullName, tData.Type, "");

                                }
                            }
                            catch (TMErrorException err)
                            {
                                // store message for use after dialog.CloseDialog()
                                try
                                {
                                    // Errors of this type are recorded but not retried; the empty
                                    // catch around the recording lets the loop go on to the next
                                    // row.
                                    messages.MuErrorList.Add(err.Message);
                                    messages.NewMessage(true, err.Message, tData.TargetFunctionFullName, tData.Type, "");
                                }
                                catch
                                {
                                }

                            }
                            catch (MUErrorException err)
                            {
                                // store message for use after dialog.CloseDialog()
                                try
                                {
                                    // The first error of this type is only logged with the repeat
                                    // text and not put into MuErrorList, because one retry
                                    // follows; only a failed retry reaches the error box.
                                    item = resDict["LOC_MUError_Repeat"] as DictionaryItem;
                                    strMsg = err.Message + " " + item.Text;
                                    messages.NewMessage(true, strMsg, tData.TargetFunctionFullName, tData.Type, "");

                                }
                                catch
                                {
                                }
                                // now try again
                                try
                                {
                                    // The already-copied check is repeated before the retry, so a
                                    // target that has been marked read-only in the meantime is not
                                    // copied again.
                                    if (IsAlreadyCopied(tData))
                                    {
                                        continue;
                                    }

                                    bValid = copy.doCopy(tData.Typical, tData);

                                    if (!bValid)
                                    {
                                        item = resDict["LOC_MUError2"] as DictionaryItem;
                                        strMsg = String.Format(item.Text, tData.Typical.Name, tData.TargetFunctionFullName, 0);

                                        item = resDict["LOC_MUError_Abort"] as DictionaryItem;
                                        strMsg = strMsg + " " + item.Text;

                                        messages.MuErrorList.Add(strMsg);
                                        messages.NewMessage(true, strMsg, tData.TargetFunctionFullName, tData.Type, "");
                                    }
                                }
                                catch (MUErrorException err2)
                                {

                                    // store message for use after dialog.CloseDialog()
                                    try
                                    {
                                        // A second error of this type ends the attempts for this
                                        // row and is recorded in MuErrorList together with the
                                        // abort text.
                                        item = resDict["LOC_MUError_Abort"] as DictionaryItem;
                                        strMsg = err2.Message + " " + item.Text;
                                        messages.MuErrorList.Add(strMsg);
                                        messages.NewMessage(true, strMsg, tData.TargetFunctionFullName, tData.Type, "");
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            finally
                            {
                                // Runs on every way out of the try, continue included, so every
                                // CopyCandidate created here is destroyed.
                                copy.Destroy();
                            }

                        }
                    }
                    baseObj = null;
                    
                    // The cache is unloaded and a collection forced after every row that reaches
                    // this point, whether processed or not eligible.
                    myApp.Utils.UnloadCache();
                    GC.Collect();
                    
                    // Cancel is checked only between rows, so the row in progress always finishes
                    // first.
                    if (dialog.HasUserCancelled(""))
                    {
                        break;
                    }
                }
            }
            finally
            {
                // Also runs when an exception leaves the loop: the alert response is restored, the
                // dialog closed and disposed, and recorded errors reported.
                myApp.AlertResponse = ar;

                dialog.CloseDialog();
                dialog.Dispose();
                // A single general error box stands for all recorded errors and is owned by
                // frmMain when one is given; the detailed texts remain in messages.
                if (messages.MuErrorList.Count > 0)
                {
                    string messageBoxTitle = "";
                    DictionaryItem it = resDict["LOC_Error"] as DictionaryItem;
                    if (it != null) messageBoxTitle = it.Text;

                    it = resDict["LOC_GeneralError"] as DictionaryItem;
                    if (frmMain != null)
                    {
                        MessageBox.Show(frmMain, it.Text, messageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else
                    {
                        MessageBox.Show(it.Text, messageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    iRetVal = 1;
                }
                // Automated runs never open the message window.
                if (!bStartAutomated)
                {
                    if (optionData.CreateMessages)
                    {
                        messages.ShowMessages(frmMain);
                    }
                }
            }
            return iRetVal;

        }

        // Set state for  targetdata
        public static void SetCopied(TargetData targetData, TargetData.TypicalData typicalData)
        {
            // Marks the target function as copied by making its typical attribute read-only and
            // storing it; IsAlreadyCopied looks for this flag. The row is set to Copied and its
            // typical selection disabled even when the object or the attribute is not found.
            ObjectItem oFct = null;
            AttributeItem attrPos = null;
            oFct = myApp.Utils.GetSingleObjectByID(targetData.TargetFunctionID);
            if (oFct != null)
            {
                // The attribute ID comes from the typicalData argument, not from
                // targetData.Typical.
                if (oFct.Attributes.TryFindById(typicalData.TypicalAID, out attrPos))
                {
                    attrPos.IsReadOnly = true;          // Mark by read-only
                    oFct.Store();
                }
            }
            SetState(GlobalDefines.State.Copied, targetData);
            targetData.Typical.SelectEnabled = false;
            oFct = null;
        }

        // Check if a function is already copied by checking the typical attribute of the object
        public static bool IsAlreadyCopied(TargetData targetData)
        {
            // Reports whether the target function was already copied, judged by the read-only flag
            // that SetCopied sets. On true it also puts the row into the Copied state, so earlier
            // work shows in the grid.
            ObjectItem oFct = null;
            AttributeItem attrPos = null;
            oFct = myApp.Utils.GetSingleObjectByID(targetData.TargetFunctionID);
            if (oFct != null)
            {
                int timeStamp = oFct.Timestamp;
                // The object is refreshed before its attributes are read for the flag.
                oFct.Refresh();
                if (oFct.Attributes.TryFindById(targetData.Typical.TypicalAID  , out attrPos))
                {
                    // An attribute that exists but is still writable means the target has not been
                    // copied.
                    if (attrPos != null && attrPos.IsReadOnly)
                    {
                        SetState(GlobalDefines.State.Copied, targetData);
                        targetData.Typical.SelectEnabled = false;
                        return true;
                    }
                }
            }
            oFct = null;
            return false;
        }

        // Check if a function is opened in a sheet
        private static bool CheckForOpenSheets(TargetData targetData)
        {
            // Returns true when the target function is assigned to at least one sheet open in the
            // application. Every SheetsAssignment association is compared with the open sheets,
            // and a message is logged for each association whose sheet is open. The break leaves
            // only the inner loop, so several sheets can be logged.
            bool bOpened = false;
            ObjectItem target = null;
            target = myApp.Utils.GetSingleObjectByID(targetData.TargetFunctionID);
            if (target != null)
            {
                ObjectCollection openSheets = myApp.OpenSheets;
                // With no open sheets, the associations are not inspected at all.
                if (openSheets != null && openSheets.Count > 0)
                {
                    // now search if the function is in a document
                    foreach (AssociationItem assoc in target.SourceAssociations)
                    {
                        if (assoc.Role == AssociationRole.SheetsAssignment)
                        {
                            // search in opened sheets
                            foreach (ObjectItem opened in openSheets)
                            {
                                // The related object and the open sheet are compared with ==.
                                if (assoc.RelatedObject == opened)
                                {
                                    bOpened = true;
                                    messages.NewMessage(true, "LOC_MsgOpenedSheet", targetData.TargetFunctionFullName, targetData.Type, opened.Name);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return bOpened;
        }

        // Helper for function list
        private static void AddFunction(ObjectItem item, bool bIsRoot, List<ObjectItem> functions, ref bool bCanceled)
        {
            // With OnlyRootObjects, calls for children return at once, so only the root items
            // themselves are tested. A cancel sets bCanceled, which each calling level checks in
            // order to unwind.
            if (!bIsRoot && optionData.OnlyRootObjects) return;

            // The cancel check runs for every visited item, so a long walk stops soon after the
            // user cancels.
            if (startDialog.HasUserCancelled(""))
            {
                bCanceled = true;
            }
            else
            {
                // Whether an item counts as a function depends only on its type ID being in the
                // configured list.
                if (IsValidStartFunction(item.TypeId))
                {
                    // An item already in the list returns without visiting its children again, so
                    // an object reached twice is added and walked once.
                    if (functions.Contains(item)) return;
                    functions.Add(item);
                }
                // Automated starts process only the given objects and do not descend into them.
                if (bStartAutomated) return;

                // get the children, but make an own list of the enumeration
                List<ObjectItem> children = item.Children.ToList();

                // Items whose type is not a start type are still walked, so functions nested under
                // folders or other objects are found.
                foreach (ObjectItem child in children)
                {
                        AddFunction(child, false, functions, ref bCanceled);

                    if (bCanceled) return;
                }
                // The cache is unloaded after each level that had children.
                if (children.Count > 0)
                {
                    children.Clear();
                    children = null;
                    myApp.Utils.UnloadCache();
                }
            }
        }

        // Helper for function list
        private static bool IsValidStartFunction(ObjectType typeID)
        {
            // True when typeID appears in the option's FunctionTypes list; an empty list accepts
            // nothing.
            foreach(TypicalManagerOptions.OptionData.FunctionType fType in optionData.FunctionTypes)
            {
                if (fType.TypeID == typeID) return true;
            }
            return false;
        }

        /// <summary>
        /// Filters the data grid.
        /// </summary>
        /// <param name="dataGrid">The data grid.</param>
        public static void FilterTargetList(DataGrid dataGrid, MainWindow frm)
        {
            // Recomputes Visibility for all rows. Invalid functions are collapsed first, then the
            // function, comment, type and typical filters apply in that order. Any non-empty
            // filter that does not match collapses the row. Example: functionFilter "P*" keeps
            // "P101" and hides "V101".
            foreach (TargetData td in targetDataList)
            {
                if (td.IsValidFunction)
                {
                    td.Visibility = "Visible";
                }
                else
                {
                    td.Visibility = "Collapsed";
                }

                // Each later step repeats the visibility test, so a row collapsed by one filter is
                // not tested against the next.
                if (td.Visibility == "Visible")
                {
                    // filter on wildcard open : *
                    if (functionFilter.Length > 0)
                    {
                        if (!WildcardMatch(td.TargetFunction, functionFilter, false))
                        {
                            td.Visibility = "Collapsed";
                        }

                    }
                    if (td.Visibility == "Visible")
                    {
                        if (commentFilter.Length > 0)
                        {
                            if (!WildcardMatch(td.Comment, commentFilter, false))
                            {
                                td.Visibility = "Collapsed";
                            }

                        }
                    }
                    if (td.Visibility == "Visible")
                    {
                        if (typeFilter.Length > 0)
                        {
                            if (!WildcardMatch(td.Type, typeFilter, false))
                            {
                                td.Visibility = "Collapsed";
                            }

                        }
                    }
                    if (td.Visibility == "Visible")
                    {
                        if (typicalFilter.Length > 0)
                        {
                            if (!WildcardMatch(td.Typical.Name, typicalFilter, false))
                            {
                                td.Visibility = "Collapsed";
                            }

                        }
                    }
                }
            }
            // Numbering follows the new visibility; the grid is then re-laid-out and refreshed,
            // and AfterUpdate restyles the realized rows.
            RowNumbering();
            dataGrid.UpdateLayout();
            dataGrid.Items.Refresh();
            AfterUpdate(dataGrid);
        }

        /// <summary>
        /// Number all target functions, considering the new visibilty state
        /// </summary>
        public static void RowNumbering()
        {
            // Numbers visible rows from 1 in list order, while collapsed rows keep whatever number
            // they had. Example: visible, collapsed, visible gives 1, unchanged, 2.
            long iPos = 0;
            foreach (TargetData td in targetDataList)
            {
                if (td.Visibility=="Visible")
                {
                    td.RowNumber = ++iPos;
                }
            }
        }

        /// <summary>
        /// Orders rows by TargetFunction using string.CompareTo, which compares
        /// culture-sensitively. Up gives ascending order; any other mode swaps the operands and
        /// gives descending order.
        /// </summary>
        public class FunctionComparer : IComparer<TargetData>
        {
            GlobalDefines.SortMode sMode;
            
            public FunctionComparer(GlobalDefines.SortMode sortMode)
            {
                sMode = sortMode;
            }

            public int Compare(TargetData x, TargetData y)
            {
                int iRetVal;

                if (sMode == GlobalDefines.SortMode.Up)
                {
                    iRetVal = x.TargetFunction.CompareTo(y.TargetFunction);
                }
                else
                {
                    iRetVal = y.TargetFunction.CompareTo(x.TargetFunction);
                }
                return iRetVal;
            }
        }

        /// <summary>
        /// Same scheme as FunctionComparer, applied to the typical's Name.
        /// </summary>
        public class TypicalComparer : IComparer<TargetData>
        {
            GlobalDefines.SortMode sMode;

            public TypicalComparer(GlobalDefines.SortMode sortMode)
            {
                sMode = sortMode;
            }

            public int Compare(TargetData x, TargetData y)
            {
                int iRetVal;

                if (sMode == GlobalDefines.SortMode.Up)
                {
                    iRetVal = x.Typical.Name.CompareTo(y.Typical.Name);
                }
                else
                {
                    iRetVal = y.Typical.Name.CompareTo(x.Typical.Name);
                }
                return iRetVal;
            }
        }

        /// <summary>
        /// Same scheme as FunctionComparer, applied to Comment.
        /// </summary>
        public class CommentComparer : IComparer<TargetData>
        {
            GlobalDefines.SortMode sMode;

            public CommentComparer(GlobalDefines.SortMode sortMode)
            {
                sMode = sortMode;
            }

            public int Compare(TargetData x, TargetData y)
            {
                int iRetVal;

                if (sMode == GlobalDefines.SortMode.Up)
                {
                    iRetVal = x.Comment.CompareTo(y.Comment);
                }
                else
                {
                    iRetVal = y.Comment.CompareTo(x.Comment);
                }
                return iRetVal;
            }
        }

        /// <summary>
        /// Same scheme as FunctionComparer, applied to Type.
        /// </summary>
        public class TypeComparer : IComparer<TargetData>
        {
            GlobalDefines.SortMode sMode;

            public TypeComparer(GlobalDefines.SortMode sortMode)
            {
                sMode = sortMode;
            }

            public int Compare(TargetData x, TargetData y)
            {
                int iRetVal;

                if (sMode == GlobalDefines.SortMode.Up)
                {
                    iRetVal = x.Type.CompareTo(y.Type);
                }
                else
                {
                    iRetVal = y.Type.CompareTo(x.Type);
                }
                return iRetVal;
            }
        }

        /// <summary>
        /// Sorts targetDataList in place by the chosen column, then renumbers the visible rows and
        /// refreshes the grid. List.Sort is not stable, so rows with equal keys may change their
        /// relative order.
        /// </summary>
        public static void SortTargetList(DataGrid dataGrid, GlobalDefines.SortField sortField, GlobalDefines.SortMode sortMode)
        {
            switch (sortField)
            {
                case GlobalDefines.SortField.Function:
                    targetDataList.Sort(new FunctionComparer(sortMode));
                    break;
                case GlobalDefines.SortField.Comment:
                    targetDataList.Sort(new CommentComparer(sortMode));
                    break;
                case GlobalDefines.SortField.Type:
                    targetDataList.Sort(new TypeComparer(sortMode));
                    break;
                case GlobalDefines.SortField.Typical:
                    targetDataList.Sort(new TypicalComparer(sortMode));
                    break;
                // An unknown field leaves the order unchanged, but the rows are still renumbered
                // and the grid refreshed.
                default:
                    break;
            }
            // AfterUpdate runs both before and after the refresh, because it styles only the rows
            // that are realized at that moment.
            RowNumbering();
            AfterUpdate(dataGrid);
            dataGrid.UpdateLayout();
            dataGrid.Items.Refresh();
            AfterUpdate(dataGrid);
        }

        /// <summary>
        /// Regex.Escape turns '*' into "\*" and '?' into "\?"; these are replaced by ".*" and ".",
        /// and every other character stays literal. Example: "P?1*" becomes "^P.1.*$", which
        /// matches "PX1" and "PX100" but not "PXX1".
        /// </summary>
        public static bool WildcardMatch(string s, string wildcard, bool case_sensitive)
        {
            // Turn the wildcard into a regex and let regex do the work ;)
            string regex_pattern = "^" + Regex.Escape(wildcard)
                                          .Replace(@"\*", ".*")
                                          .Replace(@"\?", ".")
                                       + "$";

            Regex regex;
            // If we are case-insensitive, specify that in the options.
            if (case_sensitive) regex = new Regex(regex_pattern);
            else regex = new Regex(regex_pattern, RegexOptions.IgnoreCase);
            
            // The anchors make the whole text match, not just a part of it; a new Regex is built
            // on every call.
            return regex.IsMatch(s);
        }

        /// <summary>
        /// Returns the first descendant of type T found depth-first, or null when there is none.
        /// </summary>
        private static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child = default(T);
            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for(int i=0;i<numVisuals;i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    // The search goes into v only when v itself is not a T.
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }

        /// <summary>
        /// Applies a fixed read-only look to the cells of every realized row. Rows that have not
        /// been generated, or that have no cells presenter, are skipped. For that reason
        /// FilterTargetList and SortTargetList call this again after each refresh.
        /// </summary>
        public static void AfterUpdate(DataGrid dataGrid)
        {
            for(int i=0;i<dataGrid.Items.Count;i++)
            {

                // ContainerFromIndex yields null for items whose row container has not been
                // generated.
                DataGridRow row = dataGrid.ItemContainerGenerator.ContainerFromIndex(i) as DataGridRow;
                if (row == null)
                {
                    // The row was not yet generated and thus is no yet available.
                    continue;
                }

                // Retrieve the column content cell presenter. The column content cell
                // presenter provides access to the generated UI objects that make up
                // the visual display of each item.
                DataGridCellsPresenter contentPresenter = GetVisualChild<DataGridCellsPresenter>(row);
                if (contentPresenter == null)
                {
                    // This can happen if data virtualization and UI virtualization
                    // are enabled. In this case, the row object will no longer be a child of 
                    // the grid when it is scrolled out of view.
                    continue;
                }
                // Gray out and disable the cells at display index 1 to 3
                    for (int iPos=1;iPos<4;iPos++)
                    {   
                                // iPos takes the values 1, 2 and 3, so column 0 is left as it is;
                                // the gray is the same as the default state background in
                                // SetState.
                                DataGridCell dataGridCell = contentPresenter.ItemContainerGenerator.ContainerFromIndex(iPos) as DataGridCell;
                                dataGridCell.Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#F0F0F0");
                                dataGridCell.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom("#000000");
                                dataGridCell.Focusable = false;
                                dataGridCell.IsEnabled = false;
                           
                    }
            }
        }

        /// <summary>
        /// Returns the value as text, or an empty string when the attribute is missing or its value
        /// is null.
        /// </summary>
        public static string GetObjAttributeVal(ObjectItem obj, AttributeId attrID)
        {
            string strRetVal = "";
            AttributeItem attr = null;
            if (obj.Attributes.TryFindById(attrID, out attr))
            {
                if (attr.Value != null) strRetVal = attr.Value.ToString();
            }
            return strRetVal;
        }

        /// <summary>
        /// Returns the first common folder under prnt whose refDesStr equals name, or creates and
        /// stores one; repeated calls with the same name therefore reuse the folder.
        /// </summary>
        public static ObjectItem GetOrCreateSubSubFolder(ObjectItem prnt, string name)
        {
            ObjectItem oNew = null;
            AttributeItem attr = null;
            // Scanne Unterordner
            foreach (ObjectItem child in prnt.Children)
            {
                if (child.Kind == ObjectKind.Folder_Common)
                {
                    if (GetObjAttributeVal(child, AttributeId.ca_IEC61346_refDesStr) == name)
                    {
                        return child;
                    }
                }
            }
            // nix gefunden, also neu
            oNew = prnt.NewChild(ObjectKind.Folder_Common);
            // The new folder gets name as its refDesStr only if that attribute exists; it is
            // stored either way.
            if (oNew.Attributes.TryFindById(AttributeId.ca_IEC61346_refDesStr, out attr))
            {
                attr.Value = name;
            }
            oNew.Store();
            return oNew;
        }
  
        /// <summary>
        /// Returns prnt / "Typical Manager" / name and creates either level as needed; if several
        /// "Typical Manager" folders exist, the first one found is used.
        /// </summary>
        public static ObjectItem GetOrCreateSubFolder(ObjectItem prnt, string name)
        {
            ObjectItem oNew = null;
            AttributeItem attr = null;
            // Scanne Unterordner
            foreach (ObjectItem child in prnt.Children)
            {
                if (child.Kind == ObjectKind.Folder_Common)
                {
                    // The fixed first level is matched by refDesStr, and the requested name is
                    // then looked up or created inside it.
                    if (GetObjAttributeVal(child, AttributeId.ca_IEC61346_refDesStr) == "Typical Manager")
                    {
                        oNew = GetOrCreateSubSubFolder(child, name);
                        return oNew;
                    }
                }
            }
            // nix gefunden, also neu
            oNew = prnt.NewChild(ObjectKind.Folder_Common);
            if (oNew.Attributes.TryFindById(AttributeId.ca_IEC61346_refDesStr, out attr))
            {
                attr.Value = "Typical Manager";
            }
            oNew.Store();
            // The newly created first-level folder is handed to GetOrCreateSubSubFolder just like
            // an existing one.
            oNew = GetOrCreateSubSubFolder(oNew, name);
            return oNew;
        } 

        /// <summary>
        /// Behaves like GetObjAttributeVal, but a missing attribute is also logged under the
        /// project's messages folder. The return value is still an empty string in that case.
        /// </summary>
        public static string GetObjAttributeValLog(ObjectItem obj, AttributeId attrID)
        {
            string strRetVal = "";
            AttributeItem attr = null;
            if (obj.Attributes.TryFindById(attrID, out attr))
            {
                if (attr.Value != null) strRetVal = attr.Value.ToString();
            }
            else
            {
                // Attribut fehlt
                // Dann sofort im Projektordner Mitteilungen ablegen
                ObjectItem comment = null;
                // obj.Project must be set here; the folder for the current TimeStamp is found or
                // created below its messages folder.
                comment = GetOrCreateSubFolder(obj.Project.MessagesFolder, TimeStamp);
                
                // The returned folder receives the Notes association to obj and the two attribute
                // values below.
                comment.SourceAssociations.Add(AssociationRole.Notes, obj);
                // The severity is written without storing; the next call stores, so one Store
                // covers both values. Either write is skipped for an attribute that comes from the
                // catalog.
                SetObjAttributeVal(comment, AttributeId.Severity, "Warnung", false);
                SetObjAttributeVal(comment, AttributeId.ca_IEC61346_refDesStr, "Objekt ohne Kommentar", true);
            }
            return strRetVal;
        }

        /// <summary>
        /// False when the attribute is missing; otherwise the value converted by
        /// CastValue&lt;Boolean&gt;.
        /// </summary>
        public static bool GetObjAttributeBool(ObjectItem obj, AttributeId attrID)
        {
            bool bRetVal = false;
            AttributeItem attr = null;
            if (obj.Attributes.TryFindById(attrID, out attr))
            {
                bRetVal = attr.CastValue<Boolean>();
            }
            return bRetVal;
        }

        /// <summary>
        /// Returns the attribute's name rather than its value, or an empty string when the
        /// attribute is missing.
        /// </summary>
        public static string GetAttributeName(ObjectItem obj, AttributeId attrID)
        {
            string strRetVal = "";
            AttributeItem attr = null;
            if (obj.Attributes.TryFindById(attrID, out attr))
            {
                strRetVal = attr.Name;
            }
            return strRetVal;
        }

        /// <summary>
        /// Writes the value unless the attribute is missing or comes from the catalog, and returns
        /// true only when it wrote. FixedString attributes get value.ToString(), other types get
        /// the object as given. Passing store false lets several writes share one Store.
        /// </summary>
        public static bool SetObjAttributeVal(ObjectItem obj, AttributeId attrID, object value, bool store)
        {
            bool bRetVal = false;
            AttributeItem attr = null;
            if (obj.Attributes.TryFindById(attrID, out attr))
            {
                // Catalog values are left untouched here; OvwObjAttributeVal is the variant that
                // overwrites them.
                if (!attr.IsFromCatalog)
                {
                    if (attr.ValueType == AttributeType.FixedString)
                    {
                        attr.Value = value.ToString();
                    }
                    else
                    {
                        attr.Value = value;
                    }

                    if (store) obj.Store();

                    bRetVal = true;
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// Returns true when no object related through a source association is a SubFunction;
        /// associations whose related object is null are ignored.
        /// </summary>
        public static bool IsEmptyFunction(ObjectItem obj)
        {
            bool bRetVal = false;
            int iPosData = 0;
            int iPosFct = 0;
            foreach (AssociationItem assoc in obj.SourceAssociations)
            {
                if (assoc.RelatedObject != null)
                {
                    if (assoc.RelatedObject.Kind == ObjectKind.Data) iPosData++;
                    if (assoc.RelatedObject.Kind == ObjectKind.SubFunction) iPosFct++;
                }
            }
            bRetVal = iPosFct == 0;
            return bRetVal;
        }

        /// <summary>
        /// Returns the object related by role among the project's target associations, or null when
        /// there is none.
        /// </summary>
        public static ObjectItem GetAssociatedCatalog(Project project, AssociationRole role)
        {
            ObjectItem oRetVal = null;
            foreach (AssociationItem assoc in project.TargetAssociations)
            {
                if (assoc.Role == role)
                {
                    // The loop has no break, so with several matching associations the last one
                    // wins.
                    oRetVal = assoc.RelatedObject;
                }
            }
            return oRetVal;
        }

        /// <summary>
        /// Overwrites the common comment even when it comes from the catalog, and stores at once.
        /// </summary>
        public static void OvwComment(ObjectItem o, string cmnt)
        {
            OvwObjAttributeVal(o, AttributeId.CommonComment, cmnt, true);
        }

        /// <summary>
        /// Writes a value even to a catalog-derived attribute and returns false only when the
        /// attribute does not exist.
        /// </summary>
        public static bool OvwObjAttributeVal(ObjectItem obj, AttributeId attrID, object value, bool store)
        {
            bool bRetVal = false;
            AttributeItem attr = null;
            if (!obj.Attributes.TryFindById(attrID, out attr)) return bRetVal;

            //catalog-content changes?
            bool bFromCatalog = false;
            // The catalog flag is cleared and stored before the write, and bFromCatalog remembers
            // to restore it.
            if (attr.IsFromCatalog)
            {
                attr.IsFromCatalog = false;
                bFromCatalog = true;
                obj.Store();
            }

            //writing attribute
            attr.Value = value;
            attr.IsManualEntry = false; //otherwise IsFromCatalog flag get lost

            // With store false and a catalog attribute, the value is still stored by the restore
            // step below.
            if (store) obj.Store();
            bRetVal = true;

            //restoring catalog-content
            if (bFromCatalog)
            {
                // Setting the flag back and storing again makes the attribute count as catalog
                // content once more, now carrying the new value.
                attr.IsFromCatalog = true;
                obj.Store();
            }

            return bRetVal;
        }

        /// <summary>
        /// Extension method on Sheet; it queries the sheet through ExecuteSheetOperation with two
        /// records, the design-mode query and the timeout value. It returns true only when the
        /// value in the second record equals 2010.
        /// </summary>
        public static bool IsDesignMode(this Sheet sheet)
        {
            ExecuteSheetRecordData[] data = new ExecuteSheetRecordData[2] { new ExecuteSheetRecordData { Qualifier = (int)ExecuteSheetOperationQualifier.ExGetDesignMode }, new ExecuteSheetRecordData { Qualifier = (int)ExecuteSheetOperationQualifier.ExTimeoutValue } };

            IList<ExecuteSheetRecordData> dataList = data.ToList();

            myApp.ExtendedUtils.ExecuteSheetOperation(sheet, ref dataList);
            // dataList is passed by ref, so the value is read from the list as the call leaves it.
            if (dataList[1].Value.Equals(2010))
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// Calls special action 160 to lock or 161 to unlock the single function and returns the
        /// action's result. It returns -1 when fct is null or when the call throws, since any
        /// exception is swallowed.
        /// </summary>
        public static int LockFunction(bool bLock, ObjectItem fct)
        {
            int iRetVal = -1;
            List<ObjectItem> objColl = new List<ObjectItem>();
            try
            {
                if (fct != null)
                {
                    objColl.Add(fct);
                    if (bLock)
                    {
                        iRetVal = myApp.ExtendedUtils.ExecuteSpecialAction(objColl, 160);
                    }
                    else
                    {
                        iRetVal = myApp.ExtendedUtils.ExecuteSpecialAction(objColl, 161);
                    }
                }
            }
            catch (System.Exception)
            {
            }
            finally
            {
                fct = null;
                objColl = null;
            }
            objColl = null;
            
            return iRetVal;
        }

        /// <summary>
        /// Walks from oVar up through its parents, oVar included, and returns the first Function,
        /// or null when the chain ends without one; a Function passed in is returned as it is.
        /// </summary>
        public static ObjectItem GetTypicalFromVariant(ObjectItem oVar)
        {   
            ObjectItem typicalItem = null;
            ObjectItem parent = oVar;

            while (parent != null)
            {
                if (parent.Kind == ObjectKind.Function)
                {
                    break;
                }
                parent = parent.Parent;
            }
            typicalItem = parent;

            return typicalItem;
        }

        /// <summary>
        /// Splits at the first occurrence of the marker text: everything before it becomes sCmnt
        /// and the rest, marker included, becomes sID. Without the marker the whole text is the
        /// comment; a text that starts with the marker is all ID. Outputs that are not set stay
        /// empty strings rather than null.
        /// </summary>
        public static void SplitComment(string comment, out string sID, out string sCmnt)
        {
            int iPos = -1;
            sID = "";
            sCmnt = "";
            iPos = comment.IndexOf("00000000-0000");
            if (iPos < 0)
            {
                sCmnt = comment;
            }
            else if (iPos == 0)
            {
                sID = comment;
            }
            else
            {
                sCmnt = comment.Substring(0, iPos);
                sID = comment.Substring(iPos);
            }
        }

        /// <summary>
        /// Removes an association of the given role through one WriteAssocBlock call with
        /// ModificationCommand false, with relObj as the designation reference and baseObj as the
        /// reference element. Both objects are refreshed before and after the call, and a failure
        /// is shown in a message box instead of being rethrown.
        /// </summary>
        public static void DeleteTargetAssociation(ObjectItem baseObj, AssociationRole role, ObjectItem relObj)
        {
            int iCheckTime;

            iCheckTime = baseObj.Timestamp;
            baseObj.Refresh();

            iCheckTime = relObj.Timestamp;
            relObj.Refresh();

            // A single element is sent, so each call changes exactly one association.
            AssociationDataElement[] assocDataElement = new AssociationDataElement[1] 
                                    { new AssociationDataElement
                                    {
                                        ModificationCommand = false,
                                        ElementDesignationReference = relObj.Id,
                                        ReferenceElement = baseObj.Id,
                                        Parameter = (int)role
                                    }};
            IList<AssociationDataElement> assocDataElements = assocDataElement.ToList<AssociationDataElement>();
            try
            {
                // The role travels in the element's Parameter; the role argument of the call
                // itself is 0.
                myApp.ExtendedUtils.WriteAssocBlock((int)WriteAssocBlockOperation.AssocIdentifierOnly, (AssociationRole)0, ref assocDataElements);
            }
            catch (Exception ex)
            {
                // The message box text lists both IDs and the role, so the failing pair can be
                // identified.
                StringBuilder strBld = new StringBuilder();
                strBld.AppendLine(ex.Message);
                strBld.AppendLine("Error WriteAssocBlock in DeleteTargetAssociation");
                strBld.AppendLine(String.Format("baseObj: {0}; relObj: {1}; role: {2}", baseObj.Id, relObj.Id, role.ToString()));
                MessageBox.Show(strBld.ToString());

            }
                iCheckTime = baseObj.Timestamp;
            baseObj.Refresh();

            iCheckTime = relObj.Timestamp;
            relObj.Refresh();
          }

        // Set an association between the created function and the key data
        public static  void AddTargetAssociation(ObjectItem baseObj, AssociationRole role, ObjectItem relObj)
        {
            // Counterpart of DeleteTargetAssociation with ModificationCommand true; the IDs are
            // placed the same way, and failures are reported in a message box.
            int iCheckTime;

            iCheckTime = baseObj.Timestamp;
            baseObj.Refresh();

            iCheckTime = relObj.Timestamp;
            relObj.Refresh();

            AssociationDataElement[] assocDataElement = new AssociationDataElement[1] 
                                            { new AssociationDataElement
                                                    {
                                                        ModificationCommand = true,
                                                        ElementDesignationReference = relObj.Id,
                                                        ReferenceElement = baseObj.Id,
                                                        Parameter = (int)role
                                                    }};
            IList<AssociationDataElement> assocDataElements = assocDataElement.ToList<AssociationDataElement>();
            try
            {
                myApp.ExtendedUtils.WriteAssocBlock((int)WriteAssocBlockOperation.AssocIdentifierOnly, (AssociationRole)0, ref assocDataElements);
            }
            catch (Exception ex)
            {
                StringBuilder strBld = new StringBuilder();
                strBld.AppendLine(ex.Message);
                strBld.AppendLine("Error WriteAssocBlock in AddTargetAssociation");
                strBld.AppendLine(String.Format("baseObj: {0}; relObj: {1}; role: {2}", baseObj.Id, relObj.Id, role.ToString()));
                MessageBox.Show(strBld.ToString());

            }

            iCheckTime = baseObj.Timestamp;
            baseObj.Refresh();

            iCheckTime =  relObj.Timestamp;
            relObj.Refresh();
        }


        /// <summary>
        /// Same as DeleteTargetAssociation with the IDs swapped: relObj is the reference element
        /// and baseObj the designation reference.
        /// </summary>
        public static void DeleteSourceAssociation(ObjectItem baseObj, AssociationRole role, ObjectItem relObj)
        {
            int iCheckTime;

            iCheckTime = baseObj.Timestamp;
            baseObj.Refresh();

            iCheckTime = relObj.Timestamp;
            relObj.Refresh();

            AssociationDataElement[] assocDataElement = new AssociationDataElement[1] 
                                    { new AssociationDataElement
                                    {
                                        ModificationCommand = false,
                                        ReferenceElement = relObj.Id,
                                        ElementDesignationReference=baseObj.Id,
                                        Parameter = (int)role
                                    }};
            IList<AssociationDataElement> assocDataElements = assocDataElement.ToList<AssociationDataElement>();
            try
            {
                myApp.ExtendedUtils.WriteAssocBlock((int)WriteAssocBlockOperation.AssocIdentifierOnly, (AssociationRole)0, ref assocDataElements);
            }
            catch (Exception ex)
            {
                StringBuilder strBld = new StringBuilder();
                strBld.AppendLine(ex.Message);
                strBld.AppendLine("Error WriteAssocBlock in DeleteSourceAssociation");
                strBld.AppendLine(String.Format("baseObj: {0}; relObj: {1}; role: {2}", baseObj.Id, relObj.Id, role.ToString()));
                MessageBox.Show(strBld.ToString());

            }

            iCheckTime = baseObj.Timestamp;
            baseObj.Refresh();

            iCheckTime = relObj.Timestamp;
            relObj.Refresh();
        }

        // links variables/functions to data
        public static void AddSourceAssociation(ObjectItem baseObj, AssociationRole role, ObjectItem relObj)
        {
            // Counterpart of DeleteSourceAssociation with ModificationCommand true, using the same
            // swapped placement of the IDs.
            int iCheckTime;

            iCheckTime = baseObj.Timestamp;
            baseObj.Refresh();

            iCheckTime = relObj.Timestamp;
            relObj.Refresh();

            AssociationDataElement[] assocDataElement = new AssociationDataElement[1] 
                                    { new AssociationDataElement
                                    {
                                        ModificationCommand = true,
                                        ReferenceElement = relObj.Id,
                                        ElementDesignationReference=baseObj.Id,
                                        Parameter = (int)role
                                    }};

            IList<AssociationDataElement> assocDataElements = assocDataElement.ToList<AssociationDataElement>();
            try
            {
                myApp.ExtendedUtils.WriteAssocBlock((int)WriteAssocBlockOperation.AssocIdentifierOnly, (AssociationRole)0, ref assocDataElements);
            }
            catch (Exception ex)
            {
                StringBuilder strBld = new StringBuilder();
                strBld.AppendLine(ex.Message);
                strBld.AppendLine("Error WriteAssocBlock in AddSourceAssociation");
                strBld.AppendLine(String.Format("baseObj: {0}; relObj: {1}; role: {2}", baseObj.Id, relObj.Id, role.ToString()));
                MessageBox.Show(strBld.ToString());

            }

            iCheckTime = baseObj.Timestamp;
            baseObj.Refresh();

            iCheckTime = relObj.Timestamp;
            relObj.Refresh();
        }

        /// <summary>
        /// Gets the automated start objects.
        /// </summary>
        /// <param name="itemCol">The object collection.</param>
        /// <returns>True if the add-in was started automated.</returns>
        private static bool GetAutomatedStartObjects(ref ObjectItemCollection itemCol)
        {
            // Parameter 0 equal to "1" marks an automated start, and parameters from index 1 on
            // are object IDs. Empty IDs and IDs that resolve to no object are skipped. The result
            // can therefore be true with no objects added, and readData then returns false.
            bool bRetVal = false;
            Automation automation = myApp.ExtendedUtils.Automation;
            if (automation.Parameters.Count > 0)
            {
                if (automation.Parameters[0].ToString() == "1")
                {
                    bRetVal = true;
                    string strGuid;
                    ObjectItem item = null;
                    for (int iPos = 1; iPos < automation.Parameters.Count; iPos++)
                    {
                        strGuid = automation.Parameters[iPos].ToString();
                        if (strGuid.Length > 0)
                        {
                            item = myApp.Utils.GetSingleObjectByID(strGuid);
                            if (item != null)
                            {
                                itemCol.Add(item);
                            }
                        }
                    }
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// Sets the return automation param for Comos EA Automation.
        /// </summary>
        /// <param name="iStatus">Status of operation 0 (zero) if all is ok.
        /// Retval1 if errors occured whlie creation of data</param>
        public static void SetReturnAutomationParam(int iStatus)
        {
            // Only automated starts get a return value: the parameter list is cleared and replaced
            // by the single status, for example the value DoAction returned.
            if (bStartAutomated)
            {
                Automation automation = myApp.ExtendedUtils.Automation;
                automation.Parameters.Clear();
                automation.Parameters.Add(iStatus);
            }
        }
        #endregion

    }
}
