/*
 * Holds the rules offered for import, each wrapped with a selection flag, plus two commands for
 * the dialog buttons. The commands only raise Canceled or Applied, with this view model as the
 * sender and null event arguments. Reading RulesList and acting on the selections is left to the
 * handlers.
 */
using BradeLia.ViewModels;
using EvteRex.Commands;
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace EvteRex.DataModels.Rules.Import
{
    internal class ImportRules_ViewModel<T>
    {
        #region Fields
        public EventHandler Canceled;
        public EventHandler Applied;
        #endregion

        #region Properties
        public ICommand CancelCommand { get; }
        public ICommand ApplyCommand { get; }
        public ObservableCollection<RuleItem_ViewModel<T>> RulesList { get; set; } = new ObservableCollection<RuleItem_ViewModel<T>>();
        #endregion

        #region Constructor
        public ImportRules_ViewModel()
        {
            CancelCommand = new Command(obj =>
            {
                Canceled?.Invoke(this, null);
            });
            ApplyCommand = new Command(obj =>
            {
                Applied?.Invoke(this, null);
            });
        }
        #endregion
    }
}
