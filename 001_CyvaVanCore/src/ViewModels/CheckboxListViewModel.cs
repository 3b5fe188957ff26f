/*
 * Keeps an observable list of checkbox items and a tri-state "check all" value that covers every
 * item except the one equal to mainItem. Add inserts items in sorted order when they are
 * IComparable, subscribes to each item's CheckedChanged, and recomputes the "all" state. Setting
 * IsAllChecked pushes true or false down to the non-main items, and each item change pulls the
 * "all" state back up. The suppressAllChecked flag keeps these two paths from re-entering each
 * other. SaveState records the checked pattern that IsChanged compares against.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;

namespace CyvaVan.Core.ViewModels
{
    public class CheckboxListViewModel<T> : ViewModelBase
    {
        public CheckboxListViewModel(T mainItem)
        {
            this.mainItem = mainItem;
        }

        #region Properties

        public ObservableCollection<CheckboxItemViewModel<T>> Data
        {
            get { return data; }
        }

        public bool IsChanged
        {
            get { return CheckIsChanged(); }
        }

        /// <summary>
        /// Null means the non-main items are mixed. True or false is copied to every non-main item,
        /// but only when the value actually changes.
        /// </summary>
        public bool? IsAllChecked
        {
            get { return isAllChecked; }

            set
            {
                // While a set is in progress, any nested set returns here and is dropped. This
                // covers a set reached through an item's CheckedChanged handler while
                // UpdateCheckForData is still running.
                if (suppressAllChecked)
                {
                    return;
                }

                suppressAllChecked = true;

                if (value != isAllChecked)
                {
                    // The change notification is raised before the items are updated, so listeners
                    // see the new "all" value first.
                    Set(ref isAllChecked, value, "IsAllChecked");
                    UpdateCheckForData();
                }

                suppressAllChecked = false;
            }
        }

        /// <summary>
        /// The count includes the main item, so a list holding only the main item plus one other
        /// already shows the "all" checkbox; a single item does not.
        /// </summary>
        public bool IsAllVisible
        {
            get { return Data.Count > 1; }
        }

        /// <summary>
        /// Each access re-runs the filter, and items are matched with Equals against mainItem
        /// rather than by reference.
        /// </summary>
        protected IEnumerable<CheckboxItemViewModel<T>> MainData
        {
            get { return data.Where(d => !d.Item.Equals(mainItem)); }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Finds the insertion point with a linear scan that stops at the first item greater than
        /// the new one, so an equal item goes after existing ones. Example: the items are 1, 3, 5
        /// and 3 is added. The scan compares 3 with 1 (&gt;=0, index becomes 1), then with 3 (0,
        /// index becomes 2), then with 5 (&lt;0, stop), so the new item is inserted at index 2. An
        /// item that is not IComparable is appended.
        /// </summary>
        public void Add(T item, bool check)
        {
            var index = 0;

            if (item is IComparable)
            {
                while (index < data.Count)
                {
                    if ((item as IComparable).CompareTo(data[index].Item) >= 0)
                    {
                        ++index;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            else
            {
                index = data.Count;
            }

            // The flag is false only for a comparable item that compares equal to mainItem; every
            // other item gets true.
            var move = !(item is IComparable) || ((item as IComparable).CompareTo(mainItem) != 0);
            var itemViewModel = new CheckboxItemViewModel<T>(item, move) {Checked = check};
            itemViewModel.CheckedChanged += Item_CheckedChanged;
            data.Insert(index, itemViewModel);

            RaisePropertyChanged(() => IsAllVisible);

            // When the list holds only the main item, MainData is empty, All() returns true, and
            // IsAllChecked becomes true.
            UpdateCheckForAllItem();
        }

        public void SaveState()
        {
            // Snapshot taken by position; CheckIsChanged compares index by index, so items added
            // after this call count as a change.
            checkMaskOriginal = data.Select(d => d.Checked).ToList();
            RaisePropertyChanged(() => IsChanged);
        }

        #endregion

        #region Event handlers

        private void Item_CheckedChanged(object sender, EventArgs e)
        {
            UpdateCheckForAllItem();
            RaisePropertyChanged(() => IsChanged);
        }

        #endregion

        #region Private methods

        private void UpdateCheckForData()
        {
            // A null (mixed) value pushes nothing, so setting null leaves each item's own state as
            // it is.
            if (IsAllChecked != null)
            {
                foreach (var d in MainData)
                {
                    d.Checked = IsAllChecked.Value;
                }
            }
        }

        private void UpdateCheckForAllItem()
        {
            // The check for all items comes first, so an empty MainData yields true rather than
            // false.
            if (MainData.All(d => d.Checked))
            {
                IsAllChecked = true;
            }
            else if (MainData.All(d => !d.Checked))
            {
                IsAllChecked = false;
            }
            else
            {
                IsAllChecked = null;
            }
        }

        private bool CheckIsChanged()
        {
            // An empty snapshot means SaveState was never called, or was called on an empty list.
            // Either way the list counts as changed.
            if (checkMaskOriginal.Count == 0 || checkMaskOriginal.Count != data.Count)
            {
                return true;
            }

            for (var i = 0; i < data.Count; ++i)
            {
                if (checkMaskOriginal[i] != data[i].Checked)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Data members

        private readonly ObservableCollection<CheckboxItemViewModel<T>> data =
            new ObservableCollection<CheckboxItemViewModel<T>>();

        private List<bool> checkMaskOriginal = new List<bool>();
        private bool? isAllChecked;
        /// <summary>
        /// Guards the IsAllChecked setter against re-entry; it is reset at the end of each set that
        /// was not suppressed.
        /// </summary>
        private bool suppressAllChecked;
        private T mainItem;

        #endregion
    }
}
