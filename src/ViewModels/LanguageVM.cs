/*
 * Holds the two selectable languages (flag image, display name, culture code) and the current
 * choice. It swaps the application's string resources by culture code and keeps CurrentLanguage in
 * line with the App.language setting.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media.Imaging;
using RaltaNix.Models;

namespace RaltaNix.ViewModels
{
    class LanguageVM
    {
        public ObservableCollection<LanguageItem> Languages { get; set; }
        public LanguageItem CurrentLanguage { get; set; }

        public LanguageVM()
        {
            Languages = new ObservableCollection<LanguageItem>();
            Languages.Add(new LanguageItem(new BitmapImage(new System.Uri("/Images/americanFlag.png", System.UriKind.Relative)), "English", "en-US"));
            Languages.Add(new LanguageItem(new BitmapImage(new System.Uri("/Images/italianFlag.png", System.UriKind.Relative)), "Italian", "it-IT"));

            // Starts on Italian whatever the saved preference is; checkLanguage must be called to
            // match App.language.
            CurrentLanguage = Languages[1];
        }

        public void SetLanguageDictionary(string culture)
        {
            ResourceDictionary dict = new ResourceDictionary();
            switch (culture)
            {
                case "en-US":
                    dict.Source = new System.Uri("/Resources/StringDictionary.xaml", System.UriKind.Relative);
                    break;
                case "it-IT":
                    dict.Source = new System.Uri("/Resources/StringDictionaryItalian.xaml", System.UriKind.Relative);
                    break;
                // Any unrecognised culture code falls back to the English strings.
                default:
                    dict.Source = new System.Uri("/Resources/StringDictionary.xaml", System.UriKind.Relative);
                    break;
            }

            // Earlier dictionaries are not removed, so each call appends one more; in WPF the
            // dictionary merged last wins for keys they share.
            Application.Current.Resources.MergedDictionaries.Add(dict);
        }

        /// <summary>
        /// Checks the texts language that program will use.
        /// </summary>
        public void checkLanguage()
        {
            // App.language must not be null here; any value other than "it-IT" selects English.
            if (App.language.Equals("it-IT"))
            {
                CurrentLanguage = Languages[1];
            }
            else
            {
                CurrentLanguage = Languages[0];
            }
        }
    }
}
