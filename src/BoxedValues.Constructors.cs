/*
 * The rest of BoxedValues: the int and long holders that ToStackValue and the compare helpers
 * build, the double holder's field, and the constructors the holders' Duplicate calls.
 */
using System;

public partial class BoxedValues
{
	/// <summary>
	/// Holds an int. The small integer, char and bool holders widen to it, and the compare helpers
	/// return it holding 1, 4 or 16; its narrowing casts keep the low bits of the target width.
	/// </summary>
	private sealed class Int32Value : AccessorBase
	{
		private int intValue;

		public Int32Value(int value)
		{
			intValue = value;
		}

		public override void Assign(object value)
		{
			intValue = Convert.ToInt32(value);
		}

		public override object GetValue()
		{
			return intValue;
		}

		public override StackValue Duplicate()
		{
			return new Int32Value(intValue);
		}

		public override int ToInt32()
		{
			return intValue;
		}

		public override uint ToUInt32()
		{
			// The cast keeps the bits, so -1 gives 4294967295.
			return (uint)intValue;
		}

		public override long ToInt64()
		{
			return intValue;
		}

		/// <summary>
		/// The cast sign-extends, so -1 gives 18446744073709551615.
		/// </summary>
		public override ulong ToUInt64()
		{
			return (ulong)intValue;
		}

		public override sbyte ToSByte()
		{
			return (sbyte)intValue;
		}

		public override short ToInt16()
		{
			return (short)intValue;
		}

		public override byte ToByte()
		{
			return (byte)intValue;
		}

		/// <summary>
		/// A float keeps 24 significant bits, so 16777217 comes back as 16777216.
		/// </summary>
		public override float ToSingle()
		{
			return intValue;
		}

		/// <summary>
		/// Going through uint zero-extends, so -1 gives 0xFFFFFFFF rather than a 64-bit all-ones
		/// value.
		/// </summary>
		public override UIntPtr ToUIntPtr()
		{
			return (UIntPtr)(uint)intValue;
		}
	}

	/// <summary>
	/// Holds a long. UInt64Box widens to it, and the pointer holder keeps addresses in it wherever
	/// IntPtr.Size is not 4.
	/// </summary>
	private sealed class Int64Value : AccessorBase
	{
		private long longValue;

		public Int64Value(long value)
		{
			longValue = value;
		}

		public override void Assign(object value)
		{
			longValue = Convert.ToInt64(value);
		}

		public override object GetValue()
		{
			return longValue;
		}

		public override StackValue Duplicate()
		{
			return new Int64Value(longValue);
		}

		public override int ToInt32()
		{
			// Keeps the low 32 bits, so 4294967297 gives 1.
			return (int)longValue;
		}

		public override uint ToUInt32()
		{
			return (uint)longValue;
		}

		public override long ToInt64()
		{
			return longValue;
		}

		public override ulong ToUInt64()
		{
			return (ulong)longValue;
		}

		public override sbyte ToSByte()
		{
			return (sbyte)longValue;
		}

		public override short ToInt16()
		{
			return (short)longValue;
		}

		public override byte ToByte()
		{
			return (byte)longValue;
		}

		public override float ToSingle()
		{
			return longValue;
		}

		public override UIntPtr ToUIntPtr()
		{
			return (UIntPtr)(ulong)longValue;
		}
	}

	private sealed partial class DoubleBox : AccessorBase
	{
		/// <summary>
		/// Of the To* conversions, DoubleBox overrides only ToInt32, so every other one throws
		/// InvalidCastException from StackValue.
		/// </summary>
		private double doubleValue;

		public DoubleBox(double value)
		{
			doubleValue = value;
		}

		public override void Assign(object value)
		{
			// Strings are parsed, so "2.5" gives 2.5 under the current culture.
			doubleValue = Convert.ToDouble(value);
		}

		public override object GetValue()
		{
			return doubleValue;
		}

		public override StackValue Duplicate()
		{
			return new DoubleBox(doubleValue);
		}
	}

	private sealed partial class StringValue : AccessorBase
	{
		public StringValue(string value)
		{
			stringValue = value;
		}
	}

	private sealed partial class Int16Value : StackValue
	{
		public Int16Value(short value)
		{
			shortValue = value;
		}
	}

	private sealed partial class UInt16Value : StackValue
	{
		public UInt16Value(ushort value)
		{
			ushortValue = value;
		}
	}

	private sealed partial class CharValue : StackValue
	{
		public CharValue(char value)
		{
			charValue = value;
		}
	}

	private sealed partial class SByteValue : StackValue
	{
		public SByteValue(sbyte value)
		{
			sbyteValue = value;
		}
	}

	private sealed partial class UInt64Box : StackValue
	{
		public UInt64Box(ulong value)
		{
			ulongValue = value;
		}
	}

	private sealed partial class BinaryOperator : AccessorBase
	{
		public BinaryOperator(object value, Type type)
		{
			// targetType is set here because Assign never touches it, so Duplicate's copies get it
			// only through this constructor.
			targetType = type;
			// Assign fills Boxed and Inner, so value must be null or a System.Reflection.Pointer
			// box, because WrapPointer unboxes any non-null value.
			Assign(value);
		}

		public override uint ToUInt32()
		{
			// In a 64-bit process Inner is an Int64Value, so this gives the low 32 bits of the
			// address.
			return Inner.ToUInt32();
		}

		public override int ToInt32()
		{
			// Like ToUInt32, this truncates a 64-bit address to its low 32 bits, read as signed.
			return Inner.ToInt32();
		}
	}
}
