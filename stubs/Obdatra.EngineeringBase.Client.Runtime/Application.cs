// Stand-in for the host's application object and its services (Obdatra Engineering Base is not rebuilt here):
// settings kept in memory, dialogs that show nothing, operations on sheets and copies that the host would run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Obdatra.EngineeringBase.Client.Common;
using Obdatra.EngineeringBase.Client.RuntimeInterfaces;

namespace Obdatra.EngineeringBase.Client.Runtime
{
    /// <summary>
    /// The host application as the add-in gets it.
    /// </summary>
    public class Application
    {
        public Utils Utils { get; } = new Utils();
        public Settings Settings { get; } = new Settings();
        public Dialogs Dialogs { get; } = new Dialogs();
        public ISystemDictionary SystemDictionary { get; set; } = new SystemDictionary();
        public Project ActiveProject { get; set; }
        public Project ExecutingPlugInProject { get; set; }
        public ObjectCollection Selection { get; set; } = new ObjectCollection();
        public ObjectCollection OpenSheets { get; } = new ObjectCollection();
        public ApplicationWindow ActiveWindow { get; } = new ApplicationWindow();
        public AlertResponse AlertResponse { get; set; }
        public QMObject QMObject { get; } = new QMObject();

        public FilterExpression CreateFilter()
        {
            return new FilterExpression();
        }

        public UndoScope CreateUndoScope()
        {
            return new UndoScope();
        }

        public ObjectItemCollection CreateObjectItemCollection()
        {
            return new ObjectItemCollection();
        }
    }

    /// <summary>
    /// The host application with its extended interfaces.
    /// </summary>
    public class ExApplication : Application
    {
        public ExtendedUtils ExtendedUtils { get; } = new ExtendedUtils();
        public InternalInterfaces InternalInterfaces { get; } = new InternalInterfaces();
    }

    /// <summary>
    /// The host's internal (COM) interfaces: the objects registered here, looked up by interface type.
    /// </summary>
    public class InternalInterfaces
    {
        public List<object> Objects { get; } = new List<object>();

        public object GetInterface(Type type)
        {
            return Objects.FirstOrDefault(type.IsInstanceOfType);
        }
    }

    /// <summary>
    /// The host's main window.
    /// </summary>
    public class ApplicationWindow
    {
        public IntPtr Handle { get; set; }
    }

    public class Utils
    {
        public ObjectItem GetSingleObjectByID(string id)
        {
            return ObjectItem.Find(id);
        }

        public void UnloadCache()
        {
        }

        public ImageSource GetImageById(ImageId id)
        {
            return null;
        }

        /// <summary>Runs another macro or plug-in of the host; there are none here.</summary>
        public void RunMacroOrPlugIn(string name, ObjectItem startObject)
        {
        }
    }

    /// <summary>
    /// The user's settings, in memory.
    /// </summary>
    public class Settings
    {
        private readonly Dictionary<string, string> m_settings = new Dictionary<string, string>();

        public string GetSetting(string section, string key, string defaultValue = null)
        {
            string value;
            return m_settings.TryGetValue(section + "\\" + key, out value) ? value : defaultValue;
        }

        public void SaveSetting(string section, string key, string value)
        {
            m_settings[section + "\\" + key] = value;
        }

        public string GetCustomSetting(string key)
        {
            return GetSetting("Custom", key);
        }
    }

    public class Dialogs
    {
        public WaitDialog CreateWaitDialog()
        {
            return new WaitDialog();
        }

        public EditObjectDialog CreateEditDialog()
        {
            return new EditObjectDialog();
        }
    }

    /// <summary>
    /// The host's progress dialog; here it shows nothing and is never cancelled.
    /// </summary>
    public class WaitDialog : IDisposable
    {
        public void ShowDialogAsync(int maximum, string text, AnimationType animation, string title, int delay = 0, bool blockApplication = false)
        {
        }

        public void UpdateDialog(int position, string text)
        {
        }

        public bool HasUserCancelled(string text)
        {
            return false;
        }

