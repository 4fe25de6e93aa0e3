/*
 * Exposes one license record's fields as short and bool properties. These are a total/used pair,
 * the Limit, MinCount, Build and Patch groups (each with Value, Used, Remaining and Has parts),
 * Delay, and two option switches. Every group is tied to the shared Flags bit set: value setters
 * need IsConfigured and set or clear a Flags bit from the new value, and Used accessors read or
 * write Counters only when a Flags test passes. So a group's value must be set before its counter
 * means anything. Each accessor reports any exception through ExceptionReporter and then rethrows
 * it.
 */
using System;

namespace Licensing;

internal sealed partial class DataRecord
{
	/// <summary>
	/// Computes TotalValue minus UsedValue in int, cuts the result to short, and raises anything
	/// below a ConstantTable floor to a second table value. For example, TotalValue 10 and
	/// UsedValue 3 give 7, which is returned unless it is below the floor. The short cast wraps, so
	/// 30000 minus -10000 gives 40000, which becomes -25536.
	/// </summary>
	public short RemainingValue
	{
		get
		{
			// Declared outside the try so the catch can hand the reporter whatever was computed;
			// it is still 0 if the failure comes before the subtraction.
			short num = default(short);
			try
			{
				num = (short)(TotalValue - UsedValue);
				if (num < ConstantTable.GetInt(21247))
				{
					num = (short)ConstantTable.GetInt(21251);
				}
				return num;
			}
			catch (global::System.Exception ex)
			{
				ExceptionReporter.ReportLoadException(ex, this, num);
				// A bare throw rethrows the original exception with its stack trace, so callers
				// see the real failure after it is reported.
				throw;
			}
		}
	}

	public short LimitValue
	{
		get
		{
			try
			{
				// Getters in this file call TryValidate before reading a field, so a failed
				// validation reaches the catch and is reported and rethrown.
				TryValidate();
				return Limit;
			}
			catch (global::System.Exception ex)
			{
				ExceptionReporter.ReportDisposeFailure(ex, this);
				throw;
			}
		}
		set
		{
			try
			{
				// Checked before the assignment, so an unconfigured record keeps its old Limit and
				// Flags and the caller gets InvalidOperationException.
				if (!IsConfigured)
				{
					throw new global::System.InvalidOperationException(StringTable.ReadString(109138));
				}
				Limit = value;
				// Limit is stored even when this test fails. A value at or below the lower table
				// bound, or at or above the upper one, clears bits with an AND mask; any value
				// strictly between them sets bits with an OR.
				if (Limit <= ConstantTable.GetInt(21255) || Limit >= ConstantTable.GetInt(21259))
				{
					Flags = (FlagSet)((int)Flags & ConstantTable.GetInt(21263));
				}
				else
				{
					Flags = (FlagSet)((int)Flags | ConstantTable.GetInt(21267));
				}
			}
			catch (global::System.Exception ex)
			{
				ExceptionReporter.ReportLoadException(ex, this, value);
				throw;
			}
		}
	}

	public short LimitUsed
	{
		get
		{
			try
			{
				TryValidate();
				// The counter is returned only when the masked Flags test differs from the table
				// value; otherwise a fixed table value is returned, so the stored counter is
				// ignored.
				if (((int)Flags & ConstantTable.GetInt(21271)) != ConstantTable.GetInt(21275))
				{
					return (short)Counters.LimitUsed;
				}
				return (short)ConstantTable.GetInt(21279);
			}
			catch (global::System.Exception ex)
			{
				ExceptionReporter.ReportDisposeFailure(ex, this);
				throw;
			}
		}
		set
		{
			try
			{
				TryValidate();
				// When the Flags test fails, the assignment is dropped without any error, so
				// callers cannot tell from the setter whether the counter changed.
				if (((int)Flags & ConstantTable.GetInt(21283)) != ConstantTable.GetInt(21287))
				{
					Counters.LimitUsed = value;
				}
			}
			catch (global::System.Exception ex)
			{
				ExceptionReporter.ReportLoadException(ex, this, value);
				throw;
			}
		}
	}

	public short LimitRemaining
	{
		get
		{
			short num = default(short);
			try
			{
				// Both operands validate on their own, so TryValidate runs twice here. LimitValue
				// 5 and LimitUsed 7 give -2, which is then replaced if it is below the table
				// floor.
				num = (short)(LimitValue - LimitUsed);
				if (num < ConstantTable.GetInt(21291))
				{
					num = (short)ConstantTable.GetInt(21295);
				}
				return num;
			}
			catch (global::System.Exception ex)
			{
				ExceptionReporter.ReportLoadException(ex, this, num);
				throw;
			}
		}
	}

