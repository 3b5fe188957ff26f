/*
 * Adds a Title to the text-value pair; the two-argument constructor leaves Title null.
 */
using CyvaVan.Core.Utils;

namespace CyvaVan.Core.Utils
{
	public class ComboboxTitledItem<T> : ComboboxItemBase<T>
	{
		public ComboboxTitledItem(string text, T value) : base(text, value)
		{
		}

		public ComboboxTitledItem(string text, string title, T value) : base(text, value)
		{
			Title = title;
		}

		public string Title { get; set; }
	}
}
