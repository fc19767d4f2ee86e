using System;

namespace Microsoft.Windows.Controls


{
    /// <summary>
    /// Represents the information associated with the DateValidationError event.
    /// </summary>
    public class DatePickerDateValidationErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Starts false, so unless a handler sets ThrowException the validation exception is not
        /// rethrown.
        /// </summary>
        bool _throwException;
        /// <summary>
        /// Initializes a new instance of the DatePickerDateValidationErrorEventArgs class.
        /// </summary>
        public DatePickerDateValidationErrorEventArgs(Exception exception, string text)
        {
            // Text may be null when the entered string could not be converted to a DateTime;
            // consumers should check for null.
            this.Text = text;
            this.Exception = exception;
        }

        /// <summary>
        /// Gets the Exception that is responsible for raising this event.
        /// </summary>
        /// <value>The Exception that is responsible for raising this event.</value>
        public Exception Exception { get; private set; }

        /// <summary>
        /// Gets the value in string format of the date that is raising this event.
        /// If the text cannot be converted to a valid DateTime, then this value will be null.
        /// </summary>
        /// <value>The value in string format if the date that is causing this event to be raised.</value>
        public string Text { get; private set; }

        /// <summary>
        /// Gets or sets a value that indicates whether the exception should be
        /// thrown during DateValidationError event.
        /// </summary>
        public bool ThrowException
        {
            // Plain field-backed property; handlers may set it during the DateValidationError
            // event to ask that the exception be rethrown.
            get
            {
                return _throwException;
            }
            set
            {
                _throwException = value;
            }
        }
    }
}
