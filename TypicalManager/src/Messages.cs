/*
 * Collects info and error messages raised while the add-in runs, keeping them in memory for a
 * dialog and storing each one as a user-note object in the project's messages folder. The
 * constructor finds or creates a named folder under the project's MessagesFolder. The first
 * CreateMessage call adds a subfolder named with the current date and time, and each message
 * becomes a numbered note inside it. Both NewMessage overloads resolve a resource id to localized
 * text, fill in a parameter's name and strip names through Globals.SplitComment before calling
 * CreateMessage. Most failures are caught and ignored, so a messaging problem does not interrupt
 * the caller. ShowMessages opens the list in a modal window.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using Obdatra.EngineeringBase.Client.Runtime;
using Obdatra.EngineeringBase.Client.Shared;
using System.Windows;

//enthaelt alle Nachrichten, Info/Fehler
namespace Typical_Manager
{
    public class Messages
    {
        /// <summary>
        /// One message as kept in _msgList; GetInfoString turns it into the text stored in the
        /// project.
        /// </summary>
        public class MessageInfo
        {
            private bool m_isError;
            private string m_userName; //user executing addin that created message!
            private string m_itemName; //en-otel/ifaunit/sheet that message is created for!
            private string m_itemType; //en-otel/ifaunit/sheet that message is created for!
            private string m_state;    //information text!
            private string m_pictureName;

            public bool IsError
            {
                get { return m_isError; }
                set { m_isError = value; }
            }

            public string User
            {
                get { return m_userName; }
                set { m_userName = value; }
            }

            public string ItemName
            {
                get { return m_itemName; }
                set { m_itemName = value; }
            }

            public string ItemType
            {
                get { return m_itemType; }
                set { m_itemType = value; }
            }

            public string State
            {
                get { return m_state; }
                set { m_state = value; }
            }

            public string ImagePath
            {
                get { return m_pictureName; }
                set { m_pictureName = value; }
            }

            /// <summary>
            /// Errors get the error icon path and info messages an empty one. If SplitComment
            /// throws, ItemName and ItemType both stay null while State is still set.
            /// </summary>
            public MessageInfo(bool bIsError, string itemName, string itemType, string msg)
            {
                this.IsError = bIsError;
                if (bIsError)
                {
                    ImagePath = "Icons/error.ico";
                }
                else
                {
                    ImagePath = "";
                }
                this.User = System.Environment.UserName;
                try
                {
                    string par;
                    string itemNameStr;
                    Globals.SplitComment(itemName, out par, out itemNameStr);
                    this.ItemName = itemNameStr;
                    this.ItemType = itemType;
                }
                catch 
                { 
                }
                this.State = msg;
            }

            /// <summary>
            /// Example: with the LOC_Error text "Error", user u1, item P1, type Function and state
            /// Failed, this gives "Error: u1;P1;Function;Failed". Without the resource the string
            /// starts with ": ".
            /// </summary>
            public string GetInfoString()
            {
                string sInfo = "";
                DictionaryItem msg;

                if (this.IsError)
                {
                    msg = Globals.resDict["LOC_Error"] as DictionaryItem;
                }
                else
                {
                    msg = Globals.resDict["LOC_Info"] as DictionaryItem;
                }
                if (msg != null) sInfo = msg.Text;
                
                sInfo = sInfo + ": " + this.User + ";" + this.ItemName + ";" + this.ItemType + ";" + this.State; 
                return sInfo;
            }
        }

  
        /// <summary>
        /// Numbers the stored notes; it only advances when a note folder exists.
        /// </summary>
        private ulong _msgCount;
        //folder name in object list!
        private string _msgFolder;
        private string _msgFolderRef;
        //sub folder in object list!
        private string _msgSubFolder;
        private List<MessageInfo> _msgList;
        private MessagesWindow frmMessages = null;
        private ObjectItem messageFolder = null;
        private ObjectItem messageFolderItem = null;

        public List<string> MuErrorList;  //lst with erg nok -> Messages
        
        //create list with messages: shown in messages tab!
        public Messages()
        {
            _msgCount = 0;
            // When the dictionary text is empty, the plug-in project name serves as both the
            // search name and the stored name.
            _msgFolderRef = "<10:58300>";
            _msgFolder = Globals.myApp.SystemDictionary.GetText(null, _msgFolderRef);
            if (_msgFolder.Length == 0)
            {
                _msgFolder = Globals.myApp.ExecutingPlugInProject.Name;
                _msgFolderRef = _msgFolder;
            }
            _msgList = new List<MessageInfo>();
            MuErrorList = new List<string>();

            try
            {
                if (messageFolderItem == null)
                {
                    //search for the messages folder, create it if missing!
                    FilterExpression filter = Globals.myApp.CreateFilter();
                    // The search compares against the resolved text, while a newly created folder
                    // is named with _msgFolderRef.
                    filter.Add(AttributeId.Name, BinaryOperator.AttrEqual, this._msgFolder);
                    ObjectCollection coll = Globals.myApp.ActiveProject.
                                                            MessagesFolder.FindObjects(filter, SearchBehavior.DirectDescendantsOnly);
                    if (coll != null && coll.Count > 0)
                    {
                        // If several folders match, the first one is used.
                        messageFolder = coll[0];
                    }
                    else
                    {
                        messageFolder = Globals.myApp.ActiveProject.MessagesFolder.NewChild(ObjectKind.SubFolder);
                        if (messageFolder != null)
                        {
                            messageFolder.Attributes.SetAttributeValue(AttributeId.Name, this._msgFolderRef);
                            messageFolder.Store();
                        }
                    }
                }
            }
            catch
            { 
            }
        }

        public List<MessageInfo> GetMessageList()
        {
            // Returns the live list, so later messages also appear to holders of this reference.
            return _msgList;
        }

        /// <summary>
        /// When the lookup yields no DictionaryItem, msgId itself becomes the text. A failing
        /// format falls back to the unformatted resource text, and an object whose name cannot be
        /// split leaves name and type empty.
        /// </summary>
        public void NewMessage(bool bIsError, string msgId, ObjectItem obj, ObjectItem objParam1)
        {
            string msg;
            string objName = "";
            string objType = "";
            string par;

            try
            {
                if (obj != null)
                {
                    Globals.SplitComment(obj.Name, out par, out objName);
                    objType = obj.TypeName;
                }
            }
            catch (Exception)
            { 
            }

            DictionaryItem res = Globals.resDict[msgId] as DictionaryItem;
            if (res != null)
            {
                try
                {
                    if (objParam1 != null)
                    {
                        string obj1Name;
                        Globals.SplitComment(objParam1.Name, out par, out obj1Name);
                        msg = string.Format(res.Text, obj1Name);
                    }
                    else
                    {
                        msg = res.Text;
                    }
                }
                catch
                {
                    msg = res.Text;
                }

                CreateMessage(bIsError, msg, objName, objType);
            }
            else
            {
                CreateMessage(bIsError, msgId, objName, objType);
            }
            
        }

        /// <summary>
        /// Always formats the resource with the split name of objNameParam1. objName is reused to
        /// receive the discarded prefix, after its value has already been split into itemNameStr.
        /// </summary>
        public void NewMessage(bool bIsError, string msgId, string objName, string objType, string objNameParam1)
        {
            string msg;
            string par;
            string itemNameStr;

            Globals.SplitComment(objName, out par, out itemNameStr);

            DictionaryItem res = Globals.resDict[msgId] as DictionaryItem;
            if (res != null)
            {
                try
                {
                    string obj1Name;
                    Globals.SplitComment(objNameParam1, out objName, out  obj1Name);
                    msg = string.Format(res.Text, obj1Name);
                }
                catch
                {
                    msg = res.Text;
                }

                CreateMessage(bIsError, msg, itemNameStr, objType);
            }
            else
            {
                CreateMessage(bIsError, msgId, itemNameStr, objType);
            }
        }

        //insert info ro error message object!
        private void CreateMessage(bool bIsError, string msg, string objName, string objType)
        {
            MessageInfo messageInfo = null;
            string sMsg;
            string counterCaption = "000000";

            try
            {
                // The subfolder is created on the first message only and reused for every later
                // one.
                if (messageFolderItem == null)
                {
                    if (messageFolder != null)
                    {
                        _msgSubFolder = System.DateTime.Now.ToString();
                        messageFolderItem = messageFolder.NewChild(ObjectKind.SubFolder);
                        if (messageFolderItem != null)
                        {
                            messageFolderItem.Attributes.SetAttributeValue(AttributeId.Name, this._msgSubFolder);
                            messageFolderItem.Store();
                        }
                    }
                }

                messageInfo = new MessageInfo(bIsError, objName, objType, msg);
                // If subfolder creation throws, the catch skips this, so the message is not added
                // to the list either.
                _msgList.Add(messageInfo);

            
                if (messageFolderItem != null)
                {
                    ObjectItem item = null;

                    _msgCount++;
                    // counterCaption pads to six digits, so the third message is named "000003: "
                    // followed by its info string.
                    sMsg = _msgCount.ToString(counterCaption) + ": " + messageInfo.GetInfoString();
                    item = messageFolderItem.NewChild(ObjectKind.UserNotes);
                    if (item != null)
                    {
                        //erg nok
                        if (bIsError)
                        {
                            // Direct casts: if the status resource is missing, the catch leaves
                            // the message in _msgList without a stored note.
                            DictionaryItem info = (DictionaryItem)Globals.resDict["LOC_Error"];
                            item.Attributes.SetAttributeValue(AttributeId.UserNoteStatus, info.Text);
                        }
                        else
                        {
                            DictionaryItem info = (DictionaryItem)Globals.resDict["LOC_Info"];
                            item.Attributes.SetAttributeValue(AttributeId.UserNoteStatus, info.Text);
                        }

                        item.Attributes.SetAttributeValue(AttributeId.Name, sMsg);
                        item.Store();
                        item = null;
                    }
                }
            }
            catch
            {
            }
        }

        //show messages in messages window!
        public void ShowMessages(MainWindow frmMain)
        {
            // A new window is created for each call, shown modally and then released, so every
            // call starts with a fresh window.
            if (frmMessages == null)
            {
                frmMessages = new MessagesWindow();
                frmMessages.Owner = frmMain;
                DictionaryItem res = (DictionaryItem)Globals.resDict["LOC_Messages"];
                frmMessages.Title = res.Text;
            }
            if (frmMessages != null) 
            {
                frmMessages.ShowDialog();
                frmMessages = null;
            }
        }
    }


    /// <summary>
    /// Exception type with a plain message.
    /// </summary>
    public class MUErrorException : Exception
    {
        public MUErrorException(string message) : base(message)
        { }
    }
}
