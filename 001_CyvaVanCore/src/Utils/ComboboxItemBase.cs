/*
 * Pairs display text with a typed value for a combo box entry.
 */
using CyvaVan.Core.Utils;

namespace CyvaVan.Core.Utils
{
	public class ComboboxItemBase<T>
	{
		public ComboboxItemBase(string text, T value)
		{
			Text = text;
			Value = value;
		}

		public string Text { get; set; }
		public T Value { get; set; }
	}
}
