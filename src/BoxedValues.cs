/*
 * Holds single values of several primitive kinds, strings, objects and pointers in nested holder
 * classes that share one conversion surface. Each holder keeps one field, replaces it through
 * Assign (mostly via Convert), returns it boxed through GetValue and copies itself through
 * Duplicate. Small integer, char and bool holders widen to an Int32Value through ToStackValue,
 * while the unsigned 64-bit holder widens to an Int64Value. The two static compare helpers return
 * an Int32Value holding 1, 4 or 16. Pointer holders keep the boxed pointer and a sized integer
 * copy of its address, which answers their numeric conversions.
 */
using System;
using System.Reflection;

public partial class BoxedValues
{
	private sealed partial class DoubleBox : AccessorBase
	{
		/// <summary>
		/// The cast truncates toward zero, so 2.9 gives 2 and -2.9 gives -2.
		/// </summary>
		public override int ToInt32()
		{
			return (int)doubleValue;
		}
	}

	private sealed partial class StringValue : AccessorBase
	{
		private string stringValue;

		public override bool ToBoolean()
		{
			// True for any non-null string, including an empty one; the text is not parsed, so
			// "false" also gives true.
			return stringValue != null;
		}

		public override TypeCode GetTypeCode()
		{
			// Reports Object rather than String.
			return TypeCode.Object;
		}

		public override void Assign(object value)
		{
			// Null is kept as null instead of being passed to Convert.ToString.
			if (value == null)
			{
				stringValue = null;
			}
			else
			{
				// Other values are formatted, so the int 5 is stored as "5".
				stringValue = Convert.ToString(value);
			}
		}

		public override Type GetValueType()
		{
			return typeof(string);
		}

		public override string ToString()
		{
			return stringValue;
		}

		public override object GetValue()
		{
			return stringValue;
		}

		public override StackValue Duplicate()
		{
			return new StringValue(stringValue);
		}
	}

	private sealed partial class Int16Value : StackValue
	{
		private short shortValue;

		public override uint ToUInt32()
		{
			// The cast sign-extends, so -1 gives 4294967295.
			return (uint)shortValue;
		}

		public override AccessorBase ToStackValue()
		{
			// Widening goes through ToInt32, so the sign is kept: -5 stays -5.
			return new Int32Value(ToInt32());
		}

		public override short ToInt16()
		{
			return shortValue;
		}

		public override Type GetValueType()
		{
			return typeof(short);
		}

		public override object GetValue()
		{
			return shortValue;
		}

		public override void Assign(object value)
		{
			// Convert.ToInt16 throws OverflowException for values outside the short range, such as
			// 40000, and parses strings.
			shortValue = Convert.ToInt16(value);
		}

		public override byte ToByte()
		{
			// Keeps the low 8 bits, so 300 gives 44 and -1 gives 255.
			return (byte)shortValue;
		}

		public override sbyte ToSByte()
		{
			return (sbyte)shortValue;
		}

		public override StackValue Duplicate()
		{
			return new Int16Value(shortValue);
		}

		public override ushort ToUInt16()
		{
			return (ushort)shortValue;
		}

		public override int ToInt32()
		{
			return shortValue;
		}
	}

	private sealed partial class UInt16Value : StackValue
	{
		private ushort ushortValue;

		public override StackValue Duplicate()
		{
			return new UInt16Value(ushortValue);
		}

		public override sbyte ToSByte()
		{
			// Keeps the low 8 bits as signed, so 200 gives -56.
			return (sbyte)ushortValue;
		}

		public override object GetValue()
		{
			return ushortValue;
		}

		public override int ToInt32()
		{
			return ushortValue;
		}

		public override byte ToByte()
		{
			return (byte)ushortValue;
		}

		public override AccessorBase ToStackValue()
		{
			// Zero-extends, so 65535 stays 65535 in the Int32Value.
			return new Int32Value(ToInt32());
		}

		public override ushort ToUInt16()
		{
			return ushortValue;
		}

		public override Type GetValueType()
		{
			return typeof(ushort);
		}

		public override void Assign(object value)
		{
			ushortValue = Convert.ToUInt16(value);
		}

		public override short ToInt16()
		{
			// Values above 32767 wrap, so 65535 gives -1.
			return (short)ushortValue;
		}

