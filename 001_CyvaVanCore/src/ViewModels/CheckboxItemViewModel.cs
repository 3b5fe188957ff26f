/*
 * Wraps an item of type T with a checked flag for binding. CanCheck is fixed by the constructor
 * and is only reported. Setting Checked to a new value stores it through MvvmLight Set with
 * broadcast false, which raises PropertyChanged, and then raises CheckedChanged. Assigning the
 * current value raises neither event.
 */
using GalaSoft.MvvmLight;


namespace CyvaVan.Core.ViewModels
{
    using System;
    using CyvaVan.Core.ViewModels.Interfaces;

    public class CheckboxItemViewModel<T> : ViewModelBase, ICheckboxItemViewModel
    {
        private bool isChecked;
        private bool canCheck;

        public CheckboxItemViewModel(T item, bool canCheck)
        {
            this.Item = item;
            this.canCheck = canCheck;
        }

        public event EventHandler CheckedChanged;

        public T Item { get; private set; }

        public bool CanCheck
        {
            get { return this.canCheck; }
        }

        public bool Checked
        {
            get
            {
                return this.isChecked;
            }

            set
            {
                if (this.isChecked != value)
                {
                    this.Set(ref this.isChecked, value, false);
                    this.OnCheckedChanged();
                }
            }
        }

        protected void OnCheckedChanged()
        {
            if (this.CheckedChanged != null)
            {
                this.CheckedChanged(this, new EventArgs());
            }
        }
    }
}
