/*
 * Holds a dictionary id paired with a text value and raises PropertyChanged when the text changes,
 * so listeners such as data bindings can react to edits of Text.
 */
using System.ComponentModel;


namespace Obdatra.EngineeringBase.Client.Shared
{
    [System.Diagnostics.DebuggerDisplay("ID:{DictionaryId}; Value={Text}")]
    public class DictionaryItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Backing field for Text; only Text raises change notifications, so assigning DictionaryId
        /// never fires PropertyChanged.
        /// </summary>
        private string m_text;

        public DictionaryItem() { }
        public DictionaryItem(string dictionaryId, string text)
        {
            DictionaryId = dictionaryId;
            Text = text;
        }

        public string DictionaryId { get; set; }

        public string Text
        {
            get
            {
                return m_text;
            }
            set
            {
                // String inequality compares by value, so assigning the same text again raises no
                // event.
                if(m_text != value)
                {
                    m_text = value;
                    OnPropertyChanged("Text");
                }
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
