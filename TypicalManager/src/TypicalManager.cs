/*
 * Serves as the add-in entry point: Run stores the host application in Globals, resets per-run
 * shared state, builds the main window and its model, and loads the current selection. If loading
 * succeeds, it either shows the window as a dialog or, in automated mode, runs the action without
 * UI and commits the window's undo scope. If loading fails or an exception occurs, the undo scope
 * is discarded and the automation return code is set to 1. The finally block closes the start
 * dialog, clears the global references and unloads the host cache, so Globals.myApp must not be
 * used after Run returns.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.AddIn;

using Obdatra.EngineeringBase.Client;
using Obdatra.EngineeringBase.Client.Runtime;
using Obdatra.EngineeringBase.Client.Shared;
using Obdatra.EngineeringBase.Client.RuntimeInterfaces;

namespace Typical_Manager
{
	[AddIn("Typical Manager", Publisher="GalmeMex", Description="")]
    public class TypicalManager : PlugInWizard
    {
        public override void Run(Obdatra.EngineeringBase.Client.Runtime.Application app)
        {
            Globals.myApp = (ExApplication)app;

            MainWindow win = null;
            try
            {
                // Globals are static and outlive a single run, so the target list, options and
                // messages are recreated each time.
                Globals.targetDataList = new List<TargetData>();
                Globals.optionData = new TypicalManagerOptions.OptionData();
                Globals.messages = new Messages();
                // The license result is cached once per run for later use through Globals.
                Globals.bHasATMLicense = Globals.myApp.ExtendedUtils.CheckLicense(1166);

                win = new MainWindow();

                MainWindowModel model = new MainWindowModel();
                win.DataContext = model;
                Globals.myModel = model;

                // The host window is only a native handle, so ownership is set through interop to
                // keep the dialog tied to the host window.
                System.Windows.Interop.WindowInteropHelper wih = new System.Windows.Interop.WindowInteropHelper(win);
                wih.Owner = app.ActiveWindow.Handle;

                // A false result skips the UI and the automated action and goes to the discard
                // branch below.
                bool res = Globals.readData(app.Selection, win);
                if (res)
                {
                    if (!Globals.bStartAutomated)
                    {
                        DictionaryItem dicInit = Globals.resDict["LOC_InitializeDialog"] as DictionaryItem;
                        // Passes 5 and the localized initialization text to the start dialog
                        // before the modal window opens.
                        Globals.startDialog.UpdateDialog(5, dicInit.Text);
                        bool? ok = win.ShowDialog();
                        // ShowDialog returns bool?, and options are written only when it returns
                        // true.
                        if (ok == true)
                        {
                            Globals.optionData.WriteSettings();
                        }
                    }
                    else
                    {
                        Globals.optionData.WriteSettings();
                        int ret = 0;
                        // The action's return code is passed on unchanged as the automation
                        // result.
                        ret = Globals.DoActionAutomated(win);
                        Globals.SetReturnAutomationParam(ret);
                        // The undo scope is committed under the localized add-in name, disposed,
                        // and set to null so that no later cleanup touches it again.
                        if (win.UndoScope != null)
                        {
                            DictionaryItem dic = Globals.resDict["LOC_TypicalManager"] as DictionaryItem;
                            win.UndoScope.Close(UndoAction.Commit, dic.Text);
                            win.UndoScope.Dispose();
                            win.UndoScope = null;
                        }
                        win.Close();
                    }
                }
                else
                {
                    // When loading fails, any undo scope already opened is discarded, and the run
                    // reports 1.
                    if (win.UndoScope != null)
                    {
                        win.UndoScope.Close(UndoAction.Discard);
                        win.UndoScope.Dispose();
                        win.UndoScope = null;
                    }
                    win.Close();
                    Globals.SetReturnAutomationParam(1);
                }
            }
            catch (Obdatra.EngineeringBase.Client.ApplicationErrorException ex) when (Globals.IsMUError(ex.ObdatraResult))
            {
                // The message appends the result code in parentheses after the localized text, as
                // in "text (code)".
                if (Globals.IsMUError(ex.ObdatraResult))
                {
                    DictionaryItem dic = Globals.resDict["LOC_MUError"] as DictionaryItem;
                    string msg = dic.Text + " (" + ex.ObdatraResult + ")";
                    MessageBox.Show(msg);
                    Globals.SetReturnAutomationParam(1);
                }
                // win is null if the exception was thrown before the window was constructed.
                if (win != null)
                {
                    if (win.UndoScope != null)
                    {
                        win.UndoScope.Close(UndoAction.Discard);
                        win.UndoScope.Dispose();
                        win.UndoScope = null;
                    }
                    win.Close();
                }
            }
            catch (Exception ex)
            {
                // The full type name, message and stack trace are shown. After cleanup the
                // exception is rethrown so the host still receives it.
                string msg = ex.GetType().FullName.ToString() + "\n\n" + ex.Message + "\n\n" + ex.StackTrace;
                MessageBox.Show(msg);
                if (win != null)
                {
                    if (win.UndoScope != null)
                    {
                        win.UndoScope.Close(UndoAction.Discard);
                        win.UndoScope.Dispose();
                        win.UndoScope = null;
                    }
                    win.Close();
                }
                Globals.SetReturnAutomationParam(1);
                throw ex;
            }
            finally
            {
                // The finally block runs on success, on a handled failure, and after the rethrow.
                if (Globals.startDialog != null)
                {
                    Globals.startDialog.CloseDialog();
                    Globals.startDialog.Dispose();
                }
                Globals.typicalProject = null;
                Globals.targetProject = null;
                Globals.gRnwSheets = null;
                Globals.myApp = null;
                app.Utils.UnloadCache();
                // The current thread's dispatcher is shut down only when running outside the
                // default AppDomain.
                if (!AppDomain.CurrentDomain.IsDefaultAppDomain())
                    System.Windows.Threading.Dispatcher.CurrentDispatcher.InvokeShutdown();
            }
        }

    }
}
