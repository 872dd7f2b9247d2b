/*
 * Abstract document-level view model that holds a document's clash tests, tracks the active one,
 * and exposes the ghost, isolate, scope box and highlight flags that view graphics bind to. The
 * constructor starts with an empty test list, wires the three commands to the add, remove and
 * run-all methods, and captures the current thread's dispatcher. Derived classes must supply how
 * tests are added and how a finished run is handled. They may override the empty graphics hooks.
 * Removing the last test, and disposing, both go through Reset so the view graphics are cleared
 * before the list empties.
 */
using BradeLia.UI.Extensions;
using BradeLia.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace ClashDetection.UI.ViewModels
{
    public abstract class ClashDetectionDocumentViewModel 
        : IViewModel, IGhostVisibilityController, IRetainVisibilityGraphicsController, IScopeBoxController, ITemporaryIsolateController, IDisposable
    {
        #region Properties

        public ObservableCollection<ClashTestViewModel> ClashTests { get; protected set; }

        public virtual ClashTestViewModel ActiveClashTest
        {
            get { return Get<ClashTestViewModel>(); }
            // AnyClashSelected has no setter and is computed from the active test, so its name is
            // passed here as well to keep its bindings current.
            set { SetNotify(value, new string[] { "AnyClashSelected", "ActiveClashTest" }); }
        }

        public bool AnyClashSelected
        {
            // False when no test is active, even if some test has selected rows.
            get { return ActiveClashTest != null && ActiveClashTest.AnyClashRowSelected; }
        }

        public bool AnyClashTestAvailable
        {
            // False for both a null and an empty collection.
            get { return ClashTests != null && ClashTests.Any(); }
        }

        #endregion

        #region Graphics Properties

        public bool IsSelectToggleable => true;

        public bool IsHighlighted
        {
            get { return Get<bool>(); }
            set { SetNotify(value, default(string), "IsHighlighted"); }
        }

        public bool IsIsolated
        {
            get { return Get<bool>(); }
            set { SetNotify(value, default(string), "IsIsolated"); }
        }

        public bool IsGhosted
        {
            get { return Get<bool>(); }
            set { SetNotify(value, default(string), "IsGhosted"); }
        }

        public bool IsScopeBoxed
        {
            get { return Get<bool>(); }
            set { SetNotify(value, default(string), "IsScopeBoxed"); }
        }

        public virtual bool IsScopeBoxable => true;

        public bool RetainVisibilityGraphics
        {
            get { return Get<bool>(); }
            set { SetNotify(value, default(string), "RetainVisibilityGraphics"); }
        }

        public Visibility SelectButtonVisibility => Visibility.Visible;

        public Visibility RetainButtonVisibility => Visibility.Collapsed;

        #endregion

        #region Commands

        public Dispatcher Dispatcher { get; private set; }

        public ICommand AddNewClashTestCommand { get; private set; }

        public ICommand RemoveClashTestCommand { get; private set; }

        public ICommand RunAllClashTestsCommand { get; private set; }

        #endregion

        public ClashDetectionDocumentViewModel()
        {
            ClashTests = new ObservableCollection<ClashTestViewModel>();

            // The add and run-all commands ignore their parameter. The remove command passes its
            // parameter through as the test to remove.
            AddNewClashTestCommand = new EvteRex.Commands.Command((param) => AddNewClashTest());
            RemoveClashTestCommand = new EvteRex.Commands.Command<ClashTestViewModel>(RemoveClashTest);
            RunAllClashTestsCommand = new EvteRex.Commands.Command((param) => RunAllClashTests());

            // Dispatcher.CurrentDispatcher belongs to the calling thread, so this object should be
            // constructed on the UI thread if the dispatcher is used for UI work.
            Dispatcher = Dispatcher.CurrentDispatcher;
        }

        #region Clash Detection Methods

        public virtual void Dispose()
        {
            // Reset runs first so the active test's graphics and the view flags are cleared while
            // the tests still exist. Only tests still loading are cancelled, and then the list is
            // emptied.
            Reset();
            foreach (var item in ClashTests)
            {
                if (item.IsDataLoading)
                    item.CancelClashTest();
            }

            ClashTests.Clear();
        }

        public virtual void Reset()
        {
            ActiveClashTest?.ResetGraphics();

            IsGhosted = false;
            IsIsolated = false;
            IsScopeBoxed = false;
        }

        /// <summary>
        /// These graphics hooks do nothing here. Derived classes override the ones their view
        /// supports.
        /// </summary>
        public virtual void ClearSelection() { }

        public virtual void SelectInView() { }

        public virtual void GhostReset() { }

        public virtual void GhostSelection() { }

        public virtual void ScopeBoxReset() { }

        public virtual void ScopeBoxSelection() { }

        public virtual void IsolateReset() { }

        public virtual void IsolateSelection() { }

        protected abstract void AddNewClashTest();
        
        protected virtual void RemoveClashTest(ClashTestViewModel clashTestToRemove)
        {
            // A null argument is ignored. When the test is still loading, its run is cancelled and
            // both handlers are detached before it leaves the list.
            if (clashTestToRemove != null)
            {
                if (clashTestToRemove.IsDataLoading)
                {
                    clashTestToRemove.CancelClashTest();
                    clashTestToRemove.OnSelectionChanged -= ClashTest_OnSelectionChanged;
                    clashTestToRemove.TestRunned -= ClashTest_TestRunned;
                }

                ClashTests.Remove(clashTestToRemove);

                // Both derived properties depend on the list and on the active test's selection,
                // so bindings are told to re-read them.
                NotifyPropertyChanged("AnyClashTestAvailable");
                NotifyPropertyChanged("AnyClashSelected");

                // Once the list is empty, the ghost, isolate and scope box flags are turned off
                // through Reset.
                if (!ClashTests.Any())
                    Reset();
            }
        }

        protected virtual void RunAllClashTests()
        {
            foreach (var item in ClashTests)
            {
                // Tests already loading are skipped, so no test is started a second time while its
                // run is in progress.
                if (!item.IsDataLoading)
                    item.RunClashTest(true);
            }
        }

        protected abstract void ClashTest_TestRunned(object sender, System.EventArgs e);

        protected virtual void ClashTest_OnSelectionChanged(object sender, System.EventArgs e)
        {
            // AnyClashSelected reads the active test's row selection, so any selection change
            // re-raises it.
            NotifyPropertyChanged("AnyClashSelected");
        }

        #endregion Clash Detection Methods
    }
}