        public void CloseDialog()
        {
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The host's object properties dialog; here it shows nothing and answers cancelled.
    /// </summary>
    public class EditObjectDialog
    {
        public ObjectItem EditObject { get; set; }

        public bool ShowDialog()
        {
            return false;
        }
    }

    /// <summary>
    /// An undo step of the host.
    /// </summary>
    public class UndoScope : IDisposable
    {
        public void Close(UndoAction action, string description = null)
        {
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The parameters of an automated start.
    /// </summary>
    public class Automation
    {
        public List<object> Parameters { get; } = new List<object>();
    }

    public struct ExecuteSheetRecordData
    {
        public int Qualifier;
        public object Value;
    }

    public struct AssociationDataElement
    {
        public ObjectItem Element;
        public string ReferenceBase;
        public string ReferenceElement;
        public string ElementDesignationReference;
        public bool ModificationCommand;
        public int Parameter;
    }

    public class ExtendedUtils
    {
        public Automation Automation { get; } = new Automation();

        /// <summary>The licence check stays in force: no licence is granted here.</summary>
        public bool CheckLicense(int licenseId)
        {
            return false;
        }

        public ObjectItem GetSingleObjectByID(string id)
        {
            return ObjectItem.Find(id);
        }

        public ObjectCollection GetObjectByID(IEnumerable<string> ids)
        {
            return new ObjectCollection(ids.Select(ObjectItem.Find).Where(o => o != null));
        }

        /// <summary>Sheet operations run in the host's sheet editor; here they leave the records as they are.</summary>
        public void ExecuteSheetOperation(Sheet sheet, ref IList<ExecuteSheetRecordData> data)
        {
        }

        /// <summary>Special actions run in the host. Here 160 (lock) and 161 (unlock) succeed, as a single user always
        /// gets the lock; 270 (srcTop, srcBottom, dstTop) creates under dstTop the missing part of the chain of objects
        /// from below srcTop down to srcBottom, reusing those with the same name and kind. Others do nothing.</summary>
        public int ExecuteSpecialAction(List<ObjectItem> objects, int action)
        {
            if (action == 160 || action == 161)
                return 1;
            if (action != 270)
                return 0;

            Stack<ObjectItem> chain = new Stack<ObjectItem>();
            for (ObjectItem source = objects[1]; source != null && source.Id != objects[0].Id; source = source.Parent)
                chain.Push(source);
            ObjectItem target = objects[2];
            foreach (ObjectItem source in chain)
                target = target.Children.FirstOrDefault(c => c.Name == source.Name && c.Kind == source.Kind) ?? source.CopyTo(target);
            return 1;
        }

        /// <summary>Adds (ModificationCommand) or removes the association Parameter from
        /// ElementDesignationReference to ReferenceElement.</summary>
        public void WriteAssocBlock(int operation, AssociationRole role, ref IList<AssociationDataElement> elements)
        {
            foreach (AssociationDataElement element in elements)
            {
                ObjectItem source = ObjectItem.Find(element.ElementDesignationReference);
                ObjectItem related = ObjectItem.Find(element.ReferenceElement);
                if (source == null || related == null) continue;
                if (element.ModificationCommand)
                    source.SourceAssociations.Add((AssociationRole)element.Parameter, related);
                else
                    source.SourceAssociations.Remove((AssociationRole)element.Parameter, related);
            }
        }

        /// <summary>Reads association blocks in the host; here the list stays as it is.</summary>
        public void GetAssocBlock(ObjectType type, AssociationRole role, ref IList<AssociationDataElement> elements)
        {
        }

        /// <summary>Copies the source (recursive: with its children) under the target; the other options are the host's.</summary>
        public ObjectCollection CopyTo(ObjectItem source, ObjectItem target, bool recursive, CopyBehavior behavior, ObjectItem referenceObject,
            int copyOptions, string newName, ref ObjectItemCollection renamedObjects, ObjectCopyOperationFlags flags, ObjectItemCollection selectedOptions)
        {
            ObjectItem copy = source.CopyTo(target, recursive);
            return new ObjectCollection(new[] { copy });
        }

        public void ShowHelp(string topic)
        {
        }
    }
}
