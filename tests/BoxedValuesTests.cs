/*
 * Exercises the private BoxedValues holders through reflection. Holder looks a nested type up by
 * name, New builds one from constructor arguments, and Compare invokes a static compare helper and
 * unwraps the boxed int of the Int32Value it returns. The tests cover Assign's Convert-based
 * parsing and its exceptions, wrapping casts, the InvalidCastException from conversions a holder
 * lacks, ToStackValue widening, reference comparison and the pointer holder's address reads. The
 * pointer tests expect a 64-bit process whose stack address lies above uint.MaxValue.
 */
using System;
using System.Reflection;
using Xunit;

public class BoxedValuesTests
{
	// The holders are private to BoxedValues, so they are reached by name, as the example does.
	private static Type Holder(string name)
	{
		// An unknown name gives null here, and Activator.CreateInstance then throws
		// ArgumentNullException.
		return typeof(BoxedValues).GetNestedType(name, BindingFlags.NonPublic);
	}

	private static StackValue New(string name, params object[] args)
	{
		return (StackValue)Activator.CreateInstance(Holder(name), args);
	}

	private static object Compare(string name, string method, params object[] args)
	{
		// The target is null because both compare helpers are static.
		return ((StackValue)Holder(name).GetMethod(method).Invoke(null, args)).GetValue();
	}

	[Theory]
	[InlineData("Int16Value", "300", typeof(short))]
	[InlineData("UInt16Value", "300", typeof(ushort))]
	[InlineData("CharValue", "A", typeof(char))]
	[InlineData("SByteValue", "-5", typeof(sbyte))]
	[InlineData("ByteValue", "200", typeof(byte))]
	[InlineData("BoolVariant", "true", typeof(bool))]
	[InlineData("UInt32Value", "300", typeof(uint))]
	public void SmallHolderAssignsThroughConvertAndDuplicates(string name, string text, Type kind)
	{
		// A lone null is wrapped in an array, because params would otherwise take it as a null
		// argument array.
		StackValue holder = New(name, new object[] { null });
		holder.Assign(text);
		// Convert.ChangeType parses the text the same way Assign's Convert call does, so the two
		// agree on every row.
		object expected = Convert.ChangeType(text, kind);
		Assert.Equal(expected, holder.GetValue());
		Assert.Equal(kind, holder.GetValueType());

		StackValue copy = holder.Duplicate();
		// Every row's text differs from the kind's default, so the holder changes while the copy
		// keeps the old value, which shows Duplicate copies the field instead of sharing the
		// holder.
		holder.Assign(Activator.CreateInstance(kind));
		Assert.Equal(expected, copy.GetValue());
		Assert.NotEqual(expected, holder.GetValue());
	}

	[Fact]
	public void AssignRejectsWhatConvertRejects()
	{
		Assert.Throws<OverflowException>(() => New("Int16Value", (short)0).Assign(40000));
		// Convert.ToChar rejects "ab" because it has two characters.
		Assert.Throws<FormatException>(() => New("CharValue", 'a').Assign("ab"));
	}

	[Fact]
	public void ConversionsWrapAndMissingOnesThrow()
	{
		Assert.Equal(4294967295u, New("Int16Value", (short)-1).ToUInt32());
		// 300 minus 256 leaves 44 in the low byte.
		Assert.Equal((byte)44, New("Int16Value", (short)300).ToByte());
		Assert.Equal((short)-1, New("UInt16Value", (ushort)65535).ToInt16());
		// ByteValue has no ToUInt64 override, so StackValue's throws.
		Assert.Throws<InvalidCastException>(() => New("ByteValue", (byte)1).ToUInt64());
	}

	[Fact]
	public void ToStackValueWidens()
	{
		AccessorBase signed = New("Int16Value", (short)-5).ToStackValue();
		Assert.Equal("Int32Value", signed.GetType().Name);
		Assert.Equal(-5, signed.GetValue());
		Assert.Equal(65535, New("UInt16Value", (ushort)65535).ToStackValue().GetValue());
		Assert.Equal(1, New("BoolVariant", true).ToStackValue().GetValue());

		AccessorBase wide = New("UInt64Box", ulong.MaxValue).ToStackValue();
		Assert.Equal("Int64Value", wide.GetType().Name);
		Assert.Equal(-1L, wide.GetValue());

		StackValue text = New("StringValue", "x");
		// StringValue derives from AccessorBase, so ToStackValue returns the same instance.
		Assert.Same(text, text.ToStackValue());
	}

