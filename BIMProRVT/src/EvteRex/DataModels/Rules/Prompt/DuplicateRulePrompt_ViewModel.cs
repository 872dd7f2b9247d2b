/*
 * Asks what to do with a duplicate rule, and the action defaults to Replace. The apply command
 * sets IsApplied to true only while the Applied handlers run, then sets it back to false. Handlers
 * can therefore read it as true, but code checking afterwards sees false.
 */
using BradeLia.ViewModels;
using EvteRex.Commands;
using System;
using System.Windows.Input;

namespace EvteRex.DataModels.Rules.Prompt
{
    internal class DuplicateRulePrompt_ViewModel : IViewModel
    {
        #region Fields
        public EventHandler Applied;
        #endregion

        #region Properties
        public DuplicateAction DuplicateAction
        {
            get { return Get<DuplicateAction>(); }
            set { SetNotify(value); }
        }

        public string Message
        {
            get { return Get<string>(); }
            set { SetNotify(value); }
        }

        public ICommand ApplyCommand { get; }

        public bool IsApplied { get; private set; }
        #endregion

        #region Constructor
        public DuplicateRulePrompt_ViewModel()
        {
            IsApplied = false;
            DuplicateAction = DuplicateAction.Replace;

            ApplyCommand = new Command(obj =>
            {
                IsApplied = true;
                Applied?.Invoke(this, null);
                IsApplied = false;
            });
        }
        #endregion
    }
}
