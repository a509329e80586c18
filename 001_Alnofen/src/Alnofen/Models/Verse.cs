/*
 * Bindable verse model in which every setter stores its value and raises PropertyChanged with the
 * property name, even when the value is unchanged. Only Paragraph carries a FirestoreProperty
 * attribute; Checked, CheckVisibility and Highlightcolor are view state without one.
 */
using Plugin.Firebase.Common;
using Plugin.Firebase.Firestore;
using System.ComponentModel;

namespace Alnofen.Models
{
    public class Verse : INotifyPropertyChanged, IFirestoreObject
    {
        private string _paragraph;
        /// <summary>
        /// Paragraph on the Firestore
        /// </summary>
        [FirestoreProperty(nameof(Paragraph))]
        public string Paragraph 
        {
            get => _paragraph;
            set
            {
                _paragraph = value;
                OnPropertyChanged(nameof(Paragraph));
            }
        }
        private bool _check;
        public bool Checked
        {
            get => _check;
            set
            {
                _check = value;
                // Literal names must match the property names for bindings to update. nameof, as
                // used for Paragraph, keeps them in step when a property is renamed.
                OnPropertyChanged("Checked");
            }
        }
        private bool _visible;
        public bool CheckVisibility
        {
            get => _visible;
            set
            {
                _visible = value;
                OnPropertyChanged("CheckVisibility");
            }
        }

        private string _foregroundColor;
        public string Highlightcolor
        {
            get => _foregroundColor;
            set
            {
                _foregroundColor = value;
                OnPropertyChanged("Highlightcolor");
            }
        }

        /// <summary>
        /// Assigns through the properties, so each assignment raises PropertyChanged, even though
        /// no handler can be attached yet during construction.
        /// </summary>
        public Verse(string para, bool checkStatus, bool visible)
        {
            Paragraph = para;
            Checked = checkStatus;
            CheckVisibility = visible;
        }

        public Verse() { }

        #region Notify Updates
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The null check avoids a NullReferenceException when nothing is subscribed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
