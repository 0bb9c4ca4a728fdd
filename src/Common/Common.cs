/*
 * Support types for the view models: an observable collection that adds, inserts, removes or
 * replaces many items with fewer change notifications, the arguments of a request to show or hide
 * a popup, and a view-model base that keeps property values in a dictionary and checks them with
 * data annotation attributes for WPF's IDataErrorInfo binding. In that base, SetValue stores a
 * value and raises PropertyChanged, and GetValue reads it back. The binding engine calls the
 * indexer, which calls OnValidate; this looks the value up and runs the property's validation
 * attributes. IsViewModelValidated repeats that check for each property stored so far.
 */
using AdEnoughTray.ViewModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;

namespace AdEnoughTray.Common
{
    public class ObservableCollection<T> : System.Collections.ObjectModel.ObservableCollection<T>
    {
        public ObservableCollection() : base()
        {
        }

        public ObservableCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        /// <summary>
        /// When the collection starts empty, items go straight into Items without per-item events
        /// and one Reset follows; otherwise each item goes through Add and raises its own Add
        /// event. Adding 3 items to an empty collection raises 1 event, to a non-empty one 3.
        /// </summary>
        public void AddRange(IList<T> collection)
        {
            if (Items.Count == 0)
            {
                foreach (T element in collection)
                {
                    Items.Add(element);
                }
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
            else
            {
                foreach (var element in collection)
                {
                    this.Add(element);
                }
            }
        }

        /// <summary>
        /// Inserts at consecutive positions from index on, keeping the input order: inserting [a,
        /// b] at 1 into [x, y] gives [x, a, b, y]. The index must lie between 0 and Count, so on an
        /// empty collection only 0 is accepted.
        /// </summary>
        public void AddRange(IList<T> collection, int index)
        {
            if (Items.Count == 0)
            {
                var counter = index;
                foreach (T element in collection)
                {
                    Items.Insert(counter, element);
                    counter++;
                }
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
            else
            {
                var counter = index;
                foreach (var element in collection)
                {
                    Insert(counter, element);
                    counter++;
                }
            }
        }

        /// <summary>
        /// If the number of items to remove equals the current count, one Reset is raised at the
        /// end instead of one Remove event per item; only the counts are compared, not the
        /// contents.
        /// </summary>
        public void RemoveRange(IList<T> collection)
        {
            bool setChanged = (collection.Count == Items.Count);

            foreach (T i in collection)
            {
                Items.Remove(i);
                // raise the event only if necessary
                if (!setChanged)
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, i));
            }

            if (setChanged)
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Leaves the collection holding only item; it does not swap out a matching element.
        /// </summary>
        public void Replace(T item)
        {
            ReplaceRange(new T[] { item });
        }

        /// <summary>
        /// Clears and refills the list, then raises a single Reset; an empty input leaves the
        /// collection empty.
        /// </summary>
        public void ReplaceRange(IEnumerable<T> collection)
        {
            Items.Clear();
            foreach (T i in collection)
                Items.Add(i);

            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }

    /// <summary>
    /// Request to show or hide the popup for a view model; all values are set once in the
    /// constructor, where IsModal defaults to true and RightOffset to null.
    /// </summary>
    public class PopupEventArgs : EventArgs
    {
        public ViewModelBase ViewToShow { get; private set; }
        public bool Show { get; private set; }
        public bool IsSecondPopupActive { get; private set; }

        public double? LeftOffset { get; private set; }
        public double? BottomOffset { get; private set; }
        public double? TopOffset { get; private set; }
        public double? RightOffset { get; private set; }

        public bool IsModal { get; private set; }

        public PopupEventArgs(ViewModelBase toShow, bool show, double? leftOffset, double? bottomOffset, double? topOffset, bool isSecondPopupActive, bool isModal = true, double? rightOffset = null)
        {
            this.ViewToShow = toShow;
            this.Show = show;
            this.LeftOffset = leftOffset;
            this.BottomOffset = bottomOffset;
            this.TopOffset = topOffset;
            this.RightOffset = rightOffset;
            this.IsSecondPopupActive = isSecondPopupActive;
            this.IsModal = isModal;
        }
    }

    public class ValidationViewModelBase : ViewModelBase, IDataErrorInfo
    {
        /// <summary>
        /// Keyed by property name. Entries added by the private GetValue are not refreshed later,
        /// so a property not set through SetValue is validated against the value read the first
        /// time.
        /// </summary>
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        string IDataErrorInfo.Error
        {
            // Only per-property errors are provided; reading Error throws.
            get { throw new NotSupportedException("IDataErrorInfo.Error is not supported, use IDataErrorInfo.this[propertyName] instead."); }
        }

        string IDataErrorInfo.this[string propertyName]
        {
            // An empty string means the property is valid.
            get { return OnValidate(propertyName); }
        }

        /// <summary>
        /// The name comes from a lambda such as () =&gt; Name, so SetValue(() =&gt; Name, v) stores
        /// v under "Name".
        /// </summary>
        protected void SetValue<T>(Expression<Func<T>> propertySelector, T value)
        {
            string propertyName = GetPropertyName(propertySelector);
            SetValue(propertyName, value);
        }

        protected void SetValue<T>(string propertyName, T value)
        {
            if (string.IsNullOrEmpty(propertyName))
                throw new ArgumentException("Invalid property name", propertyName);

            // Overwrites any earlier value and raises PropertyChanged even when the value did not
            // change.
            this._values[propertyName] = value;
            RaisePropertyChanged(propertyName);
        }

        protected T GetValue<T>(Expression<Func<T>> propertySelector)
        {
            string propertyName = GetPropertyName(propertySelector);
            return GetValue<T>(propertyName);
        }

        protected T GetValue<T>(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
                throw new ArgumentException("Invalid property name", propertyName);

            object value;

            // A missing key gets default(T) stored and returned, e.g. 0 for int or null for a
            // reference type.
            if (!this._values.TryGetValue(propertyName, out value))
            {
                value = default(T);
                this._values.Add(propertyName, value);
            }

            // Throws InvalidCastException when the stored value has another type, e.g. a boxed int
            // read as long.
            return (T)value;
        }

        /// <summary>
        /// Derived classes can override this to add checks; the base runs the data annotation
        /// attributes on the named property.
        /// </summary>
        protected virtual string OnValidate(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
                throw new ArgumentException("Invalid property name", propertyName);

            string error = string.Empty;
            // The private non-generic GetValue falls back to reading the property through
            // TypeDescriptor and throws for a name that matches no property.
            var value = this.GetValue(propertyName);
            var results = new List<ValidationResult>(1);
            var result = Validator.TryValidateProperty(
                value,
                new ValidationContext(this, null, null) { MemberName = propertyName },
                results);

            if (!result)
            {
                // Only the first failing attribute's message is reported.
                var validationResult = results.First();
                error = validationResult.ErrorMessage;
            }

            return error;
        }

        /// <summary>
        /// Only properties already present in _values are checked, that is those set, read or
        /// validated before; it returns false at the first error.
        /// </summary>
        protected bool IsViewModelValidated()
        {
            foreach (var elem in this._values.Keys)
            {
                string error = OnValidate(elem);
                if (!string.IsNullOrEmpty(error))
                {
                    return false;
                }
            }

            return true;
        }

        private object GetValue(string propertyName)
        {
            object value;

            if (!this._values.TryGetValue(propertyName, out value))
            {
                var property = TypeDescriptor.GetProperties(GetType()).Find(propertyName, false);
                if (property == null)
                    throw new ArgumentException("Invalid property name", propertyName);

                value = property.GetValue(this);
                this._values[propertyName] = value;
            }

            return value;
        }

        /// <summary>
        /// The body must be a member access: () =&gt; Name gives "Name", and () =&gt; Name.Length
        /// gives "Length", the last member. Any other body, such as a method call, throws
        /// InvalidOperationException.
        /// </summary>
        private string GetPropertyName(LambdaExpression expression)
        {
            var memberExpression = expression.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new InvalidOperationException();
            }

            return memberExpression.Member.Name;
        }
    }
}
