/*
 * Rule objects that hold typed offsets, a spacing or count, and the SequenceType that picks the
 * builder. The typed properties stay public, while the explicit interface members hand out their
 * raw Value doubles.
 */
using System;

using BradeLia.Maths.Units;


namespace BradeLia.Maths.Sequences 
{
	public class EvenSpacingRule<T> : IOffsetAndCountRule, ISequenceRule where T : ISequenceItem
	{
		public EvenSpacingRule(T offsetStart, T offsetEnd, int count, SequenceType linearSeriesType) 
		{
			OffsetStart = offsetStart;
			OffsetEnd = offsetEnd;
			Count = count;
			Type = linearSeriesType;
		}

		public T OffsetStart { get; set; }
		public T OffsetEnd { get; set; }
		public int Count { get; set; }

		public SequenceType Type { get; set; }

		double IOffsetAndCountRule.OffsetStart => OffsetStart.Value;
		double IOffsetAndCountRule.OffsetEnd => OffsetEnd.Value;
	}

	public class OffsetAndSpacingRule<T> : IOffsetAndSpacingRule, ISequenceRule where T : ISequenceItem
	{
		public OffsetAndSpacingRule(T offsetStart, T offsetEnd, T spacing, SequenceType linearSeriesType) 
		{
			OffsetStart = offsetStart;
			OffsetEnd = offsetEnd;
			Spacing = spacing;
			Type = linearSeriesType;
		}

		public T OffsetStart { get; set; }
		public T OffsetEnd { get; set; }
		public T Spacing { get; set; }

		public SequenceType Type { get; set; }

		/// <summary>
		/// Builders copy these doubles when they are constructed, so changing a typed property
		/// afterwards does not affect an existing builder.
		/// </summary>
		double IOffsetAndSpacingRule.OffsetStart => OffsetStart.Value;
		double IOffsetAndSpacingRule.OffsetEnd => OffsetEnd.Value;
		double IOffsetAndSpacingRule.Spacing => Spacing.Value;
	}
}
