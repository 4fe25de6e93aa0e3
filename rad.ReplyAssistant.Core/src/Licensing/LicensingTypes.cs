using System;

namespace Licensing
{
	// The record stores these as table values (ConstantTable casts), so only the members the code
	// names are declared; the others have no name in the sources.

	[Flags]
	internal enum FlagSet : uint
	{
	}

	/// <summary>
	/// Failure bits of a check: ComputeStatus ORs one bit per failed check, Errors keeps the
	/// exception per bit, BuildReport lists the set bits. No bit set means the record passed.
	/// </summary>
	[Flags]
	internal enum RecordStatus
	{
	}

	[Flags]
	internal enum BitMask
	{
	}

	internal enum LicenseScope
	{
	}

	internal enum LoadMode
	{
	}

	[Flags]
	internal enum ConfigurationData
	{
	}

	internal enum ValidationResult
	{
		Unknown = 0,
	}

	internal enum PriorityLevel
	{
	}

	/// <summary>
	/// Which parts of AssemblyInfo BuildBlob writes (name, version parts, public key token).
	/// </summary>
	[Flags]
	internal enum AssemblyRefComponents
	{
	}

	/// <summary>
	/// The two answers LicenseManager2 compares DataRecord.Status with.
	/// </summary>
	internal static class TokenStatus
	{
		/// <summary>
		/// No failure bit: the record passed every check.
		/// </summary>
		internal const RecordStatus Valid = 0;

		/// <summary>
		/// The bit alone that ComputeStatus returns when the key itself does not validate.
		/// </summary>
		internal static RecordStatus Invalid
		{
			get { return (RecordStatus)ConstantTable.GetInt(21835); }
		}
	}

	/// <summary>
	/// The answers of LicenseManager2.CheckLicenseStatus, which EnterTokenWindow shows.
	/// </summary>
	internal enum StateKind
	{
		NoLicense = 0,
		WrongLicense,
		WrongLicenseType,
		Sp500,
		Sp500Direct,
		Sp500Direct05,
	}

	internal abstract class FlagBase
	{
	}

	internal sealed class ResultHolder
	{
	}

	/// <summary>
	/// A tagged block of bytes (EncryptedPackage).
	/// </summary>
	internal sealed class DataBlock
	{
		internal readonly int Kind;

		internal readonly byte[] Data;

		internal DataBlock(int kind, byte[] data)
		{
			Kind = kind;
			Data = data;
		}
	}

	/// <summary>
	/// An error answer of the licence server (SendRequest), without its marker.
	/// </summary>
	internal sealed class ApiException : Exception
	{
		internal ApiException(string message)
			: base(message)
		{
		}
	}
}
