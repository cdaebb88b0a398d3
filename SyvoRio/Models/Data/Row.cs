/*
 * Keeps the validation errors of a row by property name and raises PropertyChanged and
 * ErrorsChanged for bound views. A derived row's Validate calls this Validate first, which clears
 * everything, then calls the check helpers. The helpers take the property as a lambda such as ()
 * => Nom, and NameOf reduces it to the member name. Setting Modified to true calls the
 * ContentStateChanged hook.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

namespace SyvoRio.Models.Data
{
    /// <summary>
    /// Base of every row: state, change notification and the errors of each property
    /// (published through INotifyDataErrorInfo).
    /// </summary>
    public abstract class Row : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        /// <summary>
        /// Each key always holds at least one message: AddError creates the list and adds to it in
        /// the same call, and ClearErrors removes the whole key. This is why HasErrors can test
        /// only the key count.
        /// </summary>
        readonly Dictionary<string, List<string>> fErrors = new Dictionary<string, List<string>>();
        bool fModified;

        public Action<Row> RowChanged;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public bool IsDirty { get; set; }
        public bool IsProcessing { get; set; }
        public RowState RowState { get; set; }

        /// <summary>
        /// Set by the screen once an edit is done: the row then saves itself through ContentStateChanged.
        /// </summary>
        public bool Modified
        {
            get { return fModified; }
            set
            {
                // Setting false only stores the flag. Setting true calls the hook every time, even
                // when the flag was already true.
                fModified = value;
                if (value) ContentStateChanged();
            }
        }

        public bool HasErrors
        {
            get { return fErrors.Count > 0; }
        }

        public IEnumerable GetErrors(string propertyName)
        {
            List<string> list;
            // A null or empty name returns a flattened copy of the messages of all properties. A
            // name with no errors returns null rather than an empty list.
            if (string.IsNullOrEmpty(propertyName))
                return fErrors.Values.SelectMany(e => e).ToList();
            return fErrors.TryGetValue(propertyName, out list) ? list : null;
        }

        public void OnNotify(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public void OnNotify<T>(Expression<Func<T>> property)
        {
            OnNotify(NameOf(property));
        }

        public void AddError(string propertyName, string message)
        {
            List<string> list;
            if (!fErrors.TryGetValue(propertyName, out list))
                fErrors[propertyName] = list = new List<string>();
            // A message that is already listed for the property is ignored, and no ErrorsChanged
            // event is raised.
            if (list.Contains(message)) return;
            list.Add(message);
            RaiseErrorsChanged(propertyName);
        }

        public void ClearErrors(string propertyName)
        {
            // ErrorsChanged is raised only when the property actually had errors to remove.
            if (fErrors.Remove(propertyName)) RaiseErrorsChanged(propertyName);
        }

        public void ClearErrors<T>(Expression<Func<T>> property)
        {
            ClearErrors(NameOf(property));
        }

        public void RequiredFieldEmpty<T>(Expression<Func<T>> property, T value, string message)
        {
            // A value counts as empty when it is null, its text is blank, or it equals its type's
            // default. So an int 0, a bool false and the string "  " all add the error.
            if (value == null || string.IsNullOrWhiteSpace(value.ToString()) || value.Equals(default(T)))
                AddError(NameOf(property), message);
        }

        public void CheckNumeric(Expression<Func<string>> property, string value, string message)
        {
            // Null or empty input passes, since absence is left to RequiredFieldEmpty. Any
            // non-digit character fails, so "12a" fails and "-5" fails because of the minus sign.
            if (!string.IsNullOrEmpty(value) && !value.All(char.IsDigit))
                AddError(NameOf(property), message);
        }

        /// <summary>
        /// Clears every error; the rows add their own checks after calling it.
        /// </summary>
        public virtual void Validate()
        {
            // The keys are copied first because ClearErrors removes entries, and changing the
            // dictionary while enumerating it would throw.
            foreach (var name in fErrors.Keys.ToList()) ClearErrors(name);
        }

        protected virtual void OnBeginEdit()
        {
        }

        protected virtual void ContentStateChanged()
        {
        }

        void RaiseErrorsChanged(string propertyName)
        {
            var handler = ErrorsChanged;
            if (handler != null) handler(this, new DataErrorsChangedEventArgs(propertyName));
        }

        static string NameOf<T>(Expression<Func<T>> property)
        {
            // When the lambda's result is converted, for example to object or to a nullable type,
            // the body is a Convert node wrapping the member access, so it is unwrapped. A body
            // that is not a member access makes the cast throw InvalidCastException.
            var body = property.Body is UnaryExpression ? ((UnaryExpression)property.Body).Operand : property.Body;
            return ((MemberExpression)body).Member.Name;
        }
    }
}
