/*
 * Ordered list exposed as an ObservableCollection, with each accepted item also pushed to the
 * OnData stream.
 */
using CyvaVan.Common.Shared.Logger;
using CyvaVan.Core.ViewModels;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive.Subjects;

namespace CyvaVan.Core.Utils
{
	public class CyvaVanSortedCollection<T> where T : System.IComparable<T>
	{
		readonly ObservableCollection<T> data = new ObservableCollection<T>();

		public ObservableCollection<T> Data { get { return data; } }

		Subject<T> dataSubject = new Subject<T>();
		public System.IObservable<T> OnData { get { return dataSubject; } }

		public void AddRange(IEnumerable<T> items)
		{
			foreach(var item in items)
			{
				Add(item);
			}
		}

		/// <summary>
		/// Inserts before the first larger element, so equal items keep arrival order: adding 3 to
		/// [1,3,5] stops at 5 and gives [1,3,3,5].
		/// </summary>
		public void Add(T item)
		{
			if (!this.CanAdd(item)) { return; }

			int i;
			for (i = 0; i < data.Count; ++i)
			{
				if (item.CompareTo(data[i]) < 0)
				{
					break;
				}
			}

			data.Insert(i, item);
			this.OnItemAdd(item);
		}

		/// <summary>
		/// An override that skips the base call stops OnData notifications.
		/// </summary>
		public virtual void OnItemAdd(T item)
		{
			dataSubject.OnNext(item);
		}

		/// <summary>
		/// Null items are rejected by default.
		/// </summary>
		protected virtual bool CanAdd(T item)
		{
			return (item != null);
		}
	}
}
