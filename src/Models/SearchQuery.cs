/*
 * Holds the text of one search box together with the place suggestions fetched for it. Setting
 * Input drops stale suggestions. CommandSuggest, bound to a populating event, asks
 * GoogleMapsServices for predictions around the main map's centre, stores them in Suggestions,
 * then runs CommandSuggestionComplete if one is set and can execute.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using Microsoft.Phone.Controls;
using BingleMaps.ViewModels;
using BingleMaps.Models.GoogleMaps;
using BingleMaps.Services;
using Serialization;

namespace BingleMaps.Models
{
    public class SearchQuery : NotifyPropertyChanged
    {
        #region Constants and Fields

        private const string InputPropertyName = "Input";
        private const string SuggestionsPropertyName = "Suggestions";
        private const string SelectedSuggestionPropertyName = "SelectedSuggestion";

        /// <summary>
        /// Becomes true at the first write made after Input was already non-null, and is never
        /// reset. As a result, the first value assigned, such as a restored one, does not trigger a
        /// lookup.
        /// </summary>
        private bool _hasInputChanged;
        private string _input;
        private IEnumerable<Suggestion> _suggestions;
        private Suggestion _selectedSuggestion;

        public SearchQuery()
        {
            CommandSuggest = new RelayCommand<PopulatingEventArgs>(OnSuggest);
        }
        #endregion

        #region Properties
        public string Input
        {
            get { return _input; }
            set
            {
                if (_input != null)
                    _hasInputChanged = true;

                SetProperty(ref _input, value, InputPropertyName);
                // Suggestions are kept when the new text is non-null and either nothing is
                // selected or the text equals the selected suggestion's Description. Null, or text
                // that differs from the selection, clears them.
                if (value != null)
                {
                    if (SelectedSuggestion == null || SelectedSuggestion.Description == value)
                        return;
                }
                Suggestions = null;
            }
        }

        [DoNotSerialize]
        public IEnumerable<Suggestion> Suggestions
        {
            get { return _suggestions; }
            set { SetProperty(ref _suggestions, value, SuggestionsPropertyName); }
        }

        public Suggestion SelectedSuggestion
        {
            get { return _selectedSuggestion; }
            set { SetProperty(ref _selectedSuggestion, value, SelectedSuggestionPropertyName); }
        }

        [DoNotSerialize]
        public ICommand CommandSuggestionComplete { get; set; }

        [DoNotSerialize]
        public ICommand CommandSuggest { get; private set; }
        #endregion

        #region Methods
        private void OnSuggest(PopulatingEventArgs e)
        {
            // Cancels populating when the text has not been edited yet, or when it already equals
            // a listed suggestion, since that list is already in place.
            if (!_hasInputChanged ||
                (Suggestions != null && Suggestions.Any(s => s.Description == Input)))
            {
                e.Cancel = true;
                return;
            }

            GoogleMapsServices.GetSuggestions(
                ViewModelLocator.MainStatic.MapCenter,
                Input,
                predictions =>
                {
                    Suggestions = predictions;
                    if (CommandSuggestionComplete != null && CommandSuggestionComplete.CanExecute(null))
                        CommandSuggestionComplete.Execute(null);
                });
        }
        #endregion
    }
}