	[Fact]
	public void DoubleTruncatesTowardZero()
	{
		Assert.Equal(2, New("DoubleBox", 2.9).ToInt32());
		Assert.Equal(-2, New("DoubleBox", -2.9).ToInt32());
	}

	[Fact]
	public void StringFormatsKeepsNullAndTestsOnlyForNull()
	{
		StackValue holder = New("StringValue", "x");
		holder.Assign(5);
		Assert.Equal("5", holder.GetValue());
		Assert.Equal(TypeCode.Object, holder.GetTypeCode());
		holder.Assign(null);
		Assert.Null(holder.GetValue());
		Assert.False(holder.ToBoolean());
		Assert.True(New("StringValue", "").ToBoolean());
		Assert.True(New("StringValue", "false").ToBoolean());
	}

	[Fact]
	public void CompareObjectsByReference()
	{
		object same = new object();
		StackValue nothing = New("ExceptionValue", new object[] { null });
		Assert.Equal(1, Compare("ExceptionValue", "CompareObjects", New("ExceptionValue", same), New("ExceptionValue", same)));
		// The duplicate is a separate holder, but both values are null, so == gives 1.
		Assert.Equal(1, Compare("ExceptionValue", "CompareObjects", nothing, nothing.Duplicate()));
		// Each (object)5 makes its own box, so the references differ and the result is 4.
		Assert.Equal(4, Compare("ExceptionValue", "CompareObjects", New("ExceptionValue", (object)5), New("ExceptionValue", (object)5)));
		Assert.Equal(4, Compare("ExceptionValue", "CompareObjects", nothing, New("ExceptionValue", same)));
		Assert.Equal(16, Compare("ExceptionValue", "CompareObjects", New("ExceptionValue", same), nothing));
	}

	[Fact]
	public unsafe void PointerHolderReadsTheAddress()
	{
		int local = 0;
		int* address = &local;
		object box = Pointer.Box(address, typeof(int*));
		StackValue holder = New("BinaryOperator", box, typeof(int*));

		Assert.Same(box, holder.GetValue());
		Assert.True(holder.ToPointer() == address);
		Assert.Equal((ulong)address, holder.ToUInt64());
		Assert.Equal((long)address, holder.ToInt64());
		// The next line's overflow check depends on this: the address must not fit in a uint.
		Assert.True((ulong)address > uint.MaxValue);
		// ConvertTo goes to the Int64Value in Inner, whose unchecked ToUInt32 keeps the low 32
		// bits.
		Assert.Equal((uint)address, holder.ConvertTo(typeof(uint), false));
		Assert.Throws<OverflowException>(() => holder.ConvertTo(typeof(uint), true));
		Assert.Equal(typeof(int*), holder.Duplicate().GetValueType());
		Assert.Equal(TypeCode.UInt64, holder.GetTypeCode());
		// A null box gives address zero.
		Assert.Equal(0UL, New("BinaryOperator", null, typeof(int*)).ToUInt64());
	}

	[Fact]
	public unsafe void CompareNumericOnEitherSide()
	{
		int local = 0;
		long address = (long)&local;
		StackValue pointer = New("BinaryOperator", Pointer.Box(&local, typeof(int*)), typeof(int*));

		Assert.Equal(1, Compare("BinaryOperator", "CompareNumeric", pointer, New("Int64Value", address), false));
		Assert.Equal(4, Compare("BinaryOperator", "CompareNumeric", New("Int64Value", address - 1), pointer, false));
		Assert.Equal(16, Compare("BinaryOperator", "CompareNumeric", pointer, New("Int64Value", address - 1), false));
		// Read as signed, -1 is below the address, giving 4.
		Assert.Equal(4, Compare("BinaryOperator", "CompareNumeric", New("Int64Value", -1L), pointer, false));
		// Read as unsigned, -1 becomes ulong.MaxValue, which is above any address, so the result
		// is 16.
		Assert.Equal(16, Compare("BinaryOperator", "CompareNumeric", New("Int64Value", -1L), pointer, true));
	}
}