		public override uint ToUInt32()
		{
			return ushortValue;
		}
	}

	private sealed class BoolVariant : StackValue
	{
		private bool boolValue;

		public override void Assign(object value)
		{
			boolValue = Convert.ToBoolean(value);
		}

		public override object GetValue()
		{
			return boolValue;
		}

		public override int ToInt32()
		{
			// Maps false to 0 and true to 1; ToStackValue relies on this.
			if (!boolValue)
			{
				return 0;
			}
			return 1;
		}

		public override StackValue Duplicate()
		{
			return new BoolVariant(boolValue);
		}

		public override AccessorBase ToStackValue()
		{
			return new Int32Value(ToInt32());
		}

		public BoolVariant(bool value)
		{
			boolValue = value;
		}
	}

	private sealed partial class CharValue : StackValue
	{
		private char charValue;

		public override byte ToByte()
		{
			return (byte)charValue;
		}

		public override int ToInt32()
		{
			// Returns the UTF-16 code unit, so 'A' gives 65.
			return charValue;
		}

		public override ushort ToUInt16()
		{
			return charValue;
		}

		public override void Assign(object value)
		{
			// Convert.ToChar accepts a string only if it has exactly one character.
			charValue = Convert.ToChar(value);
		}

		public override object GetValue()
		{
			return charValue;
		}

		public override Type GetValueType()
		{
			return typeof(char);
		}

		public override StackValue Duplicate()
		{
			return new CharValue(charValue);
		}

		public override uint ToUInt32()
		{
			return charValue;
		}

		public override short ToInt16()
		{
			return (short)charValue;
		}

		public override sbyte ToSByte()
		{
			return (sbyte)charValue;
		}

		public override AccessorBase ToStackValue()
		{
			return new Int32Value(ToInt32());
		}
	}

	private sealed class ByteValue : StackValue
	{
		private byte byteValue;

		public override StackValue Duplicate()
		{
			return new ByteValue(byteValue);
		}

		public override byte ToByte()
		{
			return byteValue;
		}

		public override sbyte ToSByte()
		{
			// Values above 127 wrap, so 255 gives -1.
			return (sbyte)byteValue;
		}

		public override AccessorBase ToStackValue()
		{
			return new Int32Value(ToInt32());
		}

		public override ushort ToUInt16()
		{
			return byteValue;
		}

		public override void Assign(object value)
		{
			byteValue = Convert.ToByte(value);
		}

		public override Type GetValueType()
		{
			return typeof(byte);
		}

		public override int ToInt32()
		{
			return byteValue;
		}

		public override short ToInt16()
		{
			return byteValue;
		}

		public override object GetValue()
		{
			return byteValue;
		}

		public override uint ToUInt32()
		{
			return byteValue;
		}

		public ByteValue(byte value)
		{
			byteValue = value;
		}
	}

	private sealed partial class SByteValue : StackValue
	{
		private sbyte sbyteValue;

		public override AccessorBase ToStackValue()
		{
			return new Int32Value(ToInt32());
		}

		public override uint ToUInt32()
		{
			// The cast sign-extends, so -1 gives 4294967295.
			return (uint)sbyteValue;
		}

		public override short ToInt16()
		{
			return sbyteValue;
		}

		public override Type GetValueType()
		{
			return typeof(sbyte);
		}

		public override object GetValue()
		{
			return sbyteValue;
		}

		public override int ToInt32()
		{
			return sbyteValue;
		}

		public override sbyte ToSByte()
		{
			return sbyteValue;
		}

		public override StackValue Duplicate()
		{
			return new SByteValue(sbyteValue);
		}

		public override byte ToByte()
		{
			// Negative values wrap, so -1 gives 255.
			return (byte)sbyteValue;
		}

		public override void Assign(object value)
		{
			sbyteValue = Convert.ToSByte(value);
		}

		public override ushort ToUInt16()
		{
			// Negative values wrap, so -1 gives 65535.
			return (ushort)sbyteValue;
		}
	}

	private sealed class UInt32Value : StackValue
	{
		private uint uintValue;

		public override short ToInt16()
		{
			// Keeps the low 16 bits as signed, so 65535 gives -1.
			return (short)uintValue;
		}

		public override ushort ToUInt16()
		{
			return (ushort)uintValue;
		}

