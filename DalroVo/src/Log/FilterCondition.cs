/*
 * Describes one serializable filter term and can copy itself or render itself as text.
 */
using System.Runtime.Serialization;

namespace SELVARIA.DalroVo.Log
{
	[DataContract]
	public class FilterCondition
	{
		[DataMember] public string Name { get; set; }
		[DataMember] public bool Enabled { get; set; }
		[DataMember] public string Operation { get; set; }
		[DataMember] public string Value { get; set; }
		[DataMember] public string Title { get; set; }

		public FilterCondition()
		{
		}

		/// <summary>
		/// Copies all five values one by one; a null source throws.
		/// </summary>
		public FilterCondition(FilterCondition other)
		{
			Name = other.Name;
			Enabled = other.Enabled;
			Operation = other.Operation;
			Value = other.Value;
			Title = other.Title;
		}

		public FilterCondition Clone()
		{
			return new FilterCondition(this);
		}

		public override string ToString()
		{
			// A disabled condition gives an empty string; an enabled one with Name Age, Operation
			// > and Value 21 gives Age > '21'.
			if (!Enabled)
			{
				return string.Empty;
			}

			return string.Format("{0} {1} '{2}'", Name, Operation, Value);
		}
	}
}
