using BradeLia.Controllers;
using BradeLia.Logging;
using static BradeLia.Net.Utilities.StringValidators;
using PriraFen.Controllers_2_5;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;


namespace ObroLix.ProjectManagement.Views
{
    /// <summary>
    /// Form state for adding a job. It edits the wrapped Job in place and works out per-field
    /// warnings and an overall validity flag.
    /// </summary>
    internal class RunJobsAddJobView : System.ComponentModel.INotifyPropertyChanged
    {
        private string _warningText_JobNumber = string.Empty;
        private string _warningText_JobName = string.Empty;

        /// <summary>
        /// Raised when a property on this object has a new value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Check me out: By default, you will use an expression body definition that consists of the method
        /// call, and assume that the NotifyPropertyChanged was called in a setter and use name of the property 
        /// for the "propertyName" argument. This code will break if you move the call outside of a setter because
        /// it will default to the name of the method rather than the property requiring you to override the argument
        /// using the nameof() function
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="action"></param>
        internal void NotifyPropertyChanged(
            [CallerMemberName] string propertyName = "",
            Action action = null)
        {
            // The backing field is updated before the event is raised, so bound views read the new
            // value. Note that the event is raised even when the value has not changed.
            action?.Invoke();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Check me out: If you don't want to risk having apps break if you move the function out of a setter, try
        /// calling the Notify Property function with a root definition, which will force you to define method
        /// with both the action and property name as arguments.
        /// </summary>
        /// <param name="action"></param>
        /// <param name="propertyName"></param>
        internal void NotifyPropertyChanged(
            Action action,
            [CallerMemberName] string propertyName = "") => NotifyPropertyChanged(propertyName, action);

        public Job Job { get; private set; }
        /// <summary>
        /// Reads 0 when there is no job or the job has no Id, but setting it with no job throws.
        /// </summary>
        public int Id
        {
            get
            {
                if (Job == null)
                    return 0;

                return Job.Id ?? default;
            }
            set
            {
                // Unlike Name and Number, this setter has no null guard and no try/catch.
                Job.Id = value;
            }
        }
        public string Name
        {
            get
            {
                try
                {
                    // A whitespace-only name reads back as empty, so validation sees an empty
                    // name.
                    return !string.IsNullOrWhiteSpace(Job?.JobName) ? Job.JobName : string.Empty;
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex);
                }
                return string.Empty;
            }
            set
            {
                try
                {
                    if (Job != null)
                        Job.JobName = value;

                    // Validate text
                    var (warningText, hasErrors) = ValidateText(Name);
                    WarningText_JobName = warningText;
                    TextHasErrors_JobName = hasErrors;

                    // Ensure that the user can't proceed if the info is bad.
                    IsJobValid = ValidateAllInfo();
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex);
                }
            }
        }
        public string Number
        {
            get
            {
                try
                {
                    return Job?.JobNumber ?? string.Empty;
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex);
                }
                return string.Empty;
            }
            set
            {
                try
                {
                    if (Job != null)
                        Job.JobNumber = value;

                    // Validate text
                    var (warningText, hasErrors) = ValidateText(Number);
                    WarningText_JobNumber = warningText;
                    TextHasErrors_JobNumber = hasErrors;

                    // Ensure that the user can't proceed if the info is bad.
                    IsJobValid = ValidateAllInfo();
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex);
                }
            }
        }

        /// <summary>
        /// Internal property for binding to TextHasErrors_JobName
        /// </summary>
        private bool _textHasErrors_JobName = false;

        /// <summary>
        /// <see cref="RunJobsAddJobView._textHasErrors_JobName"/>
        /// </summary>
        public bool TextHasErrors_JobName
        {
            get => _textHasErrors_JobName;
            // The name passed to the event is taken from the calling member, which here is this
            // property's setter, so bindings receive "TextHasErrors_JobName".
            set => NotifyPropertyChanged(() =>
            {
                // Requesting a change to a property of this class
                _textHasErrors_JobName = value;
            });
        }

        /// <summary>
        /// <see cref="RunJobsAddJobView._warningText_JobNumber"/>
        /// </summary>
        public string WarningText_JobNumber
        {
            get => _warningText_JobNumber;
            set => NotifyPropertyChanged(() =>
            {
                // Requesting a change to a property of this class
                _warningText_JobNumber = value;
            });
        }

        /// <summary>
        /// Internal property for binding to TextHasErrors_JobNumber
        /// </summary>
        private bool _textHasErrors_JobNumber = false;
        /// <summary>
        /// <see cref="RunJobsAddJobView._textHasErrors_JobNumber"/>
        /// </summary>
        public bool TextHasErrors_JobNumber
        {
            get => _textHasErrors_JobNumber;
            set => NotifyPropertyChanged(() =>
            {
                // Requesting a change to a property of this class
                _textHasErrors_JobNumber = value;
            });
        }

        /// <summary>
        /// <see cref="RunJobsAddJobView._warningText_JobName"/>
        /// </summary>
        public string WarningText_JobName
        {
            get => _warningText_JobName;
            set => NotifyPropertyChanged(() =>
            {
                // Requesting a change to a property of this class
                _warningText_JobName = value;
            });
        }

        /// <summary>
        /// Internal property for binding to IsJobValid
        /// </summary>
        private bool _isJobValid;
        /// <summary>
        /// <see cref="RunJobsAddJobView._isJobValid"/>
        /// </summary>
        public bool IsJobValid
        {
            get => _isJobValid;
            set => NotifyPropertyChanged(() =>
            {
                // Requesting a change to a property of this class
                _isJobValid = value;
            });
        }
        /// <summary>
        /// The job counts as valid only when neither Name nor Number is flagged by the validator.
        /// </summary>
        private bool ValidateAllInfo()
        {
            // Check if any of the text values are empty.
            if (BradeLiaFabClient_NameValidator.IsInvalid(this.Name) || BradeLiaFabClient_NameValidator.IsInvalid(this.Number))
                return false;

            return true;
        }
        private (string text, bool hasError) ValidateText(string textValue)
        {
            // Null, empty and whitespace-only text is reported as empty before any character check
            // is made.
            if (string.IsNullOrWhiteSpace(textValue))
            {
                // Disable the button and show an error
                return (text: "Field cannot be empty.", hasError: true);
            }
            else if (BradeLiaFabClient_NameValidator.IsInvalid(textValue))
            {
                string prefix = "Contains invalid characters";

                // You can create more validation to check if the user is including invalid characters
                // and show different error messages using the WarningText Property
                return (text: prefix + " " + string.Join(" ", (IEnumerable<char>)BradeLiaFabClient_NameValidator.GetInvalidChars(textValue)), hasError: true);
            }

            return (text: string.Empty, hasError: false);
        }
        /// <summary>
        /// With no job, Name and Number read as empty, their setters only run validation, and
        /// setting Id throws.
        /// </summary>
        public RunJobsAddJobView()
        {
        }
        /// <summary>
        /// IsJobValid starts as false and the warnings start empty until Name or Number is first
        /// set.
        /// </summary>
        public RunJobsAddJobView(Job job)
            : this()
        {
            Job = job;
        }
    }
}