	public bool HasLimit
	{
		get
		{
			try
			{
				TryValidate();
				// The masked Flags test becomes 1 or 0, and the result is whether that number
				// equals a third table value.
				return ((((int)Flags & ConstantTable.GetInt(21299)) == ConstantTable.GetInt(21303)) ? 1 : 0) == ConstantTable.GetInt(21307);
			}
			catch (global::System.Exception ex)
			{
				ExceptionReporter.ReportDisposeFailure(ex, this);
				throw;
			}
		}
	}

	/// <summary>
	/// Delay has no Used or Remaining counterpart; only its stored value and HasDelay are exposed.
	/// </summary>
	public short Delay
	{
		get
		{
			try
			{
				TryValidate();
				return DelayValue;
			}
			catch (global::System.Exception ex)
			{
				ExceptionReporter.ReportDisposeFailure(ex, this);
				throw;
			}
		}
		set
		{
			try
			{
				if (!IsConfigured)
				{
					throw new global::System.InvalidOperationException(StringTable.ReadString(109138));
				}
				DelayValue = value;
				// Unlike Limit, the flag is cleared for values at or below a table bound or equal
				// to one specific table value. Every other value sets it, and DelayValue is stored
				// either way.
				if (DelayValue <= ConstantTable.GetInt(21311) || DelayValue == ConstantTable.GetInt(21315))
				{
					Flags = (FlagSet)((int)Flags & ConstantTable.GetInt(21319));
				}
				else
				{
					Flags = (FlagSet)((int)Flags | ConstantTable.GetInt(21323));
				}
			}
			catch (global::System.Exception ex)
			{
				ExceptionReporter.ReportLoadException(ex, this, value);
				throw;
			}
		}
	}

	public bool HasDelay
	{
		get
		{
			try
			{
				TryValidate();
				return ((((int)Flags & ConstantTable.GetInt(21327)) == ConstantTable.GetInt(21331)) ? 1 : 0) == ConstantTable.GetInt(21335);
			}
			catch (global::System.Exception ex)
			{
				ExceptionReporter.ReportDisposeFailure(ex, this);
				throw;
			}
		}
	}

	/// <summary>
	/// MinCount uses the same setter pattern as Delay and the same Used and Remaining pattern as
	/// Limit, each with its own ConstantTable entries.
	/// </summary>
	public short MinCountValue
	{
		get
		{
			try
			{
				TryValidate();
				return MinCount;
			}
			catch (global::System.Exception ex)
			{
				ExceptionReporter.ReportDisposeFailure(ex, this);
				throw;
			}
		}
		set
		{
			try
			{
				if (!IsConfigured)
				{
					throw new global::System.InvalidOperationException(StringTable.ReadString(109138));
				}
				MinCount = value;
				// Same rule as Delay: at or below the bound, or equal to the listed value, clears
				// the flag; anything else sets it.
				if (MinCount <= ConstantTable.GetInt(21339) || MinCount == ConstantTable.GetInt(21343))
				{
					Flags = (FlagSet)((int)Flags & ConstantTable.GetInt(21347));
				}
				else
				{
					Flags = (FlagSet)((int)Flags | ConstantTable.GetInt(21351));
				}
			}
			catch (global::System.Exception ex)
			{
				ExceptionReporter.ReportLoadException(ex, this, value);
				throw;
			}
		}
	}

	public short MinCountUsed
	{
		get
		{
			try
			{
				TryValidate();
				// When the Flags test fails, Counters.MinCountUsed is bypassed and a table value
				// is returned instead.
				if (((int)Flags & ConstantTable.GetInt(21355)) != ConstantTable.GetInt(21359))
				{
					return (short)Counters.MinCountUsed;
				}
				return (short)ConstantTable.GetInt(21363);
			}
			catch (global::System.Exception ex)
			{
				ExceptionReporter.ReportDisposeFailure(ex, this);
				throw;
			}
		}
		set
		{
			try
			{
				TryValidate();
				// The assignment is skipped without error whenever the Flags test fails.
				if (((int)Flags & ConstantTable.GetInt(21367)) != ConstantTable.GetInt(21371))
				{
					Counters.MinCountUsed = value;
				}
			}
			catch (global::System.Exception ex)
			{
				ExceptionReporter.ReportLoadException(ex, this, value);
				throw;
			}
		}
	}

