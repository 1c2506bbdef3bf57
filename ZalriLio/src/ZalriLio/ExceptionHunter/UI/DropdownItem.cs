/*
 * Represents a dropdown entry with one text for the closed box, one for the list, and an
 * underlying value. Equality and hashing use only the value, so two entries with different labels
 * but equal values count as the same item. Sorting and ToString use the list text.
 */
using System;

namespace ZalriLio.ExceptionHunter.UI
{
    internal class DropdownItem : IComparable
    {
        private string _SelectedName;
        private string _DropName;
        private object _Value;

        internal DropdownItem(string selectedText, string dropdownText, object realValue)
        {
            _SelectedName = selectedText;
            _DropName = dropdownText;
            _Value = realValue;
        }

        public string SelectedName
        {
            get 
            { 
                return _SelectedName; 
            }
        }

        public string DropdownText
        {
            get 
            { 
                return _DropName; 
            }
        }
        public object Value
        {
            get
            {
                return _Value;
            }
        }

        /// <summary>
        /// A null argument gives false; object.Equals treats two null values as equal and otherwise
        /// defers to the value's own Equals.
        /// </summary>
        public bool IsSameValue(DropdownItem item)
        {
            if (item == null)
            {
                return false;
            }
            return object.Equals(_Value, item.Value);
        }
        public override bool Equals(object obj)
        {
            return IsSameValue(obj as DropdownItem);
        }

        public override int GetHashCode()
        {
            return _Value.GetHashCode();
        }

        public override string ToString()
        {
            return DropdownText;
        }

        /// <summary>
        /// The argument is cast directly, so anything other than a DropdownItem throws
        /// InvalidCastException. A null list text sorts before any text, and two null texts compare
        /// equal. Otherwise ordering is string.CompareTo, which is culture-sensitive.
        /// </summary>
        public int CompareTo(object obj)
        {
            DropdownItem item = (DropdownItem)obj;
            if (_DropName == null && item._DropName == null)
            {
                return 0;
            }
            if (_DropName == null)
            {
                return -1;
            }
            if (item._DropName == null)
            {
                return 1;
            }
            return _DropName.CompareTo(item._DropName);
        }
    }
}
