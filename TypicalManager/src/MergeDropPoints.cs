/*
 * Merges drop symbols into matching drop points on the sheets associated with a typical function
 * and its nested functions, then deletes the template sheets among them. DoMerge drives the flow:
 * LoadAssociatedSheets fills m_sheetList and m_templateSheets, and LoadDropPoints groups
 * unassociated drop symbols (sources) and drop points (destinations) by parent sheet Id and
 * comment. Sources whose comment equals a destination's comment are collected per target sheet.
 * Every involved sheet is opened and switched to design mode through CheckSheet, and each target
 * gets one sheet operation in its own undo scope. CloseSheets restores modes and closes the opened
 * sheets in the finally block, and DeleteOptionSheets runs only when the merge did not throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Obdatra.EngineeringBase.Client;
using Obdatra.EngineeringBase.Client.Runtime;
using Obdatra.EngineeringBase.Client.Shared;
using Obdatra.EngineeringBase.Client.Common;


namespace Typical_Manager
{
    class MergeDropPoints
    {
        /// <summary>
        /// Qualifier codes and values for the ExecuteSheetRecordData records passed to
        /// ExecuteSheetOperation; DoMerge and SetEditMode build their record lists from these.
        /// </summary>
        private const int QualifierStartBranch = 1000;
        private const int QualifierTargetOid = 1073;
        private const int QualifierSourceOid = 6;
        private const int QualifierSymbolComment = 9;
        private const int QualifierMergeOperation = 35;
        private const int QualifierTargetSheetNoUpdate = 1072;
        private const int QualifierEditMode = 53;
        private const int MergeOperationMergeInSheet = 2;
        private const int EditModeDesign = 2010;
        private const int EditModeBasic = 2011;
        /// <summary>
        /// ApplicationErrorException result codes that DoMerge turns into a TMErrorException with a
        /// localized message; any other code is rethrown as is.
        /// </summary>
        private const int ErrCancelCommand = -2147193416;
        private const int ErrAbortCommand = -2147193415;

        /// <summary>
        /// Root of the subtree whose sheets are merged; its Name also appears in the merge failure
        /// message.
        /// </summary>
        private ObjectItem m_typicalFunction;
        
        /// <summary>
        /// Sheet Id to Sheet, filled by LoadAssociatedSheets; CheckSheet and DoMerge index it
        /// directly, so an Id missing here throws KeyNotFoundException.
        /// </summary>
        private Dictionary<string, Sheet> m_sheetList;
        /// <summary>
        /// Only sheets that CheckSheet had to open, so CloseSheets leaves sheets that were already
        /// open untouched.
        /// </summary>
        private List<Sheet> m_sheetToClose = new List<Sheet>();
        /// <summary>
        /// Only sheets that CheckSheet switched to design mode; CloseSheets switches exactly these
        /// back to basic mode.
        /// </summary>
        private List<Sheet> m_sheetSetToDesignMode = new List<Sheet>();

        /// <summary>
        /// Parent sheet Id to (comment to drop symbol); only the first symbol per comment on a
        /// sheet is kept.
        /// </summary>
        private Dictionary<string, Dictionary<string, ObjectItem>> m_sourceDP;
        /// <summary>
        /// Parent sheet Id to (comment to drop point), with the same first-wins rule as m_sourceDP.
        /// </summary>
        private Dictionary<string, Dictionary<string, ObjectItem>> m_destDP;

        /// <summary>
        /// Template sheets found among the associated sheets; removed by DeleteOptionSheets after a
        /// successful merge.
        /// </summary>
        private List<Sheet> m_templateSheets = new List<Sheet>();


        public MergeDropPoints(ObjectItem typicalFunction)
        {
            m_typicalFunction = typicalFunction;
        }

        

        public void DoMerge()
        {            
            LoadAssociatedSheets();
            LoadDropPoints();

            // Target sheet Id to the drop symbols merged into it. Example: sheet A has a drop
            // point commented X, sheets B and C each have a drop symbol X, so A maps to [B's
            // symbol, C's symbol].
            Dictionary<string, List<ObjectItem>> dpForMerge =
                new Dictionary<string, List<ObjectItem>>();

            List<ObjectItem> lstSources;
            foreach (KeyValuePair<string, Dictionary<string, ObjectItem>> destPair in m_destDP)
            {
                // Created once per target sheet, so sources matching several drop points on the
                // same sheet accumulate in one list; sheets with no match are left out of
                // dpForMerge.
                lstSources = new List<ObjectItem>();
                foreach (KeyValuePair<string, ObjectItem> destDropPoint in destPair.Value)
                {
                    foreach (KeyValuePair<string, Dictionary<string, ObjectItem>> sourcePair in m_sourceDP)
                    {
                        foreach (KeyValuePair<string, ObjectItem> sourceDropPoint in sourcePair.Value)
                        {
                            // Matching is by exact comment string across every source sheet,
                            // including the target sheet itself.
                            if (destDropPoint.Key == sourceDropPoint.Key)
                            {
                                //dest dp: <drop point item> <=> source dp: <drop symbol item>
                                lstSources.Add(sourceDropPoint.Value);
                            }
                        }
                    }
                }

                if (lstSources.Count > 0)
                {
                    dpForMerge.Add(destPair.Key, lstSources);
                }
            }

            // Declared outside the try so the catch can name the sheet whose operation failed, and
            // the finally can see an unfinished undo scope.
            string sheetName = "";
            UndoScope us = null;
            try
            {
                //sheets to check are: all sources, and all destinations
                foreach (KeyValuePair<string, List<ObjectItem>> pair in dpForMerge)
                {
                    // All target and source sheets are prepared before the first merge operation
                    // runs.
                    CheckSheet(pair.Key);
                    foreach (ObjectItem item in pair.Value)
                    {
                        CheckSheet(item.Parent.Id);
                    }
                }

                foreach (KeyValuePair<string, List<ObjectItem>> pair in dpForMerge)
                {
                    List<ExecuteSheetRecordData> lstData = new List<ExecuteSheetRecordData>();
                    Sheet target = m_sheetList[pair.Key];
                    // Record layout for two sources S1 and S2: TargetOid, SourceOid S1, Comment,
                    // MergeOperation, StartBranch, SourceOid S2, Comment, MergeOperation, eight
                    // records in all. The target itself is passed as the Sheet argument.
                    bool firstPass = true;
                    foreach (ObjectItem dropPoint in pair.Value)
                    {
                        if (firstPass)
                            lstData.Add(new ExecuteSheetRecordData() { Qualifier = QualifierTargetOid });
                        else
                            lstData.Add(new ExecuteSheetRecordData() { Qualifier = QualifierStartBranch });

                        // The source value is the symbol's parent sheet Id; the following comment
                        // record picks the symbol on that sheet.
                        lstData.Add(new ExecuteSheetRecordData() {Qualifier = QualifierSourceOid, Value = dropPoint.Parent.Id});
                        lstData.Add(new ExecuteSheetRecordData() {Qualifier = QualifierSymbolComment, Value = dropPoint.Comment});
                        lstData.Add(new ExecuteSheetRecordData() {Qualifier = QualifierMergeOperation, Value = MergeOperationMergeInSheet});

                        firstPass = false;
                    }

                    IList<ExecuteSheetRecordData> data = lstData.ToArray();

                    sheetName = target.FullName;
                    // One undo scope per target sheet. If ExecuteSheetOperation throws, us stays
                    // set and the finally rolls this scope back.
                    us = Globals.myApp.CreateUndoScope();
                    Globals.myApp.ExtendedUtils.ExecuteSheetOperation(target, ref data);

                    us.Close(UndoAction.Approve);
                    // Cleared after approval so the finally does not roll back a scope that was
                    // already approved.
                    us.Dispose();
                    us = null;
                }
            }
            catch (ApplicationErrorException ex)
            {
                // Cancel and abort codes get a user-facing message naming the typical function and
                // the target sheet.
                if (ex.ObdatraResult == ErrCancelCommand ||
                    ex.ObdatraResult == ErrAbortCommand)
                {
                    // The LOC_MergeSheetFailed text is formatted with {0} as the function name and
                    // {1} as the sheet's full name.
                    DictionaryItem msg = (DictionaryItem)Globals.resDict["LOC_MergeSheetFailed"];
                    string details = string.Format(msg.Text, m_typicalFunction.Name, sheetName);
                    throw new TMErrorException(details);
                }

                throw ex;
            }
            catch (Exception e)
            {

                throw e;
            }
            finally
            {
                if (us != null)
                {
                    us.Close(UndoAction.RollBack);
                    us.Dispose();
                    us = null;
                }
                // Runs on success and on failure, so opened sheets are closed and design mode
                // reverted either way.
                CloseSheets();
            }

            // Reached only when no exception left the try, after the sheets have been closed.
            DeleteOptionSheets();
        }

        
        /// <summary>
        /// Collects the sheets associated with the typical function
        /// and its engineering objects, and remembers the template sheets
        /// </summary>
        private void LoadAssociatedSheets()
        {
            ObjectItemCollection coll = Globals.myApp.CreateObjectItemCollection();
            coll.Add(m_typicalFunction);
            // The function itself plus every function anywhere below it; each one contributes its
            // associated sheets.
            coll.AddRange(m_typicalFunction.FindObjects(ObjectKind.Function, SearchBehavior.WholeSubtreeOnly));

            m_sheetList = new Dictionary<string, Sheet>();

            foreach (ObjectItem obj in coll)
            {
                IEnumerable<AssociationItem> sourceAss = obj.SourceAssociations
                    .Where(e => e.Role == AssociationRole.AssociatedSheet);

                foreach (AssociationItem ass in sourceAss)
                {
                    // Associations to deleted sheets are skipped.
                    if (ass.RelatedObject.IsDeleted)
                        continue;

                    Sheet sheet = ass.RelatedObject as Sheet;
                    // A sheet shared by several functions is added once; the continue also skips
                    // the template check, so each template is listed once.
                    if (!m_sheetList.ContainsKey(sheet.Id))
                    {
                        m_sheetList.Add(sheet.Id, sheet);
                    }
                    else
                        continue;

                    if (Globals.GetObjAttributeBool(sheet, AttributeId.IsTemplateSheet))
                    {
                        m_templateSheets.Add(sheet);
                    }
                }
            }

        }


        private void LoadDropPoints()
        {
            /*
            * P&ID drop point: a P&ID symbol on a sheet that is not connected to any other P&ID symbol.
            * Drop symbols are collected as sources, drop points as destinations, per sheet and by comment.
            */

            m_sourceDP = new Dictionary<string, Dictionary<string, ObjectItem>>();
            m_destDP = new Dictionary<string, Dictionary<string, ObjectItem>>();

            ObjectKind[] kinds = {ObjectKind.PidDropSymbol, ObjectKind.PidDropPoint};

            //get all drop points from sheet
            ObjectCollection coll;
            foreach (KeyValuePair<string, Sheet> pair in m_sheetList)
            {
                // One query per sheet for both drop symbols and drop points that are not
                // associated; the kind of each result decides whether it is a source or a
                // destination.
                coll = Globals.myApp.QMObject.FindUnassociatedSymbols(pair.Value, kinds);
                foreach (ObjectItem dropPoint in coll)
                {
                    if (dropPoint.Kind == ObjectKind.PidDropSymbol)
                    {
                        // A second item with the same comment on the same sheet is dropped without
                        // notice.
                        if (m_sourceDP.ContainsKey(dropPoint.Parent.Id))
                        {
                            if (!m_sourceDP[dropPoint.Parent.Id].ContainsKey(dropPoint.Comment))
                            {
                                m_sourceDP[dropPoint.Parent.Id].Add(dropPoint.Comment, dropPoint);
                            }
                        }
                        else
                        {
                            Dictionary<string,ObjectItem> temp = new Dictionary<string, ObjectItem>();
                            temp.Add(dropPoint.Comment, dropPoint);
                            m_sourceDP.Add(dropPoint.Parent.Id, temp);
                        }
                    }
                    else if (dropPoint.Kind == ObjectKind.PidDropPoint)
                    {
                        if (m_destDP.ContainsKey(dropPoint.Parent.Id))
                        {
                            if (!m_destDP[dropPoint.Parent.Id].ContainsKey(dropPoint.Comment))
                            {
                                m_destDP[dropPoint.Parent.Id].Add(dropPoint.Comment, dropPoint);
                            }
                        }
                        else
                        {
                            Dictionary<string,ObjectItem> temp = new Dictionary<string, ObjectItem>();
                            temp.Add(dropPoint.Comment, dropPoint);
                            m_destDP.Add(dropPoint.Parent.Id, temp);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the sheet and forces design mode, recording only the changes it made. A repeat
        /// call for the same sheet finds it open and in design mode, so no sheet is listed twice.
        /// </summary>
        private void CheckSheet(string sheetOID)
        {
            Sheet sheet = m_sheetList[sheetOID];
            if (!sheet.IsOpened)
            {
                sheet.Open();
                m_sheetToClose.Add(sheet);
            }

            if (!Globals.IsDesignMode(sheet))
            {
                SetEditMode(sheet, EditModeDesign);
                m_sheetSetToDesignMode.Add(sheet);
            }
        }


        /// <summary>
        /// Restores edit mode before closing. Both lists are cleared, so a second call does
        /// nothing.
        /// </summary>
        private void CloseSheets()
        {
            Sheet s;
            foreach (Sheet sheet in m_sheetSetToDesignMode)
            {
                s = sheet;
                SetEditMode(s, EditModeBasic);
            }
            m_sheetSetToDesignMode.Clear();

            foreach (Sheet sheet in m_sheetToClose)
            {
                s = sheet;
                s.Close();
            }
            m_sheetToClose.Clear();
        }


        private void SetEditMode(Sheet sheet, int editMode)
        {
            // Two records: the no-update target qualifier followed by the edit mode value.
            ExecuteSheetRecordData[] data = new ExecuteSheetRecordData[2];
            data[0].Qualifier = QualifierTargetSheetNoUpdate;
            data[1].Qualifier = QualifierEditMode;
            data[1].Value = editMode;

            // Copied into an IList variable because ExecuteSheetOperation takes the list by ref.
            IList<ExecuteSheetRecordData> target = data.ToList();
            Globals.myApp.ExtendedUtils.ExecuteSheetOperation(sheet, ref target);
        }


        /// <summary>
        /// For each template sheet, removes every AssociatedSheet association pointing at it, then
        /// deletes the sheet.
        /// </summary>
        private void DeleteOptionSheets()
        {
            foreach (Sheet templateSheet in m_templateSheets)
            {
                // The related objects are copied first so the lazy Where query is not enumerated
                // while associations are being removed.
                List<ObjectItem> conTags = new List<ObjectItem>();

                IEnumerable<AssociationItem> targetAss = templateSheet.TargetAssociations
                    .Where(e => e.Role == AssociationRole.AssociatedSheet);

                foreach (AssociationItem ass in targetAss)
                {
                    conTags.Add(ass.RelatedObject);
                }

                foreach (ObjectItem item in conTags)
                {
                   Globals.DeleteSourceAssociation(item,AssociationRole.AssociatedSheet,templateSheet);
                }
                templateSheet.Delete(false);
            }
        }

    }

    /// <summary>
    /// Carries the localized merge failure text out of DoMerge.
    /// </summary>
    public class TMErrorException : Exception
    {
        public TMErrorException(string message):base(message)
        { }
    }
}