		public override void Assign(object value)
		{
			uintValue = Convert.ToUInt32(value);
		}

		public override StackValue Duplicate()
		{
			return new UInt32Value(uintValue);
		}

		public override sbyte ToSByte()
		{
			return (sbyte)uintValue;
		}

		public override int ToInt32()
		{
			// Values above int.MaxValue turn negative, so 4294967295 gives -1, and ToStackValue
			// passes that on.
			return (int)uintValue;
		}

		public override byte ToByte()
		{
			return (byte)uintValue;
		}

		public override uint ToUInt32()
		{
			return uintValue;
		}

		public override AccessorBase ToStackValue()
		{
			return new Int32Value(ToInt32());
		}

		public override object GetValue()
		{
			return uintValue;
		}

		public UInt32Value(uint value)
		{
			uintValue = value;
		}
	}

	private sealed partial class UInt64Box : StackValue
	{
		private ulong ulongValue;

		public override long ToInt64()
		{
			// Values above long.MaxValue reinterpret as negative, so ulong.MaxValue gives -1.
			return (long)ulongValue;
		}

		public override int ToInt32()
		{
			return (int)ulongValue;
		}

		public override void Assign(object value)
		{
			ulongValue = Convert.ToUInt64(value);
		}

		public override ushort ToUInt16()
		{
			return (ushort)ulongValue;
		}

		public override Type GetValueType()
		{
			return typeof(ulong);
		}

		public override AccessorBase ToStackValue()
		{
			// Widens to Int64Value, not Int32Value, so all 64 bits survive through ToInt64.
			return new Int64Value(ToInt64());
		}

		public override object GetValue()
		{
			return ulongValue;
		}

		public override byte ToByte()
		{
			return (byte)ulongValue;
		}

		public override short ToInt16()
		{
			return (short)ulongValue;
		}

		public override uint ToUInt32()
		{
			return (uint)ulongValue;
		}

		public override ulong ToUInt64()
		{
			return ulongValue;
		}

		public override sbyte ToSByte()
		{
			return (sbyte)ulongValue;
		}

		public override StackValue Duplicate()
		{
			return new UInt64Box(ulongValue);
		}
	}

	private sealed class ExceptionValue : AccessorBase
	{
		private object objectValue;

		public override bool ToBoolean()
		{
			// True for any non-null object, whatever its value.
			return objectValue != null;
		}

		public override StackValue Duplicate()
		{
			return new ExceptionValue(objectValue);
		}

		public override TypeCode GetTypeCode()
		{
			return TypeCode.Object;
		}

		/// <summary>
		/// The == on two object references compares identity, not value: two boxes holding the same
		/// number count as different. It returns 1 when both sides are the same reference or both
		/// are null, and 4 when they differ and the right side is not null. It returns 16 only when
		/// the right side is null and the left is not. For example, a null left with a non-null
		/// right gives 4.
		/// </summary>
		public static StackValue CompareObjects(StackValue left, StackValue right)
		{
			object leftValue = left.GetValue();
			object rightValue = right.GetValue();
			int result;
			if (leftValue == rightValue)
			{
				result = 1;
			}
			else if (rightValue != null)
			{
				result = 4;
			}
			else
			{
				result = 16;
			}
			return new Int32Value(result);
		}

		public override void Assign(object value)
		{
			// Stored as given, with no conversion.
			objectValue = value;
		}

		public override object GetValue()
		{
			return objectValue;
		}

		public ExceptionValue(object value)
		{
			objectValue = value;
		}
	}

	private sealed partial class BinaryOperator : AccessorBase
	{
		/// <summary>
		/// Reported by GetValueType and handed to copies made by Duplicate.
		/// </summary>
		private Type targetType;

		/// <summary>
		/// An integer holder of the pointer's address, rebuilt by WrapPointer on each Assign; most
		/// numeric conversions read from it.
		/// </summary>
		private StackValue Inner;

		/// <summary>
		/// The pointer exactly as it was passed in; GetValue, ToPointer and Duplicate read this
		/// field.
		/// </summary>
		private object Boxed;

		public override StackValue Duplicate()
		{
			// The copy is built from Boxed and targetType, not from Inner.
			return new BinaryOperator(Boxed, targetType);
		}

		public override Type GetValueType()
		{
			return targetType;
		}

