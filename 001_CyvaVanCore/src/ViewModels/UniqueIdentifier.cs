/*
 * Identifies a device view model for sorting and equality. CompareTo orders by parent chain, then
 * by Order (through TilesOrderDefinitions.Compare when neither side has a parent), then by Serial,
 * OriginalName and Minor, putting null before non-null at each string step. Equals and GetHashCode
 * both rest on ToString, which concatenates the same fields, so equality follows the string form
 * rather than CompareTo.
 */
using CyvaVan.Common.Comparers;
using System;
using System.Linq;
using System.Text;

namespace CyvaVan.Core.ViewModels
{
	[Serializable]
	public class UniqueIdentifier : System.IComparable
	{
		public UniqueIdentifier() : this(0, null, null) { }

		public UniqueIdentifier(int order, string serial, string originalName = null, UniqueIdentifier parentIdentifier = null)
		{
			ParentIdentifier = parentIdentifier;
			Order = order;
			Serial = serial;
			OriginalName = originalName;
		}

		public UniqueIdentifier ParentIdentifier { get; set; }
		public int Order { get; set; }
		public string Serial { get; set; }
		public string OriginalName { get; set; }
		public string Minor { get; set; }

		#region Equals Methods
		public static bool operator ==(UniqueIdentifier a, UniqueIdentifier b)
		{
			if (ReferenceEquals(a, b))
			{
				return true;
			}

			// The casts to object keep these null checks from re-entering this operator, which
			// would recurse forever.
			if (((object)a == null) || ((object)b == null))
			{
				return false;
			}

			return a.Equals(b);
		}

		public static bool operator !=(UniqueIdentifier a, UniqueIdentifier b)
		{
			return !(a == b);
		}
		#endregion Equals Methods

		public UniqueIdentifier Clone()
		{
			// The clone shares the same ParentIdentifier instance rather than copying the parent.
			return new UniqueIdentifier(Order, Serial, OriginalName, ParentIdentifier) { Minor = Minor };
		}

		public int CompareTo(object obj)
		{
			UniqueIdentifier left = obj as UniqueIdentifier;
			if (left == null)
			{
				// Null or a non-UniqueIdentifier makes this instance sort after it.
				return 1;
			}

			// Parents are compared recursively first, then Order as a raw integer. If only one
			// side has a parent, that side sorts after.
			if (ParentIdentifier != null || left.ParentIdentifier != null)
			{
				if (ParentIdentifier != null && left.ParentIdentifier != null)
				{
					var parentsCompare = ParentIdentifier.CompareTo(left.ParentIdentifier);
					if (parentsCompare != 0)
					{
						return parentsCompare;
					}

					var orderComparison = Order.CompareTo(left.Order);
					if (orderComparison != 0)
					{
						return orderComparison;
					}
				}
				else if (ParentIdentifier != null)
				{
					return 1;
				}
				else
				{
					return -1;
				}
			}
			else
			{
				// Without parents, Order is read as a TilesOrderDefinitions index, so Orders 23
				// and 25 return positive (ranks 9 and 8).
				var deviceTypeComparison = TilesOrderDefinitions.Compare(Order, left.Order);
				if (deviceTypeComparison != 0)
				{
					return deviceTypeComparison;
				}
			}

			// If exactly one Serial is null, that side sorts first; two Serials are compared with
			// StringLogicalComparer.
			if (Serial != null || left.Serial != null)
			{
				if (Serial != null && left.Serial != null)
				{
					var serialComparison = StringLogicalComparer.CompareStrings(Serial, left.Serial);
					if (serialComparison != 0)
					{
						return serialComparison;
					}
				}
				else if (Serial != null)
				{
					return 1;
				}
				else
				{
					return -1;
				}
			}

			if (OriginalName != null || left.OriginalName != null)
			{
				if (OriginalName != null && left.OriginalName != null)
				{
					var originalNameComparison = StringLogicalComparer.CompareStrings(OriginalName, left.OriginalName);
					if (originalNameComparison != 0)
					{
						return originalNameComparison;
					}
				}
				else if (OriginalName != null)
				{
					return 1;
				}
				else
				{
					return -1;
				}
			}

			if (Minor != null || left.Minor != null)
			{
				if (Minor != null && left.Minor != null)
				{
					var minorComparison = StringLogicalComparer.CompareStrings(Minor, left.Minor);
					if (minorComparison != 0)
					{
						return minorComparison;
					}
				}
				else if (Minor != null)
				{
					return 1;
				}
				else
				{
					return -1;
				}
			}

			return 0;
		}

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();

			if (ParentIdentifier != null)
			{
				builder.Append(ParentIdentifier.ToString());
			}

			// Order is padded to at least two digits: 7 gives "07" and 123 gives "123". Null
			// strings append nothing.
			builder.Append(Order.ToString("D2"));
			builder.Append(Serial);
			builder.Append(OriginalName);
			builder.Append(Minor);

			return builder.ToString();
		}

		public override bool Equals(object obj)
		{
			// Compares against obj.ToString(), so obj need not be a UniqueIdentifier.
			return obj != null && ToString() == obj.ToString();
		}

		public override int GetHashCode()
		{
			return ToString().GetHashCode();
		}
	}
}
