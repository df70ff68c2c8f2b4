/*
 * Bindable entry for a language choice that pairs an image and a display label with a culture
 * string. Its setters go through SetField, which writes the field and raises PropertyChanged with
 * the property's name only when the value differs from the current one. The constructor fills the
 * fields directly, so building an item raises no events.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace RaltaNix.Models
{
    internal class LanguageItem : INotifyPropertyChanged
    {
        private BitmapImage image;
        private string label;
        private string culture;

        public BitmapImage Image
        {
            get => image;
            set { this.SetField<BitmapImage>(ref image, value, "Image"); }
        }
        public string Label
        {
            get => label;
            set { this.SetField<string>(ref label, value, "Label"); }
        }
        public string Culture
        {
            get => culture;
            set { this.SetField<string>(ref culture, value, "Culture"); }
        }

        public LanguageItem(BitmapImage image, string label, string culture)
        {
            this.image = image;
            this.label = label;
            this.culture = culture;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        protected bool SetField<T>(ref T field, T value, string propertyName)
        {
            // Uses the default comparer for T, so the image is compared by reference while the two
            // strings are compared by content.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
