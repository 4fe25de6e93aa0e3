using System;
using System.IO;

namespace Licensing
{
	/// <summary>
	/// The refusal of every part of the licensing runtime that is not in the sources: the values of
	/// the encrypted constant and string tables, their decoder, the licence store, and the members
	/// the obfuscator kept under hashed names. A path that needs one of them stops there, and the
	/// licence check then ends "not licensed".
	/// </summary>
	internal static class HiddenRuntime
	{
		internal static InvalidOperationException NotAvailable(string what)
		{
			return new InvalidOperationException("hidden " + what + " not available: it belongs to the licensing runtime that is not part of the sources");
		}
	}

	/// <summary>
	/// The obfuscator's table of constants. Its values are stored only in the encrypted resource, so
	/// every read refuses; the calls stay where they are and nothing stands in for a value.
	/// </summary>
	internal static class ConstantTable
	{
		internal static int GetInt(int id)
		{
			throw HiddenRuntime.NotAvailable("constant " + id);
		}

		internal static double GetDouble(int id)
		{
			throw HiddenRuntime.NotAvailable("constant " + id);
		}

		internal static void ReadBytes(byte[] destination, int id)
		{
			throw HiddenRuntime.NotAvailable("constant bytes " + id);
		}
	}

	/// <summary>
	/// Decodes the encrypted string table for StringTable. Neither the resource nor its decoder is
	/// part of the sources, so it refuses, and so does every StringTable.ReadString.
	/// </summary>
	internal static class PayloadDecoder
	{
		internal static byte[] DecodePayloadFallback(long key, Stream payload)
		{
			throw HiddenRuntime.NotAvailable(payload == null ? "string table (the resource is missing)" : "string table decoder");
		}
	}
}