	public short MinCountRemaining
	{
		get
		{
			short num = default(short);
			try
			{
				// The subtraction is done in int and wrapped to short before the floor check, as
				// in RemainingValue.
				num = (short)(MinCountValue - MinCountUsed);
				if (num < ConstantTable.GetInt(21375))
				{
					num = (short)ConstantTable.GetInt(21379);
				}
				return num;
			}
			catch (global::System.Exception ex)
			{
				ExceptionReporter.ReportLoadException(ex, this, num);
				throw;
			}
		}
	}

	public bool HasMinCount
	{
		get
		{
			try
			{
				TryValidate();
				// Same 1-or-0 comparison as HasLimit, applied to this group's mask.
				return ((((int)Flags & ConstantTable.GetInt(21383)) == ConstantTable.GetInt(21387)) ? 1 : 0) == ConstantTable.GetInt(21391);
			}
			catch (global::System.Exception ex)
			{
				ExceptionReporter.ReportDisposeFailure(ex, this);
				throw;
			}
		}
	}

	public short BuildValue
	{
		get
		{
			try
			{
				TryValidate();
				return Build;
			}
			catch (global::System.Exception ex)
			{
				ExceptionReporter.ReportDisposeFailure(ex, this);
				throw;
			}
		}
		set
		{
			try
			{
				if (!IsConfigured)
				{
					throw new global::System.InvalidOperationException(StringTable.ReadString(109138));
				}
				Build = value;
				// Build is stored first, then the flag is cleared or set by the same
				// bound-or-equal rule used for Delay and MinCount.
				if (Build <= ConstantTable.GetInt(21395) || Build == ConstantTable.GetInt(21399))
				{
					Flags = (FlagSet)((int)Flags & ConstantTable.GetInt(21403));
				}
				else
				{
					Flags = (FlagSet)((int)Flags | ConstantTable.GetInt(21407));
				}
			}
			catch (global::System.Exception ex)
			{
				ExceptionReporter.ReportLoadException(ex, this, value);
				throw;
			}
		}
	}

	public short BuildUsed
	{
		get
		{
			try
			{
				TryValidate();
				// Counters.BuildUsed is read only while the Flags test passes.
				if (((int)Flags & ConstantTable.GetInt(21411)) != ConstantTable.GetInt(21415))
				{
					return (short)Counters.BuildUsed;
				}
				return (short)ConstantTable.GetInt(21419);
			}
			catch (global::System.Exception ex)
			{
				ExceptionReporter.ReportDisposeFailure(ex, this);
				throw;
			}
		}
		set
		{
			try
			{
				TryValidate();
				// Writes to Counters.BuildUsed are dropped without error while the Flags test
				// fails.
				if (((int)Flags & ConstantTable.GetInt(21423)) != ConstantTable.GetInt(21427))
				{
					Counters.BuildUsed = value;
				}
			}
			catch (global::System.Exception ex)
			{
				ExceptionReporter.ReportLoadException(ex, this, value);
				throw;
			}
		}
	}

	public short BuildRemaining
	{
		get
		{
			short num = default(short);
			try
			{
				// BuildValue 4 and BuildUsed 1 give 3, returned unless it is below this group's
				// floor.
				num = (short)(BuildValue - BuildUsed);
				if (num < ConstantTable.GetInt(21431))
				{
					num = (short)ConstantTable.GetInt(21435);
				}
				return num;
			}
			catch (global::System.Exception ex)
			{
				ExceptionReporter.ReportLoadException(ex, this, num);
				throw;
			}
		}
	}

	public bool HasBuild
	{
		get
		{
			try
			{
				TryValidate();
				return ((((int)Flags & ConstantTable.GetInt(21439)) == ConstantTable.GetInt(21443)) ? 1 : 0) == ConstantTable.GetInt(21447);
			}
			catch (global::System.Exception ex)
			{
				ExceptionReporter.ReportDisposeFailure(ex, this);
				throw;
			}
		}
	}

	public short PatchValue
	{
		get
		{
			try
			{
				TryValidate();
				return Patch;
			}
			catch (global::System.Exception ex)
			{
				ExceptionReporter.ReportDisposeFailure(ex, this);
				throw;
			}
		}
		set
		{
			try
			{
				if (!IsConfigured)
				{
					throw new global::System.InvalidOperationException(StringTable.ReadString(109138));
				}
				Patch = value;
				// Same bound-or-equal rule, with Patch's own table entries for the bound, the
				// excluded value and both masks.
				if (Patch <= ConstantTable.GetInt(21451) || Patch == ConstantTable.GetInt(21455))
				{
					Flags = (FlagSet)((int)Flags & ConstantTable.GetInt(21459));
				}
				else
				{
					Flags = (FlagSet)((int)Flags | ConstantTable.GetInt(21463));
				}
			}
			catch (global::System.Exception ex)
			{
				ExceptionReporter.ReportLoadException(ex, this, value);
				throw;
			}
		}
	}