		public unsafe override void* ToPointer()
		{
			// Pointer.Unbox takes the raw address back out of a System.Reflection.Pointer box.
			return Pointer.Unbox(Boxed);
		}

		public override sbyte ToSByte()
		{
			return Inner.ToSByte();
		}

		public override short ToInt16()
		{
			return Inner.ToInt16();
		}

		public override ulong ToUInt64()
		{
			return Inner.ToUInt64();
		}

		public override long ToInt64()
		{
			return Inner.ToInt64();
		}

		public override void Assign(object value)
		{
			// Both fields are set together, so the conversions that read Inner stay in step with
			// the stored pointer.
			Boxed = value;
			Inner = WrapPointer(value);
		}

		public override byte ToByte()
		{
			return Inner.ToByte();
		}

		public override object GetValue()
		{
			return Boxed;
		}

		private unsafe static StackValue WrapPointer(object value)
		{
			IntPtr pointer;
			// A null value becomes address zero instead of being unboxed.
			if (value != null)
			{
				pointer = new IntPtr(Pointer.Unbox(value));
			}
			else
			{
				pointer = IntPtr.Zero;
			}

			// A 32-bit process (IntPtr.Size 4) gets an Int32Value, and any other size gets an
			// Int64Value, so the holder matches the address width.
			if (IntPtr.Size == 4)
			{
				return new Int32Value(pointer.ToInt32());
			}
			return new Int64Value(pointer.ToInt64());
		}

		/// <summary>
		/// Width comes from whichever operand is a BinaryOperator, so at least one must be one or
		/// the cast throws. GetTypeCode picks 32-bit compares in a 32-bit process and 64-bit
		/// otherwise, and `unsigned` picks how the bits are read. The result is 1 for equal, 4 for
		/// less and 16 for greater. For example, in a 32-bit process, left 0xFFFFFFFF against right
		/// 1 gives 4 when signed (-1 &lt; 1) but 16 when unsigned.
		/// </summary>
		public static StackValue CompareNumeric(StackValue left, StackValue right, bool unsigned)
		{
			BinaryOperator pointer = left as BinaryOperator ?? (BinaryOperator)right;

			int result;
			if (pointer.GetTypeCode() == TypeCode.UInt32)
			{
				if (unsigned)
				{
					uint leftValue = left.ToUInt32();
					uint rightValue = right.ToUInt32();
					// Equality is tested first, so the later <= branch only ever sees
					// strictly-less pairs.
					if (leftValue == rightValue)
					{
						result = 1;
					}
					else if (leftValue <= rightValue)
					{
						result = 4;
					}
					else
					{
						result = 16;
					}
				}
				else
				{
					int leftValue = left.ToInt32();
					int rightValue = right.ToInt32();
					if (leftValue == rightValue)
					{
						result = 1;
					}
					else if (leftValue <= rightValue)
					{
						result = 4;
					}
					else
					{
						result = 16;
					}
				}
			}
			else if (unsigned)
			{
				ulong leftValue = left.ToUInt64();
				ulong rightValue = right.ToUInt64();
				if (leftValue == rightValue)
				{
					result = 1;
				}
				else if (leftValue <= rightValue)
				{
					result = 4;
				}
				else
				{
					result = 16;
				}
			}
			else
			{
				long leftValue = left.ToInt64();
				long rightValue = right.ToInt64();
				if (leftValue == rightValue)
				{
					result = 1;
				}
				else if (leftValue <= rightValue)
				{
					result = 4;
				}
				else
				{
					result = 16;
				}
			}
			return new Int32Value(result);
		}

		public override float ToSingle()
		{
			return Inner.ToSingle();
		}

		public override TypeCode GetTypeCode()
		{
			// Depends only on the process pointer size, not on targetType.
			if (IntPtr.Size != 4)
			{
				return TypeCode.UInt64;
			}
			return TypeCode.UInt32;
		}

		public override UIntPtr ToUIntPtr()
		{
			return Inner.ToUIntPtr();
		}

		/// <summary>
		/// Delegates to Inner, so the conversion works on the address as an integer.
		/// </summary>
		public override object ConvertTo(Type type, bool checkOverflow)
		{
			return Inner.ConvertTo(type, checkOverflow);
		}
	}
}
