/*
 * Turns a rule (start and end offsets plus either a target spacing or a point count) into a list
 * of gaps along a straight run, and then into cumulative positions or 3D points. GetSequence picks
 * a builder from the rule's type and interface and wraps it in a Sequence, which asks the builder
 * for gaps only on first access. Each builder sets Run and then lays out its gaps as start offset,
 * middle spans and a last gap. The last gap puts the final position at Run minus OffsetEnd. If the
 * offsets do not fit in the run, the builder returns a single gap at the centre.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using System.Numerics;

namespace BradeLia.Maths.Sequences 
{
	/// <summary>
	/// Holds the builder's gaps and computes them lazily, once, on first read of Spacing or
	/// Distribution.
	/// </summary>
	public class Sequence<TResult> 
	{
		Lazy<List<TResult>> _distribution;

		ISequenceBuilder _builder;
		/// <summary>
		/// Raw gaps from the builder, measured between consecutive positions starting from zero.
		/// </summary>
		Lazy<List<double>> _spacing;
		Lazy<List<TResult>> _spacingCoverted;
		private readonly Func<double, TResult> _convert;

		public List<TResult> Distribution => _distribution.Value;

		/// <summary>
		/// Each gap goes through the same converter, so with the Vector3 overload each gap becomes
		/// start plus that gap along the direction.
		/// </summary>
		public List<TResult> Spacing => _spacingCoverted.Value;


		public Sequence(double run, ISequenceBuilder builder, Func<double, TResult> convert)
		{
			_builder = builder;
			_convert = convert;
			_spacing = new Lazy<List<double>>(() => builder.GetLinearSeries(run));
			_spacingCoverted = new Lazy<List<TResult>>(convertSpacing);
			_distribution = new Lazy<List<TResult>>(aggregate);
		}

		List<TResult> convertSpacing() => _spacing.Value.Select(x => _convert(x)).ToList();

		/// <summary>
		/// Converts running totals of the gaps into positions, so gaps [2, 8, 8] give positions 2,
		/// 10 and 18.
		/// </summary>
		List<TResult> aggregate() => _spacing.Value.Select((x, i) => _convert(_spacing.Value.Take(i + 1).Sum()) ).ToList();
	}

	static class SequenceExtensions
	{
		/// <summary>
		/// Returns null when the rule type has no builder for its interface; a count rule is only
		/// handled for SequenceType.Even.
		/// </summary>
		static ISequenceBuilder getLinearSeriesBuilder(this ISequenceRule rule, ISequenceItem run) 
		{
			ISequenceBuilder builder = null;

			if (rule is IOffsetAndSpacingRule tempRule)
			{
				switch (rule.Type)
				{
					case SequenceType.LastEqual:
						builder = new SpacingBuilder_FinalTwoEqual(tempRule);
						break;

					case SequenceType.MaxedSpacing:
						builder = new SpacingBuilder_Maxed(tempRule);
						break;

					case SequenceType.Even:
						builder = new SpacingBuilder_AllEqual(tempRule, run);
						break;

					default:
						break;
				}
			}
			else if (rule is IOffsetAndCountRule countRule && rule.Type == SequenceType.Even)
			{
				builder = new SpacingBuilder_AllEqual(countRule.OffsetStart, countRule.OffsetEnd, countRule.Count);
			}

			return builder;
		}

		public static Sequence<Vector3> GetSequence(this ISequenceRule rule, Length run, Vector3 start, Vector3 direction)
		{
			// The direction is normalized, so a position of x moves exactly x units from start
			// whatever the length of direction.
			Func<double, Vector3> convert = x => start + ((float)x * direction.Normalize());

			return GetSequence<Length, Vector3>(rule, run, convert);
		}

		public static Sequence<double> GetSequence<T>(this ISequenceRule rule, T run) where T : ISequenceItem => GetSequence<ISequenceItem, double>(rule, run, x => x);

		/// <summary>
		/// Returns null instead of throwing when no builder matches, so callers must check the
		/// result.
		/// </summary>
		public static Sequence<TResult> GetSequence<T, TResult>(this ISequenceRule rule, ISequenceItem run, Func<double, TResult> converter) where T : ISequenceItem
		{
			var builder = rule.getLinearSeriesBuilder(run);

			Sequence<TResult> results = null;

			if (builder != null) 
			{
				results = new Sequence<TResult>(run.Value, builder, converter);
			}

			return results;
		}
	}

	/// <summary>
	/// Run is set on each GetLinearSeries call and read by every helper, so the helpers are only
	/// valid within that call.
	/// </summary>
	abstract class OffsetSpacingBuilder_Base : ISequenceBuilder
	{
		protected double OffsetStart { get; set; } = 2.0;
		protected double OffsetEnd { get; set; } = 2.0;
		protected double Spacing { get; set; } = 8.0;

		protected double Run;

		protected abstract List<double> getLinearSeries();

		internal OffsetSpacingBuilder_Base(IOffsetAndSpacingRule rule) : this(rule.OffsetStart, rule.OffsetEnd, rule.Spacing) { }
		internal OffsetSpacingBuilder_Base(ISequenceItem offsetStart, ISequenceItem offsetEnd, ISequenceItem spacing) : this(offsetStart.Value, offsetEnd.Value, spacing.Value) { }

		internal OffsetSpacingBuilder_Base(double offsetStart, double offsetEnd, double spacing)
		{
			OffsetStart = offsetStart;
			OffsetEnd = offsetEnd;
			Spacing = spacing;
		}

		/// <summary>
		/// True when OffsetStart plus OffsetEnd is more than Run by over 1e-06; the subclasses then
		/// return only the centre.
		/// </summary>
		protected bool isOffsetTooGreat => ScalarMath.IsGreaterThan(OffsetStart + OffsetEnd, Run, 1e-06);

		protected double _center => Run / 2.0;
		protected List<double> _centerAsList => new List<double>() { _center };


		public List<double> GetLinearSeries(double linearRun)
		{
			Run = linearRun;

			// With no offsets and a run no longer than one spacing, a single gap of half the run
			// places one point at the centre.
			if (ScalarMath.IsAlmostEqualTo(OffsetStart, 0, 1e-06)
			 && ScalarMath.IsAlmostEqualTo(OffsetEnd, 0, 1e-06)
			 && ScalarMath.IsLessThanEqualTo(Run, Spacing, 1e-06))
			{
				return new List<double>() { Run / 2.0 };
			}

			return getLinearSeries();
		}


		/// <summary>
		/// Offsets of zero or less within tolerance add no gap, so the first span starts at zero.
		/// </summary>
		protected List<double> getOffsetStart() 
		{
			return !ScalarMath.IsGreaterThan(OffsetStart, 0, 1e-06)
				   ? new List<double>()
				   : new List<double>() { OffsetStart };		
		}


		/// <summary>
		/// Adds the gap that brings the running total up to Run minus OffsetEnd, but only if there
		/// is more than OffsetEnd left. Example: Run 21, current 18 and OffsetEnd 2 give a gap of
		/// 1, so the last point is at 19.
		/// </summary>
		protected List<double> getOffsetEnd(double currentSpan) 
		{
			var results = new List<double>();

			if (ScalarMath.IsGreaterThan(OffsetEnd, 0, 1e-06)) 
			{
				double lengthLeft = Run - currentSpan;

				if (ScalarMath.IsGreaterThan(lengthLeft, OffsetEnd, 1e-06))
				{
					results.Add(lengthLeft - OffsetEnd);
				}
			}

			return results;
		}
	}

	/// <summary>
	/// Here count is the number of points, including the two at the offsets.
	/// </summary>
	class SpacingBuilder_AllEqual : OffsetSpacingBuilder_Base
	{
		readonly int count;

		/// <summary>
		/// Example: run 20, offsets 2 and spacing 8 give ceil(16 / 8) + 1 = 3 points.
		/// </summary>
		public SpacingBuilder_AllEqual(IOffsetAndSpacingRule rule, ISequenceItem run) : this(rule.OffsetStart, rule.OffsetEnd, (int)Math.Ceiling((run.Value - rule.OffsetStart - rule.OffsetEnd) / rule.Spacing) + 1) { }

		public SpacingBuilder_AllEqual(ISequenceItem offsetStart, ISequenceItem offsetEnd, int count) : this(offsetStart.Value, offsetEnd.Value, count) { }

		public SpacingBuilder_AllEqual(double offsetStart, double offsetEnd, int count) : base(offsetStart, offsetEnd, 0)
		{
			this.count = count;
		}

		protected override List<double> getLinearSeries()
		{
			if (isOffsetTooGreat) 
			{
				return _centerAsList;
			}

			var results = new List<double>();

			// OffsetStart is added even when it is zero, unlike in the other builders.
			results.Add(OffsetStart);
			results.AddRange(getSpacingsMaxed());
			results.AddRange(getOffsetEnd(results.Sum()));			

			return results;
		}

		List<double> getSpacingsMaxed()
		{
			int countIntermediate = count - 2;

			if (countIntermediate < 1) 
			{
				return new List<double>();
			}

			// Divides the inner length evenly. Continuing the example, 16 / 2 = 8 gives [2, 8],
			// and getOffsetEnd then adds 8, so the points are 2, 10 and 18.
			Spacing = (Run - OffsetStart - OffsetEnd) / (count - 1);

			return Enumerable.Repeat(Spacing, countIntermediate).ToList();
		}

		protected double getSpacing()
		{ 
			return ((ScalarMath.IsGreaterThan(OffsetEnd, 0, 1e-06) && ScalarMath.IsGreaterThan(OffsetStart, 0, 1e-06))
				   ? Run - OffsetEnd - OffsetStart
				   : ScalarMath.IsGreaterThan(OffsetStart, 0, 1e-06)
				     ? Run - OffsetStart
				     : ScalarMath.IsGreaterThan(OffsetEnd, 0, 1e-06)
				       ? Run - OffsetEnd
				       : Run) / (count + 1);
		}
	}

	/// <summary>
	/// Uses the full spacing as often as it fits. The leftover is then shared equally by the last
	/// two gaps.
	/// </summary>
	class SpacingBuilder_FinalTwoEqual : OffsetSpacingBuilder_Base
	{
		public SpacingBuilder_FinalTwoEqual(IOffsetAndSpacingRule rule) : base(rule) { }

		public SpacingBuilder_FinalTwoEqual(ISequenceItem offsetStart, ISequenceItem offsetEnd, ISequenceItem spacing) : base(offsetStart, offsetEnd, spacing) { }

		public SpacingBuilder_FinalTwoEqual(double offsetStart, double offsetEnd, double spacing) : base(offsetStart, offsetEnd, spacing) { }

		protected override List<double> getLinearSeries()
		{
			if (isOffsetTooGreat) 
			{
				return _centerAsList;
			}

			var results = new List<double>();

			results.AddRange(getOffsetStart());
			results.AddRange(getSpacingsLastTwoEqual());
			results.AddRange(getOffsetEnd(results.Sum()));

			return results;
		}

		List<double> getSpacingsLastTwoEqual() 
		{
			var results = new List<double>();

			if (ScalarMath.IsGreaterThan(Spacing, 0, 1e-06))
			{
				double spaceLeft = Run - OffsetStart - OffsetEnd;

				// When the inner length is no more than one spacing, no middle gaps are made, and
				// getOffsetEnd makes a single gap to Run minus OffsetEnd.
				if (ScalarMath.IsLessThanEqualTo(spaceLeft, Spacing, 1e-06))
				{
					return results;
				}

				int countSpans = (int)Math.Floor(spaceLeft / Spacing);

				if (ScalarMath.IsAlmostEqualTo(spaceLeft / countSpans, Spacing, 1e-06))
				{
					return Enumerable.Repeat(Spacing, countSpans).ToList();
				}
				else 
				{
					// Example: Run 24, offsets 2 and spacing 8 give spaceLeft 20 and countSpans 2.
					// That makes [2, 8, 6], and getOffsetEnd adds 6, so the points are 2, 10, 16
					// and 22.
					int normalCount = countSpans - 1;
					var first = Enumerable.Repeat(Spacing, normalCount).ToList();
					var second = Enumerable.Repeat((spaceLeft - Spacing * normalCount) / 2, 1);

					results.AddRange(first.Concat(second).ToList());
				}
			}
			
			return results;
		}
	}

	/// <summary>
	/// Uses as many full spacings as fit. Any remainder goes into the last gap that getOffsetEnd
	/// adds.
	/// </summary>
	class SpacingBuilder_Maxed : OffsetSpacingBuilder_Base
	{
		public SpacingBuilder_Maxed(IOffsetAndSpacingRule rule) : base(rule) { }

		public SpacingBuilder_Maxed(ISequenceItem offsetStart, ISequenceItem offsetEnd, ISequenceItem spacing) : base(offsetStart, offsetEnd, spacing) { }

		public SpacingBuilder_Maxed(double offsetStart, double offsetEnd, double spacing) : base(offsetStart, offsetEnd, spacing) { }

		protected override List<double> getLinearSeries()
		{
			if (isOffsetTooGreat) 
			{
				return _centerAsList;
			}

			var results = new List<double>();

			results.AddRange(getOffsetStart());
			results.AddRange(getSpacingsMaxed());
			results.AddRange(getOffsetEnd(results.Sum()));

			return results;
		}

		List<double> getSpacingsMaxed() 
		{
			// Floor means a partial spacing never appears among the middle gaps. A count below one
			// gives no middle gaps at all.
			var countSpans = (int)Math.Floor((Run - OffsetStart - OffsetEnd) / Spacing);

			return countSpans < 1
				   ? new List<double>()
				   : Enumerable.Repeat(Spacing, countSpans).ToList();
		}
	}
}