	public short PatchUsed
	{
		get
		{
			try
			{
				TryValidate();
				if (((int)Flags & ConstantTable.GetInt(21467)) != ConstantTable.GetInt(21471))
				{
					// When the Flags test fails, Counters.PatchUsed is bypassed and a fixed table
					// value is returned.
					return (short)Counters.PatchUsed;
				}
				return (short)ConstantTable.GetInt(21475);
			}
			catch (global::System.Exception ex)
			{
				ExceptionReporter.ReportDisposeFailure(ex, this);
				throw;
			}
		}
		set
		{
			try
			{
				TryValidate();
				// A failing Flags test makes this setter a silent no-op.
				if (((int)Flags & ConstantTable.GetInt(21479)) != ConstantTable.GetInt(21483))
				{
					Counters.PatchUsed = value;
				}
			}
			catch (global::System.Exception ex)
			{
				ExceptionReporter.ReportLoadException(ex, this, value);
				throw;
			}
		}
	}

	public short PatchRemaining
	{
		get
		{
			short num = default(short);
			try
			{
				// Validation runs in both PatchValue and PatchUsed before the difference is
				// clamped.
				num = (short)(PatchValue - PatchUsed);
				if (num < ConstantTable.GetInt(21487))
				{
					num = (short)ConstantTable.GetInt(21491);
				}
				return num;
			}
			catch (global::System.Exception ex)
			{
				ExceptionReporter.ReportLoadException(ex, this, num);
				throw;
			}
		}
	}

	public bool HasPatch
	{
		get
		{
			try
			{
				TryValidate();
				// The masked Flags result is turned into 1 or 0 and compared with a table value,
				// as in the other Has properties.
				return ((((int)Flags & ConstantTable.GetInt(21495)) == ConstantTable.GetInt(21499)) ? 1 : 0) == ConstantTable.GetInt(21503);
			}
			catch (global::System.Exception ex)
			{
				ExceptionReporter.ReportDisposeFailure(ex, this);
				throw;
			}
		}
	}

	public bool IsOptionEnabled
	{
		get
		{
			try
			{
				TryValidate();
				return ((((int)Flags & ConstantTable.GetInt(21507)) == ConstantTable.GetInt(21511)) ? 1 : 0) == ConstantTable.GetInt(21515);
			}
			catch (global::System.Exception ex)
			{
				ExceptionReporter.ReportDisposeFailure(ex, this);
				throw;
			}
		}
		set
		{
			try
			{
				if (!IsConfigured)
				{
					throw new global::System.InvalidOperationException(StringTable.ReadString(109138));
				}
				// No range test here: true ORs in one mask and false ANDs with another, so only
				// the masked bits change.
				if (value)
				{
					Flags = (FlagSet)((int)Flags | ConstantTable.GetInt(21519));
				}
				else
				{
					Flags = (FlagSet)((int)Flags & ConstantTable.GetInt(21523));
				}
			}
			catch (global::System.Exception ex)
			{
				ExceptionReporter.ReportLoadException(ex, this, value);
				throw;
			}
		}
	}

	public bool IsExtraOptionEnabled
	{
		get
		{
			try
			{
				TryValidate();
				// Reads the same kind of masked test as IsOptionEnabled, but with separate table
				// entries, so the two switches use their own bits.
				return ((((int)Flags & ConstantTable.GetInt(21527)) == ConstantTable.GetInt(21531)) ? 1 : 0) == ConstantTable.GetInt(21535);
			}
			catch (global::System.Exception ex)
			{
				ExceptionReporter.ReportDisposeFailure(ex, this);
				throw;
			}
		}
		set
		{
			try
			{
				if (!IsConfigured)
				{
					throw new global::System.InvalidOperationException(StringTable.ReadString(109138));
				}
				// Behaves like IsOptionEnabled's setter: it needs IsConfigured, and the OR and AND
				// masks come from this property's own table entries.
				if (value)
				{
					Flags = (FlagSet)((int)Flags | ConstantTable.GetInt(21539));
				}
				else
				{
					Flags = (FlagSet)((int)Flags & ConstantTable.GetInt(21543));
				}
			}
			catch (global::System.Exception ex)
			{
				ExceptionReporter.ReportLoadException(ex, this, value);
				throw;
			}
		}
	}
}
